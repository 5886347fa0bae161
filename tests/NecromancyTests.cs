/*
 * MonteyIntro taps a new player through the intro with fixed counts of dialogs and waits. Its
 * TapEnemy finds the single summoned enemy by its screen line and taps it. NecromancyTests use
 * both to check the reward of a tapped enemy, the XP that raises the necromancy level, and the
 * rare soul gem roll.
 */
using System;
using System.Linq;
using Xunit;

// Montey's intro as a new player taps through it, up to the businesses being shown
public static class MonteyIntro
{
    public static void Play(TestGame test)
    {
        test.Run("tap summonButton", "wait 2");
        Continue(test, 3);
        test.Run("wait 6", "tap summonButton", "wait 2");
        Continue(test, 2);
        TapEnemy(test);
        test.Run("wait 2");
        Continue(test, 2);
    }

    static void Continue(TestGame test, int dialogs)
    {
        // Each continue tap is followed by half a second, so the next dialog is on screen before
        // the next tap.
        for (int i = 0; i < dialogs; i++) { test.Run("tap continueButton", "wait 0.5"); }
    }

    // Taps the one summoned enemy on screen
    public static void TapEnemy(TestGame test)
    {
        // Tappable elements are the lines in brackets. Single fails the test if no enemy, or more
        // than one, is on screen.
        string enemy = test.Screen().Split('\n').Single(l => l.Contains("Enemy(Clone)") && l.StartsWith("["));
        // Run returns an empty string for a tap that went through, and text such as "is disabled"
        // when it did not.
        Assert.Equal(string.Empty, test.Run("tap " + enemy.Trim('[', ']')));
    }
}

public class NecromancyTests
{
    [Fact]
    public void SummonedEnemiesPayMoneyAndXpUntilTheLevelRises()
    {
        TestGame test = TestGame.Start();
        // A fixed seed makes the money and XP rolls below come out the same on every run.
        UnityEngine.Random.InitState(1);
        MonteyIntro.Play(test);
        Assert.Contains("businessName: Grave Digging", test.Screen());
        Assert.Equal(49, GameManager.Instance.NecromancyCurrentXp);

        // The 10 second wait matches the summon cooldown that TestGame.Start sets.
        test.Run("wait 10", "tap summonButton", "wait 1");
        Assert.Contains("summonButton] (disabled)", test.Screen());
        double money = GameManager.Instance.CurrentMoney;
        MonteyIntro.TapEnemy(test);
        Assert.True(GameManager.Instance.CurrentMoney - money >= 4.5);
        Assert.Contains("rewardText: +", test.Screen());
        Assert.Equal(78, GameManager.Instance.NecromancyCurrentXp);

        // Eight seconds after the last tap is still inside the 10 second cooldown, so the summon
        // is refused; 2 more seconds make 10.
        Assert.Contains("is disabled", test.Run("wait 8", "tap summonButton"));
        test.Run("wait 2", "tap summonButton", "wait 1");
        MonteyIntro.TapEnemy(test);
        Assert.Contains("necromanyLevelText: Lvl. 2", test.Screen());
        // Each enemy gives 29 XP: 49 + 29 = 78, then 78 + 29 = 107. That passes the 100 needed for
        // level 2 and leaves 7.
        Assert.Equal(7, GameManager.Instance.NecromancyCurrentXp);
        Assert.Equal(282, GameManager.Instance.NecromancyXpToNextLevel);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void TheRareRollGivesASoulGemInsteadOfMoney()
    {
        TestGame test = TestGame.Start();
        MonteyIntro.Play(test);
        test.Run("wait 10", "tap summonButton", "wait 1");
        // Picks the first seed below 10000 whose first System.Random draw is above 0.99. Seeding
        // the game's random with it makes this tap land on the rare roll.
        int seed = Enumerable.Range(0, 10000).First(s => new Random(s).NextDouble() > 0.99);
        UnityEngine.Random.InitState(seed);
        double money = GameManager.Instance.CurrentMoney;

        MonteyIntro.TapEnemy(test);

        Assert.Equal(1, GameManager.Instance.CurrentSoulGems);
        Assert.Equal(money, GameManager.Instance.CurrentMoney);
        Assert.Contains("rewardText: +1", test.Screen());
    }
}
