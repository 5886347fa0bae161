/*
 * Each test starts past the intro with 1.00 money and buys through taps on business elements and
 * multipleBuyButton. It then checks money, levels and modifiers on GameManager and the texts of
 * the rendered screen. Element reaches a business's UI element for its buttons and info, and Text
 * picks one value out of the screen text.
 */
using System.Linq;
using Xunit;

// Idle income, renovating and investing with the buy multiplier, business and tower unlocks
public class IncomeTests
{
    /// <summary>
    /// Screen paths of the first two business elements; the #n suffix tells the clones apart.
    /// </summary>
    const string Business1 = "BusinessUIElement(Clone)#1/";
    const string Business2 = "BusinessUIElement(Clone)#2/";

    /// <summary>
    /// Reads playWindow's businessUIElements array by field name; index 0 is Business1.
    /// </summary>
    static BusinessUIElement Element(int index)
    {
        return TestGame.Get<BusinessUIElement[]>(GameManager.Instance.ui.playWindow, "businessUIElements")[index];
    }

    // The text shown at the path that ends with pathEnd
    static string Text(string screen, string pathEnd)
    {
        // Single throws unless exactly one line matches, so pathEnd must be unique on the screen.
        // The split stops at the first ": ", so a value may contain ": " itself.
        return screen.Split('\n').Single(l => l.Contains(pathEnd + ": ")).Split(": ", 2)[1];
    }

