using Xunit;

public class BackKeyTests
{
    [Fact]
    public void BackClosesTheOpenScreenThenOpensTheExitScreenWhoseSaveAndExitSaves()
    {
        TestGame test = TestGame.Start();
        GameManager.Instance.AddMoney(1000);
        test.Run("tap SettingsButton", "tap statsButton");
        Assert.Contains("lifetimeStatsScreen/resets", test.Screen());

        test.Run("back"); // the sub-screen on top closes first
        string screen = test.Screen();
        Assert.DoesNotContain("lifetimeStatsScreen/", screen);
        Assert.Contains("settingsScreen/playfabIDText", screen);

        test.Run("wait 1", "back");
        screen = test.Screen();
        Assert.DoesNotContain("settingsScreen/", screen);
        Assert.DoesNotContain("exitScreen/", screen);

        test.Run("wait 1", "back");
        Assert.Contains("[GameManager/UI/exitScreen/saveExitButton]", test.Screen());
        test.Run("tap saveExitButton");
        Assert.True(test.game.Ended);
        Assert.Empty(UnityEngine.Engine.Errors);

        TestGame.Start(test.dir);
        Assert.Equal(1001, GameManager.Instance.CurrentMoney);
    }

    [Fact]
    public void BackDuringADialogKeepsItAndOpensNoExitScreen()
    {
        TestGame test = TestGame.Start();
        test.Run("tap summonButton", "wait 2", "back");

        string screen = test.Screen();
        Assert.Contains("dialogScreen/nameplateText: Montey", screen);
        Assert.DoesNotContain("exitScreen/", screen);
    }
}
