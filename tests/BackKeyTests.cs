/*
 * Tests of the back command. Back closes the topmost open screen. With nothing open it shows the
 * exit screen, whose Save & Exit ends the game after saving, and a restart from the same folder
 * reads that save back. While a dialog shows, back leaves the dialog up and opens no exit screen.
 */
using Xunit;

public class BackKeyTests
{
    [Fact]
    public void BackClosesTheOpenScreenThenOpensTheExitScreenWhoseSaveAndExitSaves()
    {
        TestGame test = SaveTests.StartPastIntro();
        GameManager.Instance.AddSoulGem(1, true); // an autosave, less than 60 s before Save & Exit
        GameManager.Instance.AddMoney(200000); // the overseer and ad boost buttons unlock, two dialogs each
        for (int i = 0; i < 4; i++) { test.Run("wait 1", "tap continueButton"); }
        // Run gives empty text for this tap, the output Main writes to the console.
        Assert.Equal(string.Empty, test.Run("tap adboostButton/button"));
        test.Run("back", "wait 1");
        Assert.DoesNotContain("adBoostScreen/", test.Screen());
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
        // 1.00 from the intro plus the 200000 added is 200001, so the restarted game read the
        // saved money.
        Assert.Equal(200001, GameManager.Instance.CurrentMoney);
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
