/*
 * Holds the ad boost state: remaining boost time, ads left for the day, and when the daily count
 * was last reset. fromJSON starts from a fresh object and overwrites each field found in the JSON,
 * so a missing field keeps its constructor default and only logs a warning; toJSON writes the same
 * three keys that fromJSON reads.
 */
using UnityEngine;
[System.Serializable]
public class AdBoostData : AbstractData<AdBoostData>
{
    public static string JSONName = "AdBoostData";

    public static int AD_LIMIT_PER_DAY = 4;
	/// <summary>
	/// 21600 seconds is 6 × 3600, six hours of boost for each ad watched.
	/// </summary>
	public static float AD_BOOST_PER_WATCH_SECONDS = 21600; // Six hours.

    [SerializeField]
    public float timeLeft;
    [SerializeField]
    public int adsLeftToday;
    [SerializeField]
    public System.DateTime lastAdPlaysReset;

    // Constructor
	public AdBoostData()
	{
        timeLeft = 0;
        // A new record starts with the full daily allowance of 4 ads.
        adsLeftToday = AD_LIMIT_PER_DAY;
        lastAdPlaysReset = System.DateTime.Now;
    }

    // Functions
    public static AdBoostData fromJSON(JSONObject obj)
    {
        AdBoostData adBoostData = new AdBoostData();
        if (obj.HasField("timeLeft"))
        {
            adBoostData.timeLeft = obj.GetField("timeLeft").f;
        }
        else
        {
            WarningNoField("timeLeft");
        }

        if (obj.HasField("adsLeftToday"))
        {
            adBoostData.adsLeftToday = (int)obj.GetField("adsLeftToday").i;
        }
        else
        {
            WarningNoField("adsLeftToday");
        }

        if (obj.HasField("lastAdPlaysReset"))
        {
            adBoostData.lastAdPlaysReset = System.DateTime.FromBinary(long.Parse(obj.GetField("lastAdPlaysReset").str));
        }
        else
        {
            WarningNoField("lastAdPlaysReset");
        }

        return adBoostData;
    }

    public override JSONObject toJSON()
    {
        JSONObject obj = new JSONObject();
        obj.AddField("timeLeft", timeLeft);
        obj.AddField("adsLeftToday", adsLeftToday);
        obj.AddField("lastAdPlaysReset", lastAdPlaysReset.ToBinary().ToString());
        return obj;
    }
}
