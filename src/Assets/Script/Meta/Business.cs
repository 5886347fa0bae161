/*
 * Models one investable business in a region. Its level, ownership and cycle timer live in a
 * BusinessData that GetSaveData hands out, while base numbers and unlock thresholds come from a
 * BusinessDefinition and most multipliers from GameManager. The constructor turns each base and
 * power pair into a value, reapplies every unlock the saved level has reached, and subscribes to
 * buy-multiplier changes so the cached multi-buy costs follow the UI. LevelUp only changes the
 * count, and unlocks reached are applied only when SyncUnlocks runs. GenerateIncome is fed frame
 * time and returns money earned; passTimeOffline and calculateMoneyForTime cover time away.
 */
using System;
using System.Collections.Generic;

/*
 * A Business Object is a single investment for one "Region" of the game
 * it is tailored to accept own information and provide information about itself
 */
public class Business
{
    // It's all kinda important lol
    private Region region;
    private BusinessData data;
    private BusinessMeta meta;
    private BusinessDefinition def;
    private RegionMeta regionMeta;

    /// <summary>
    /// Cached totals for buying the UI's current multiplier of levels, filled only by
    /// RecalculateMultiInvestOwnCost.
    /// </summary>
    private double currentBuyMultiplierInvestCost;
    private double currentBuyMultiplierOwnCost;

    private double startingRevenue;
    private double startingInvestCost;
    private double costsToOwn;

    /// <summary>
    /// Index into def.unlocks of the next unlock not yet applied; every entry before it has been
    /// passed to GameManager.ApplyBusinessUnlock.
    /// </summary>
    private int currentUnlockPos;

    // Animation Accumulator
    private float lastMoneyAwardSecond;
    private double tempMoneyHold;
    /// <summary>
    /// Pre-filled with a list for every BusinessMessage value, so Subscribe, Unsubscribe and
    /// BroadCast can index by any message without a missing-key error.
    /// </summary>
    private Dictionary<BusinessMessage, List<Action>> subscribers = new Dictionary<BusinessMessage, List<Action>>
        {
            { BusinessMessage.PURCHASE, new List<Action>() },
            { BusinessMessage.LEVEL_UP, new List<Action>() },
            { BusinessMessage.MODIFIER_CHANGE, new List<Action>() },
            { BusinessMessage.BUY_AMOUNT_CHANGE, new List<Action>() },
            { BusinessMessage.OWN_AMOUNT_CHANGE, new List<Action>() },
            { BusinessMessage.UNLOCK, new List<Action>() }
        };

