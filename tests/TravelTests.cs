/*
 * Drives a freshly started game with scripted taps and waits, then checks the screen text dump and
 * GameManager state. Together the tests cover buying a second region, travelling between regions,
 * and a minion reset undoing that purchase. Each test starts its own TestGame and adds money
 * directly through AddMoney, so the purchases do not depend on earning income first.
 */
using Xunit;

public class TravelTests
{
    /// <summary>
    /// Prefix of the first business's ownBusinessFor label; appending an amount checks the value
    /// shown in the active region: 1.00 at Graveyard Tower and 1,000.00 at Bone Spire.
    /// </summary>
    const string Business1For = "BusinessUIElement(Clone)#1/ownBusinessElement/ownBusinessFor: ";

    [Fact]
    public void BuyTheSecondTowerTravelThereAndBack()
    {
        TestGame test = TestGame.Start();
        MonteyIntro.Play(test);
        // 3e10 covers the 2.5e10 Bone Spire price ("25.000 Billion") with 5e9 to spare.
        GameManager.Instance.AddMoney(3e10);
        test.Run("wait 10", "tap summonButton", "wait 1", "tap TravelButton");
        string screen = test.Screen();
        Assert.Contains("regionContainer/Graveyard Tower: Graveyard Tower - You are here", screen);
        Assert.Contains("regionContainer/Bone Spire: Bone Spire - Buy for 25.000 Billion", screen);
        Assert.Contains("[GameManager/UI/travelScreen/regionContainer/Plague Citadel] (disabled)", screen);
        Assert.Contains(Business1For + "1.00", screen);

        // Money is captured before the tap so the next assertion can check that exactly the price
        // was deducted, to one decimal place.
        double money = GameManager.Instance.CurrentMoney;
        test.Run("tap Bone Spire");
        Assert.Equal(money - 2.5e10, GameManager.Instance.CurrentMoney, 1);
        Assert.Contains("Bone Spire: Bone Spire - Travel", test.Screen());

        // Once Bone Spire is bought its label reads Travel, so tapping the same element again
        // moves there instead of buying.
        test.Run("tap Bone Spire");
        screen = test.Screen();
        Assert.Equal("Bone Spire", GameManager.Instance.GetActiveRegionMeta().RegionName);
        Assert.DoesNotContain("travelScreen/", screen);
        Assert.DoesNotContain("Enemy(Clone)", screen); // the old tower's summoned enemy is gone
        Assert.Contains(Business1For + "1,000.00", screen);

        // Returning home brings the first business's amount back to 1.00.
        test.Run("tap TravelButton", "tap Graveyard Tower");
        Assert.Equal("Graveyard Tower", GameManager.Instance.GetActiveRegionMeta().RegionName);
        Assert.Contains(Business1For + "1.00", test.Screen());
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void AMinionResetTakesBackTheBoughtTowerAndReturnsHome()
    {
        TestGame test = TestGame.Start();
        GameManager.Instance.AddMoney(2e12);
        test.Run("wait 1.5", "tap TravelButton", "tap Bone Spire", "tap Bone Spire");
        Assert.Equal("Bone Spire", GameManager.Instance.GetActiveRegionMeta().RegionName);

        // After the reset and confirmation, the active region is back to Graveyard Tower and Bone
        // Spire shows its purchase price again.
        test.Run("tap minionButton/button", "tap minionResetButton", "tap confirmButton", "wait 10", "tap TravelButton");

        Assert.Equal("Graveyard Tower", GameManager.Instance.GetActiveRegionMeta().RegionName);
        Assert.Contains("Bone Spire: Bone Spire - Buy for 25.000 Billion", test.Screen());
    }
}
