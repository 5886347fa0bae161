/*
 * Runs the central game loop and owns the player's economy state: money, soul gems, necromancy XP,
 * minions, ad boosts, alchemy supplies and potions, and store boosts. SetupAndInitialize must run
 * first. It takes the save-data sections, builds six regions and the modifier tables, subscribes
 * to messages, replays zero-sized changes so listeners show current values, and credits time spent
 * offline. Each unpaused frame, Update collects region income, advances the alchemy, potion and
 * ad-boost timers, and counts down the save throttle. Nearly every state change ends with a
 * MessagingManager broadcast, and each save rebuilds a SaveData from the regions, the data
 * sections and the UI windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityEngine.Purchasing;
using System.Text.RegularExpressions;
using UnityEngine.Analytics;

public class GameManager : MonoBehaviour {

	[Header("Set these references")]
    public UIManager ui;
    public MessagingManager MessagingManager;
    public AudioManager audioManager;
    public TutorialManager tutorialManager;

    public GameObject[] particles;
    [HideInInspector] public Purchaser purchaser;
    [HideInInspector] public GameDefinitions gameDefinitions;

    public NotificationsManager notificationsManager;

    [Header("Misc. Items")]
    public string rateGameUrlAndroid;
    public string rateGameUrlApple;

    [Header("Rewards/Code Redeptions")]
    public Sprite SOUL_GEMS_100_Sprite;
    public string SOUL_GEMS_100_REF_ID;

    public Sprite SOUL_GEMS_250_Sprite;
    public string SOUL_GEMS_250_REF_ID;

    public Sprite SOUL_GEMS_500_Sprite;
    public string SOUL_GEMS_500_REF_ID;

    public Sprite SOUL_GEMS_1000_Sprite;
    public string SOUL_GEMS_1000_REF_ID;

    public Sprite ROOM_UPGRADE_SPRITE;
    public string ROOM_UPGRADE_REF_ID;

    /// <summary>
    /// Set by SetupAndInitialize, not by Awake, so it stays null until initialization; the quit and
    /// pause handlers test it to skip saving before any data exists.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// Money credited by passOfflineTime since the last clear; read through MoneyEarnedOffline and
    /// zeroed by ResetEarnedOffline and again on each resume from pause.
    /// </summary>
    private double moneyEarnedOffline;
    private int alchemyDeliveriesOffline;

    /// <summary>
    /// Save throttle: after an online save, savedRecentlyTimer is set to this many seconds. Until
    /// Update has counted it back to zero, non-forced saves return true without writing anything.
    /// </summary>
    private static double MIN_TIME_BETWEEN_SAVES_SECONDS = 60;
    private double savedRecentlyTimer = 0;

    /// <summary>
    /// Per-business and per-region multipliers built from hired overseers and unlocks. An absent
    /// key means a factor of 1, which every getter falls back to, so clearing these dictionaries on
    /// a minion reset returns all of them to 1. Speed entries are divided by each unlock's time
    /// multiplier rather than multiplied.
    /// </summary>
    private Dictionary<BusinessMeta, float> overseerRevModifier;
    private Dictionary<RegionMeta, float> regionRevModifier;
    private Dictionary<RegionMeta, float> regionSpeedModifier;
    private Dictionary<BusinessMeta, float> businessRevModifier;
    private Dictionary<BusinessMeta, float> businessSpeedModifier;
    /// <summary>
    /// Multipliers exposed through the properties at the end of the class; 1 is neutral. Speed
    /// factors are divided by each upgrade, so two upgrades with SpeedModifier 2 leave
    /// minionUpgradeSpeedModifier at 0.25.
    /// </summary>
    private double availableMinionRevModifier = 1;
    private double minionUpgradeRevModifier = 1;
    private double minionUpgradeSpeedModifier = 1;

    /// <summary>
    /// currAdRevModifier is 1 while no ad boost runs. adLastSecondUpdate and adLastResetCheck are
    /// countdowns in seconds that passAdBoostTime uses to broadcast once per second and to recheck
    /// the daily ad limit about once per minute.
    /// </summary>
    private double currAdRevModifier = 1;
    private double adLastSecondUpdate;
    private double adLastResetCheck;

    /// <summary>
    /// Same pattern for alchemy. The two LastSecondUpdate fields are one-second countdowns for
    /// timer broadcasts. The three modifiers stay at 1 until a timed potion sets them and return to
    /// 1 when its time runs out.
    /// </summary>
    private double alchemyLastSecondUpdate;
    private double alchemyPotionLastSecondUpdate;
    private double alchemyRevModifier = 1;
    private double alchemySpeedModifier = 1;
    private double alchemyNecromancyXPModifier = 1d;

    /// <summary>
    /// Number of minion resets at which the rating request may appear. SetupAndInitialize
    /// subscribes only while the count is below it, and ShowGameRateRequest acts only once the
    /// count has reached it.
    /// </summary>
    private int RATING_REQUEST_RESET_COUNT = 3;

    
    private Region region1;
    private Region region2;
    private Region region3;
    private Region region4;
    private Region region5;
    private Region region6;

    private RegionMeta activeRegion;

    private AlchemyData alchemyData;
    private GameData gameData;
    private MoneyData moneyData;
    private NecromancyData necromancyData;
    private MinionData minionData;
    private AdBoostData adBoostData;
    private StoreData storeData;

    /// <summary>
    /// Starts true so Update accrues nothing before setup; SetupAndInitialize also leaves the game
    /// paused until UnpauseGame is called.
    /// </summary>
    private bool isPaused = true;

    /// <summary>
    /// Countdown for UpdateToclaimMinionDataDelayed; it starts at 0, so the first MoneyChange
    /// recomputes at once.
    /// </summary>
    float lastMinionSync;
    
	private void Awake() {
        isPaused = true;
    }

    /// <summary>
    /// Requires _saveData.businessOverseers to hold at least ten entries, one per business. The
    /// save sections are stored before anything reads them. Always returns true.
    /// </summary>
    public bool SetupAndInitialize(SaveData _saveData, Purchaser _purchaser, GameDefinitions _definitions, string _playerPlayfabID) {
        Instance = this;
        isPaused = true;

        purchaser = _purchaser;
        gameDefinitions = _definitions;

        gameData = _saveData.gameData;
        moneyData = _saveData.moneyData;
        necromancyData = _saveData.necromancyData;
        minionData = _saveData.minionData;
        adBoostData = _saveData.adBoostData;
        storeData = _saveData.storeData;
        alchemyData = _saveData.alchemyData;

        regionRevModifier = new Dictionary<RegionMeta, float>();
        regionSpeedModifier = new Dictionary<RegionMeta, float>();
        businessRevModifier = new Dictionary<BusinessMeta, float>();
        businessSpeedModifier = new Dictionary<BusinessMeta, float>();

        region1 = new Region(gameDefinitions, gameDefinitions.region1meta, gameDefinitions.region1, _saveData.region1);
        region1.SetOwned(false);

        region2 = new Region(gameDefinitions, gameDefinitions.region2meta, gameDefinitions.region2, _saveData.region2);
        region3 = new Region(gameDefinitions, gameDefinitions.region3meta, gameDefinitions.region3, _saveData.region3);
        region4 = new Region(gameDefinitions, gameDefinitions.region4meta, gameDefinitions.region4, _saveData.region4);
        region5 = new Region(gameDefinitions, gameDefinitions.region5meta, gameDefinitions.region5, _saveData.region5);
        region6 = new Region(gameDefinitions, gameDefinitions.region6meta, gameDefinitions.region6, _saveData.region6);

        // One overseer array per business, indexed 0 to 9 to match business0Meta through
        // business9Meta below; the same jagged array is handed to the UI.
        Overseer[][] overseers = new Overseer[][] {
            _saveData.businessOverseers[0],_saveData.businessOverseers[1],_saveData.businessOverseers[2],_saveData.businessOverseers[3],_saveData.businessOverseers[4],
            _saveData.businessOverseers[5],_saveData.businessOverseers[6],_saveData.businessOverseers[7],_saveData.businessOverseers[8],_saveData.businessOverseers[9],
        };
        // Rebuilt from scratch, so only overseers whose saved isHired flag is set contribute.
        overseerRevModifier = new Dictionary<BusinessMeta, float>();
        InitializeOverseerModifiers(gameDefinitions.business0Meta, overseers[0]);
        InitializeOverseerModifiers(gameDefinitions.business1Meta, overseers[1]);
        InitializeOverseerModifiers(gameDefinitions.business2Meta, overseers[2]);
        InitializeOverseerModifiers(gameDefinitions.business3Meta, overseers[3]);
        InitializeOverseerModifiers(gameDefinitions.business4Meta, overseers[4]);
        InitializeOverseerModifiers(gameDefinitions.business5Meta, overseers[5]);
        InitializeOverseerModifiers(gameDefinitions.business6Meta, overseers[6]);
        InitializeOverseerModifiers(gameDefinitions.business7Meta, overseers[7]);
        InitializeOverseerModifiers(gameDefinitions.business8Meta, overseers[8]);
        InitializeOverseerModifiers(gameDefinitions.business9Meta, overseers[9]);

        // Unlocked upgrades are folded back into the minion multipliers: revenue multiplies and
        // speed divides. Example: unlocked upgrades with RevenueModifier 2 and 1.5 give 3.
        minionUpgradeRevModifier = 1;
        minionUpgradeSpeedModifier = 1;
        MinionUpgrade[] upgrades = _saveData.minionUpgrades;
        foreach(MinionUpgrade mu in upgrades) {
            if(mu.isUnlocked) {                
                minionUpgradeRevModifier *= mu.RevenueModifier;
                minionUpgradeSpeedModifier /= mu.SpeedModifier;
            }
        }

        moneyEarnedOffline = 0;

        audioManager.Initialize();

        activeRegion = region1.GetRegionMeta();
        ui.Initialize(new Region[] {region1, region2, region3, region4, region5, region6}, overseers, upgrades, _playerPlayfabID);

        notificationsManager.SetupAndInitialize();

        // UpdateToclaimMinionDataDelayed runs on every money change but recomputes only when its
        // one-second countdown expires. AdWatched has two handlers: GainAdWatched adds boost time,
        // and ResyncAdBoostMultiplier sets the multiplier from it.
        MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, UpdateToclaimMinionDataDelayed);
        MessagingManager.Subscribe(MessagingManager.MessageType.AvailableMinionChange, UpdateAvialableMinionModifiers);
        MessagingManager.Subscribe(MessagingManager.MessageType.NecromancyLevelChange, UpdateAvialableMinionModifiers);
        MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, CastSummonSpell);
        MessagingManager.Subscribe(MessagingManager.MessageType.EnemyDestroyed, GainEnemyXp);
        MessagingManager.Subscribe(MessagingManager.MessageType.AdWatched, GainAdWatched);
        MessagingManager.Subscribe(MessagingManager.MessageType.AdWatched, ResyncAdBoostMultiplier);
        MessagingManager.Subscribe(MessagingManager.MessageType.AdBoostOutOfTime, ResyncAdBoostMultiplier);
        // Subscribed only when fewer than RATING_REQUEST_RESET_COUNT resets have happened and no
        // request has been shown; ShowGameRateRequest then waits until the count reaches the
        // threshold.
        if (gameData.numberOfGameResets < RATING_REQUEST_RESET_COUNT && !gameData.requestForRatingShown) {
            MessagingManager.Subscribe(MessagingManager.MessageType.MinionResetCompleted, ShowGameRateRequest);
        }

        // Zero-sized changes leave the values unchanged but fire each system's change broadcast,
        // so listeners pick up the loaded state. ChangeNecromancyLevel also recomputes nextLevelXp
        // for the saved level, without a particle.
        AddMoney(0);
        AddSoulGem(0);
        ChangeNecromancyLevel(NecromancyLevel, false);

        GainNecromancyXP(0);

        AddAvailableMinions(0);
        UpdateToclaimMinionData();

        // adLastResetCheck is still 0 here, so this call also runs the daily ad reset check
        // immediately and schedules the next one about 60 seconds later.
        passAdBoostTime(0);

        AddAlchemySupply(0);
        passAlchemyDeliveryTime(0);

        // Multipliers are not part of the save; they are derived again from the saved ad-boost and
        // potion timers.
        ResyncAdBoostMultiplier();
        ResyncPotionModifiers();

        // The gap is measured from the saved lastTimeOnline. passOfflineTime credits diminished
        // income and advances the ad and alchemy timers by the full gap.
        passOfflineTime(UtilityTools.TimeTools.TimeSpentOffline(gameData.lastTimeOnline));
        CheckSyncAdsReset();

        tutorialManager.SetupAndInitializeTutorial(_saveData.tutorialData);

        savedRecentlyTimer = 0;
        
        
        

        // Purchases restored before loading finished are replayed through the purchaser while the
        // IAP success screen's isVisible is off. The screen is switched back on afterwards,
        // whether or not any purchases were queued.
        if(purchaser.queuedRestoredPurchases != null && purchaser.queuedRestoredPurchases.Count > 0) {
            ui.iapSuccessScreen.isVisible = false;
            Debug.Log("Attempting to restore " + purchaser.queuedRestoredPurchases.Count + " previous purchases");
            while(purchaser.queuedRestoredPurchases.Count > 0) {
                PurchaseEventArgs pd = purchaser.queuedRestoredPurchases.Dequeue();
                purchaser.ProcessPurchase(pd);
            }
        }
        ui.iapSuccessScreen.isVisible = true;

        return true;
    }

    /// <summary>
    /// Multiplies the RevenueMultiplier of each hired overseer into the existing factor for that
    /// business, starting from 1 when there is none. Example: hired overseers with 2 and 3 give 6;
    /// an array with none hired stores 1.
    /// </summary>
    private void InitializeOverseerModifiers(BusinessMeta meta, Overseer[] overseers) {
        float revModifier = 1;
        if(!overseerRevModifier.TryGetValue(meta, out revModifier)) {
            revModifier = 1;
        }

        for(int i = 0; i < overseers.Length; i++) {
            Overseer o = overseers[i];
            if(o.isHired) {
                revModifier = revModifier * o.RevenueMultiplier;
            }
        }

        overseerRevModifier[meta] = revModifier;
    }

    public void PauseGame() {
        isPaused = true;
    }
    public void UnpauseGame() {
        isPaused = false;
    }

    /// <summary>
    /// Tap particles fire on every mouse-down, even while paused; income, timers and the save
    /// throttle only advance when not paused.
    /// </summary>
    private void Update() {
        Screen.backcooldown -= Time.deltaTime;
        if (Input.GetMouseButtonDown(0)) {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = -2f;
            ParticleAt(1, pos);
        }

        if (isPaused) {
            //Not while the game is paused

        } else {
            float dt = Time.deltaTime;

            // Income from all six regions is summed first so that AddMoney, and its MoneyChange
            // broadcast, runs once per frame.
            double moneyGained = 0;
            moneyGained += region1.GenerateIncome(dt);
            moneyGained += region2.GenerateIncome(dt);
            moneyGained += region3.GenerateIncome(dt);
            moneyGained += region4.GenerateIncome(dt);
            moneyGained += region5.GenerateIncome(dt);
            moneyGained += region6.GenerateIncome(dt);
            ui.playWindow.UpdateBusinessUI(dt);
            AddMoney(moneyGained);

            ui.playWindow.UpdateNecromancySummonCooldown(dt);

            passAlchemyDeliveryTime(dt);
            passAlchemyPotionTime(dt);

            passAdBoostTime(dt);

            gameData.totalTimePlayedActive += dt;

            // The save throttle only runs down during unpaused play, so paused time does not count
            // toward the 60 seconds.
            if(savedRecentlyTimer > 0) {
                savedRecentlyTimer -= dt;
                if(savedRecentlyTimer < 0 ) {
                    savedRecentlyTimer = 0;
                }
            }
        }
    }
    
    /// <summary>
    /// Restarts one reusable particle system at a position. Stopping it first makes a second
    /// request during playback start over at the new place. Index 1 is used for taps and 3 for
    /// level-ups; the index must lie within particles.
    /// </summary>
    public void ParticleAt(int index, Vector3 position) {
        ParticleSystem particleSys = particles[index].GetComponent<ParticleSystem>();
        if (particleSys.isPlaying) {
            particleSys.Stop();
        }
        particles[index].transform.position = position;
        particleSys.Play();
    }

    public void AddToEarnedOffline(double _amount) {
        moneyEarnedOffline += _amount;
    }

    public void ResetEarnedOffline() {
        moneyEarnedOffline = 0;
        alchemyDeliveriesOffline = 0;
    }

    /// <summary>
    /// Ties count as enough: a balance exactly equal to the amount passes.
    /// </summary>
    public bool HasEnoughMoney(double number) {
        if (moneyData.money >= number) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// No balance check and no floor; callers such as BuyRegion test HasEnoughMoney first.
    /// </summary>
    public void LoseMoney(double number) {
        moneyData.money -= number;
        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.MoneyChange);
    }

    /// <summary>
    /// Every gain counts toward the balance and the session, lifetime and all-time totals. The
    /// minion session money that drives claimable minions is skipped when addToMinionSessionMoney
    /// is false; snake oil rewards use that and add their own reduced amount instead.
    /// </summary>
    public void AddMoney(double _amount, bool addToMinionSessionMoney = true) {
        moneyData.money += _amount;
        moneyData.sessionMoneyGained += _amount;
        moneyData.lifetimeMoneyGained += _amount;
        moneyData.allTimeMoneyGained += _amount;
        if(addToMinionSessionMoney) {
            minionData.sessionmoneyforminions += _amount;
        }

        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.MoneyChange);
    }

    /// <summary>
    /// TryGetValue writes 0 to the out value on a miss, so the explicit reset to 1 is what keeps an
    /// absent key from zeroing revenue; the other getters below rely on the same step.
    /// </summary>
    public float BusinessRevenueModifier(BusinessMeta _meta) {
        float revModifier = 1;
        if(!businessRevModifier.TryGetValue(_meta, out revModifier)) {
            revModifier = 1;
        }
        return revModifier;
    }
    public float BusinessSpeedModifier(BusinessMeta _meta) {
        float speedModifier = 1;
        if (!businessSpeedModifier.TryGetValue(_meta, out speedModifier)) {
            speedModifier = 1;
        }
        return speedModifier;
    }
    /// <summary>
    /// Unlocks stack. Example: an existing revenue factor of 2 with revenueMultiplier 3 becomes 6,
    /// and a speed factor of 1 with timeMultiplier 2 becomes 0.5.
    /// </summary>
    public void ApplyBusinessUnlock(BusinessMeta _businessMeta, Unlock _unlock) {
        float revModifier = 1;
        if(!businessRevModifier.TryGetValue(_businessMeta, out revModifier)){
            revModifier = 1;
        }
        revModifier = revModifier * _unlock.revenueMultiplier;
        businessRevModifier[_businessMeta] = revModifier;

        float speedModifier = 1;
        if (!businessSpeedModifier.TryGetValue(_businessMeta, out speedModifier)) {
            speedModifier = 1;
        }
        speedModifier = speedModifier / _unlock.timeMultiplier;
        businessSpeedModifier[_businessMeta] = speedModifier;

        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    public float RegionRevenueModifier(RegionMeta _meta) {
        float revModifier = 1;
        if (!regionRevModifier.TryGetValue(_meta, out revModifier)) {
            revModifier = 1;
        }
        return revModifier;
    }
    public float RegionSpeedModifier(RegionMeta _meta) {
        float speedModifier = 1;
        if (!regionSpeedModifier.TryGetValue(_meta, out speedModifier)) {
            speedModifier = 1;
        }
        return speedModifier;
    }
    /// <summary>
    /// Same stacking as ApplyBusinessUnlock, keyed by region.
    /// </summary>
    public void ApplyRegionUnlock(RegionMeta _regionMeta, Unlock _unlock) {
        float revModifier = 1;
        if (!regionRevModifier.TryGetValue(_regionMeta, out revModifier)) {
            revModifier = 1;
        }
        revModifier = revModifier * _unlock.revenueMultiplier;
        regionRevModifier[_regionMeta] = revModifier;

        float speedModifier = 1;
        if (!regionSpeedModifier.TryGetValue(_regionMeta, out speedModifier)) {
            speedModifier = 1;
        }
        speedModifier = speedModifier / _unlock.timeMultiplier;
        regionSpeedModifier[_regionMeta] = speedModifier;

        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    /// <summary>
    /// Compares with RegionMeta.Equals against the six regions in order and returns null when none
    /// match, so callers such as BuyRegion need a meta that belongs to one of them.
    /// </summary>
    public Region GetRegion(RegionMeta _meta) {
        if(region1.GetRegionMeta().Equals(_meta)) {
            return region1;
        }
        if (region2.GetRegionMeta().Equals(_meta)) {
            return region2;
        }
        if (region3.GetRegionMeta().Equals(_meta)) {
            return region3;
        }
        if (region4.GetRegionMeta().Equals(_meta)) {
            return region4;
        }
        if (region5.GetRegionMeta().Equals(_meta)) {
            return region5;
        }
        if (region6.GetRegionMeta().Equals(_meta)) {
            return region6;
        }
        return null;
    }
    public RegionMeta GetActiveRegionMeta() {
        return activeRegion;
    }

    public void SetRegion(Region region) {
        activeRegion = region.GetRegionMeta();
        ui.playWindow.SetRegion(region);
        ui.playWindow.necromanyAreaUI.SetRegion(activeRegion);
    }

    /// <summary>
    /// Does nothing when the player cannot afford CostToOwn. Otherwise the money is taken before
    /// the region is marked owned and announces PURCHASED.
    /// </summary>
    public void BuyRegion(RegionMeta regionMeta) {
        Region regionToBuy = GetRegion(regionMeta);
        if (HasEnoughMoney(regionToBuy.CostToOwn)) {
            LoseMoney(regionToBuy.CostToOwn);
            regionToBuy.SetOwned(true);
            regionToBuy.BroadCast(Region.RegionMessage.PURCHASED);
            audioManager.PlaySound(SoundType.PROPERTY_BUY);
        }
    }

    /// <summary>
    /// With sync set, the save goes through the throttled path, so inside the cooldown it is
    /// skipped and the gems are written by a later save. Lifetime gems only grow; LoseSoulGem
    /// leaves them unchanged.
    /// </summary>
    public void AddSoulGem(int _amount, bool sync = false) {
        moneyData.soulGems += _amount;
        moneyData.lifetimeSoulGems += _amount;
        if(sync) {
            SaveLocalAndOnlineSections();
        }
        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.SoulGemChange);
    }

    public void LoseSoulGem(int _amount, bool sync = false) {
        moneyData.soulGems -= _amount;
        if(sync) {
            SaveLocalAndOnlineSections();
        }
        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.SoulGemChange);
    }

    public bool HasEnoughSoulGems(int _amount) {
        if(moneyData.soulGems >= _amount) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Awards a fixed single gem and asks for a throttled save.
    /// </summary>
    public int AwardEnemyDestroySoulGem() {
        int amt = 1;
        AddSoulGem(amt, true);
        return amt;
    }

    /// <summary>
    /// The reward grows sub-linearly with money earned before this session (power 0.66) and during
    /// it (power 0.75), rises with the share earned this session, and scales with necromancy level
    /// to the power 0.66. It then gets a floor of 5 and ±10% noise. Example: lifetime and session
    /// both at 1e6, level 1: (0 + 31623) × 0.07 × 2 × 1 ≈ 4427. At level 0 the product is 0 and the
    /// floor gives 5.
    /// </summary>
    public NumberDetails AwardEnemyDestroyMoney() {
        double denom = (
            (Math.Pow((moneyData.lifetimeMoneyGained - moneyData.sessionMoneyGained), 0.66) + 
            Math.Pow(moneyData.sessionMoneyGained, 0.75)) * 
            0.07d) *
            (1d + (moneyData.sessionMoneyGained / (moneyData.lifetimeMoneyGained))) * 
            Math.Pow(necromancyData.necromancyLevel,0.66);
        if (denom < 5) {
            denom = 5;
        }

        denom = denom * UnityEngine.Random.Range(0.9f, 1.1f);

        AddMoney(denom);

        return UtilityTools.MoneyTools.GetNumberDetails(denom);
    }

    /// <summary>
    /// Local-only saves are forced, so they ignore the throttle and also leave its timer untouched.
    /// </summary>
    private bool SaveLocalOnly() {
        return SaveLocalAndOnlineSections(true, true);
    }
    private void SaveAll(Action onSuccess, Action onFailure) {
        SaveAll(onSuccess, onFailure, false);
    }
    /// <summary>
    /// The callbacks run synchronously on the bool result, and a save skipped by the throttle
    /// counts as success.
    /// </summary>
    private void SaveAll(Action onSuccess, Action onFailure, bool forceSave) {
        bool saveSuccess = SaveLocalAndOnlineSections(forceSave);
        if (saveSuccess) {
            onSuccess.Invoke();
        } else {
            onFailure.Invoke();
        }
    }
    
    public bool SaveLocalAndOnlineSections() {
        return SaveLocalAndOnlineSections(false);
    }
    /// <summary>
    /// Stamps lastTimeOnline, which passOfflineTime later measures from, and captures the summon
    /// cooldown from the UI. Overseers and minion upgrades are read from the UI windows. The
    /// local-only path returns SaveDataManager's result; the combined path ignores any result of
    /// SaveDataManager.Save, returns true and starts the 60-second throttle.
    /// </summary>
    public bool SaveLocalAndOnlineSections(bool forceSave = false, bool localSaveOnly = false) {
        if(!forceSave && savedRecentlyTimer > 0) {
            //Don't save if haven't waited enough time!
            return true;
        }
        gameData.lastTimeOnline = DateTime.Now;
        necromancyData.storedCurrentTime = ui.playWindow.summonUIElement.CurrentTime;
        SaveData playerData = new SaveData(
            region1.GetSaveData(), region2.GetSaveData(), region3.GetSaveData(), region4.GetSaveData(), region5.GetSaveData(), region6.GetSaveData(), 
            adBoostData, alchemyData, gameData, minionData, moneyData, necromancyData, storeData, tutorialManager.GetSaveData(), 
            ui.overseerWindow.GetOverseers(), ui.minionsWindow.GetMinionUpgrades()
        );
        
        if(localSaveOnly) {
            Debug.Log("Saving data local only...");
            return SaveDataManager.SaveLocalOnly(playerData);
        } else {
            Debug.Log("Saving data local and online...");
            SaveDataManager.Save(playerData);
            savedRecentlyTimer = MIN_TIME_BETWEEN_SAVES_SECONDS;
            return true;
        }        
    }

    /// <summary>
    /// Shows the exit screen, saves through the throttled path, and quits whether the save ran, was
    /// skipped or failed.
    /// </summary>
    public void SaveAndClose() {
        ui.saveExitScreen.ShowScreen();
        SaveAll(SaveAndCloseSuccess, SaveAndCloseFailure);
    }

    private void SaveAndCloseSuccess() {
        Application.Quit();
    }

    private void SaveAndCloseFailure() {
        Debug.LogError("GameManager.SaveAndClose() Save Failed");
        Application.Quit();
    }

    /// <summary>
    /// Forced, so the throttle cannot skip the final save; nothing is saved when initialization
    /// never ran.
    /// </summary>
    void OnApplicationQuit() {
        if (Instance != null) {
            SaveAll(ApplicationQuitSaveSuccess, ApplicationQuitSaveFailure, forceSave:true);
            
        } else {
            return;
        }
    }

    private void ApplicationQuitSaveSuccess() {
        Debug.Log("OnApplicationQuit.Saved");
    }

    private void ApplicationQuitSaveFailure() {
        Debug.Log("OnApplicationQuit.Save failed");
    }

    /// <summary>
    /// On pause, stamps the time and saves locally, with force. On resume, the game is paused while
    /// the gap is credited, and gaps over 180 seconds show the offline summary and save.
    /// moneyEarnedOffline is zeroed first so the summary covers only this gap.
    /// </summary>
    private void OnApplicationPause(bool paused){
        if(paused) {
            if (Instance != null && gameData != null) {
                gameData.lastTimeOnline = System.DateTime.Now;
                bool saveSuccess = SaveLocalOnly();
                if (saveSuccess) {
                    Debug.Log("OnApplicationPause.Saved");
                } else {
                    Debug.Log("OnApplicationPause.Save failed");
                }
            }
        } else {
            if (Instance != null && gameData != null) {
                PauseGame();
                moneyEarnedOffline = 0;
                TimeSpan t = UtilityTools.TimeTools.TimeSpentOffline(gameData.lastTimeOnline);
                passOfflineTime(t);
                if (t.TotalSeconds > 180f) {
                    ui.offlineWindow.ShowStartUpScreen();
                    SaveAll(HandlePauseSaveSuccess, HandlePauseSaveFailure);
                }
                UnpauseGame();
            }
        }
    }
    

    private void HandlePauseSaveSuccess() {
    }
    private void HandlePauseSaveFailure() {
    }

    /// <summary>
    /// Claimable minions come from two square-root curves of session money for minions, with
    /// negative amounts counted as 0. The first curve is clamped at 10; the second has no cap.
    /// Example: 1.8e12 gives 300 × √1 = 300, clamped to 10, plus 300 × √0.018 ≈ 40.2, about 50.2 in
    /// all.
    /// </summary>
    public void UpdateToclaimMinionData() {
        double fromLifetime = Mathf.Clamp((float)(300d * Math.Sqrt((minionData.sessionmoneyforminions > 0 ? minionData.sessionmoneyforminions : 0) / (1.8d * Math.Pow(10, 12)))), 0f, 10);
        minionData.toClaimMinions = fromLifetime + 300d * Math.Sqrt((minionData.sessionmoneyforminions > 0 ? minionData.sessionmoneyforminions : 0) / (Math.Pow(10, 14)));
        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.ToClaimMinionChange);
    }

    /// <summary>
    /// Each MoneyChange subtracts the current frame's deltaTime, so several money changes in one
    /// frame each shorten the countdown. When it drops below zero it resets to one second and
    /// recomputes.
    /// </summary>
    private void UpdateToclaimMinionDataDelayed() {
        lastMinionSync -= Time.deltaTime;
        if(lastMinionSync < 0) {
            lastMinionSync = 1f;
            UpdateToclaimMinionData();
        }

    } 

    public bool HasEnoughMinions(double _minions) {
        if (minionData.availableMinions >= _minions) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Additions also grow lifetimeminions, which LoseAvailableMinions does not reduce.
    /// </summary>
    public void AddAvailableMinions(double _minions) {
        minionData.availableMinions += _minions;
        minionData.lifetimeminions += _minions;
        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AvailableMinionChange);
    }

    public void LoseAvailableMinions(double _minions) {
        minionData.availableMinions -= _minions;
        Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AvailableMinionChange);
    }

    /// <summary>
    /// The bonus grows linearly with both necromancy level and available minions. Example: with
    /// BonusPctPerNecromancyLevel b, level 3 and 10 minions give 1 + 0.3b. It is subscribed to both
    /// change messages, so it follows either value.
    /// </summary>
    public void UpdateAvialableMinionModifiers() {
        availableMinionRevModifier = (1d + (MinionScreen.BonusPctPerNecromancyLevel * necromancyData.necromancyLevel / 100d * minionData.availableMinions));
    }

    /// <summary>
    /// Applies one upgrade the same way SetupAndInitialize folds in saved ones.
    /// </summary>
    public void ApplyMinionUpgrade(MinionUpgrade info) {
        minionUpgradeRevModifier *= info.RevenueModifier;
        minionUpgradeSpeedModifier /= info.SpeedModifier;
    }

    /// <summary>
    /// Resets the run: regions and their windows return to the start and region1 becomes active.
    /// The claimable minions are captured before money is reset, because the recompute below drops
    /// them to almost zero once sessionmoneyforminions is 1. Every multiplier built from overseers,
    /// unlocks and minion upgrades returns to 1. The reset count and analytics event follow, then a
    /// forced save.
    /// </summary>
    public void ResetClaimMinions() {
        region1.Reset();
        region1.SetOwned(false);
        region2.Reset();
        region3.Reset();
        region4.Reset();
        region5.Reset();
        region6.Reset();
        ui.overseerWindow.OnMinionReset();
        ui.minionsWindow.OnMinionReset();
        ui.playWindow.OnMinionReset();
        ui.travelScreen.OnMinionReset();
        SetRegion(region1);
        
        double toGiveMinions = minionData.toClaimMinions;

        //Don't go to 0 or crazy high sums will get lost in floating fuzziness
        moneyData.money = 1;
        moneyData.sessionMoneyGained = 1;
        minionData.sessionmoneyforminions = 1;
        AddAvailableMinions(toGiveMinions);
        minionData.sessionminions = 0;

        minionUpgradeRevModifier = 1;
        minionUpgradeSpeedModifier = 1;

        overseerRevModifier = new Dictionary<BusinessMeta, float>();
        regionRevModifier = new Dictionary<RegionMeta, float>();
        regionSpeedModifier = new Dictionary<RegionMeta, float>();
        businessRevModifier = new Dictionary<BusinessMeta, float>();
        businessSpeedModifier = new Dictionary<BusinessMeta, float>();

        UpdateToclaimMinionData();
        // Broadcasting again with zero refreshes listeners of the available minion count,
        // including the available-minion modifier.
        AddAvailableMinions(0);
        Instance.ui.playWindow.ResetBuyMultiplier();

        MessagingManager.BroadCast(MessagingManager.MessageType.MoneyChange);
        audioManager.PlaySound(SoundType.BUSINESS_MAX_LEVELUP);

        // Incremented before the analytics event, so the event reports the new total.
        gameData.numberOfGameResets++;

        string eventName = "GameReset";
        var resetParameters = new Dictionary<string, object>() {
            { "TotalGameResets", gameData.numberOfGameResets },
            { "LifetimeMoney", moneyData.lifetimeMoneyGained },
            { "LifetimeMinions",minionData.lifetimeminions},
            { "LifetimeAlchemyDeliveriesOpened",alchemyData.lifetimeDeliveriesOpened }
        };

        Analytics.CustomEvent(eventName, resetParameters);

        SaveAll(HandleResetSaveSuccess, HandleResetSaveFailure, forceSave: true);
    }

    private void HandleResetSaveSuccess() {
    }
    private void HandleResetSaveFailure() {
    }



    /// <summary>
    /// Integer division: any remainder of BaseLevelXP / 5 is dropped.
    /// </summary>
    public void CastSummonSpell() {
        GainNecromancyXP(UtilityTools.NecromancyTools.BaseLevelXP / 5);
    }

    /// <summary>
    /// At most one level-up per call. The surplus carries over, and if it still exceeds the new
    /// threshold it stays above it until the next XP gain. Example: needing 100 with 90 stored, a
    /// gain of 150 leaves 140 and raises the level once.
    /// </summary>
    public void GainNecromancyXP(int xpAmount) {
        necromancyData.currentXpTowardNextLevel += xpAmount;

        necromancyData.totalXp += xpAmount;
        if (necromancyData.currentXpTowardNextLevel >= necromancyData.nextLevelXp) {
            necromancyData.currentXpTowardNextLevel = (necromancyData.currentXpTowardNextLevel - necromancyData.nextLevelXp);
            ChangeNecromancyLevel(necromancyData.necromancyLevel + 1, true);
        }
        MessagingManager.BroadCast(MessagingManager.MessageType.NecromancyXpChange);
    }

    /// <summary>
    /// Sets the level directly, recomputes the XP needed for the next one, and notifies both level
    /// and global-modifier listeners.
    /// </summary>
    public void ChangeNecromancyLevel(int newLevel, bool playParticle) {
        necromancyData.necromancyLevel = newLevel;
        necromancyData.nextLevelXp = UtilityTools.NecromancyTools.CalculateXpToLevel(necromancyData.necromancyLevel);
        if(playParticle) {
            ParticleAt(3, ui.playWindow.necromanyLevelText.transform.position);
        }
        MessagingManager.BroadCast(MessagingManager.MessageType.NecromancyLevelChange);
        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    /// <summary>
    /// Enemy XP is the current level plus a twelfth of BaseLevelXP, scaled by the necromancy potion
    /// factor (1 or 1.5), then truncated toward zero.
    /// </summary>
    public void GainEnemyXp() {
        int xpAmount = (int) ((necromancyData.necromancyLevel + (UtilityTools.NecromancyTools.BaseLevelXP / 12d)) * alchemyNecromancyXPModifier);
        GainNecromancyXP(xpAmount);
    }

    /// <summary>
    /// Adds exactly the current threshold, so any XP already stored carries over as surplus.
    /// </summary>
    public void GainFullNecromancyLevel() {
        GainNecromancyXP(necromancyData.nextLevelXp);
    }

    /// <summary>
    /// Boost time and its per-second broadcast countdown only advance while time remains. Reaching
    /// zero clamps the time, sends AdBoostOutOfTime, which ResyncAdBoostMultiplier handles, and
    /// sends a final update. The daily-limit check runs regardless. Example: with a 0.016 s frame
    /// and the check counter at 0, the check runs and the counter becomes 59.984.
    /// </summary>
    void passAdBoostTime(float deltaTime) {
        if (adBoostData.timeLeft > 0) {
            adBoostData.timeLeft -= deltaTime;
            adLastSecondUpdate -= deltaTime;
            if (adBoostData.timeLeft <= 0) {
                adBoostData.timeLeft = 0;
                MessagingManager.BroadCast(MessagingManager.MessageType.AdBoostOutOfTime);
                MessagingManager.BroadCast(MessagingManager.MessageType.AdBoostUpdate);
            } else if (adLastSecondUpdate <= 0) {
                // Adding the negative remainder keeps the ticks on whole seconds: a frame that
                // overshoots by 0.1 s leaves 0.9 s until the next tick.
                adLastSecondUpdate = 1 + adLastSecondUpdate;
                MessagingManager.BroadCast(MessagingManager.MessageType.AdBoostUpdate);
            }
        }
        if(adLastResetCheck <= 0) {
            CheckSyncAdsReset();
            adLastResetCheck += 60 - (deltaTime);
        } else{
            adLastResetCheck -= deltaTime;
        }
    }

    /// <summary>
    /// The daily count stops at 0, but boost time is granted either way.
    /// </summary>
    public void GainAdWatched() {
        adBoostData.adsLeftToday--;
        if(adBoostData.adsLeftToday < 0) {
            adBoostData.adsLeftToday = 0;
        }
        adBoostData.timeLeft += AdBoostData.AD_BOOST_PER_WATCH_SECONDS;
        MessagingManager.BroadCast(MessagingManager.MessageType.AdBoostUpdate);
        MessagingManager.BroadCast(MessagingManager.MessageType.AdWatchesChange);
    }

    /// <summary>
    /// While boost time remains and the multiplier is below the shop ad factor plus 2, it is set to
    /// that sum, or to 2 when the shop factor is 1. Once time runs out it returns to 1. Each branch
    /// broadcasts when it sets the value. Example: with no ad boosts owned, the multiplier becomes
    /// 2.
    /// </summary>
    public void ResyncAdBoostMultiplier() {
        if(currAdRevModifier < (ShopAdBoostRevModifier + 2) && adBoostData.timeLeft > 0) {
            currAdRevModifier = (ShopAdBoostRevModifier != 1 ? ShopAdBoostRevModifier + 2 : 2);
            MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);

        } else if(currAdRevModifier != 1 && adBoostData.timeLeft <= 0) {
            currAdRevModifier = 1;
            MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
        }
    }

    /// <summary>
    /// Refills the daily ads when today's day-of-year is later than that of the stored reset, or
    /// the current year is later.
    /// </summary>
    public void CheckSyncAdsReset() {
        DateTime now = DateTime.Now;
        if (now.DayOfYear > adBoostData.lastAdPlaysReset.DayOfYear || DateTime.Now.Year > adBoostData.lastAdPlaysReset.Year) {
            adBoostData.adsLeftToday = AdBoostData.AD_LIMIT_PER_DAY;
            adBoostData.lastAdPlaysReset = DateTime.Now;
            MessagingManager.BroadCast(MessagingManager.MessageType.AdWatchesChange);
        }
    }

    /// <summary>
    /// Offline money has diminishing returns: each successive day counts half as much as the one
    /// before, while regions, the ad boost and alchemy get the full gap. Example: 1.5 days (129600
    /// s) credits 86400 + 43200 × 0.5 = 108000 s of income. A negative gap credits nothing and
    /// stamps lastTimeOnline again.
    /// </summary>
    void passOfflineTime(TimeSpan t) {
        float secondsDiff = (float)t.TotalSeconds;
        if (secondsDiff < 0) {
            //Must have changed the clock to decrease the time since last online after saving!
            secondsDiff = 0;
            gameData.lastTimeOnline = System.DateTime.Now;
            return;
        }

        //We want pretty significant diminishing returns over time
        float totalSecondsOffline = 0;
        int days;
        // Ceil includes a final partial day, and the clamp limits each day's slice to the range 0
        // to 86400 seconds.
        for(days = 0; days < Mathf.Ceil(secondsDiff / 86400); days++) {
            float clamped = Mathf.Clamp(secondsDiff - (days * 86400), 0, 86400);
            totalSecondsOffline += clamped * Mathf.Pow(0.5f, days);            
        }

        double moneyGained = calculateMoneyForTime(totalSecondsOffline);

        int oldAlchemyAmount = alchemyData.supplyAmount;

        region1.passOfflineTime(secondsDiff);
        region2.passOfflineTime(secondsDiff);
        region3.passOfflineTime(secondsDiff);
        region4.passOfflineTime(secondsDiff);
        region5.passOfflineTime(secondsDiff);
        region6.passOfflineTime(secondsDiff);

        AddToEarnedOffline(moneyGained);
        AddMoney(moneyGained);

        passAdBoostTime(secondsDiff);
        ResyncAdBoostMultiplier();

        passAlchemyDeliveryTime(secondsDiff);
        int newAlchemyAmount = alchemyData.supplyAmount;
        // AddAlchemySupply caps at MaxStorage, so this counts only the deliveries actually kept,
        // not all that came due.
        alchemyDeliveriesOffline = newAlchemyAmount - oldAlchemyAmount;
        gameData.totalTimePlayedInactive += secondsDiff;
    }

    /// <summary>
    /// Sums the projected income of each region for a span of seconds; used both for offline credit
    /// and by the instant profit potion.
    /// </summary>
    double calculateMoneyForTime(float time) {
        double moneyGained = 0;
        moneyGained += region1.calculateMoneyForTime(time);
        moneyGained += region2.calculateMoneyForTime(time);
        moneyGained += region3.calculateMoneyForTime(time);
        moneyGained += region4.calculateMoneyForTime(time);
        moneyGained += region5.calculateMoneyForTime(time);
        moneyGained += region6.calculateMoneyForTime(time);
        return moneyGained;
    }

    /// <summary>
    /// TimeForDelivery must be positive, or the loop below never ends. Example: a timer at 0.5T
    /// with 3.5T passed drops to -3T; the loop adds T four times, reaching T, and grants four
    /// supplies, subject to the MaxStorage cap.
    /// </summary>
    public void passAlchemyDeliveryTime(float deltaTime) {
        alchemyData.timeLeftForNextDelivery -= deltaTime;
        alchemyLastSecondUpdate -= deltaTime;
        
        if (alchemyData.timeLeftForNextDelivery <= 0) {
            while(alchemyData.timeLeftForNextDelivery <= 0) {
                alchemyData.timeLeftForNextDelivery = alchemyData.timeLeftForNextDelivery + TimeForDelivery;
                AddAlchemySupply(1);
            }
            
        }
        if (alchemyLastSecondUpdate <= 0) {
            alchemyLastSecondUpdate = 1 + alchemyLastSecondUpdate;
            MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyTimerChange);
        }

    }

    /// <summary>
    /// Only the three timed boosts count down; the instant potions' time fields are never touched
    /// here. When a timer reaches zero it is clamped, its modifier returns to 1 and listeners are
    /// told.
    /// </summary>
    public void passAlchemyPotionTime(float deltaTime) {

        alchemyPotionLastSecondUpdate -= deltaTime;
        if(PotionTimeLeft(AlchemyPotionIdentifier.PROFIT_BOOST) > 0 ) {
            AddPotionTimeLeft(AlchemyPotionIdentifier.PROFIT_BOOST, -deltaTime);
            if (PotionTimeLeft(AlchemyPotionIdentifier.PROFIT_BOOST) <= 0) {
                SetPotionTimeLeft(AlchemyPotionIdentifier.PROFIT_BOOST, 0);
                alchemyRevModifier = 1;
                MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
            }
        }

        if (PotionTimeLeft(AlchemyPotionIdentifier.SPEED_BOOST) > 0) {
            AddPotionTimeLeft(AlchemyPotionIdentifier.SPEED_BOOST, -deltaTime);
            if (PotionTimeLeft(AlchemyPotionIdentifier.SPEED_BOOST) <= 0) {
                SetPotionTimeLeft(AlchemyPotionIdentifier.SPEED_BOOST, 0);
                alchemySpeedModifier = 1;
                MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
            }
        }

        if (PotionTimeLeft(AlchemyPotionIdentifier.NECROMANCY_BOOST) > 0) {
            AddPotionTimeLeft(AlchemyPotionIdentifier.NECROMANCY_BOOST, -deltaTime);
            if (PotionTimeLeft(AlchemyPotionIdentifier.NECROMANCY_BOOST) <= 0) {
                SetPotionTimeLeft(AlchemyPotionIdentifier.NECROMANCY_BOOST, 0);
                alchemyNecromancyXPModifier = 1;
                MessagingManager.BroadCast(MessagingManager.MessageType.NecromancyModifierChange);
            }
        }

        if (alchemyPotionLastSecondUpdate <= 0) {
            alchemyPotionLastSecondUpdate = 1 + alchemyPotionLastSecondUpdate;
            MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionTimerChange);
        }
    }

    /// <summary>
    /// Consumes one potion and adds its duration to any time already left, so using a second one
    /// while active extends the boost.
    /// </summary>
    bool UsePotion(AlchemyPotionIdentifier id, float time) {
        if(PotionCount(id) > 0) {
            AddPotionCount(id, -1);
            AddPotionTimeLeft(id, time);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Profit potion: 4x revenue for 300 seconds. The save goes through the throttled path.
    /// </summary>
    public void UseAlchemyProfitPotion() {
        if(UsePotion(AlchemyPotionIdentifier.PROFIT_BOOST, 300f)) {
            alchemyRevModifier = 4.00d;
            MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
            Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionProfitUsed);
            SaveLocalAndOnlineSections();
        }
    }

    /// <summary>
    /// Speed potion: factor 0.25 for 300 seconds, using the divided form of the other speed
    /// modifiers here.
    /// </summary>
    public void UseAlchemySpeedPotion() {
        if (UsePotion(AlchemyPotionIdentifier.SPEED_BOOST, 300f)) {
            alchemySpeedModifier = 0.25d;
            MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
            Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionSpeedUsed);
            SaveLocalAndOnlineSections();
        }
    }

    /// <summary>
    /// Necromancy potion: 1.5x enemy XP for 1800 seconds.
    /// </summary>
    public void UseAlchemyNecroPotion() {
        if (UsePotion(AlchemyPotionIdentifier.NECROMANCY_BOOST, 1800f)) {
            alchemyNecromancyXPModifier = 1.5d;
            MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
            Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionNecromancyUsed);
            SaveLocalAndOnlineSections();
        }
    }

    /// <summary>
    /// Claims the current claimable minions without resetting regions or money. Unlike
    /// ResetClaimMinions, it sets session money for minions to 0, so claimable minions start again
    /// from zero.
    /// </summary>
    public void UseInstantMinionPotion() {
        int amount = PotionCount(AlchemyPotionIdentifier.INSTANT_MINION);
        if(amount > 0) {
            AddPotionCount(AlchemyPotionIdentifier.INSTANT_MINION, -1);
            var toGiveMinions = minionData.toClaimMinions;

            minionData.sessionmoneyforminions = 0;

            AddAvailableMinions(toGiveMinions);
            minionData.sessionminions = 0;
            UpdateToclaimMinionData();
            AddAvailableMinions(0);
            MessagingManager.BroadCast(MessagingManager.MessageType.MoneyChange);
            Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionInstantMinionChange);
            SaveLocalAndOnlineSections();
        }
    }

    /// <summary>
    /// Credits one full day of projected income with no diminishing. AddMoney already broadcasts
    /// MoneyChange, so listeners receive it twice.
    /// </summary>
    public void UseInstantProfitPotion() {
        int amount = PotionCount(AlchemyPotionIdentifier.INSTANT_PROFITS);
        if (amount > 0) {
            AddPotionCount(AlchemyPotionIdentifier.INSTANT_PROFITS, -1);
            float secondsDiff = 86400f; //1 day in seconds
            var moneyGained = calculateMoneyForTime(secondsDiff);
            AddMoney(moneyGained);
            MessagingManager.BroadCast(MessagingManager.MessageType.MoneyChange);
            Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionInstantProfitChange);
            SaveLocalAndOnlineSections();
        }
    }

    /// <summary>
    /// Rebuilds the three modifiers from the saved timers alone, using the same values the Use
    /// methods set.
    /// </summary>
    public void ResyncPotionModifiers() {
        if (PotionTimeLeft(AlchemyPotionIdentifier.PROFIT_BOOST) > 0) {
            alchemyRevModifier = 4.00d;
        } else {
            alchemyRevModifier = 1;
        }

        if (PotionTimeLeft(AlchemyPotionIdentifier.SPEED_BOOST) > 0) {
            alchemySpeedModifier = 0.25d;
        } else {
            alchemySpeedModifier = 1;
        }

        if (PotionTimeLeft(AlchemyPotionIdentifier.NECROMANCY_BOOST) > 0) {
            alchemyNecromancyXPModifier = 1.5d;
        } else {
            alchemyNecromancyXPModifier = 1;
        }

        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
        MessagingManager.BroadCast(MessagingManager.MessageType.NecromancyModifierChange);
    }


    /// <summary>
    /// Caps at MaxStorage; no lower bound is applied.
    /// </summary>
    public void AddAlchemySupply(int _toAdd) {

        alchemyData.supplyAmount += _toAdd;
        if (alchemyData.supplyAmount > MaxStorage) {
            alchemyData.supplyAmount = MaxStorage;
        }
        MessagingManager.BroadCast(MessagingManager.MessageType.AlchemySupplyChange);

    }

    /// <summary>
    /// Opening a delivery spends one supply, counts it, stores the next recipe and its ingredients,
    /// and closes all three chests before granting the reward. nextIngredients must be no longer
    /// than activeChestIngredient. Soul gem rewards round amountGain and ask for a save.
    /// </summary>
    public void DataGainAlchemyReward(AlchemyScreen.AlchemyRewardIdentifier identifier, double amountGain,  AlchemyScreen.AlchemyRewardIdentifier nextRecipe, AlchemyRecipe[] nextIngredients) {
        AddAlchemySupply(-1);
        alchemyData.lifetimeDeliveriesOpened = alchemyData.lifetimeDeliveriesOpened + 1;
        for (int i = 0; i < nextIngredients.Length; i++) {
            alchemyData.activeChestIngredient[i] = nextIngredients[i].RewardIdentifier;
        }
        alchemyData.activeRecipe = nextRecipe;
        alchemyData.chestOpen = new bool[3];

        switch(identifier) {
            case AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_1:
                AddSoulGem((int)Math.Round(amountGain), true);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_2:
                AddSoulGem((int)Math.Round(amountGain), true);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_3:
                AddSoulGem((int)Math.Round(amountGain), true);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.PROFIT_POTION:
                AddPotionCount(AlchemyPotionIdentifier.PROFIT_BOOST, 1);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.SPEED_POTION:
                AddPotionCount(AlchemyPotionIdentifier.SPEED_BOOST, 1);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.NECRO_POTION:
                AddPotionCount(AlchemyPotionIdentifier.NECROMANCY_BOOST, 1);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.INSTA_PROFITS_POTION:
                AddPotionCount(AlchemyPotionIdentifier.INSTANT_PROFITS, 1);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.INSTA_MINIONS_POTION:
                AddPotionCount(AlchemyPotionIdentifier.INSTANT_MINION, 1);
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.SNAKE_OIL:
                // Snake oil money skips the normal minion tally and adds amountGain to the power
                // 0.88 instead. Example: 1e6 adds about 190546.
                AddMoney(amountGain, false);
                minionData.sessionmoneyforminions += System.Math.Pow(amountGain, 0.88);
                break;
            default:
                Debug.LogError("Tried to GameManager.GainAlchemyAward() for an unknown identifier");
                break;
        }
    }

    /// <summary>
    /// Floor of one million; above it the gain grows as (0.07 × lifetime money) to the power 0.9.
    /// Example: lifetime money 1e9 gives 7e7^0.9 ≈ 1.15e7.
    /// </summary>
    public double CalculateSnakeOilMoneyGain() {
        return (Math.Max(1e+6, Math.Pow(moneyData.lifetimeMoneyGained * 0.07f, 0.9)));

    }

    public void GainAlchemyPotionInstantProfits(int count) {
        AddPotionCount(AlchemyPotionIdentifier.INSTANT_PROFITS, count);
        MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionInstantProfitChange);        
    }
    public void GainAlchemyPotionInstantMinions(int count) {
        AddPotionCount(AlchemyPotionIdentifier.INSTANT_MINION, count);
        MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyPotionInstantMinionChange);
    }

    public bool HasAvailablePotions(AlchemyPotionIdentifier id) {
        return PotionCount(id) > 0;
    }

    public void AddStoreProfitBoost(int _amount) {
        storeData.ProfitBoostsOwned += _amount;
        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    public void AddStoreSpeedBoost(int _amount) {
        storeData.SpeedBoostsOwned += _amount;
        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    public void AddStoreAdBoost(int _amount) {
        storeData.AdBoostsOwned += _amount;
        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    /// <summary>
    /// Sets rather than adds, so ownership is a 0/1 flag. It counts as one extra boost in both the
    /// shop revenue and shop speed modifiers.
    /// </summary>
    public void AddStarterBoost() {
        storeData.StarterBoostOwned = 1;
        MessagingManager.BroadCast(MessagingManager.MessageType.StarterBoostOwnedChange);
        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    
    public void AddAlchemyRoomUpgrade() {
        alchemyData.AlchemyRoomUpgradeOwned = 1;
        MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyTimerChange);
        MessagingManager.BroadCast(MessagingManager.MessageType.AlchemySupplyChange);
    }

    /// <summary>
    /// Maps each identifier to its own potion record. Unknown values read as 0 here, and the
    /// setters below ignore them.
    /// </summary>
    public int PotionCount(AlchemyPotionIdentifier id) {
        switch (id) {
            case AlchemyPotionIdentifier.PROFIT_BOOST: return alchemyData.profitBoostPotionData.potionCount;
            case AlchemyPotionIdentifier.SPEED_BOOST: return alchemyData.speedBoostPotionData.potionCount;
            case AlchemyPotionIdentifier.NECROMANCY_BOOST: return alchemyData.necromancyPotionData.potionCount;
            case AlchemyPotionIdentifier.INSTANT_MINION: return alchemyData.instantMinionPotionData.potionCount;
            case AlchemyPotionIdentifier.INSTANT_PROFITS: return alchemyData.instantProfitPotionData.potionCount;
            default: return 0;
        }
    }

    public void AddPotionCount(AlchemyPotionIdentifier id, int num) {
        switch (id) {
            case AlchemyPotionIdentifier.PROFIT_BOOST: alchemyData.profitBoostPotionData.potionCount += num; break;
            case AlchemyPotionIdentifier.SPEED_BOOST: alchemyData.speedBoostPotionData.potionCount += num; break;
            case AlchemyPotionIdentifier.NECROMANCY_BOOST: alchemyData.necromancyPotionData.potionCount += num; break;
            case AlchemyPotionIdentifier.INSTANT_MINION: alchemyData.instantMinionPotionData.potionCount += num; break;
            case AlchemyPotionIdentifier.INSTANT_PROFITS: alchemyData.instantProfitPotionData.potionCount += num; break;
        }
    }

    public float PotionTimeLeft(AlchemyPotionIdentifier id) {
        switch (id) {
            case AlchemyPotionIdentifier.PROFIT_BOOST: return alchemyData.profitBoostPotionData.potionTimeLeft;
            case AlchemyPotionIdentifier.SPEED_BOOST: return alchemyData.speedBoostPotionData.potionTimeLeft;
            case AlchemyPotionIdentifier.NECROMANCY_BOOST: return alchemyData.necromancyPotionData.potionTimeLeft;
            case AlchemyPotionIdentifier.INSTANT_MINION: return alchemyData.instantMinionPotionData.potionTimeLeft;
            case AlchemyPotionIdentifier.INSTANT_PROFITS: return alchemyData.instantProfitPotionData.potionTimeLeft;
            default: return 0f;
        }
    }

    public void AddPotionTimeLeft(AlchemyPotionIdentifier id, float deltaTime) {
        switch (id) {
            case AlchemyPotionIdentifier.PROFIT_BOOST: alchemyData.profitBoostPotionData.potionTimeLeft += deltaTime; break;
            case AlchemyPotionIdentifier.SPEED_BOOST: alchemyData.speedBoostPotionData.potionTimeLeft += deltaTime; break;
            case AlchemyPotionIdentifier.NECROMANCY_BOOST: alchemyData.necromancyPotionData.potionTimeLeft += deltaTime; break;
            case AlchemyPotionIdentifier.INSTANT_MINION: alchemyData.instantMinionPotionData.potionTimeLeft += deltaTime; break;
            case AlchemyPotionIdentifier.INSTANT_PROFITS: alchemyData.instantProfitPotionData.potionTimeLeft += deltaTime; break;
        }
    }

    public void SetPotionTimeLeft(AlchemyPotionIdentifier id, float time) {
        switch (id) {
            case AlchemyPotionIdentifier.PROFIT_BOOST: alchemyData.profitBoostPotionData.potionTimeLeft = time; break;
            case AlchemyPotionIdentifier.SPEED_BOOST: alchemyData.speedBoostPotionData.potionTimeLeft = time; break;
            case AlchemyPotionIdentifier.NECROMANCY_BOOST: alchemyData.necromancyPotionData.potionTimeLeft = time; break;
            case AlchemyPotionIdentifier.INSTANT_MINION: alchemyData.instantMinionPotionData.potionTimeLeft = time; break;
            case AlchemyPotionIdentifier.INSTANT_PROFITS: alchemyData.instantProfitPotionData.potionTimeLeft = time; break;
        }
    }

    /// <summary>
    /// Compares the normalized form, so a receipt matches its stored copy even when punctuation
    /// differs.
    /// </summary>
    public bool AlreadyHasReceipt(string receipt) {
        //If the receipt is blank (the case for names purchases), we can't use it to filter out old transactions
        if(receipt == null || receipt.Equals(string.Empty)) {
            return false;
        }
        return storeData.IAPReceipts.Contains(ParsedReceipt(receipt));
    }

    /// <summary>
    /// Stored normalized so that AlreadyHasReceipt comparisons line up.
    /// </summary>
    public void AddIAPReceipt(string receipt) {
        //If the receipt is blank (the case for names purchases), we can't use it to filter out old transactions
        if(receipt != null && !receipt.Equals(string.Empty)) {
            storeData.IAPReceipts.Add(ParsedReceipt(receipt));
        }
    }

    //Makes sure receipts look the same when saving them as when reading them from product.receipt
    private string ParsedReceipt(string originalReceipt) {
        // Keeps only ASCII letters, digits, spaces and underscores. Example: "a-b.c" becomes
        // "abc".
        return Regex.Replace(originalReceipt, "[^A-Za-z0-9 _]", string.Empty);
    }
    public double OverseerSpeedModifier(BusinessMeta _meta) {
        return 1;
    }
    public double OverseerRevenueModifier(BusinessMeta _meta) {
        float revModifier = 1;
        if (!overseerRevModifier.TryGetValue(_meta, out revModifier)) {
            revModifier = 1;
        }
        return revModifier;
    }

    /// <summary>
    /// Hiring stacks on the existing factor for the overseer's business, just as
    /// InitializeOverseerModifiers does for saved hires.
    /// </summary>
    public void ApplyOverseer(Overseer _overseer) {
        float revModifier = 1;
        if (!overseerRevModifier.TryGetValue(_overseer.appliesToBusiness, out revModifier)) {
            revModifier = 1;
        }
        revModifier = revModifier * _overseer.RevenueMultiplier;
        overseerRevModifier[_overseer.appliesToBusiness] = revModifier;
        MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
    }

    /// <summary>
    /// Shown at most once: the flag is set before a 30-second delayed call by method name, so
    /// renaming ShowUIScreenRate requires updating the string.
    /// </summary>
    public void ShowGameRateRequest() {
        if (gameData.numberOfGameResets >= RATING_REQUEST_RESET_COUNT && !gameData.requestForRatingShown) {
            gameData.requestForRatingShown = true;
            Invoke("ShowUIScreenRate", 30f);
        }
    }
    void ShowUIScreenRate() {
        ui.ShowRatingWindow();
    }
    /// <summary>
    /// iPhone builds use the Apple URL and every other platform the Android one; an empty URL does
    /// nothing.
    /// </summary>
    public void LaunchRateGame() {
        string rateGameUrl = Application.platform == RuntimePlatform.IPhonePlayer ? rateGameUrlApple : rateGameUrlAndroid;
        if (string.IsNullOrEmpty(rateGameUrl)) { return; }
        Application.OpenURL(rateGameUrl);
    }

    /// <summary>
    /// PROFIT_BOOST, SPEED_BOOST and NECROMANCY_BOOST are timed; INSTANT_MINION and INSTANT_PROFITS
    /// act once on use.
    /// </summary>
    public enum AlchemyPotionIdentifier {
        PROFIT_BOOST,
        SPEED_BOOST,
        NECROMANCY_BOOST,
        INSTANT_MINION,
        INSTANT_PROFITS
    }
    #region Gamedata get/set
    public DateTime LastTimeOnline { get { return gameData.lastTimeOnline; } }

    public double CurrentMoney { get { return moneyData.money; } }
    public double MoneyEarnedOffline { get { return moneyEarnedOffline; } }
    public double SessionMoneyGained { get { return moneyData.sessionMoneyGained; } }
    public double LifetimeMoneyGained { get { return moneyData.lifetimeMoneyGained; } }
    public double AllTimeMoneyGained { get { return moneyData.allTimeMoneyGained; } }
    public double CurrentSoulGems { get { return moneyData.soulGems; } }

    public int NecromancyLevel { get { return necromancyData.necromancyLevel; } }
    public int NecromancyCurrentXp { get { return necromancyData.currentXpTowardNextLevel; } }
    public int NecromancyXpToNextLevel { get { return necromancyData.nextLevelXp; } }
    public float NecromancyStoredCurrentTime { get { return necromancyData.storedCurrentTime; } }

    public double AvailableMinionRevModifier { get { return availableMinionRevModifier; } }
    public double ToClaimMinions { get { return minionData.toClaimMinions; } }
    public double AvailableMinions { get { return minionData.availableMinions; } }
    public int LifetimeNumberResets { get { return gameData.numberOfGameResets; } }

    public double MinionUpgradeRevModifier { get { return minionUpgradeRevModifier; } }
    public double MinionUpgradeSpeedModifier { get { return minionUpgradeSpeedModifier; } }

    public double LifetimeMinionsGained { get { return minionData.lifetimeminions; } }

    public double CurrAdRevModifier { get { return currAdRevModifier; } }
    public double AdBoostTimeRemaining { get { return adBoostData.timeLeft; } }
    public int AdBoostUsesRemaining { get { return adBoostData.adsLeftToday; } }

    public int AlchemyDeliveriesEarnedOffline { get { return alchemyDeliveriesOffline; } }
    public int AlchemySupplyAmount { get { return alchemyData.supplyAmount; } }
    public float AlchemyTimeToNextDelivery { get { return alchemyData.timeLeftForNextDelivery; } }
    public bool[] AlchemyChestIsOpen { get { return alchemyData.chestOpen; } }
    public AlchemyScreen.AlchemyRewardIdentifier[] ActiveChestIngredient { get { return alchemyData.activeChestIngredient; } }
    public AlchemyScreen.AlchemyRewardIdentifier ActiveRecipeReward { get { return alchemyData.activeRecipe; } }

    public int PotionProfitCount { get { return PotionCount(AlchemyPotionIdentifier.PROFIT_BOOST); } }
    public double PotionProfitTimeLeft { get { return PotionTimeLeft(AlchemyPotionIdentifier.PROFIT_BOOST); } }
    public double AlchemyRevModifier { get { return alchemyRevModifier; } }
    public double AlchemySpeedModifier { get { return alchemySpeedModifier; } }
    public int PotionSpeedCount { get { return PotionCount(AlchemyPotionIdentifier.SPEED_BOOST); } }
    public int PotionNecromancyBoostCount { get { return PotionCount(AlchemyPotionIdentifier.NECROMANCY_BOOST); } }
    public int PotionInstaMinionCount { get { return PotionCount(AlchemyPotionIdentifier.INSTANT_MINION); } }
    public int PotionInstaProfitCount { get { return PotionCount(AlchemyPotionIdentifier.INSTANT_PROFITS); } }

    public float TimeForDelivery { get { return alchemyData.TimeForDelivery; } }
    public int MaxStorage { get { return alchemyData.MaxStorage; } }
    public int LifetimeAlchemySuppliesOpened { get { return alchemyData.lifetimeDeliveriesOpened; } }
    public bool IsAlchemyRoomUpgradeOwned { get { return (alchemyData.AlchemyRoomUpgradeOwned != 0 ? true : false); } }


    /// <summary>
    /// Owned profit boosts plus the starter boost, times the per-owned multiplier; with none owned
    /// the factor is 1. Example: one boost plus the starter gives 2 ×
    /// PROFIT_BOOST_MULTIPLIER_PER_OWNED.
    /// </summary>
    public double ShopUpgradeRevModifier {
        get {
            return ((storeData.ProfitBoostsOwned + storeData.StarterBoostOwned) != 0 ? 
                ((storeData.ProfitBoostsOwned + storeData.StarterBoostOwned) * StoreData.PROFIT_BOOST_MULTIPLIER_PER_OWNED) 
                :
                1);
        }
    }
    /// <summary>
    /// Uses the reciprocal of the matching product, the same divided form as the other speed
    /// factors.
    /// </summary>
    public double ShopUpgradeSpeedModifier {
        get {
            return ((storeData.SpeedBoostsOwned + storeData.StarterBoostOwned) != 0 ? 
                1 / ((storeData.SpeedBoostsOwned + storeData.StarterBoostOwned) * StoreData.SPEED_BOOST_MULTIPLIER_PER_OWNED)
                :
                1);
        }
    }
    /// <summary>
    /// Owned ad boosts times the per-owned multiplier, or 1 when none are owned;
    /// ResyncAdBoostMultiplier adds 2 to it.
    /// </summary>
    public double ShopAdBoostRevModifier {
        get {
            return (
                (storeData.AdBoostsOwned != 0 ? (storeData.AdBoostsOwned * StoreData.AD_BOOST_MULTIPLIER_PER_OWNED) : 1)
            );
        }
    }
    public bool IsStarterBoostOwned { get { return (storeData.StarterBoostOwned != 0 ? true : false); } }
    #endregion

    /// <summary>
    /// Stored as 1 for on and 0 for off.
    /// </summary>
    public void SetPrefNotificationsOn(bool notificationsOn) {
        PlayerPrefs.SetInt(PLAYER_PREF_NOTIFICATIONS_ON, (notificationsOn == false ? 0 : 1));
        MessagingManager.BroadCast(MessagingManager.MessageType.PrefNotificationChange);
    }

    /// <summary>
    /// Defaults to on when unset; any stored value other than 1 reads as off.
    /// </summary>
    public bool GetPrefNotificationsOn() {
        return (PlayerPrefs.GetInt(PLAYER_PREF_NOTIFICATIONS_ON, 1) != 1 ? false : true);
    }

    private string PLAYER_PREF_NOTIFICATIONS_ON = "PREF_NOTIFICATIONS_ON";
}
