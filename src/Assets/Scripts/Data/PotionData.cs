/*
 * Holds a potion count and the remaining potion time, and converts them to and from a JSONObject
 * under the keys potionCount and potionTimeLeft.
 */
using System;

[Serializable]
public class PotionData : AbstractData<PotionData>
{ 
	[UnityEngine.SerializeField]
	public int potionCount;
	[UnityEngine.SerializeField]
	public float potionTimeLeft;

	public PotionData()
	{
		potionCount = 0;
		potionTimeLeft = 0;
	}
    public static PotionData fromJSON(JSONObject obj)
    {

        // A missing field keeps the constructor's zero and only logs a warning, so an empty object
        // yields zero potions and no time left.
        PotionData output = new PotionData();
		if (obj.HasField("potionCount"))
		{
			output.potionCount = (int)obj.GetField("potionCount").f;
        }
        else
        {
			WarningNoField("potionCount");
        }
		if (obj.HasField("potionTimeLeft"))
		{
			output.potionTimeLeft = obj.GetField("potionTimeLeft").f;
        }
        else
        {
			WarningNoField("potionTimeLeft");
        }
        return output;	
		
    }
    public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("potionCount", this.potionCount);
		output.AddField("potionTimeLeft", this.potionTimeLeft);
		return output;
	}
}
