/*
 * Tests of the ad boost. Each test starts a game, adds enough money to unlock the ad boost button
 * and opens its screen, then drives taps and waits through TestGame.Run and reads the rendered
 * screen text. Online, a tap of watchAdButton awards a view even with no ad available, giving six
 * hours of doubled profits, four views a day. Offline, nothing is awarded.
 */
using System;
using Xunit;

public class AdBoostTests
{
    /// <summary>
    /// 200000 money unlocks the ad boost button, and tapping it opens adBoostScreen, where
    /// watchAdButton is. Passing offline decides whether a view can be awarded at all.
    /// </summary>
    static TestGame StartWithAdBoostButton(bool offline = false)
    {
        TestGame test = TestGame.Start(offline: offline);
        GameManager.Instance.AddMoney(200000);
        test.Run("tap adboostButton/button");
        return test;
    }

    [Fact]
    public void WatchingAnAdGivesSixHoursOfDoubleProfitsFourTimesADay()
    {
        TestGame test = StartWithAdBoostButton();

        test.Run("tap watchAdButton");

        string screen = test.Screen();
        Assert.Contains("adFailedUI/failedText: No ads are currently available to view in your region, but we've awarded you an ad view anyway :)", screen);
        Assert.Contains("adBoostScreen/adsLeftText: 3", screen);
        Assert.Contains("adBoostScreen/adProgressText: 05:59:59", screen);
        Assert.Contains("adBoostScreen/adMultiplierText: x2 profits for 6 hours", screen);
        Assert.Contains("playWindow/adBoostTime: 05:59:59", screen);
        Assert.Equal(2, GameManager.Instance.CurrAdRevModifier);
        // The notification with id 9991001 must be set at least 21590 s ahead, within ten seconds
        // of the 21600 s (six hours) the boost lasts.
        Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.Id == 9991001 && n.TriggerInSeconds > 21590);

        test.Run("tap adFailedUI/closeButton", "tap watchAdButton", "tap watchAdButton", "tap watchAdButton");

        screen = test.Screen();
        Assert.Contains("adBoostScreen/adsLeftText: 0", screen);
        Assert.Contains("[GameManager/UI/adBoostScreen/watchAdButton] (disabled)", screen);
        // The four views stack: 4 × 21600 = 86400 s, less at most one second spent while the
        // commands ran. The modifier stays x2 rather than growing.
        Assert.InRange(GameManager.Instance.AdBoostTimeRemaining, 4 * 21600 - 1, 4 * 21600);
        Assert.Equal(2, GameManager.Instance.CurrAdRevModifier);

        // the next day's views add to what is left: more than a day of boost
        TestGame.Get<AdBoostData>(GameManager.Instance, "adBoostData").lastAdPlaysReset = DateTime.Now.AddDays(-1);
        // With the last reset moved a day back, the four views return during the 61 s wait. One
        // more view adds 21600 s to the roughly 86339 s left, about 107939 s, which is 29 h 58 min
        // and shows as 29:58:xx.
        test.Run("wait 61", "tap watchAdButton");
        Assert.Contains("playWindow/adBoostTime: 29:58:", test.Screen());
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void WithoutAConnectionNoViewIsAwarded()
    {
        TestGame test = StartWithAdBoostButton(offline: true);

        test.Run("tap watchAdButton");

        Assert.Contains("failedText: Uh Oh! We weren't able to establish an connection.", test.Screen());
        // Offline, the tap changes nothing: four views left, no boost time and the modifier still
        // 1.
        Assert.Equal(4, GameManager.Instance.AdBoostUsesRemaining);
        Assert.Equal(0, GameManager.Instance.AdBoostTimeRemaining);
        Assert.Equal(1, GameManager.Instance.CurrAdRevModifier);
    }

    [Fact]
    public void TheBoostRunsOutAndTheViewsComeBackTheNextDay()
    {
        TestGame test = StartWithAdBoostButton();
        test.Run("tap watchAdButton", "tap watchAdButton", "tap watchAdButton", "tap watchAdButton");
        AdBoostData data = TestGame.Get<AdBoostData>(GameManager.Instance, "adBoostData");
        data.timeLeft = 62; // runs out after the next day's views come back
        data.lastAdPlaysReset = DateTime.Now.AddDays(-1);

        // 63 s covers the 62 s left, so by the end the boost has expired: the modifier falls back
        // to 1 and both progress bars empty.
        test.Run("wait 63");

        string screen = test.Screen();
        Assert.Equal(1, GameManager.Instance.CurrAdRevModifier);
        Assert.Contains("playWindow/adBoostTime: 00:00:00", screen);
        Assert.Contains("adBoostScreen/adsLeftText: 4", screen);
        // The line ends right after the path with no "(disabled)" mark, so the button can be used
        // again.
        Assert.Contains("[GameManager/UI/adBoostScreen/watchAdButton]\n", screen);
        Assert.Equal(0, GameManager.Instance.ui.adBoostScreen.adProgressBar.fillAmount);
        Assert.Equal(0, GameManager.Instance.ui.playWindow.adBoostProgressBar.fillAmount);
    }
}
