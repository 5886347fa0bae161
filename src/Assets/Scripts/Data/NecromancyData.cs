/*
 * Holds saved necromancy progress (level, XP toward the next level, XP needed for it, lifetime XP
 * and a stored timer value) and converts it to and from a JSONObject. fromJSON starts from the
 * constructor's defaults and overwrites each field present in the input. toJSON writes the same
 * five keys, so a saved object can be read back.
 */
using System;

[Serializable]
public class NecromancyData : AbstractData<NecromancyData>
{
	[UnityEngine.SerializeField]
	public int necromancyLevel;
	[UnityEngine.SerializeField]
	public int currentXpTowardNextLevel;
	[UnityEngine.SerializeField]
	public int nextLevelXp;
	[UnityEngine.SerializeField]
	public int totalXp;
	[UnityEngine.SerializeField]
	public float storedCurrentTime;

	/// <summary>
	/// Defaults for a new save are level 1, the XP target that CalculateXpToLevel gives for level
	/// 1, zero XP, and the timer set to the full cooldown.
	/// </summary>
	public NecromancyData()
	{
		necromancyLevel = 1;
		nextLevelXp = UtilityTools.NecromancyTools.CalculateXpToLevel(necromancyLevel);
		currentXpTowardNextLevel = 0;
		totalXp = 0;
		storedCurrentTime = UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS;
	}
    public static NecromancyData fromJSON(JSONObject obj)
	{

		NecromancyData output = new NecromancyData();
		if (obj.HasField("necromancyLevel"))
		{
			// The stored number is read as a float and cast, so any fraction is truncated toward
			// zero.
			output.necromancyLevel = (int)obj.GetField("necromancyLevel").f;
		} else
		{
			WarningNoField("necromancyLevel");
		}
		if (obj.HasField("currentXpTowardNextLevel"))
		{
			output.currentXpTowardNextLevel = (int)obj.GetField("currentXpTowardNextLevel").f;
		}
		else
		{
			WarningNoField("currentXpTowardNextLevel");
		}
		if (obj.HasField("nextLevelXp"))
		{
			output.nextLevelXp = (int)obj.GetField("nextLevelXp").f;
		}
		else
		{
			WarningNoField("nextLevelXp");
		}
		if (obj.HasField("totalXp"))
		{
			output.totalXp = (int)obj.GetField("totalXp").f;
			// A stored total of zero is rebuilt from level and current XP; this must stay after
			// those two fields are parsed so it uses the loaded values, not the defaults.
			if (output.totalXp == 0)
			{
				output.totalXp = UtilityTools.NecromancyTools.CalculateTotalXp(output.necromancyLevel, output.currentXpTowardNextLevel);
			}
		}
		else
		{
			WarningNoField("totalXp");
		}
		if (obj.HasField("storedCurrentTime"))
		{
			output.storedCurrentTime = obj.GetField("storedCurrentTime").f;
		}
		else
		{
			WarningNoField("storedCurrentTime");
		}
		return output;

	}
	public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("necromancyLevel", this.necromancyLevel);
		output.AddField("currentXpTowardNextLevel", this.currentXpTowardNextLevel);
		output.AddField("nextLevelXp", this.nextLevelXp);
		output.AddField("totalXp", this.totalXp);
		output.AddField("storedCurrentTime", this.storedCurrentTime);
		return output;
	}

	public static string JSONName = "NecromancyData";
}
