/*
 * Taps each button of the settings screen and checks its effect. The effects are the player ID
 * text, the mute of both audio sources and its PlayerPrefs flag, notification scheduling, the
 * stats and contact screens, and the URLs opened. The second test checks that mute and
 * notifications-off survive a restart; the third checks the ID text on an offline start.
 */
using UnityEngine;
using Xunit;
using Notifications = UTNotifications.Manager;

public class SettingsTests
{
    [Fact]
    public void EachSettingDoesItsPart()
    {
        TestGame test = TestGame.Start();

        test.Run("tap SettingsButton");
        // The ID is 16 upper-case hex digits.
        Assert.Matches("settingsScreen/playfabIDText: PlayerID: [0-9A-F]{16}\n", test.Screen());

        test.Run("tap audioButtonImage");
        Assert.True(GameManager.Instance.audioManager.musicSource.mute);
        // Mute is kept in PlayerPrefs under "Muted", which the restart test below depends on.
        Assert.Equal(1, PlayerPrefs.GetInt("Muted"));
        test.Run("tap audioButtonImage");
        // The second tap unmutes; this check is on the sfx source, the first one on music.
        Assert.False(GameManager.Instance.audioManager.sfxSource.mute);

        test.Run("tap notificationButton");
        Assert.Contains("settingsScreen/notificationText: OFF", test.Screen());
        // Turning notifications off removes every scheduled one.
        Assert.Empty(Notifications.Instance.Scheduled);
        test.Run("tap notificationButton");
        Assert.Contains("settingsScreen/notificationText: ON", test.Screen());
        Assert.Equal(9991002, Assert.Single(Notifications.Instance.Scheduled).Id); // the storeroom fills; no ad boost runs out

        test.Run("tap statsButton", "tap contactButton");
        string screen = test.Screen();
        Assert.Contains("lifetimeStatsScreen/lifetimeMoney: 1.00", screen);
        Assert.Contains("lifetimeStatsScreen/resets: 0", screen);
        Assert.Contains("[GameManager/UI/settingsScreen/contactScreen/closeButton]", screen);

        test.Run("tap rateButton", "tap restoreButton", "tap socialButton", "tap twitchConnectButton");
        // Of the four taps, only rate and the connect button open a URL, in tap order. On the
        // default platform, rate opens the Android URL.
        Assert.Equal(new[] { GameManager.Instance.rateGameUrlAndroid, "https://api.twitch.tv/kraken/oauth2/authorize?response_type=token&client_id=YOUR_TWITCH_CLIENT_ID&redirect_uri=undeadtycoon://oauth/callback/twitch/&scope=user_read" }, Application.OpenedURLs);
        Application.platform = RuntimePlatform.IPhonePlayer;
        test.Run("tap rateButton");
        // On the iPhone platform the rate button opens the Apple URL, the third URL opened in this
        // test.
        Assert.Equal(GameManager.Instance.rateGameUrlApple, Application.OpenedURLs[2]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NotificationsAndMuteStayOffAfterARestart()
    {
        TestGame test = TestGame.Start();
        test.Run("tap SettingsButton", "tap notificationButton", "tap audioButtonImage", "quit");

        test = TestGame.Start(test.dir);
        GameManager.Instance.AddMoney(200000);
        // Watching an ad starts a boost whose end could be scheduled as a notification. With
        // notifications off, nothing is scheduled and the manager is never initialized.
        test.Run("tap adboostButton/button", "tap watchAdButton", "tap SettingsButton");

        Assert.Contains("settingsScreen/notificationText: OFF", test.Screen());
        Assert.False(Notifications.Instance.Initialized);
        Assert.Empty(Notifications.Instance.Scheduled);
        Assert.True(GameManager.Instance.audioManager.musicSource.mute);
    }

    [Fact]
    public void OfflineThePlayerIdIsTheLastOneLoggedIn()
    {
        TestGame test = TestGame.Start();
        // The ID that the online start saved in PlayerPrefs.
        string id = PlayerPrefs.GetString(PlayFabManager.PREF_PLAYFAB_PLAYER_ID);
        test.Run("quit");

        test = TestGame.Start(test.dir, offline: true);
        test.Run("tap SettingsButton");

        // Offline, the saved ID is shown after "Not Logged In - ".
        Assert.Contains("settingsScreen/playfabIDText: Not Logged In - " + id + "\n", test.Screen());
    }
}
