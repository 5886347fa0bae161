/*
 * Holds the minion counters kept in a save and converts them to and from a JSONObject. fromJSON
 * starts from a zeroed instance and overwrites each counter whose key is present, so a save
 * missing a key keeps 0 for that counter and logs a warning through WarningNoField. All five
 * doubles travel as text: toJSON writes ToString() and fromJSON runs double.Parse on the .str of
 * each field, so the two methods must stay in step.
 */
using System;

[Serializable]
public class MinionData : AbstractData<MinionData>
{
	[UnityEngine.SerializeField]
	public double availableMinions;
	[UnityEngine.SerializeField]
	public double toClaimMinions;
	[UnityEngine.SerializeField]
	public double lifetimeminions;
	[UnityEngine.SerializeField]
	public double sessionminions;
	[UnityEngine.SerializeField]
    public double sessionmoneyforminions;

	public MinionData()
	{
		availableMinions = 0;
		toClaimMinions = 0;
		lifetimeminions = 0;
		sessionminions = 0;
		sessionmoneyforminions = 0;
	}
    public static MinionData fromJSON(JSONObject obj)
	{

		MinionData output = new MinionData();
		// Keys are matched by exact spelling, including the lower-case lifetimeminions,
		// sessionminions and sessionmoneyforminions, so changing a key string here but not in
		// toJSON makes that value load as 0.
		if (obj.HasField("availableMinions"))
		{
			output.availableMinions = double.Parse(obj.GetField("availableMinions").str);
		} else
		{
			WarningNoField("availableMinions");
		}
		if (obj.HasField("toClaimMinions"))
		{
			output.toClaimMinions = double.Parse(obj.GetField("toClaimMinions").str);
		}
		else
		{
			WarningNoField("toClaimMinions");
		}
		if (obj.HasField("lifetimeminions"))
		{
			output.lifetimeminions = double.Parse(obj.GetField("lifetimeminions").str);
		}
		else
		{
			WarningNoField("lifetimeminions");
		}
		if (obj.HasField("sessionminions"))
		{
			output.sessionminions = double.Parse(obj.GetField("sessionminions").str);
		}
		else
		{
			WarningNoField("sessionminions");
		}
		if (obj.HasField("sessionmoneyforminions"))
		{
			output.sessionmoneyforminions = double.Parse(obj.GetField("sessionmoneyforminions").str);
		}
		else
		{
			WarningNoField("sessionmoneyforminions");
		}
		return output;
	}

	public override JSONObject toJSON()
	{
		// Each double is written as a string rather than a JSON number so that double.Parse in
		// fromJSON can read it back from .str.
		JSONObject output = new JSONObject();
		output.AddField("availableMinions", this.availableMinions.ToString());
		output.AddField("toClaimMinions", this.toClaimMinions.ToString());
		output.AddField("lifetimeminions", this.lifetimeminions.ToString());
		output.AddField("sessionminions", this.sessionminions.ToString());
		output.AddField("sessionmoneyforminions", this.sessionmoneyforminions.ToString());
		return output;
	}

	public static string JSONName = "MinionData";
}
