/*
 * Holds the saved alchemy room state: the delivery timer, supply count, delivery total, upgrade
 * flag, three chest slots and five potion records. fromJSON builds a default object first and
 * overwrites each field present in the JSON, so any absent field keeps its constructor value and
 * only logs a warning. toJSON writes the same keys that fromJSON reads. Enum values are stored by
 * name, and each potion record is handed to PotionData for its own reading and writing.
 */
using UnityEngine;
[System.Serializable]
public class AlchemyData : AbstractData<AlchemyData>
{
    public static string JSONName = "AlchemyData";

    /// <summary>
    /// Base delivery interval; TimeForDelivery halves it to 1800 once the room upgrade is owned.
    /// </summary>
    private static float TIME_PER_DELIVERY = 3600f;

    /// <summary>
    /// Base storage cap; MaxStorage doubles it to 50 once the room upgrade is owned.
    /// </summary>
    private static int MAXIMUM_STORAGE = 25;

    // Variables
    [SerializeField]
    public float timeLeftForNextDelivery;
    [SerializeField]
    public int supplyAmount;
    [SerializeField]
    public int lifetimeDeliveriesOpened;
    [SerializeField]
    public int AlchemyRoomUpgradeOwned;
    [SerializeField]
    public AlchemyScreen.AlchemyRewardIdentifier[] activeChestIngredient;
    [SerializeField]
    public AlchemyScreen.AlchemyRewardIdentifier activeRecipe;
    [SerializeField]
    public bool[] chestOpen;
    [SerializeField]
    public PotionData profitBoostPotionData;
    [SerializeField]
    public PotionData speedBoostPotionData;
    [SerializeField]
    public PotionData necromancyPotionData;
    [SerializeField]
    public PotionData instantMinionPotionData;
    [SerializeField]
    public PotionData instantProfitPotionData;

    // Constructor
    public AlchemyData()
    {
        AlchemyRoomUpgradeOwned = 0;
        timeLeftForNextDelivery = TimeForDelivery;
        supplyAmount = 5;
        lifetimeDeliveriesOpened = 0;
        // Three chests, matching the three ingredient slots set below; all start closed.
        chestOpen = new bool[3];
        activeRecipe = AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_3;
        activeChestIngredient = new AlchemyScreen.AlchemyRewardIdentifier[3];
        activeChestIngredient[0] = AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_3;
        activeChestIngredient[1] = AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_3;
        activeChestIngredient[2] = AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_3;
        profitBoostPotionData = new PotionData();
        speedBoostPotionData = new PotionData();
        necromancyPotionData = new PotionData();
        instantMinionPotionData = new PotionData();
        instantProfitPotionData = new PotionData();
    }

