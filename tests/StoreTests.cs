/*
 * Buys each soul gem listing and each in-app listing through the store window, then checks the
 * gems spent, the item granted and the modifiers changed. In-app purchases go through
 * BillingStandIn, which declines them unless ApproveNextPurchase lets the next one through under a
 * given transaction ID. A repeated ID is granted only once. StartInShop gives each test money and
 * the soul gems it needs, then opens the shop.
 */
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Screen path of the container that holds the in-app listings.
    /// </summary>
    const string IAP = "storeWindow/iapSoulGems/IAPSoulGemContainer/";

    static TestGame StartInShop(int soulGems)
    {
        TestGame test = TestGame.Start();
        GameManager.Instance.AddMoney(100000000);
        GameManager.Instance.AddSoulGem(soulGems);
        test.Run("tap soulgemShopButton/button");
        return test;
    }

    [Fact]
    public void EachStoreListingSpendsItsSoulGemsAndGrantsItsItem()
    {
        // The sum equals what the six taps below spend, so ending at 0 gems shows that each
        // listing charged its price.
        TestGame test = StartInShop(500 + 500 + 300 + 100 + 150 + 200);
        Assert.Contains("storeWindow/soulGemAmountText: 1,750", test.Screen());
        // An ad boost is already running when the ad boost upgrade is bought, so the upgrade's
        // effect on a running boost can be checked.
        test.Run("tap adboostButton/button", "tap watchAdButton"); // an x2 ad boost runs

        test.Run("tap profitBoost/buyButton", "tap speedBoost/buyButton", "tap adBoost/buyButton",
            "tap necromancyLevel/buyButton", "tap profitPotion/buyButton", "tap minionPotion/buyButton");

        Assert.Equal(0, GameManager.Instance.CurrentSoulGems);
        Assert.Equal(2, GameManager.Instance.ShopUpgradeRevModifier);
        Assert.Equal(0.5, GameManager.Instance.ShopUpgradeSpeedModifier);
        Assert.Equal(2, GameManager.Instance.ShopAdBoostRevModifier);
        // The running x2 boost times the shop's x2 gives 4 at once, without a new ad.
        Assert.Equal(4, GameManager.Instance.CurrAdRevModifier); // the running boost at once
        Assert.Equal(2, GameManager.Instance.NecromancyLevel);
        Assert.Equal(1, GameManager.Instance.PotionInstaProfitCount);
        Assert.Equal(1, GameManager.Instance.PotionInstaMinionCount);
        test.Run("tap adboostButton/button");
        string screen = test.Screen();
        Assert.Contains("storeWindow/soulGemAmountText: 0", screen);
        // The ad boost screen shows the same x4 for new boosts.
        Assert.Contains("adBoostScreen/adMultiplierText: x4 profits for 6 hours", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void TooFewSoulGemsBuyNothingAndLeadToTheSoulGemShop()
    {
        // One gem short of the Profit Boost, the first listing bought above.
        TestGame test = StartInShop(499);

        test.Run("tap profitBoost/buyButton");

        Assert.Contains("descriptionText: Uh oh! You don't have enough soul gems for Profit Boost, would you like to purchase more soul gems?", test.Screen());
        Assert.Equal(499, GameManager.Instance.CurrentSoulGems);
        // Nothing is spent and no modifier changes.
        Assert.Equal(1, GameManager.Instance.ShopUpgradeRevModifier);

        test.Run("tap outOfItemScreen/navigateButton");

        string screen = test.Screen();
        // The out-of-item screen's button leads to the in-app listings and closes that screen.
        Assert.Contains("[GameManager/UI/" + IAP + "IAPListing(Clone)#1/BuyButton]", screen);
        Assert.DoesNotContain("outOfItemScreen", screen);
    }

    [Fact]
    public void BillingDeclinesEveryBuyButtonAndAnApprovedPurchaseIsGranted()
    {
        TestGame test = StartInShop(0);
        test.Run("tap soulGemsButton", "tap AlchemyButton");
        // Every in-app buy button on the soul gem and alchemy tabs.
        string[] buttons = { "IAPListingStartBoost(Clone)", "IAPListing(Clone)#1", "IAPListing(Clone)#2", "IAPListing(Clone)#3", "IAPListing(Clone)#4", "IAPListingAlchemyRoomUpgrade(Clone)" };

        foreach (string button in buttons)
        {
            test.Run("tap " + IAP + button + "/BuyButton");
            // "screen" is run as a command, so its text and the close come back from one Run.
            Assert.Contains("iapFailureScreen/successText: Purchase Failed: Your payment was declined.", test.Run("screen", "tap iapFailureScreen/closeButton"));
        }
        test.Run("tap rushDeliveryButton");
        Assert.Contains("iapFailureScreen/successText: Purchase Failed: Your payment was declined.", test.Screen());
        Assert.Equal(0, GameManager.Instance.CurrentSoulGems);
        // The rush delivery was declined too, so supplies stay at the starting 5 and no purchase
        // flag is set.
        Assert.Equal(5, GameManager.Instance.AlchemySupplyAmount);
        Assert.False(GameManager.Instance.IsStarterBoostOwned || GameManager.Instance.IsAlchemyRoomUpgradeOwned);

        BillingStandIn.ApproveNextPurchase("T1");
        // The failure screen is closed first, so the buy button can be tapped.
        test.Run("tap iapFailureScreen/closeButton", "tap " + IAP + "IAPListingStartBoost(Clone)/BuyButton");

        string screen = test.Screen();
        Assert.Contains("iapSuccessScreen/successText: Starter Package unlocked", screen);
        Assert.DoesNotContain("IAPListingStartBoost(Clone)/BuyButton", screen);
        // The starter package grants 250 gems and doubles revenue, and its listing leaves the
        // store.
        Assert.Equal(250, GameManager.Instance.CurrentSoulGems);
        Assert.Equal(2, GameManager.Instance.ShopUpgradeRevModifier);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void AReceiptIsGrantedOnlyOnce()
    {
        TestGame test = StartInShop(0);
        test.Run("tap soulGemsButton");
        BillingStandIn.ApproveNextPurchase("T1");
        test.Run("tap " + IAP + "IAPListing(Clone)#1/BuyButton");
        // Approving the same transaction ID again grants nothing, so two approved taps leave 100
        // gems.
        BillingStandIn.ApproveNextPurchase("T1");
        test.Run("tap " + IAP + "IAPListing(Clone)#1/BuyButton");
        Assert.Equal(100, GameManager.Instance.CurrentSoulGems);

        BillingStandIn.ApproveNextPurchase("T2");
        test.Run("tap " + IAP + "IAPListing(Clone)#1/BuyButton");
        // A new ID is granted, giving 200.
        Assert.Equal(200, GameManager.Instance.CurrentSoulGems);
    }

    [Fact]
    public void ApprovedAlchemyPurchasesAddSuppliesAndDoubleTheRoom()
    {
        TestGame test = StartInShop(0);
        // Empties the 5 starting supplies, so the 20 seen next come only from the rush delivery.
        GameManager.Instance.AddAlchemySupply(-5);
        test.Run("tap soulGemsButton");

        BillingStandIn.ApproveNextPurchase("T1");
        test.Run("tap AlchemyButton", "tap rushDeliveryButton");
        Assert.Equal(20, GameManager.Instance.AlchemySupplyAmount);

        BillingStandIn.ApproveNextPurchase("T2");
        test.Run("tap " + IAP + "IAPListingAlchemyRoomUpgrade(Clone)/BuyButton");

        string screen = test.Screen();
        Assert.Contains("alchemyScreen/alchemySupplyAmount: 20 / 50", screen);
        // After the room upgrade, the supply cap reads 50 and a delivery takes 1800.
        Assert.Equal(1800, GameManager.Instance.TimeForDelivery);
        Assert.DoesNotContain("IAPListingAlchemyRoomUpgrade(Clone)/BuyButton", screen);
    }
}
