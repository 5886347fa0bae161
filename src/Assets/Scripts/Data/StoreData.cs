/*
 * Holds how many of each boost the player owns plus the IAPReceipts strings, and converts them to
 * and from a JSONObject. The four counts are JSON numbers read through the float accessor and
 * truncated to int, while the receipts are a JSON array of strings. fromJSON starts from zero
 * counts and an empty list, replacing each value only when its key is present and logging a
 * warning for each absent key.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoreData : AbstractData<StoreData>
{
	/// <summary>
	/// Static and outside toJSON and fromJSON, so changing them alters nothing stored in a save.
	/// </summary>
	public static double PROFIT_BOOST_MULTIPLIER_PER_OWNED = 2.0;
	public static double SPEED_BOOST_MULTIPLIER_PER_OWNED = 2.0;
	public static double AD_BOOST_MULTIPLIER_PER_OWNED = 2.0;

	[UnityEngine.SerializeField]
	public int ProfitBoostsOwned;
	[UnityEngine.SerializeField]
	public int SpeedBoostsOwned;
	[UnityEngine.SerializeField]
	public int AdBoostsOwned;
	[UnityEngine.SerializeField]
	public int StarterBoostOwned;
	[UnityEngine.SerializeField]
	public List<string> IAPReceipts;

	public StoreData()
	{
		ProfitBoostsOwned = 0;
		SpeedBoostsOwned = 0;
		AdBoostsOwned = 0;
		StarterBoostOwned = 0;
		IAPReceipts = new List<string>();
	}

    public static StoreData fromJSON(JSONObject obj)
	{
		StoreData output = new StoreData();
		if (obj.HasField("ProfitBoostsOwned"))
		{
			output.ProfitBoostsOwned = (int)obj.GetField("ProfitBoostsOwned").f;
		} else
		{
			WarningNoField("ProfitBoostsOwned");
		}
		if (obj.HasField("SpeedBoostsOwned"))
		{
			output.SpeedBoostsOwned = (int)obj.GetField("SpeedBoostsOwned").f;
		}
		else
		{
			WarningNoField("SpeedBoostsOwned");
		}
		if (obj.HasField("AdBoostsOwned"))
		{
			output.AdBoostsOwned = (int)obj.GetField("AdBoostsOwned").f;
		}
		else
		{
			WarningNoField("AdBoostsOwned");
		}
		if (obj.HasField("StarterBoostOwned"))
		{
			output.StarterBoostOwned = (int)obj.GetField("StarterBoostOwned").f;
		}
		else
		{
			WarningNoField("StarterBoostOwned");
		}
		if (obj.HasField("IAPReceipts"))
		{
			// The list is rebuilt from the array in its stored order; if the key holds no list,
			// the receipts stay empty rather than null.
			output.IAPReceipts = new List<string>();
			JSONObject arr = obj.GetField("IAPReceipts");
			if (arr != null && arr.list != null)
			{
				for(int i  = 0; i < arr.list.Count; i++)
				{
					output.IAPReceipts.Add(arr.list[i].str);
				}
			}
		}
		else
		{
			output.IAPReceipts = new List<string>();
			WarningNoField("IAPReceipts");
		}
		
		return output;
	}
	public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("ProfitBoostsOwned", this.ProfitBoostsOwned);
		output.AddField("SpeedBoostsOwned", this.SpeedBoostsOwned);
		output.AddField("AdBoostsOwned", this.AdBoostsOwned);
		output.AddField("StarterBoostOwned", this.StarterBoostOwned);
		// Built element by element so the receipts are saved as an array, which fromJSON reads
		// back through arr.list.
		JSONObject arr = new JSONObject();
		for (int i = 0; i < this.IAPReceipts.Count; i++)
		{
			arr.Add(this.IAPReceipts[i]);
		}
		output.AddField("IAPReceipts", arr);
		return output;
	}


	public static string JSONName = "StoreData";
}