    /// <summary>
    /// Any nonzero value counts as owned, so 1 gives 3600 / 2 = 1800 and 0 gives 3600.
    /// </summary>
    public float TimeForDelivery { get { return AlchemyRoomUpgradeOwned != 0 ? (TIME_PER_DELIVERY / 2) : TIME_PER_DELIVERY; } }
    public int MaxStorage { get { return AlchemyRoomUpgradeOwned != 0 ? (MAXIMUM_STORAGE * 2) : MAXIMUM_STORAGE; } }

    
    public static AlchemyData fromJSON(JSONObject obj)
    {
        // The constructor runs with the upgrade at 0, so the timer starts at 3600. If the JSON has
        // AlchemyRoomUpgradeOwned = 1 but no timeLeftForNextDelivery, the timer stays at 3600 and
        // does not become 1800.
        AlchemyData alchemyData = new AlchemyData();
        if (obj.HasField("timeLeftForNextDelivery"))
        {
            alchemyData.timeLeftForNextDelivery = obj.GetField("timeLeftForNextDelivery").f;
        }
        else
        {
            WarningNoField("timeLeftForNextDelivery");
        }

        if (obj.HasField("supplyAmount"))
        {
            // The value is read as a float and cast, so any fraction is dropped; for example, 5.9
            // becomes 5.
            alchemyData.supplyAmount = (int)obj.GetField("supplyAmount").f;
        }
        else
        {
            WarningNoField("supplyAmount");
        }

        if (obj.HasField("lifetimeDeliveriesOpened"))
        {
            alchemyData.lifetimeDeliveriesOpened = (int)obj.GetField("lifetimeDeliveriesOpened").f;
        }
        else
        {
            WarningNoField("lifetimeDeliveriesOpened");
        }

        if (obj.HasField("AlchemyRoomUpgradeOwned"))
        {
            alchemyData.AlchemyRoomUpgradeOwned = (int)obj.GetField("AlchemyRoomUpgradeOwned").f;
        }
        else
        {
            WarningNoField("AlchemyRoomUpgradeOwned");
        }

        if (obj.HasField("activeChestIngredient"))
        {
            JSONObject activeChestIngredientArray = obj.GetField("activeChestIngredient");
            // The array takes the saved list's length in place of the default three, so an empty
            // saved list gives an empty array.
            alchemyData.activeChestIngredient = new AlchemyScreen.AlchemyRewardIdentifier[activeChestIngredientArray.list.Count];
            for (int i = 0; i < activeChestIngredientArray.list.Count; i++)
            {
                alchemyData.activeChestIngredient[i] = (AlchemyScreen.AlchemyRewardIdentifier)System.Enum.Parse(typeof(AlchemyScreen.AlchemyRewardIdentifier), activeChestIngredientArray.list[i].str);
            }
        }
        else
        {
            WarningNoField("activeChestIngredient");
        }

        if (obj.HasField("activeRecipe"))
        {
            // This is parsed by name, like the chest entries; an unknown name throws rather than
            // falling back to the default.
            alchemyData.activeRecipe = (AlchemyScreen.AlchemyRewardIdentifier)System.Enum.Parse(typeof(AlchemyScreen.AlchemyRewardIdentifier), obj.GetField("activeRecipe").str);
        }
        else
        {
            WarningNoField("activeRecipe");
        }

        if (obj.HasField("chestOpen"))
        {
            JSONObject chestOpenArray = obj.GetField("chestOpen");
            // Like the ingredient array, this is sized from the saved list, so its length follows
            // the save and not the constructor.
            alchemyData.chestOpen = new bool[chestOpenArray.list.Count];
            for (int i = 0; i < chestOpenArray.list.Count; i++)
            {
                alchemyData.chestOpen[i] = chestOpenArray.list[i].b;
            }
        }
        else
        {
            WarningNoField("chestOpen");
        }

        if (obj.HasField("profitBoostPotionData"))
        {
            // Each potion record is read by PotionData.fromJSON; when the key is absent, the fresh
            // PotionData from the constructor stays in place.
            alchemyData.profitBoostPotionData = PotionData.fromJSON(obj.GetField("profitBoostPotionData"));
        }
        else
        {
            WarningNoField("profitBoostPotionData");
        }
        
        if (obj.HasField("speedBoostPotionData"))
        {
            alchemyData.speedBoostPotionData = PotionData.fromJSON(obj.GetField("speedBoostPotionData"));
        }
        else
        {
            WarningNoField("speedBoostPotionData");
        }
        
        if (obj.HasField("necromancyPotionData"))
        {
            alchemyData.necromancyPotionData = PotionData.fromJSON(obj.GetField("necromancyPotionData"));
        }
        else
        {
            WarningNoField("necromancyPotionData");
        }
        
        if (obj.HasField("instantMinionPotionData"))
        {
            alchemyData.instantMinionPotionData = PotionData.fromJSON(obj.GetField("instantMinionPotionData"));
        }
        else
        {
            WarningNoField("instantMinionPotionData");
        }
        
        if (obj.HasField("instantProfitPotionData"))
        {
            alchemyData.instantProfitPotionData = PotionData.fromJSON(obj.GetField("instantProfitPotionData"));
        }
        else
        {
            WarningNoField("instantProfitPotionData");
        }
        return alchemyData;
    }

    /// <summary>
    /// This mirrors fromJSON key for key: numbers go in as plain fields, enums as their names,
    /// flags as a JSON array, and potions as nested objects.
    /// </summary>
    public override JSONObject toJSON()
    {
        JSONObject obj = new JSONObject();

        // Floats, ints, dates, ect
        obj.AddField("timeLeftForNextDelivery", timeLeftForNextDelivery);
        obj.AddField("supplyAmount", supplyAmount);
        obj.AddField("lifetimeDeliveriesOpened", lifetimeDeliveriesOpened);
        obj.AddField("AlchemyRoomUpgradeOwned", AlchemyRoomUpgradeOwned);

        // Alchemy Items
        JSONObject activeChestIngredientArray = new JSONObject();
        for (int i = 0; i < activeChestIngredient.Length; i++)
        {
            // Enums are written as names, not numbers, so fromJSON can read them back with
            // Enum.Parse.
            activeChestIngredientArray.Add(activeChestIngredient[i].ToString());
        }
        obj.AddField("activeChestIngredient", activeChestIngredientArray);
        obj.AddField("activeRecipe", activeRecipe.ToString());

        // booleans
        JSONObject chestOpenArray = new JSONObject();
        for (int i = 0; i < chestOpen.Length; i++)
        {
            // The flags are kept in array order, so chest i on load is the same chest i that was
            // saved.
            chestOpenArray.Add(chestOpen[i]);
        }
        obj.AddField("chestOpen", chestOpenArray);

        // Potions
        obj.AddField("profitBoostPotionData", profitBoostPotionData.toJSON());
        obj.AddField("speedBoostPotionData", speedBoostPotionData.toJSON());
        obj.AddField("necromancyPotionData", necromancyPotionData.toJSON());
        obj.AddField("instantMinionPotionData", instantMinionPotionData.toJSON());
        obj.AddField("instantProfitPotionData", instantProfitPotionData.toJSON());

        // Return
        return obj;
    }
}