    [Fact]
    public void AnOwnedBusinessEarnsOverTime()
    {
        TestGame test = SaveTests.StartPastIntro();
        test.Run("tap " + Business1 + "ownBusinessElement/ownBusinessButton"); // renovating costs the 1.00 the player has
        Assert.Equal(0, GameManager.Instance.CurrentMoney);
        float progress = Element(0).revenueProgressBar.fillAmount;
        string timeLeft = Text(test.Screen(), "timeLeftText");

        // 5.5 s rather than 5 lets the payout due at 5 s land before the check.
        test.Run("wait 5.5");

        string screen = test.Screen();
        Assert.Equal("5.00", Text(screen, "playWindow/moneyText")); // 1.00 each second
        Assert.Equal("1.00 ", Text(screen, Business1 + "businessUIElement/revenueMoneyText"));
        Assert.NotEqual(timeLeft, Text(screen, "timeLeftText"));
        Assert.NotEqual(progress, Element(0).revenueProgressBar.fillAmount);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void ABusinessFasterThanAQuarterSecondPaysOnceASecond()
    {
        TestGame test = SaveTests.StartPastIntro();
        GameManager.Instance.AddMoney(1e20);
        test.Run("tap multipleBuyButton", "tap multipleBuyButton", "tap multipleBuyButton", "tap " + Business1 + "ownBusinessElement/ownBusinessButton");
        // level 500: speed x2 at 25, 100 and 300, so a round takes 0.125 s; profits x2 x2 x2 x3 x5
        Assert.Equal("480,000.00 /sec", Text(test.Screen(), Business1 + "businessUIElement/revenueMoneyText"));

        // 480,000 a second is 500 levels × 1.00 × 120 (2·2·2·3·5) per round, at eight 0.125 s
        // rounds a second.
        double before = GameManager.Instance.CurrentMoney;
        test.Run("wait 0.5");
        // Half a second pays nothing, since payouts come once a second. The 3 s after it must then
        // pay between two and four seconds' worth.
        Assert.Equal(before, GameManager.Instance.CurrentMoney);
        test.Run("wait 3");
        Assert.InRange(GameManager.Instance.CurrentMoney - before, 2 * 480000, 4 * 480000);
    }

    [Fact]
    public void RenovateAndInvestWithEachMultiplier()
    {
        TestGame test = SaveTests.StartPastIntro();
        test.Run("tap multipleBuyButton"); // a tower's first business renovated at 10x with its price and 1.00 more
        // Adding exactly the 10x renovate cost leaves the 1.00 the player had.
        GameManager.Instance.AddMoney(Element(0).info.CurrentMultiOwnCost);
        // The multiplier cycles 1, 10, 100, 500 and back to 1. After the one tap above, three more
        // return it to 1x for the loop below.
        test.Run("tap " + Business1 + "ownBusinessElement/ownBusinessButton", "tap multipleBuyButton", "tap multipleBuyButton", "tap multipleBuyButton");
        Assert.Equal("10", Text(test.Screen(), Business1 + "businessUIElement/currentLevelText"));
        Assert.Equal(1, GameManager.Instance.CurrentMoney, 6);

        GameManager.Instance.AddMoney(100);
        test.Run("tap " + Business2 + "ownBusinessElement/ownBusinessButton");
        Assert.Equal(1, Element(1).info.CurrentLevel);

        int level = 1;
        foreach (int multiplier in new[] { 1, 10, 100, 500 })
        {
            if (multiplier > 1) { test.Run("tap multipleBuyButton"); }
            Assert.Equal(multiplier + "x", Text(test.Screen(), Business2 + "businessUIElement/InvestBuyMultiplier"));
            double cost = Element(1).info.CurrentMultiInvestCost;
            // Twice the cost makes the invest affordable. The spend must then fall between 90% and
            // 100% of the shown cost. The level goes 1, 2, 12, 112, 612.
            GameManager.Instance.AddMoney(2 * cost);
            double before = GameManager.Instance.CurrentMoney;

            test.Run("tap " + Business2 + "businessUIElement/InvestButton");

            level += multiplier;
            Assert.Equal(level.ToString(), Text(test.Screen(), Business2 + "businessUIElement/currentLevelText"));
            Assert.InRange(before - GameManager.Instance.CurrentMoney, 0.9 * cost, cost);
        }
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void TooLittleMoneyBuysNothingAndDisablesTheButton()
    {
        TestGame test = SaveTests.StartPastIntro(); // 1.00 money
        Assert.Contains("[GameManager/UI/playWindow/businessesContainer/" + Business2 + "ownBusinessElement/ownBusinessButton] (disabled)", test.Screen());
        // Invoking onClick directly skips the disabled state, so this checks that the handler
        // itself refuses to buy.
        Element(1).ownBusinessButton.onClick.Invoke();
        Assert.False(Element(1).info.IsOwned);

        test.Run("tap " + Business1 + "ownBusinessElement/ownBusinessButton", "tap multipleBuyButton");
        Assert.Contains("[GameManager/UI/playWindow/businessesContainer/" + Business1 + "businessUIElement/InvestButton] (disabled)", test.Screen());
        Element(0).InvestButton.onClick.Invoke();

        // The failed invest leaves level 1 and money at 0.
        Assert.Equal(1, Element(0).info.CurrentLevel);
        Assert.Equal(0, GameManager.Instance.CurrentMoney);
    }

    [Fact]
    public void UnlocksApplyTheirMultipliersAndShowThePopup()
    {
        TestGame test = SaveTests.StartPastIntro();
        GameManager.Instance.AddMoney(1e30);
        test.Run("tap multipleBuyButton", "tap " + Business1 + "ownBusinessElement/ownBusinessButton");

        // level 10 of a business: its profits x2
        string screen = test.Screen();
        Assert.Equal("Area Unlock!", Text(screen, "unlockPopup/titleText"));
        Assert.Equal("Profits x2 ", Text(screen, "unlockPopup/descriptionText"));
        // 10 levels × 1.00 × 2 from the level-10 unlock gives 20.00 per round.
        Assert.Equal("20.00 ", Text(screen, Business1 + "businessUIElement/revenueMoneyText"));
        Assert.Equal(2, GameManager.Instance.BusinessRevenueModifier(Element(0).info.BusinessMeta));

        // every business of the tower at level 100 or more: the tower's unlocks at 25, 50 and 100
        test.Run("tap multipleBuyButton", "tap " + Business1 + "businessUIElement/InvestButton");
        // At 100x, the first business goes from 10 to 110 and businesses 2 to 10 each renovate to
        // level 100. The popup shows the last unlock reached.
        for (int i = 2; i <= 10; i++) { test.Run("tap BusinessUIElement(Clone)#" + i + "/ownBusinessElement/ownBusinessButton"); }

        screen = test.Screen();
        Assert.Equal("Tower Unlock!", Text(screen, "unlockPopup/titleText"));
        Assert.Equal("Speed x2", Text(screen, "unlockPopup/descriptionText"));
        RegionMeta tower = GameManager.Instance.GetActiveRegionMeta();
        // The tower's unlocks give revenue x4 and halve the round time.
        Assert.Equal(4, GameManager.Instance.RegionRevenueModifier(tower));
        Assert.Equal(0.5, GameManager.Instance.RegionSpeedModifier(tower));

        // After 3.5 s the unlock popup has closed by itself.
        test.Run("wait 3.5");
        Assert.DoesNotContain("unlockPopup", test.Screen());
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
