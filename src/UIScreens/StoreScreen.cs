/*
 * Runs the soul-gem shop. Initialize gives each listing a click action that calls Buy with that
 * listing and the grant it makes, and it keeps the gem counter in step through the SoulGemChange
 * message. Buy checks the listing's gem cost, takes the gems, grants the item, plays a sound and
 * saves. When gems are short, it opens the out-of-item popup, which leads to the soul-gem purchase
 * screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The soul-gem store: boosts, a necromancy level and potions bought with soul gems
public class StoreScreen: Screen
{
    public Text soulGemAmountText;
    public IAPSoulGemScreen iapSoulGems;

    [Header("Listings")]
    public StoreListingUIElement profitBoost;
    public StoreListingUIElement speedBoost;
    public StoreListingUIElement adBoost;
    public StoreListingUIElement necromancyLevel;
    public StoreListingUIElement profitPotion;
    public StoreListingUIElement minionPotion;

    public override void Initialize() 
    {
        iapSoulGems.Initialize();
        iapSoulGems.HideScreen();

        profitBoost.Setup(() => Buy(profitBoost, () => GameManager.Instance.AddStoreProfitBoost(1)));
        speedBoost.Setup(() => Buy(speedBoost, () => GameManager.Instance.AddStoreSpeedBoost(1)));
        adBoost.Setup(() => Buy(adBoost, () => { GameManager.Instance.AddStoreAdBoost(1); GameManager.Instance.ResyncAdBoostMultiplier(); }));
        necromancyLevel.Setup(() => Buy(necromancyLevel, GameManager.Instance.GainFullNecromancyLevel));
        profitPotion.Setup(() => Buy(profitPotion, () => GameManager.Instance.GainAlchemyPotionInstantProfits(1)));
        minionPotion.Setup(() => Buy(minionPotion, () => GameManager.Instance.GainAlchemyPotionInstantMinions(1)));

        // Sets the counter once now, because the subscription below only fires on later changes.
        UpdateSoulGemAmountText();
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.SoulGemChange, UpdateSoulGemAmountText);
    }

    public override void OnMinionReset() {}

    public void UpdateSoulGemAmountText()
    {
        // Example: 12345 gems show as 12,345, and 0 shows as 0 because of the final 0 in the
        // format.
        soulGemAmountText.text = GameManager.Instance.CurrentSoulGems.ToString("#,##0");
    }

    void Buy(StoreListingUIElement listing, Action gainItem)
    {
        if (GameManager.Instance.HasEnoughSoulGems(listing.storeListing.SoulGemCost))
        {
            // The gems are taken before the grant, and the save comes after both, so one save
            // holds both the cost and the item.
            GameManager.Instance.LoseSoulGem(listing.storeListing.SoulGemCost);
            gainItem();
            GameManager.Instance.audioManager.PlaySound(SoundType.UPGRADE);
            GameManager.Instance.SaveLocalAndOnlineSections(true);
        }
        else
        {
            // Nothing is taken or granted on this path; the Shop! button passes this store to
            // NavigateToSoulGemIAPShop.
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You don't have enough soul gems for " + listing.storeListing.displayName + ", would you like to purchase more soul gems?", "Shop!", true, GameManager.Instance.ui.outOfItemScreen.soulGemIcon, () => GameManager.Instance.ui.outOfItemScreen.NavigateToSoulGemIAPShop(this), null, true, "No Thanks");
        }
    }
}
