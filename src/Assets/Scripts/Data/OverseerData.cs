/*
 * Saves whether one overseer is hired; fromJSON reads the flag with the JSON bool accessor, and a
 * missing key leaves it false and logs a warning.
 */
using System;

[Serializable]
public class OverseerData : AbstractData<OverseerData>
{
	[UnityEngine.SerializeField]
	public bool isHired;

	public OverseerData()
	{
		isHired = false;
	}
    public static OverseerData fromJSON(JSONObject obj)
	{

		OverseerData output = new OverseerData();
		if (obj.HasField("isHired"))
		{
			output.isHired = obj.GetField("isHired").b;
		} else
		{
			WarningNoField("isHired");
		}
		return output;
	}
	public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("isHired", this.isHired);
		return output;
	}

	public static string JSONName = "Overseers";
}
