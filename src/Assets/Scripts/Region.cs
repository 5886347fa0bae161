/*
 * Models one region that holds ten businesses, turns their levels into region-wide unlocks and
 * sums their income. The constructor builds each business from its definition, shared meta and
 * save slice, subscribes to every business's level-up, and then runs a silent unlock sync. After
 * that, any business level-up re-runs the sync. The sync activates each unlock whose level
 * threshold the lowest business level has reached, applies it through GameManager, and tells every
 * business that its modifiers changed. GetSaveData writes each business's state back into the
 * region's own data object before returning it.
 */
using System.Collections.Generic;
using static System.Math;
using UnityEngine;
using UnityEngine.Analytics;

public class Region
{
    public enum RegionMessage
    {
        PURCHASED,
    }

    public bool isOwned { get { return data.isOwned; } }
    
    /// <summary>
    /// Holds the persisted state, including ownership, the unlock position and the per-business
    /// slots. GetSaveData returns this same instance, so the caller holds the live object and not a
    /// snapshot.
    /// </summary>
    private RegionData data;

    private RegionMeta meta;

    public Business business0;

    public Business business1;

    public Business business2;
    
    public Business business3;
    
    public Business business4;
    
    public Business business5;

    public Business business6;

    public Business business7;

    public Business business8;

    public Business business9;

    /// <summary>
    /// Unlocks ordered by position; data.currentUnlockPosition is the index of the next one to
    /// activate.
    /// </summary>
    private Unlock[] regionUnlockDefs;

    /// <summary>
    /// Set once in the constructor from the definition and never recomputed.
    /// </summary>
    private double costToOwn;
    public double CostToOwn { get { return costToOwn; } }

    //Type, Action
    private Dictionary<RegionMessage, List<System.Action>> subscribers = new Dictionary<RegionMessage, List<System.Action>>()
    {
        { RegionMessage.PURCHASED, new List<System.Action>() },
    };

