/*
 * Stores the saved state of one region: whether it is owned, how often it was bought, and ten
 * nested BusinessData records. fromJSON builds a default region first, so every business slot
 * starts as a new BusinessData and is replaced only when its key is present, with a warning logged
 * for each missing key. toJSON writes the same keys and nests each business's own toJSON output,
 * so both methods must list the same slots under the same names.
 */
using System;

[Serializable]
public class RegionData : AbstractData<RegionData>
{
	[UnityEngine.SerializeField]
	public bool isOwned;
	/// <summary>
	/// Neither written by toJSON nor read by fromJSON, so a region loaded from JSON always has 0
	/// here, whatever it held when saved.
	/// </summary>
	public int currentUnlockPosition;
	[UnityEngine.SerializeField]
	public int numTimesPurchased;

	/// <summary>
	/// Fixed slots business0 to business9; the JSON key for each is the same text as the field
	/// name.
	/// </summary>
	[UnityEngine.SerializeField]
	public BusinessData business0;
	[UnityEngine.SerializeField]
	public BusinessData business1;
	[UnityEngine.SerializeField]
	public BusinessData business2;
	[UnityEngine.SerializeField]
	public BusinessData business3;
	[UnityEngine.SerializeField]
	public BusinessData business4;
	[UnityEngine.SerializeField]
	public BusinessData business5;
	[UnityEngine.SerializeField]
	public BusinessData business6;
	[UnityEngine.SerializeField]
	public BusinessData business7;
	[UnityEngine.SerializeField]
	public BusinessData business8;
	[UnityEngine.SerializeField]
	public BusinessData business9;

	/// <summary>
	/// Creates every business slot up front, so toJSON on a new region can call toJSON on each of
	/// them, and fromJSON can leave a missing slot holding a fresh record.
	/// </summary>
	public RegionData()
	{
		isOwned = false;
		currentUnlockPosition = 0;
		numTimesPurchased = 0;
		business0 = new BusinessData();
		business1 = new BusinessData();
		business2 = new BusinessData();
		business3 = new BusinessData();
		business4 = new BusinessData();
		business5 = new BusinessData();
		business6 = new BusinessData();
		business7 = new BusinessData();
		business8 = new BusinessData();
		business9 = new BusinessData();
	}

    public static RegionData fromJSON(JSONObject obj)
	{
		RegionData output = new RegionData();
		// A null source yields the default region with no warnings instead of failing on HasField.
		if (obj == null)
		{
			return output;
		}
		if (obj.HasField("isOwned"))
		{
			output.isOwned = obj.GetField("isOwned").b;
		} else
		{
			WarningNoField("isOwned");
		}
		if (obj.HasField("numTimesPurchased"))
		{
			// Stored as a JSON number and read through the float accessor, then truncated to int.
			output.numTimesPurchased = (int)obj.GetField("numTimesPurchased").f;
		}
		else
		{
			WarningNoField("numTimesPurchased");
		}
		if (obj.HasField("business0"))
		{
			output.business0 = BusinessData.fromJSON(obj.GetField("business0"));
		}
		else
		{
			WarningNoField("business0");
		}
		if (obj.HasField("business1"))
		{
			output.business1 = BusinessData.fromJSON(obj.GetField("business1"));
		}
		else
		{
			WarningNoField("business1");
		}
		if (obj.HasField("business2"))
		{
			output.business2 = BusinessData.fromJSON(obj.GetField("business2"));
		}
		else
		{
			WarningNoField("business2");
		}
		if (obj.HasField("business3"))
		{
			output.business3 = BusinessData.fromJSON(obj.GetField("business3"));
		}
		else
		{
			WarningNoField("business3");
		}
		if (obj.HasField("business4"))
		{
			output.business4 = BusinessData.fromJSON(obj.GetField("business4"));
		}
		else
		{
			WarningNoField("business4");
		}
		if (obj.HasField("business5"))
		{
			output.business5 = BusinessData.fromJSON(obj.GetField("business5"));
		}
		else
		{
			WarningNoField("business5");
		}
		if (obj.HasField("business6"))
		{
			output.business6 = BusinessData.fromJSON(obj.GetField("business6"));
		}
		else
		{
			WarningNoField("business6");
		}
		if (obj.HasField("business7"))
		{
			output.business7 = BusinessData.fromJSON(obj.GetField("business7"));
		}
		else
		{
			WarningNoField("business7");
		}
		if (obj.HasField("business8"))
		{
			output.business8 = BusinessData.fromJSON(obj.GetField("business8"));
		}
		else
		{
			WarningNoField("business8");
		}
		if (obj.HasField("business9"))
		{
			output.business9 = BusinessData.fromJSON(obj.GetField("business9"));
		}
		else
		{
			WarningNoField("business9");
		}
		return output;
	}

	/// <summary>
	/// Writes isOwned and numTimesPurchased as a JSON bool and number, then each business as a
	/// nested object under its slot name.
	/// </summary>
	public override JSONObject toJSON()
	{
		JSONObject output = new JSONObject();
		output.AddField("isOwned", this.isOwned);
		output.AddField("numTimesPurchased", this.numTimesPurchased);
			output.AddField("business0", this.business0.toJSON());
			output.AddField("business1", this.business1.toJSON());
			output.AddField("business2", this.business2.toJSON());
			output.AddField("business3", this.business3.toJSON());
			output.AddField("business4", this.business4.toJSON());
			output.AddField("business5", this.business5.toJSON());
			output.AddField("business6", this.business6.toJSON());
			output.AddField("business7", this.business7.toJSON());
			output.AddField("business8", this.business8.toJSON());
			output.AddField("business9", this.business9.toJSON());
		
		return output;
	}

	public static string JSONName = "region";
}
