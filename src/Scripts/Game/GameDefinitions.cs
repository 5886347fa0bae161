using UnityEngine;

/// <summary>
/// This class is used to map storefront listing to displayable assets and descriptions.
/// </summary>
[CreateAssetMenu]
public class StoreListing : ScriptableObject
{
    public int SoulGemCost;
    public Sprite displaySprite;
    public string displayName;
    public string displayDescription;
}
/// <summary>
/// This is used exclusively in Inspector so I may adjust the values that make then make up the base in the Region class
/// </summary>
[System.Serializable]
public class Unlock
{
    public int levelToUnlock;
    public float timeMultiplier = 1;
    public float revenueMultiplier = 1;
}


//Container class for all of our game's objects such as Regions and business and overseer types
public class GameDefinitions : MonoBehaviour {

    [Header("Regions")]
    public RegionDefinition region1;
    public RegionMeta region1meta;
    [Space]
    public RegionDefinition region2;
    public RegionMeta region2meta;
    [Space]
    public RegionDefinition region3;
    public RegionMeta region3meta;
    [Space]
    public RegionDefinition region4;
    public RegionMeta region4meta;
    [Space]
    public RegionDefinition region5;
    public RegionMeta region5meta;
    [Space]
    public RegionDefinition region6;
    public RegionMeta region6meta;

    [Header("Business Meta Definitions")]
    //Business definitions
    public BusinessMeta business0Meta;
    public BusinessMeta business1Meta;
    public BusinessMeta business2Meta;
    public BusinessMeta business3Meta;
    public BusinessMeta business4Meta;
    public BusinessMeta business5Meta;
    public BusinessMeta business6Meta;
    public BusinessMeta business7Meta;
    public BusinessMeta business8Meta;
    public BusinessMeta business9Meta;

    [Header("Overseer Definitions")]
    public OverseerDefinition[] business0Overseers;
    public OverseerDefinition[] business1Overseers;
    public OverseerDefinition[] business2Overseers;
    public OverseerDefinition[] business3Overseers;
    public OverseerDefinition[] business4Overseers;
    public OverseerDefinition[] business5Overseers;
    public OverseerDefinition[] business6Overseers;
    public OverseerDefinition[] business7Overseers;
    public OverseerDefinition[] business8Overseers;
    public OverseerDefinition[] business9Overseers;

    [Header("Minion Upgrade Definitions")]
    public MinionUpgradeDefinition[] minionUpgradeDefinitions;
}
