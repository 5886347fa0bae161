/*
 * Drives the minion screen through the game's command interface. StartWithMinionsToClaim gives a
 * game with 52 minions waiting and the minion screen open. Reset repeats a whole grim reaper
 * reset, and each test checks the screen text and GameManager values after its taps. Each Reset
 * tops up money first, so every reset has minions to claim and raises LifetimeNumberResets by one.
 */
using Xunit;

public class MinionTests
{
    /// <summary>
    /// Screen path of the first business's own button. Tapping it owns the first business, which
    /// the overseer steps and the revenue checks below need.
    /// </summary>
    const string OwnBusiness1 = "BusinessUIElement(Clone)#1/ownBusinessElement/ownBusinessButton";

    // Earns enough for 52 minions to claim, which also unlocks the minion button, and opens the minion screen
    static TestGame StartWithMinionsToClaim(bool intro = false)
    {
        TestGame test = TestGame.Start();
        // The intro is played only where the test goes on to tap the businesses that the intro
        // brings on screen.
        if (intro) { MonteyIntro.Play(test); }
        GameManager.Instance.AddMoney(2e12);
        // The 1.5 second wait comes before the tap, so the added money has been taken in by the
        // time the minion button is tapped.
        test.Run("wait 1.5", "tap minionButton/button");
        return test;
    }

    /// <summary>
    /// Tops up money so the reset has minions to claim, confirms it, and waits 10 seconds. That is
    /// the same wait after which the first test finds the reset animation closed.
    /// </summary>
    static void Reset(TestGame test)
    {
        GameManager.Instance.AddMoney(2e12);
        test.Run("wait 1.5", "tap minionResetButton", "tap confirmButton", "wait 10");
    }

