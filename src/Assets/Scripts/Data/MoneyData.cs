/*
 * Holds the player's money totals and soul gem counts and converts them to and from a JSONObject.
 * The four money totals are doubles written as text and parsed back with double.Parse. The two gem
 * counts are written as JSON numbers, then read through the float accessor and truncated to int.
 * fromJSON starts from the constructor defaults and overwrites only the keys that are present.
 */
using System;

[Serializable]
public class MoneyData : AbstractData<MoneyData>
{
	[UnityEngine.SerializeField]
	public double money;
	[UnityEngine.SerializeField]
	public double lifetimeMoneyGained;
	[UnityEngine.SerializeField]
	public double sessionMoneyGained;
	[UnityEngine.SerializeField]
	public double allTimeMoneyGained;
	[UnityEngine.SerializeField]
	public int soulGems;
	[UnityEngine.SerializeField]
	public int lifetimeSoulGems;

	public MoneyData()
	{
		// Money totals start at 1, not 0, so both a fresh profile and any save missing one of
		// these keys get 1.
		money = 1;
		lifetimeMoneyGained = 1;
		sessionMoneyGained = 1;
		allTimeMoneyGained = 1;
		soulGems = 0;
		lifetimeSoulGems = 0;
	}
    public static MoneyData fromJSON(JSONObject obj)
	{

		MoneyData output = new MoneyData();
		if (obj.HasField("money"))
		{
			output.money = double.Parse(obj.GetField("money").str);
		} else
		{
			WarningNoField("money");
		}
		if (obj.HasField("lifetimeMoneyGained"))
		{
			output.lifetimeMoneyGained = double.Parse(obj.GetField("lifetimeMoneyGained").str);
		}
		else
		{
			WarningNoField("lifetimeMoneyGained");
		}
		// Must follow the lifetimeMoneyGained read: with no allTimeMoneyGained key, the value is
		// copied from it, e.g. a save holding only lifetimeMoneyGained "500" loads
		// allTimeMoneyGained as 500, and one lacking both gets 1.
		if (obj.HasField("allTimeMoneyGained"))
		{
			output.allTimeMoneyGained = double.Parse(obj.GetField("allTimeMoneyGained").str);
		}
		else
		{
			WarningNoField("allTimeMoneyGained");
			output.allTimeMoneyGained = output.lifetimeMoneyGained;
		}
		if (obj.HasField("sessionMoneyGained"))
		{
			output.sessionMoneyGained = double.Parse(obj.GetField("sessionMoneyGained").str);
		}
		else
		{
			WarningNoField("sessionMoneyGained");
		}
		if (obj.HasField("soulGems"))
		{
			output.soulGems = (int)obj.GetField("soulGems").f;
		}
		else
		{
			WarningNoField("soulGems");
		}
		if (obj.HasField("lifetimeSoulGems"))
		{
			output.lifetimeSoulGems = (int)obj.GetField("lifetimeSoulGems").f;
		}
		else
		{
			WarningNoField("lifetimeSoulGems");
		}
		return output;
	}
	public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("money", this.money.ToString());
		output.AddField("lifetimeMoneyGained", this.lifetimeMoneyGained.ToString());
		output.AddField("sessionMoneyGained", this.sessionMoneyGained.ToString());
		output.AddField("allTimeMoneyGained", this.allTimeMoneyGained.ToString());
		output.AddField("soulGems", this.soulGems);
		output.AddField("lifetimeSoulGems", this.lifetimeSoulGems);
		return output;
	}
	public static string JSONName = "MoneyData";
}
