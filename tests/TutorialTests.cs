/*
 * Plays a new game step by step, matching tutorial and dialog text in the screen dump. The tests
 * check Montey's intro up to the first business and the unlocking of menu buttons at rising money
 * thresholds. Continue taps through dialogs and returns the screens it saw, so assertions can
 * match text from dialogs that have already closed.
 */
using System.Linq;
using Xunit;

public class TutorialTests
{
    // Each dialog's continue button wakes a moment after the dialog shows
    static string Continue(TestGame test, int dialogs = 1)
    {
        // Each round waits, captures the screen, then taps continue. With dialogs = 3, the result
        // is three screen dumps joined in order, one per dialog.
        return string.Concat(Enumerable.Range(0, dialogs).Select(i => test.Run("wait 0.4", "screen", "tap continueButton")));
    }

    [Fact]
    public void ANewGameWalksThroughMonteysIntroToTheFirstBusiness()
    {
        TestGame test = TestGame.Start();
        Assert.Contains("tutorialText: Click the spellbook to practice your necromancy spellcasting!", test.Screen());
        Assert.DoesNotContain("businessesContainer", test.Screen());

        test.Run("tap summonButton", "wait 1");
        // The first summon opens three dialogs in a row.
        string dialogs = Continue(test, 3);
        Assert.Contains("dialogText: Gah! Master, you summoned me! I'm Montey, your loyal skeleton.", dialogs);
        Assert.Contains("dialogScreen/nameplateText: Montey", dialogs);
        Assert.Contains("tutorialText: Necromancy can take a lot out of you!", test.Screen());

        // Waiting 6 seconds lets the tutorial move on to its next hint.
        test.Run("wait 6");
        Assert.Contains("tutorialText: Click the spellbook to keep practicing", test.Screen());
        test.Run("tap summonButton", "wait 1");
        Continue(test, 2);
        Assert.Contains("tutorialText: Tap one of the recently raised minions", test.Screen());

        // Tapping the first summoned enemy earns the money that triggers the business dialogs.
        test.Run("tap Enemy(Clone)#1", "wait 2");
        Assert.Contains("dialogText: Money! Now we can start fixing up this old tower.", Continue(test, 2));
        Assert.Contains("ownBusinessName: Grave Digging", test.Screen());

        test.Run("tap BusinessUIElement(Clone)#1/ownBusinessElement/ownBusinessButton", "wait 3");

        string screen = test.Screen();
        Assert.Contains("dialogText: Excellent! Businesses earn money all by themselves.", screen);
        Assert.Contains("BusinessUIElement(Clone)#1/businessUIElement/currentLevelText: 1", screen);
        Assert.DoesNotContain("tutorialTextScreen", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void MenuButtonsAppearAtTheirThresholdsWithTheirDialogs()
    {
        TestGame test = TestGame.Start();
        // With 2998 added, no menu button is shown yet; the first step's single added unit is
        // enough to reveal the overseer button.
        GameManager.Instance.AddMoney(2998);
        test.Run("wait 1.1");
        Assert.DoesNotContain("Button/button]", test.Screen());
        Assert.DoesNotContain("playWindow/AlchemyButton]", test.Screen());
        Assert.DoesNotContain("playWindow/TravelButton]", test.Screen());

        (double money, string button, string dialog, int dialogs)[] steps = {
            (1, "overseerButton/button]", "You can now hire Overseers!", 2),
            (200000, "adboostButton/button]", "Watch an ad to double your profits", 2),
            (5000000, "playWindow/AlchemyButton]", "The Alchemy Room is open!", 4),
            (100000000, "soulgemShopButton/button]", "The Soul Gem Shop is open!", 2),
            (3000000000, "playWindow/TravelButton]", "Claiming resets your businesses", 3),
        };
        // Money is added on top of earlier steps, so the totals grow. After each 1.1 second wait,
        // the step's button must appear, and its dialog text must show within the given number of
        // dialogs.
        foreach ((double money, string button, string dialog, int dialogs) in steps)
        {
            GameManager.Instance.AddMoney(money);
            test.Run("wait 1.1");
            Assert.Contains(button, test.Screen());
            Assert.Contains(dialog, Continue(test, dialogs));
        }

        // After all steps, the minion button is visible and no dialog is left open.
        string screen = test.Screen();
        Assert.Contains("[GameManager/UI/playWindow/minionButton/button]", screen);
        Assert.Contains("playWindow/soulgemText: 10", screen);
        Assert.DoesNotContain("dialogScreen", screen);
    }
}
