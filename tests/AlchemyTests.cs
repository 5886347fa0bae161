/*
 * Tests of the alchemy room. They cover supply deliveries, opening the three chests, claiming the
 * active recipe's reward, using potions through the confirmation screen, the out-of-item screen,
 * and rush delivery for soul gems. Each test adds money and taps AlchemyButton. It then changes
 * timers or the recipe directly in GameManager's alchemyData instead of waiting for them.
 */
using System.Linq;
using Xunit;
using Potion = GameManager.AlchemyPotionIdentifier;
using Reward = AlchemyScreen.AlchemyRewardIdentifier;

public class AlchemyTests
{
    static TestGame StartInAlchemyRoom()
    {
        TestGame test = TestGame.Start();
        GameManager.Instance.AddMoney(5000000);
        test.Run("tap AlchemyButton");
        return test;
    }

    /// <summary>
    /// Gets GameManager's alchemyData by field name, so setting its members changes the running
    /// game's state.
    /// </summary>
    static AlchemyData Data()
    {
        return TestGame.Get<AlchemyData>(GameManager.Instance, "alchemyData");
    }

    /// <summary>
    /// Taps all three chests, then waits 2 s before reading the screen, where the reward texts are
    /// checked.
    /// </summary>
    static string OpenChests(TestGame test)
    {
        test.Run("tap chest1", "tap chest2", "tap chest3", "wait 2");
        return test.Screen();
    }