    // Constructor
    public Business(BusinessDefinition _def, BusinessMeta _meta, BusinessData _data, RegionMeta _regionMeta)
    {
        def = _def;
        meta = _meta;
        regionMeta = _regionMeta;

        data = _data;
        // No saved data means a new business; Reset creates unowned, level-0 data.
        if (data == null)
        {
            Reset();
        }

        // Initialize Costs
        startingRevenue = def.startingRevenueBase * Math.Pow(10, def.startingRevenuePow);
        startingInvestCost = def.startingInvestCostBase * Math.Pow(10, def.startingInvestCostPow);
        costsToOwn = def.costsToOwnBase * Math.Pow(10, def.costsToOwnPow);

        // Starts again from the first unlock so SyncUnlocks reapplies every unlock up to the saved
        // level into GameManager; display false means no popups and no save.
        currentUnlockPos = 0;
        SyncUnlocks(false);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.BuyMultipleChange, RecalculateMultiInvestOwnCost);
        RecalculateMultiInvestOwnCost();
    }

    // Functions
    public void Reset()
    {
        data = new BusinessData();
        data.isOwned = false;
        data.currentLevel = 0;
        currentUnlockPos = 0;
        data.storedCurrentTime = 0;

        SyncUnlocks(false);
    }

    // The subscription stuffs
    public void SubscribeBusiness(BusinessMessage type, Action action)
    {
        // Adding the same action twice has no effect, so one broadcast invokes it once.
        if (!subscribers[type].Contains(action))
        {
            subscribers[type].Add(action);
        }
    }

    public void UnsubscribeBusiness(BusinessMessage type, Action subscriber)
    {
        if (subscribers[type].Contains(subscriber))
        {
            subscribers[type].Remove(subscriber);
        }
    }

    public void BroadCast(BusinessMessage type)
    {
        foreach (var action in subscribers[type])
        {
            action.Invoke();
        }
    }

    // The functions of importance
    public BusinessMeta BusinessMeta { get { return meta; } }
    public bool IsOwned { get { return data.isOwned; } }
    public float StoredCurrentTime { get { return data.storedCurrentTime; } set { data.storedCurrentTime = value; } }

    /// <summary>
    /// coefficient^level is floored to two decimals before scaling, for example coefficient 1.07 at
    /// level 10 gives 1.967 floored to 1.96, so a starting cost of 100 costs 196.
    /// </summary>
    public double CurrentSingleInvestCost { get { return startingInvestCost * Math.Floor(Math.Pow(def.coefficient, data.currentLevel) * 100) / 100; } }
    public double CurrentMultiInvestCost { get { return currentBuyMultiplierInvestCost; } }
    public double RevenueProgressBarTime
    {
        get
        {
            // Cycle time is the definition's starting time times six speed modifiers;
            // GenerateIncome compares it against deltaTime, so it is in the same seconds.
            return def.startingTime * GameManager.Instance.OverseerSpeedModifier(meta) *
                GameManager.Instance.MinionUpgradeSpeedModifier *
                GameManager.Instance.ShopUpgradeSpeedModifier *
                GameManager.Instance.AlchemySpeedModifier *
                GameManager.Instance.BusinessSpeedModifier(meta) *
                GameManager.Instance.RegionSpeedModifier(regionMeta);
        }   
    }
    public int CurrentLevel { get { return data.currentLevel; } }
    public int CurrentUnlockPosition { get { return currentUnlockPos; } }
    public double CurrentRevenue {
        get
        {
            // Revenue grows linearly with level, so level 0 earns nothing whatever the modifiers.
            return data.currentLevel * startingRevenue
                * GameManager.Instance.OverseerRevenueModifier(meta) *
                GameManager.Instance.AvailableMinionRevModifier *
                GameManager.Instance.CurrAdRevModifier *
                GameManager.Instance.ShopUpgradeRevModifier *
                GameManager.Instance.MinionUpgradeRevModifier *
                GameManager.Instance.AlchemyRevModifier *
                GameManager.Instance.BusinessRevenueModifier(this.BusinessMeta) *
                GameManager.Instance.RegionRevenueModifier(regionMeta);
         } 
    }
    public double CurrentSingleOwnCost { get { return costsToOwn; } }
    public double CurrentMultiOwnCost {get{return currentBuyMultiplierOwnCost;}}

    /// <summary>
    /// Reads the final unlock's threshold; an empty unlocks array would throw
    /// IndexOutOfRangeException.
    /// </summary>
    public int MaxUnlockLevel { get { return def.unlocks[def.unlocks.Length - 1].levelToUnlock; } }

    private void RecalculateMultiInvestOwnCost()
    {
        // The multiplier is read from the play window UI.
        int multi = GameManager.Instance.ui.playWindow.CurrentBuyMultiplier;
        if (multi == 1)
        {
            currentBuyMultiplierInvestCost = CurrentSingleInvestCost;
            currentBuyMultiplierOwnCost = costsToOwn;
        }
        else
        {
            double sum = 0;
            double runningStartingInvestCost = startingInvestCost;
            for(int i = 0; i < multi; i++)
            {
                // Sums unfloored costs for levels L through L+multi-1; with start 100, coefficient
                // 1.07, level 0 and multi 3 this is 100 + 107 + 114.49 = 321.49.
                sum += runningStartingInvestCost * Math.Pow(def.coefficient, CurrentLevel + i);
            }
            currentBuyMultiplierInvestCost = sum;
            double ownCostValue = costsToOwn;
            // Buying an unowned business prices its first level at costsToOwn and the rest as
            // investments, so the loop starts at i = 1; the same example gives costsToOwn + 107 +
            // 114.49.
            for (int i = 1; i < multi; i++)
            {
                ownCostValue += runningStartingInvestCost * Math.Pow(def.coefficient, CurrentLevel + i);
            }
            currentBuyMultiplierOwnCost = ownCostValue;
        }
        // Both cost messages fire after every recalculation, even when the multiplier is 1.
        BroadCast(BusinessMessage.BUY_AMOUNT_CHANGE);
        BroadCast(BusinessMessage.OWN_AMOUNT_CHANGE);
    }

    public void SetOwned()
    {
        data.isOwned = true;
    }
    public void LevelUp(int levels)
    {
        data.currentLevel += levels;
    }

    public Unlock ActivateCurrentUnlock(bool display)
    {
        // The unlock at currentUnlockPos is applied before the index advances; callers must keep
        // the index below def.unlocks.Length, which SyncUnlocks checks.
        GameManager.Instance.ApplyBusinessUnlock(meta, def.unlocks[currentUnlockPos]);
        Unlock unlock = def.unlocks[currentUnlockPos];
        currentUnlockPos++;
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.BusinessNewLevelUnlock);

        if (display)
        {
            GameManager.Instance.SaveLocalAndOnlineSections();
        }

        BroadCast(BusinessMessage.MODIFIER_CHANGE);
        return unlock;
    }

    public Unlock GetUnlock(int pos)
    {
        return def.unlocks[pos];
    }

    public int GetUnlocksSize()
    {
        return def.unlocks.Length;
    }

    public void SyncUnlocks(bool display)
    {
        // Should Obtain a list of all upgrades, and call the ones the catch up to the job
        while ((currentUnlockPos <= def.unlocks.Length - 1) && (def.unlocks[currentUnlockPos].levelToUnlock <= data.currentLevel))
        {
            int prevCurrentUnlockPos = currentUnlockPos;
            Unlock ul = ActivateCurrentUnlock(display);
            // The unlock at index 0 never raises a popup or UNLOCK broadcast, even with display
            // true.
            if (prevCurrentUnlockPos > 0) //Only display unlocks once they've been unlocked before
            {
                if (display)
                {

                    BroadCast(BusinessMessage.UNLOCK);
                    GameManager.Instance.ui.playWindow.unlockPopup.ShowUnlockDetails("Area Unlock!", meta.icon, ul);
                }
            }
        }
    }

    // This function should only run if the Business is owned
    public double GenerateIncome(float deltaTime)
    {
        if (IsOwned)
        {
            // When a cycle is shorter than the progress bar's minimum animation time, revenue is
            // gathered in fractions each frame and paid once a second; revenue 10 with a 0.1 s
            // cycle and 0.02 s frames adds 2 per frame, about 100 per payout.
            if (RevenueProgressBarTime < BusinessUIElement.MIN_PROG_BAR_ANIM_TIME)
            {
                lastMoneyAwardSecond -= deltaTime;
                tempMoneyHold += CurrentRevenue * (deltaTime / RevenueProgressBarTime);
                if (lastMoneyAwardSecond <= 0)
                {
                    double tempHolder = tempMoneyHold;
                    tempMoneyHold = 0;
                    // Adding 1 instead of setting it keeps any overshoot, so payouts average one
                    // per second.
                    lastMoneyAwardSecond += 1f;
                    return tempHolder;
                }
                return 0;
            }
            else
            {
                data.storedCurrentTime += deltaTime;
                if (data.storedCurrentTime >= RevenueProgressBarTime)
                {
                    // The leftover time carries into the next cycle; with a 2 s cycle, 1.9 stored
                    // plus 0.3 pays once and leaves 0.2.
                    data.storedCurrentTime = (float)(data.storedCurrentTime - RevenueProgressBarTime);
                    return CurrentRevenue;
                }
                else
                {
                    return 0;
                }
            }
        }
        return 0;
    }

    public void passTimeOffline(float timeofflineSeconds)
    {
        if (timeofflineSeconds > 0 && IsOwned)
        {
            data.storedCurrentTime += timeofflineSeconds;
            // Offline time only moves the timer to its position within a cycle, with no payout
            // here; 0.5 stored plus 7 s offline with a 2 s cycle leaves 1.5.
            data.storedCurrentTime = StoredCurrentTime % (float)RevenueProgressBarTime;
        }
    }

    // Should return the amount of money the business would earn during the time given, working with the AD bonus.
    public double calculateMoneyForTime(float time)
    {
        if (time > 0 && IsOwned)
        {
            // Ad-boosted time is the smaller of the offline time and the ad boost time left.
            float adTime = GameManager.Instance.AdBoostTimeRemaining > time ? time : (float)GameManager.Instance.AdBoostTimeRemaining;

            // Cycles are counted on cycle time divided by the alchemy speed modifier and include
            // stored progress; the revenue divisions below take out the alchemy and, outside ad
            // time, the ad modifiers. With a 2 s adjusted cycle, 0.5 stored, 10 s away and 4 s of
            // ad: 5 cycles, 2 boosted and 3 unboosted.
            int timesEarned = (int)((StoredCurrentTime + time) / (RevenueProgressBarTime / GameManager.Instance.AlchemySpeedModifier));

            double amountEarned = 0;
            int timesEarnedWithAd = (int)(adTime / (RevenueProgressBarTime / GameManager.Instance.AlchemySpeedModifier));
            amountEarned += timesEarnedWithAd * CurrentRevenue / GameManager.Instance.AlchemyRevModifier;
            if (timesEarned - timesEarnedWithAd > 0)
            {
                amountEarned += (timesEarned - timesEarnedWithAd) * (CurrentRevenue / GameManager.Instance.CurrAdRevModifier / GameManager.Instance.AlchemyRevModifier);
            }
            return amountEarned;

        }
        return 0;
    }

    public BusinessData GetSaveData()
    {
        // Returns the same instance this business keeps changing, not a copy.
        return data;
    }

    // Accessing some things
    public enum BusinessMessage
    {
        PURCHASE,
        LEVEL_UP,
        MODIFIER_CHANGE,
        BUY_AMOUNT_CHANGE,
        OWN_AMOUNT_CHANGE,
        UNLOCK,
    }
}
