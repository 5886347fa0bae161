/*
 * Checks that hiring a business's overseer doubles that business's revenue. It also checks that
 * buy-all hires what the money covers, disabling the hire and buy-all buttons and clearing the
 * notification mark.
 */
using Xunit;

public class OverseerTests
{
    const string Business1 = "BusinessUIElement(Clone)#1/";

    [Fact]
    public void HiredOverseersDoubleTheirBusinessAndBuyAllHiresWhatMoneyAllows()
    {
        TestGame test = TestGame.Start();
        MonteyIntro.Play(test);
        test.Run("tap " + Business1 + "ownBusinessElement/ownBusinessButton");
        GameManager.Instance.AddMoney(30000);
        // The short wait lets the notification mark appear after the money is added.
        test.Run("wait 0.1");
        Assert.Contains("overseerButton/button/notificationImage: !", test.Screen());
        Assert.Contains(Business1 + "businessUIElement/revenueMoneyText: 1.00", test.Screen());

        test.Run("tap overseerButton/button", "tap OverseerUIElement(Clone)#1/hireButton");
        // The hire doubles revenue from 1.00 to 2.00. The mark stays, since more hires are still
        // affordable.
        Assert.Contains(Business1 + "businessUIElement/revenueMoneyText: 2.00", test.Screen());
        Assert.Contains("notificationImage: !", test.Screen());
        double money = GameManager.Instance.CurrentMoney;

        test.Run("tap buyAllButton");
        string screen = test.Screen();
        // Buy-all spends 25000, compared to three decimal places.
        Assert.Equal(money - 25000, GameManager.Instance.CurrentMoney, 3);
        Assert.Contains("OverseerUIElement(Clone)#1/descriptionBusiness: for Coffin Workshop", screen);
        Assert.Contains("OverseerUIElement(Clone)#1/hireButton] (disabled)", screen);
        Assert.Contains("buyAllButton] (disabled)", screen);
        Assert.DoesNotContain("notificationImage: !", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
