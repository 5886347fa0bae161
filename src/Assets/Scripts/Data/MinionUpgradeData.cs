/*
 * Saves one flag per minion upgrade, whether it is unlocked; fromJSON reads it with the JSON bool
 * accessor and leaves it false, with a warning, when the key is absent.
 */
using System;

[Serializable]
public class MinionUpgradeData : AbstractData<MinionUpgradeData>
{
	[UnityEngine.SerializeField]
	public bool isUnlocked;

	public MinionUpgradeData()
	{
		isUnlocked = false;
	}
    public static MinionUpgradeData fromJSON(JSONObject obj)
	{

		MinionUpgradeData output = new MinionUpgradeData();
		if (obj.HasField("isUnlocked"))
		{
			output.isUnlocked = obj.GetField("isUnlocked").b;
		} else
		{
			WarningNoField("isUnlocked");
		}
		return output;
	}
	public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("isUnlocked", this.isUnlocked);
		return output;
	}

	public static string JSONName = "MinionUpgrades";
}