    public Region(GameDefinitions gd, RegionMeta _meta, RegionDefinition def, RegionData _data)
    {
        data = _data;

        // With no save, Reset builds a fresh RegionData. The business fields are still null here,
        // so its null-conditional resets skip them.
        if (data == null)
        {
            Reset();
        }

        meta = _meta;

        regionUnlockDefs = def.regionOnlyUnlocks;
        
        // Each business gets its own definition, the shared per-slot meta from GameDefinitions,
        // its save slice from data, and this region's meta.
        business0 = new Business(def.business0, gd.business0Meta, data.business0, _meta);
        business1 = new Business(def.business1, gd.business1Meta, data.business1, _meta);
        business2 = new Business(def.business2, gd.business2Meta, data.business2, _meta);
        business3 = new Business(def.business3, gd.business3Meta, data.business3, _meta);
        business4 = new Business(def.business4, gd.business4Meta, data.business4, _meta);
        business5 = new Business(def.business5, gd.business5Meta, data.business5, _meta);
        business6 = new Business(def.business6, gd.business6Meta, data.business6, _meta);
        business7 = new Business(def.business7, gd.business7Meta, data.business7, _meta);
        business8 = new Business(def.business8, gd.business8Meta, data.business8, _meta);
        business9 = new Business(def.business9, gd.business9Meta, data.business9, _meta);

        // Any business levelling up can raise the minimum level, so each one triggers an unlock
        // re-check.
        business0.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business1.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business2.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business3.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business4.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business5.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business6.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business7.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business8.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);
        business9.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, HandleBusinessLevelup);

        // For example, a base of 2.5 and a power of 6 give 2.5 × 10^6 = 2,500,000.
        costToOwn = def.costToUnlockBase * Pow(10, def.costToUnlockPow);

        // This has to run after all ten businesses exist, because the sync reads their levels.
        // Passing false means no popups for unlocks that are re-applied on load.
        SyncRegionUnlocks(false);
    }

    public void SubscribeRegion(RegionMessage type, System.Action action)
    {
        // A duplicate delegate (same method on the same target) is ignored, so a handler runs at
        // most once per broadcast.
        if(!subscribers[type].Contains(action))
        {
            subscribers[type].Add(action);
        }
    }

    public void UnsubscribeRegion(RegionMessage type, System.Action subscriber)
    {
        // Unsubscribing a handler that was never added does nothing.
        if (subscribers[type].Contains(subscriber))
        {
            subscribers[type].Remove(subscriber);
        }
    }

    public void BroadCast(RegionMessage type)
    {
        // Handlers run in subscription order over the live list, so a handler must not subscribe
        // or unsubscribe this message while it runs. List enumeration throws on modification.
        var listeners = subscribers[type];
        foreach (System.Action action in listeners)
        {
            action();
        }
    }

    public void SetOwned(bool isBuy = false)
    {
        // Ownership is set whether or not this is a purchase. isBuy false marks the region owned
        // without counting a purchase or sending messages.
        data.isOwned = true;

        if (isBuy)
        {
            this.data.numTimesPurchased++;
            // The analytics event fires only on the first purchase; the PropertyPurchased message
            // goes out on every purchase.
            if (data.numTimesPurchased == 1)
            {
                Analytics.CustomEvent("RegionPurchase - " + meta.RegionName);
            }

            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.PropertyPurchased);
        }
    }

    public void Reset()
    {
        // This replaces the data object, so a RegionData returned earlier by GetSaveData no longer
        // tracks this region.
        data = new RegionData();

        data.isOwned = false;
        data.currentUnlockPosition = 0;

        business0?.Reset();
        business1?.Reset();
        business2?.Reset();
        business3?.Reset();
        business4?.Reset();
        business5?.Reset();
        business6?.Reset();
        business7?.Reset();
        business8?.Reset();
        business9?.Reset();

        //Type, Action
        subscribers = new Dictionary<RegionMessage, List<System.Action>>()
        {
            { RegionMessage.PURCHASED, new List<System.Action>() },
        };
    }

    public Unlock ActivateCurrentRegionUnlock()
    {
        // Callers must keep currentUnlockPosition inside the array. The unlock is applied before
        // the position advances and before the businesses are told their modifiers changed.
        Unlock unlock = regionUnlockDefs[data.currentUnlockPosition];
        GameManager.Instance.ApplyRegionUnlock(meta, unlock);
        data.currentUnlockPosition++;
        business0.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business1.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business2.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business3.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business4.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business5.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business6.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business7.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business8.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        business9.BroadCast(Business.BusinessMessage.MODIFIER_CHANGE);
        return unlock;
    }

    public void HandleBusinessLevelup()
    {
        SyncRegionUnlocks(true);
    }

    private void SyncRegionUnlocks(bool display)
    {
        // The minimum level across all ten businesses decides which unlocks are earned. For
        // example, levels of 12 and 7 elsewhere with 30 here give 7.
        int minBusLevel = business0.CurrentLevel;

        Business[] busArray = new Business[]{ business1, business2, business3, business4, business5, business6, business7, business8, business9 };

        foreach (Business bus in busArray)
        {
            if (bus.CurrentLevel < minBusLevel)
            {
                minBusLevel = bus.CurrentLevel;
            }
        }

        // The array must have at least one entry, because it is indexed before the length check.
        // Example with thresholds [0, 10, 25] and a minimum of 12: entries 0 and 1 are activated,
        // then the position reaches 2 = Length - 1 and the loop stops. The last index is never
        // activated by this loop.
        while (regionUnlockDefs[data.currentUnlockPosition].levelToUnlock <= minBusLevel && data.currentUnlockPosition < regionUnlockDefs.Length - 1)
        {
            int curPos = data.currentUnlockPosition;
            Unlock unlock = ActivateCurrentRegionUnlock();

            if (curPos > 0) // don't send notification on first. it is happening at purchase time.
            {
                // Popups appear only for syncs started by a level-up, not for the constructor's
                // sync.
                if (display)
                {
                    GameManager.Instance.ui.playWindow.unlockPopup.ShowUnlockDetails("Tower Unlock!", meta.regionIcon, unlock);
                }
            }
        }
    }

    public double GenerateIncome(float deltaTime)
    {
        // An unowned region returns 0, and its businesses are not ticked at all.
        double income = 0f;
        if (isOwned)
        {
            income += business0.GenerateIncome(deltaTime);
            income += business1.GenerateIncome(deltaTime);
            income += business2.GenerateIncome(deltaTime);
            income += business3.GenerateIncome(deltaTime);
            income += business4.GenerateIncome(deltaTime);
            income += business5.GenerateIncome(deltaTime);
            income += business6.GenerateIncome(deltaTime);
            income += business7.GenerateIncome(deltaTime);
            income += business8.GenerateIncome(deltaTime);
            income += business9.GenerateIncome(deltaTime);
        }
        return income;
    }

    public void passOfflineTime(float time)
    {
        // Unlike GenerateIncome, this advances all ten businesses regardless of ownership.
        business0.passTimeOffline(time);
        business1.passTimeOffline(time);
        business2.passTimeOffline(time);
        business3.passTimeOffline(time);
        business4.passTimeOffline(time);
        business5.passTimeOffline(time);
        business6.passTimeOffline(time);
        business7.passTimeOffline(time);
        business8.passTimeOffline(time);
        business9.passTimeOffline(time);
    }

    public double calculateMoneyForTime(float time)
    {
        // Sums each business's projection for the given time, also without an ownership check.
        double outVal = 0d;
        outVal += business0.calculateMoneyForTime(time);
        outVal += business1.calculateMoneyForTime(time);
        outVal += business2.calculateMoneyForTime(time);
        outVal += business3.calculateMoneyForTime(time);
        outVal += business4.calculateMoneyForTime(time);
        outVal += business5.calculateMoneyForTime(time);
        outVal += business6.calculateMoneyForTime(time);
        outVal += business7.calculateMoneyForTime(time);
        outVal += business8.calculateMoneyForTime(time);
        outVal += business9.calculateMoneyForTime(time);

        return outVal;
    }

    public RegionData GetSaveData()
    {
        // Each slot is refreshed from its business before returning, so the returned data reflects
        // current progress.
        this.data.business0 = business0.GetSaveData();
        this.data.business1 = business1.GetSaveData();
        this.data.business2 = business2.GetSaveData();
        this.data.business3 = business3.GetSaveData();
        this.data.business4 = business4.GetSaveData();
        this.data.business5 = business5.GetSaveData();
        this.data.business6 = business6.GetSaveData();
        this.data.business7 = business7.GetSaveData();
        this.data.business8 = business8.GetSaveData();
        this.data.business9 = business9.GetSaveData();

        return this.data;
    }

    public RegionMeta GetRegionMeta()
    {
        return this.meta;
    }
}
