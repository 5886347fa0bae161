/*
 * Holds one business's save state: whether it is owned, its level and a stored time value.
 * fromJSON starts from the defaults (not owned, level 0, time 0) and overwrites only the keys it
 * finds, logging a warning for each missing key. toJSON writes the same three keys.
 */
using UnityEngine;

[System.Serializable]
public class BusinessData : AbstractData<BusinessData>
{
    [SerializeField]
    public bool isOwned;
    [SerializeField]
    public int currentLevel;
    [SerializeField]
    public float storedCurrentTime;

    // Constructor
    public BusinessData()
    {
        isOwned = false;
        currentLevel = 0;
        storedCurrentTime = 0;
    }

    // Functions
    public static BusinessData fromJSON(JSONObject obj)
    {
        BusinessData businessData = new BusinessData();

        if (obj.HasField("isOwned"))
        {
            businessData.isOwned = obj.GetField("isOwned").b;
        }
        else
        {
            WarningNoField("isOwned");
        }
        if (obj.HasField("currentLevel"))
        {
            // The level is read as a float and cast, so any fraction is dropped; for example, 3.7
            // loads as 3.
            businessData.currentLevel = (int)obj.GetField("currentLevel").f;
        }
        else
        {
            WarningNoField("currentLevel");
        }
        if (obj.HasField("storedCurrentTime"))
        {
            // A missing key leaves the stored time at 0.
            businessData.storedCurrentTime = obj.GetField("storedCurrentTime").f;
        }
        else
        {
            WarningNoField("storedCurrentTime");
        }

        return businessData;
    }

    public override JSONObject toJSON()
    {
        JSONObject obj = new JSONObject();

        obj.AddField("isOwned", isOwned);
        obj.AddField("currentLevel", currentLevel);
        obj.AddField("storedCurrentTime", storedCurrentTime);

        return obj;
    }
}
