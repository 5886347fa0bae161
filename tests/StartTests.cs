/*
 * Starts the game on a new folder, on a folder with a saved game, offline, and on a folder with an
 * unreadable save, and checks the first screen each time. The offline case also checks that its
 * local save, which is newer than the cloud record, wins on the next online start.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewDeviceStartsANewGameOnThePlayScreen()
    {
        TestGame test = TestGame.Start();

        string screen = test.Screen();

        Assert.Contains("playWindow/moneyText: 1.00", screen);
        // A new game opens with the first tutorial prompt.
        Assert.Contains("Click the spellbook", screen);
        Assert.DoesNotContain("LoadingScreen/loadingText", screen);
    }

    [Fact]
    public void ASecondStartLoadsTheSavedGame()
    {
        TestGame test = TestGame.Start();
        GameManager.Instance.AddMoney(500);
        test.Run("quit");

        test = TestGame.Start(test.dir);

        string screen = test.Screen();
        Assert.Contains("playWindow/moneyText: 501.00", screen);
        Assert.DoesNotContain("LoadingScreen", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void OfflineStartNeedsNoLoginAndItsNewerLocalGameWinsOnTheNextOnlineStart()
    {
        TestGame test = TestGame.Start();
        test.Run("quit");

        test = TestGame.Start(test.dir, offline: true);
        // An offline start has no player ID.
        Assert.Null(PlayFabManager.Instance.PlayfabPlayerID);
        Assert.Contains("playWindow/moneyText: 1.00", test.Screen());
        GameManager.Instance.AddMoney(700);
        test.Run("quit");
        // The cloud record still holds the starting money, since the offline quit did not upload.
        Assert.Equal(1, SaveTests.CloudMoney(test.dir).money); // no cloud save without internet
        Assert.Equal(701, SaveTests.LocalMoney(test.dir).money);

        // Back online, the start logs in and the local 701 wins over the cloud's 1.
        test = TestGame.Start(test.dir);
        Assert.NotNull(PlayFabManager.Instance.PlayfabPlayerID);
        Assert.Contains("playWindow/moneyText: 701.00", test.Screen());
    }

    [Fact]
    public void ASaveFileThatHoldsNoSaveEndsInTheLoadingError()
    {
        string dir = Path.Combine(Path.GetTempPath(), "undead-tycoon-tests", System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // A file whose text is not a save.
        File.WriteAllText(Path.Combine(dir, "gamedata.dat"), "not a save");

        TestGame test = TestGame.Start(dir);

        string screen = test.Screen();
        Assert.Contains("LoadingScreen/loadingText: Loading failed", screen);
        Assert.Contains("LoadingScreen/errorText: Unknown error loading game.", screen);
        Assert.DoesNotContain("playWindow", screen); // the loading screen stays over the game
        // The game never gets past loading: there is no play window, no active button to tap, and
        // no GameManager.
        Assert.StartsWith("no active button", test.Run("tap summonButton"));
        Assert.Null(GameManager.Instance);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
