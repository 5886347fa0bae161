using Xunit;

public class StartTests
{
    [Fact]
    public void NewDeviceStartsANewGameOnThePlayScreen()
    {
        TestGame test = TestGame.Start();

        string screen = test.Screen();

        Assert.Contains("playWindow/moneyText: 1.00", screen);
        Assert.Contains("Click the spellbook", screen);
        Assert.DoesNotContain("LoadingScreen/loadingText", screen);
    }
}