    [Fact]
    public void TheGrimReaperResetsTheTowerAndGivesMinionsThatRaiseRevenue()
    {
        TestGame test = StartWithMinionsToClaim(intro: true);
        int completed = 0;
        // Counts MinionResetCompleted messages, so the test can check that one reset finishes
        // exactly once.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MinionResetCompleted, () => completed++);
        // Owning the first business and hiring its overseer before the reset lets the checks below
        // show that the reset undoes both.
        test.Run("tap " + OwnBusiness1, "tap overseerButton/button", "tap OverseerUIElement(Clone)#1/hireButton", "tap overseerWindow/closeButton");
        Assert.Contains("toClaimMinionText: 52", test.Screen());

        test.Run("tap minionResetButton");
        Assert.Contains("You will gain 52 additional undead workers.", test.Screen());
        test.Run("tap confirmButton");
        // The animation screen is open straight after the confirm and closed after the 10 second
        // wait below.
        Assert.True(GameManager.Instance.ui.minionsWindow.grimReaperScreen.animationScreen.gameObject.activeSelf);
        test.Run("wait 10");

        string screen = test.Screen();
        Assert.Equal(1, completed);
        Assert.False(GameManager.Instance.ui.minionsWindow.grimReaperScreen.animationScreen.gameObject.activeSelf);
        Assert.DoesNotContain("grimReaperScreen/", screen);
        Assert.Contains("availableMinionText: 52", screen);
        Assert.Contains("BusinessUIElement(Clone)#1/ownBusinessElement/ownBusinessFor: 1.00", screen);
        // Money goes back to 1, the amount a new game starts with.
        Assert.Equal(1, GameManager.Instance.CurrentMoney);
        Assert.Equal(1, GameManager.Instance.LifetimeNumberResets);

        test.Run("tap " + OwnBusiness1, "tap overseerButton/button");
        screen = test.Screen();
        // Revenue of 1.00 with no minions becomes 1.52 with the 52 claimed minions, which is 0.01
        // more per minion.
        Assert.Contains("BusinessUIElement(Clone)#1/businessUIElement/revenueMoneyText: 1.52", screen);
        // The overseer for Grave Digging can be hired again, so the hire made before the reset was
        // cleared.
        Assert.Contains("OverseerUIElement(Clone)#1/descriptionBusiness: for Grave Digging", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void TheRatingScreenAppearsThirtySecondsAfterTheThirdResetOnce()
    {
        TestGame test = StartWithMinionsToClaim();
        Reset(test);
        Reset(test);
        // Thirty seconds after the second reset, no rating screen shows.
        test.Run("wait 30");
        Assert.DoesNotContain("ratingScreen", test.Screen());

        Reset(test);
        // Right after the third reset the rating screen is not there yet; it comes only after the
        // 30 second wait.
        Assert.DoesNotContain("ratingScreen", test.Screen());
        test.Run("wait 30");
        Assert.Contains("[GameManager/UI/ratingScreen/rateButton]", test.Screen());

        test.Run("tap ratingScreen/closeButton");
        // A fourth reset and a longer 40 second wait bring no second rating screen.
        Reset(test);
        test.Run("wait 40");
        Assert.Equal(4, GameManager.Instance.LifetimeNumberResets);
        Assert.DoesNotContain("ratingScreen", test.Screen());
    }

    [Fact]
    public void MinionUpgradeAsksFirstAboveTenPercentAndAppliesItsMultipliers()
    {
        TestGame test = StartWithMinionsToClaim();
        // With 100 minions on hand, the first upgrade's cost of 25 is a quarter of them. That is
        // above the 10% line, so buying asks first.
        GameManager.Instance.AddAvailableMinions(100);

        test.Run("tap MinionUpgradeUIElement(Clone)#1/buyButton");
        Assert.Contains("confirmText: Are you sure you want to spend 25% of your workers?", test.Screen());
        Assert.Equal(100, GameManager.Instance.AvailableMinions);
        test.Run("tap yesButton");
        // Answering yes spends 25 and triples revenue, and the element then shows the next
        // upgrade's effect.
        Assert.Equal(75, GameManager.Instance.AvailableMinions);
        Assert.Equal(3, GameManager.Instance.MinionUpgradeRevModifier);
        Assert.Contains("MinionUpgradeUIElement(Clone)#1/effectLine1: x2 All Speeds", test.Screen());

        // This makes 75 + 1025 = 1100 on hand, and the 100 spent is about 9% of them, so no
        // question is asked.
        GameManager.Instance.AddAvailableMinions(1025);
        test.Run("tap MinionUpgradeUIElement(Clone)#1/buyButton");
        Assert.DoesNotContain("minionConfirmScreen", test.Screen());
        Assert.Equal(1000, GameManager.Instance.AvailableMinions);
        Assert.Equal(0.5, GameManager.Instance.MinionUpgradeSpeedModifier);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void CancellingTheConfirmationSpendsNothingAndExactlyTenPercentDoesNotAsk()
    {
        TestGame test = StartWithMinionsToClaim();
        // Thirty on hand against a cost of 25 is far above 10%, so the confirm screen opens.
        GameManager.Instance.AddAvailableMinions(30);

        test.Run("tap MinionUpgradeUIElement(Clone)#1/buyButton", "tap minionConfirmScreen/closeButton");
        // Closing the confirm screen keeps all 30 minions and leaves the first upgrade unbought.
        Assert.Equal(30, GameManager.Instance.AvailableMinions);
        Assert.Equal(1, GameManager.Instance.MinionUpgradeRevModifier);
        Assert.Contains("MinionUpgradeUIElement(Clone)#1/effectLine1: x3 All Profits", test.Screen());

        // With 250 on hand the cost of 25 is exactly 10%, which buys without asking and leaves
        // 225.
        GameManager.Instance.AddAvailableMinions(220);
        test.Run("tap MinionUpgradeUIElement(Clone)#1/buyButton");
        Assert.DoesNotContain("minionConfirmScreen", test.Screen());
        Assert.Equal(225, GameManager.Instance.AvailableMinions);
    }
}