    [Fact]
    public void DeliveriesAccrueAndThreeOpenedChestsGiveTheirReward()
    {
        TestGame test = StartInAlchemyRoom();
        GameManager.Instance.AddAlchemySupply(19);
        // Supply starts at 5 here, so 5 + 19 = 24. A 1 s delivery timer and a 1.5 s wait bring one
        // delivery, reaching 25 of 25.
        Data().timeLeftForNextDelivery = 1;
        test.Run("wait 1.5");
        Assert.Contains("alchemyScreen/alchemySupplyAmount: 25 / 25", test.Screen());
        // At the cap of 25, a second delivery adds nothing.
        Data().timeLeftForNextDelivery = 1;
        test.Run("wait 1.5");
        Assert.Equal(25, GameManager.Instance.AlchemySupplyAmount);

        string screen = OpenChests(test);
        Assert.Contains("rewardContainer/rewardItemText: +20 Soul Gems", screen);
        // An opened chest's button path is gone from the screen until the reward is claimed.
        Assert.DoesNotContain("chestContainer/chest1]", screen);

        test.Run("tap claimButton");

        screen = test.Screen();
        Assert.Equal(20, GameManager.Instance.CurrentSoulGems);
        // Claiming spends one supply: 25 becomes 24.
        Assert.Contains("alchemyScreen/alchemySupplyAmount: 24 / 25", screen);
        Assert.Contains("[GameManager/UI/alchemyScreen/chestContainer/chest1]", screen);
        Assert.DoesNotContain("rewardContainer/claimButton", screen);
        Assert.Equal(new bool[3], GameManager.Instance.AlchemyChestIsOpen);
        // The Snake Oil name only appears once the recipe screen is opened.
        Assert.DoesNotContain("Snake Oil", screen);

        test.Run("tap recipeButton");

        Assert.Contains("rewardDescription: Any other mix: Snake Oil, sold for money", test.Screen());
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void APotionRecipeGivesThePotionAndSnakeOilGivesMoney()
    {
        TestGame test = StartInAlchemyRoom();
        // The active recipe decides what the next three chests give.
        Data().activeRecipe = Reward.PROFIT_POTION;

        Assert.Contains("rewardText: Profit Potion - x4 profits for 5 minutes", OpenChests(test));
        test.Run("tap claimButton");
        Assert.Equal(1, GameManager.Instance.PotionProfitCount);
        Assert.Contains("profitButton/buttonAmountText: 1", test.Screen());

        Data().activeRecipe = Reward.SNAKE_OIL;
        double money = GameManager.Instance.CurrentMoney;

        // Snake Oil gives 1,000,000 money, shown as "+1.000 Million". After two claims from the
        // starting 5, the supply is 5 − 2 = 3.
        Assert.Contains("rewardContainer/rewardItemText: +1.000 Million", OpenChests(test));
        test.Run("tap claimButton");
        Assert.Equal(money + 1000000, GameManager.Instance.CurrentMoney, 0);
        Assert.Equal(3, GameManager.Instance.AlchemySupplyAmount);
    }

    [Fact]
    public void EveryPotionRecipeComesUpAsAChestIngredient()
    {
        TestGame test = StartInAlchemyRoom();
        // Seeding Random with 3 makes the 24 rounds draw the same ingredients on every run.
        UnityEngine.Random.InitState(3);
        // 5 + 20 = 25 supplies, enough for the 24 claims of the loop.
        GameManager.Instance.AddAlchemySupply(20);
        var seen = new System.Collections.Generic.HashSet<Reward>();
        for (int i = 0; i < 24; i++)
        {
            OpenChests(test);
            test.Run("tap claimButton");
            if (GameManager.Instance.ActiveChestIngredient.Distinct().Count() > 1) // not a potion's own three ingredients
            {
                seen.UnionWith(GameManager.Instance.ActiveChestIngredient);
            }
        }

        // Assert.Superset takes the larger set first, so this passes when every ingredient seen in
        // mixed draws is one of these five potions.
        Assert.Superset(new System.Collections.Generic.HashSet<Reward> { Reward.SPEED_POTION, Reward.PROFIT_POTION, Reward.NECRO_POTION, Reward.INSTA_PROFITS_POTION, Reward.INSTA_MINIONS_POTION }, seen);
    }

    [Fact]
    public void EachPotionIsUsedThroughTheConfirmationAndItsTimerRunsOut()
    {
        TestGame test = StartInAlchemyRoom();
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.Tutorial_MonteyBusinessUnlock);
        test.Run("tap BusinessUIElement(Clone)#1/ownBusinessElement/ownBusinessButton");
        GameManager.Instance.AddMoney(1e12);
        // One of each potion, so each button below opens its confirmation instead of the
        // out-of-item screen.
        foreach (Potion potion in new[] { Potion.PROFIT_BOOST, Potion.SPEED_BOOST, Potion.NECROMANCY_BOOST, Potion.INSTANT_MINION, Potion.INSTANT_PROFITS })
        {
            GameManager.Instance.AddPotionCount(potion, 1);
        }

        test.Run("tap profitButton");
        Assert.Contains("descriptionText: Would you like to use a Profit Boost Potion and increase profits by 4x?", test.Screen());
        test.Run("tap okButton", "tap speedButton", "tap okButton", "tap necromancyBoostButton", "tap okButton");
        // Profit x4; the speed modifier 0.25 multiplies the time a round takes; necromancy XP
        // x1.5.
        Assert.Equal(4, GameManager.Instance.AlchemyRevModifier);
        Assert.Equal(0.25, GameManager.Instance.AlchemySpeedModifier);
        Assert.Equal(1.5, TestGame.Get<double>(GameManager.Instance, "alchemyNecromancyXPModifier"));

        double money = GameManager.Instance.CurrentMoney;
        test.Run("tap instaProfitButton", "tap okButton");
        // Instant profits pay between 86400 and 86500. At the 1.00 a second of the one owned
        // business, 86400 is a full day of 86400 s.
        Assert.InRange(GameManager.Instance.CurrentMoney - money, 86400, 86500);

        double toClaim = GameManager.Instance.ToClaimMinions;
        test.Run("tap instaMinionButton", "tap okButton");
        // The instant minion potion moves ToClaimMinions into AvailableMinions, equal to three
        // decimals, leaving less than one to claim.
        Assert.Equal(toClaim, GameManager.Instance.AvailableMinions, 3);
        Assert.True(GameManager.Instance.ToClaimMinions < 1);
        // All five counts are back to zero: each potion was used once.
        Assert.Equal(0, GameManager.Instance.PotionProfitCount + GameManager.Instance.PotionSpeedCount + GameManager.Instance.PotionNecromancyBoostCount + GameManager.Instance.PotionInstaMinionCount + GameManager.Instance.PotionInstaProfitCount);

        // 300 s is the profit potion's 5 minutes. Its boost and the speed boost have ended, while
        // the necromancy timer still shows 24 or 25 minutes.
        test.Run("wait 300");

        string screen = test.Screen();
        Assert.Equal(1, GameManager.Instance.AlchemyRevModifier);
        Assert.Equal(1, GameManager.Instance.AlchemySpeedModifier);
        Assert.Contains("profitButton/timerText: 00:00", screen);
        Assert.Matches("necromancyBoostButton/timerText: 2[45]:[0-5]", screen);
        Assert.DoesNotContain("confirmationScreen", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void WithoutPotionsTheOutOfItemScreenShowsAndCancelKeepsAPotion()
    {
        TestGame test = StartInAlchemyRoom();

        test.Run("tap profitButton");
        Assert.Contains("descriptionText: Uh oh! You don't have any Profit Boost potions available.", test.Screen());
        // Navigating from the profit potion's out-of-item screen leaves the alchemy room open. The
        // instant minion button then shows its own header.
        test.Run("tap outOfItemScreen/navigateButton", "tap instaMinionButton");
        Assert.Contains("outOfItemScreen/headerText: It's Not Time", test.Screen());
        test.Run("tap outOfItemScreen/cancelButton", "tap instaProfitButton");
        Assert.Contains("Uh oh! You're out of Instant Profit Potions. You can purchase them in the shop for 150 Soul Gems", test.Screen());

        // The instant profit potion's out-of-item screen leads to the store's profit potion
        // listing. It closes both the alchemy and out-of-item screens.
        test.Run("tap outOfItemScreen/navigateButton");

        string screen = test.Screen();
        Assert.Contains("[GameManager/UI/storeWindow/profitPotion/buyButton]", screen);
        Assert.DoesNotContain("alchemyScreen", screen);
        Assert.DoesNotContain("outOfItemScreen", screen);

        GameManager.Instance.AddPotionCount(Potion.SPEED_BOOST, 1);
        // Cancelling the confirmation keeps the one speed potion, and the speed modifier stays 1.
        test.Run("tap AlchemyButton", "tap speedButton", "tap confirmationScreen/cancelButton");
        Assert.Equal(1, GameManager.Instance.PotionSpeedCount);
        Assert.Equal(1, GameManager.Instance.AlchemySpeedModifier);
    }

    [Fact]
    public void RushDeliveryForSoulGemsAddsTwentySuppliesOrLeadsToTheSoulGemShop()
    {
        TestGame test = StartInAlchemyRoom();
        // Starting supply 5 − 5 = 0, so a rush delivery shows as exactly 20.
        GameManager.Instance.AddAlchemySupply(-5);
        GameManager.Instance.AddSoulGem(150);

        test.Run("tap rushDeliverySoulGemsButton");

        string screen = test.Screen();
        Assert.Equal(20, GameManager.Instance.AlchemySupplyAmount);
        // The rush costs 100 soul gems: 150 becomes 50.
        Assert.Equal(50, GameManager.Instance.CurrentSoulGems);
        Assert.Contains("iapSuccessScreen/successText: Rush delivery complete!", screen);

        test.Run("tap iapSuccessScreen/closeButton", "tap rushDeliverySoulGemsButton");
        Assert.Contains("Uh oh! You don't have enough soul gems, would you like to head over to the shop", test.Screen());
        test.Run("tap outOfItemScreen/navigateButton");

        screen = test.Screen();
        // The failed second rush spent nothing: still 20 supplies and 50 gems. Navigating leads to
        // the soul gem listings.
        Assert.Equal(20, GameManager.Instance.AlchemySupplyAmount);
        Assert.Equal(50, GameManager.Instance.CurrentSoulGems);
        Assert.Contains("[GameManager/UI/storeWindow/iapSoulGems/IAPSoulGemContainer/IAPListing(Clone)#1/BuyButton]", screen);
        Assert.DoesNotContain("alchemyScreen", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
