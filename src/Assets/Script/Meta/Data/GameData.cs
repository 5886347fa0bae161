using UnityEngine;

[System.Serializable]
public class GameData : AbstractData<GameData>
{
    public static string JSONName = "GameData";

    [SerializeField]
    public double totalTimePlayedActive;             // Values which will be stored for checks throughout play in order to get higher prestige, and track if the player is active
    [SerializeField]
    public double totalTimePlayedInactive;           // Values which will be stored for checks throughout play
    [SerializeField]
    public int numberOfGameResets;                  // Values which will be stored for checks throughout play
    [SerializeField]
    public bool requestForRatingShown;             // A Boolean value to see if we should display a message to submit a review
    [SerializeField]
    public System.DateTime lastTimeOnline = System.DateTime.Now;

    // Constructor
    public GameData()
    {
        totalTimePlayedActive = 0;
        totalTimePlayedInactive = 0;
        numberOfGameResets = 0;
        requestForRatingShown = false;
        lastTimeOnline = System.DateTime.Now;
    }

    // Functions
    public static GameData fromJSON(JSONObject obj)
    {
        GameData gameData = new GameData();

        if (obj.HasField("totalTimePlayedActive"))
        {
            gameData.totalTimePlayedActive = double.Parse(obj.GetField("totalTimePlayedActive").str);
        }
        else
        {
            WarningNoField("totalTimePlayedActive");
        }
        if (obj.HasField("totalTimePlayedInactive"))
        {
            gameData.totalTimePlayedInactive = double.Parse(obj.GetField("totalTimePlayedInactive").str);
        }
        else
        {
            WarningNoField("totalTimePlayedInactive");
        }
        if (obj.HasField("numberOfGameResets"))
        {
            gameData.numberOfGameResets = (int)obj.GetField("numberOfGameResets").f;
        }
        else
        {
            WarningNoField("numberOfGameResets");
        }

        if (obj.HasField("requestForRatingShown"))
        {
            gameData.requestForRatingShown = obj.GetField("requestForRatingShown").b;
        }
        else
        {
            WarningNoField("requestForRatingShown");
        }

        // Loading the lastTimeOnline
        if (obj.HasField("lastTimeOnline"))
        {
            gameData.lastTimeOnline = System.DateTime.FromBinary(long.Parse(obj.GetField("lastTimeOnline").str));
        }
        else
        {
            WarningNoField("lastTimeOnline");            
        }

        return gameData;
    }

    public override JSONObject toJSON()
    {
        JSONObject obj = new JSONObject();
        
        // Saving the times played
        obj.AddField("totalTimePlayedActive", totalTimePlayedActive.ToString());
        obj.AddField("totalTimePlayedInactive", totalTimePlayedInactive.ToString());
        obj.AddField("numberOfGameResets", numberOfGameResets);
        obj.AddField("requestForRatingShown", requestForRatingShown);
        obj.AddField("lastTimeOnline", lastTimeOnline.ToBinary().ToString());
        
        return obj;
    }
}
