/*
 * The helpers start a game in a new folder and quit so gamedata.dat is written. They then rewrite
 * that file's JSON and start again in the same folder, so a test can begin from an edited save.
 * LocalMoney and CloudMoney read the money back from the local file and from the cloud store's
 * record, which hold the same JSON format. The tests cover which save wins on start, the offline
 * window after a start or a resume, a save that can't be written, and a print-and-parse round trip
 * of each data class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// Saving (local file and cloud), offline earnings, and the save data's round trip through text
public class SaveTests
{
    // Edits DIR/gamedata.dat as the game reads and writes it
    internal static void EditSave(string dir, Action<JSONObject> edit)
    {
        string file = Path.Combine(dir, "gamedata.dat");
        // Uses the same JSONObject arguments as LocalMoney, CloudMoney and RoundTrip.
        JSONObject save = new JSONObject(File.ReadAllText(file), -2, false, false);
        edit(save);
        File.WriteAllText(file, save.Print(false));
    }

    // A player who is past Montey's intro (the businesses are shown): a new game, quit, its tutorial flags set, started again
    internal static TestGame StartPastIntro(Action<JSONObject> edit = null)
    {
        TestGame first = TestGame.Start();
        // Quitting writes the save that the edit below changes.
        first.Run("quit");
        EditSave(first.dir, save =>
        {
            TutorialData tutorial = TutorialData.fromJSON(save.GetField(TutorialData.JSONName));
            tutorial.WelcomeMessageComplete = tutorial.SummonMonteyComplete = true;
            save.SetField(TutorialData.JSONName, tutorial.toJSON());
            // The caller's edit runs after the tutorial flags are set, so it can change those too.
            edit?.Invoke(save);
        });
        // Starting with first.dir loads that folder's edited save instead of making a new one.
        return TestGame.Start(first.dir);
    }

    static void OwnFirstBusiness(JSONObject save)
    {
        // Region data is stored under its JSON name followed by the region number. Owning
        // business0 at level 1 gives the 1 per second that the offline checks count on.
        RegionData region = RegionData.fromJSON(save.GetField(RegionData.JSONName + "1"));
        region.business0.isOwned = true;
        region.business0.currentLevel = 1;
        save.SetField(RegionData.JSONName + "1", region.toJSON());
    }

    internal static MoneyData LocalMoney(string dir)
    {
        JSONObject save = new JSONObject(File.ReadAllText(Path.Combine(dir, "gamedata.dat")), -2, false, false);
        return MoneyData.fromJSON(save.GetField(MoneyData.JSONName));
    }

    // The money in the PlayFab stand-in's record of the (only) player of DIR
    internal static MoneyData CloudMoney(string dir)
    {
        using JsonDocument store = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "playfab", "store.json")));
        // UserData holds one member per player, and Single fails unless there is exactly one. Its
        // FULL_GAME_DATA string holds the whole save as text.
        string record = store.RootElement.GetProperty("UserData").EnumerateObject().Single().Value.GetProperty("FULL_GAME_DATA").GetString();
        return MoneyData.fromJSON(new JSONObject(record, -2, false, false).GetField(MoneyData.JSONName));
    }

    [Fact]
    public void QuitSavesLocallyAndInTheCloudAndTheCloudGameComesBackWhenTheFileIsGone()
    {
        TestGame test = TestGame.Start();
        GameManager.Instance.AddMoney(1000);
        test.Run("quit");

        Assert.True(test.game.Ended);
        // This is the starting money of 1 plus the 1000 added.
        Assert.Equal(1001, LocalMoney(test.dir).money);
        Assert.Equal(1001, CloudMoney(test.dir).money);

        File.Delete(Path.Combine(test.dir, "gamedata.dat"));
        // With gamedata.dat gone, the start loads the game from the cloud record.
        test = TestGame.Start(test.dir);
        Assert.Contains("playWindow/moneyText: 1,001.00", test.Screen());
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void NewerCloudDataWinsOverOlderLocalData()
    {
        TestGame test = TestGame.Start();
        test.Run("quit");
        // A copy of the save taken before the 5000 is added.
        string olderLocal = File.ReadAllText(Path.Combine(test.dir, "gamedata.dat"));
        test = TestGame.Start(test.dir);
        GameManager.Instance.AddMoney(5000);
        test.Run("quit");
        // The local file now holds the older money of 1, while the cloud record holds 5001.
        File.WriteAllText(Path.Combine(test.dir, "gamedata.dat"), olderLocal);

        test = TestGame.Start(test.dir);

        Assert.Equal(5001, GameManager.Instance.CurrentMoney);
        Assert.Contains("playWindow/moneyText: 5,001.00", test.Screen());
    }

    [Fact]
    public void StartAfterHoursAwayShowsTheOfflineEarnings()
    {
        TestGame test = StartPastIntro(save =>
        {
            OwnFirstBusiness(save);
            GameData game = GameData.fromJSON(save.GetField(GameData.JSONName));
            // Three hours before now, as seen by the start that reads this save.
            game.lastTimeOnline = DateTime.Now.AddHours(-3);
            save.SetField(GameData.JSONName, game.toJSON());
        });

        string screen = test.Screen();
        Assert.Contains("offlineWindow/timeSpentOffline: You were away for 3h 0m", screen);
        Assert.Contains("offlineWindow/earnedWhileOffline: 10,800.00", screen); // 1 a second for 3 hours
        Assert.Contains("offlineWindow/deliveriesWhileOffline: 3", screen);     // one an hour
        // At least the starting 1 plus the 10,800 earned offline.
        Assert.True(GameManager.Instance.CurrentMoney >= 10801);

        test.Run("tap okButton");
        Assert.DoesNotContain("offlineWindow", test.Screen());
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void ResumeAfterMoreThanThreeMinutesShowsTheOfflineEarnings()
    {
        TestGame test = StartPastIntro(OwnFirstBusiness);

        // An immediate pause and resume is far below the three minutes the test's name gives.
        test.Run("pause", "resume");
        Assert.DoesNotContain("offlineWindow", test.Screen()); // a short pause shows nothing

        test.Run("pause");
        // gameData is read by reflection. Moving its lastTimeOnline back 10 minutes while paused
        // makes the resume see a 10 minute absence.
        GameData game = TestGame.Get<GameData>(GameManager.Instance, "gameData");
        game.lastTimeOnline = game.lastTimeOnline.AddMinutes(-10);
        test.Run("resume");

        string screen = test.Screen();
        Assert.Contains("offlineWindow/timeSpentOffline: You were away for 0h 10m", screen);
        // 600 seconds at 1 a second.
        Assert.Contains("offlineWindow/earnedWhileOffline: 600.00", screen);
        Assert.Empty(UnityEngine.Engine.Errors);
    }

    [Fact]
    public void AFailedWriteOfTheSaveFileIsNotTakenForASave()
    {
        TestGame test = TestGame.Start();
        File.Delete(Path.Combine(test.dir, "gamedata.dat"));
        // A directory at the file's path makes writing the file throw.
        Directory.CreateDirectory(Path.Combine(test.dir, "gamedata.dat")); // the file can't be written
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        // Console.Error is swapped for a StringWriter to catch the logged failure. It is put back
        // in finally, even if Run throws.
        Console.SetError(log);
        try { test.Run("pause"); } finally { Console.SetError(stderr); }

        // The failed write ends up in the log, and the pause command returns without throwing.
        Assert.Contains("OnApplicationPause.Save failed", log.ToString());
    }

    static T RoundTrip<T>(AbstractData<T> data, Func<JSONObject, T> fromJSON)
    {
        // Prints the object's JSON, parses that text back and rebuilds the object with the class's
        // own fromJSON. It then requires every member to match strictly.
        T back = fromJSON(new JSONObject(data.toJSON().Print(false), -2, false, false));
        Assert.Equivalent(data, back, strict: true);
        return back;
    }

    [Fact]
    public void SaveDataComesBackEqualThroughPrintAndParse()
    {
        // These are values at the edges of double: 17 significant digits, huge exponents,
        // double.MaxValue and 0.1. They match only if printing keeps full precision.
        RoundTrip(new MoneyData { money = 1.2345678901234567e300, lifetimeMoneyGained = 9.87654321e250, sessionMoneyGained = 0.1,
            allTimeMoneyGained = double.MaxValue, soulGems = 42, lifetimeSoulGems = 1234 }, MoneyData.fromJSON);
        RoundTrip(new MinionData { availableMinions = 3.3e120, toClaimMinions = 1.0 / 3, lifetimeminions = 7e200, sessionminions = 2, sessionmoneyforminions = 5.5e99 }, MinionData.fromJSON);
        RoundTrip(new StoreData { ProfitBoostsOwned = 1, SpeedBoostsOwned = 2, AdBoostsOwned = 3, StarterBoostOwned = 1,
            IAPReceipts = new List<string> { "receiptA1", "receipt B2" } }, StoreData.fromJSON);
        // A float with a fractional part and a DateTime must survive printing.
        RoundTrip(new AdBoostData { timeLeft = 21599.5f, adsLeftToday = 2, lastAdPlaysReset = DateTime.Now.AddDays(-1) }, AdBoostData.fromJSON);
        RoundTrip(new GameData { totalTimePlayedActive = 12345.678, totalTimePlayedInactive = 1e7 / 3, numberOfGameResets = 4,
            requestForRatingShown = true, lastTimeOnline = DateTime.Now.AddHours(-5) }, GameData.fromJSON);
        RoundTrip(new NecromancyData { necromancyLevel = 12, currentXpTowardNextLevel = 77, nextLevelXp = 4156, totalXp = 30000, storedCurrentTime = 6.5f }, NecromancyData.fromJSON);
        // An older save without a total XP gets it from its level and XP: 100 + 282 to reach level 3, plus 5
        Assert.Equal(387, NecromancyData.fromJSON(new NecromancyData { necromancyLevel = 3, currentXpTowardNextLevel = 5 }.toJSON()).totalXp);
        RoundTrip(new TutorialData { WelcomeMessageComplete = true, FirstBusinessPurchased = true, MapDialog2Complete = true, OkToCloseReminder = true }, TutorialData.fromJSON);
        RoundTrip(new OverseerData { isHired = true }, OverseerData.fromJSON);
        RoundTrip(new MinionUpgradeData { isUnlocked = true }, MinionUpgradeData.fromJSON);

        RegionData region = new RegionData { isOwned = true, numTimesPurchased = 3 };
        // Business slots left unset must also come back equal to their defaults.
        region.business0 = new BusinessData { isOwned = true, currentLevel = 500, storedCurrentTime = 0.125f };
        region.business9 = new BusinessData { isOwned = true, currentLevel = 7, storedCurrentTime = 1234.5f };
        RoundTrip(region, RegionData.fromJSON);

        AlchemyData alchemy = new AlchemyData { timeLeftForNextDelivery = 1799.25f, supplyAmount = 17, lifetimeDeliveriesOpened = 99, AlchemyRoomUpgradeOwned = 1,
            activeRecipe = AlchemyScreen.AlchemyRewardIdentifier.SNAKE_OIL, chestOpen = new[] { true, false, true } };
        // Arrays of enums and of bools must keep their order.
        alchemy.activeChestIngredient = new[] { AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_1, AlchemyScreen.AlchemyRewardIdentifier.NECRO_POTION, AlchemyScreen.AlchemyRewardIdentifier.INSTA_MINIONS_POTION };
        alchemy.profitBoostPotionData = new PotionData { potionCount = 3, potionTimeLeft = 299.75f };
        // A potion given only a count must keep its time at the default.
        alchemy.instantProfitPotionData = new PotionData { potionCount = 1000 };
        RoundTrip(alchemy, AlchemyData.fromJSON);
    }
}
