/// <summary>
/// Gathers references to every saved part of the game into one object: six regions, the separate
/// data blocks, the overseers in a jagged array and the minion upgrades. The constructor only
/// assigns its arguments, so the fields point at the same instances the caller holds and null
/// arguments stay null; the class has no JSON methods of its own.
/// </summary>
public class SaveData
{
	public RegionData region1;
	public RegionData region2;
	public RegionData region3;
	public RegionData region4;
	public RegionData region5;
	public RegionData region6;
	public AdBoostData adBoostData;
	public AlchemyData alchemyData;
	public GameData gameData;
	public MinionData minionData;
	public MoneyData moneyData;
	public NecromancyData necromancyData;
	public StoreData storeData;
	public TutorialData tutorialData;

	public Overseer[][] businessOverseers;
	public MinionUpgrade[] minionUpgrades;

	public SaveData(RegionData _region1, RegionData _region2, RegionData _region3, RegionData _region4, RegionData _region5, RegionData _region6, AdBoostData _adBoostData, AlchemyData _alchemyData, GameData _gameData, MinionData _minionData, MoneyData _moneyData, NecromancyData _necromancyData, StoreData _storeData, TutorialData _tutorialData, Overseer[][] _businessOverseers, MinionUpgrade[] _minionUpgrades)
	{
		region1 = _region1;
		region2 = _region2;
		region3 = _region3;
		region4 = _region4;
		region5 = _region5;
		region6 = _region6;
		adBoostData = _adBoostData;
		alchemyData = _alchemyData;
		gameData = _gameData;
		minionData = _minionData;
		moneyData = _moneyData;
		necromancyData = _necromancyData;
		storeData = _storeData;
		tutorialData = _tutorialData;
		businessOverseers = _businessOverseers;
		minionUpgrades = _minionUpgrades;
	}
}
