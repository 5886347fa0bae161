using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, as a player would, in a new device folder; one game per process at a time
public class TestGame
{
    public Game game;
    public string dir;

    public static TestGame Start(string dir = null, bool offline = false)
    {
        // The process-wide state a new app start would not have
        global::Screen.openScreens.Clear();
        global::Screen.backcooldown = 0;
        SetStatic(typeof(Purchaser), "m_StoreController", null);
        SetStatic(typeof(Purchaser), "m_StoreExtensionProvider", null);
        SetStatic(typeof(PlayScreen), "currBuyMultiplePos", 0);
        SetStatic(typeof(SaveDataManager), "alreadyWritingLocal", false);
        // A 10-second necromancy cooldown, which the tests' waits are timed against.
        UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS = 10;
        // Clearing the instances makes Game.Start build fresh managers instead of reusing the last
        // test's.
        GameManager.Instance = null;
        PlayFabManager.Instance = null;
        PlayFab.PlayFabClientAPI.Reset();
        UnityEngine.Purchasing.BillingStandIn.Reset();
        UTNotifications.Manager.Reset();

        TestGame test = new TestGame();
        // A new folder is made unless one is passed. Passing the same folder is how a restart on
        // one device is done.
        test.dir = dir ?? Path.Combine(Path.GetTempPath(), "undead-tycoon-tests", Guid.NewGuid().ToString("N"));
        test.game = Game.Start(test.dir, offline);
        return test;
    }

    public string Run(params string[] commands)
    {
        string output = string.Empty;
        foreach (string command in commands)
        {
            // The outputs of all commands are joined in order, so one call can tap and then read
            // the screen.
            output += game.Execute(command);
        }
        return output;
    }

    public string Screen()
    {
        return Run("screen");
    }

    // A private field of the game's own objects, read or set as the game keeps it
    public static T Get<T>(object target, string field)
    {
        // If the field isn't found, GetField returns null and the call throws, failing the test at
        // the lookup.
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
    }

    static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
    }
}
