/*
 * Settings panel. InitializeAndSetup writes the player ID label and then calls Initialize.
 * Initialize hides the contact subscreen, prepares lifetime stats and matches the audio and
 * notification widgets to stored preferences. It then subscribes to messages that keep those
 * widgets current.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : Screen
{
    [Header("UI Elements")]
    public Text playfabIDText;
    public Image audioButtonImage;
    public Sprite audioOn;
    public Sprite audioOff;
    public Button notificationButton;
    public Text notificationText;

    [Header("Subscreens")]
    public ContactUsSubscreen contactScreen;
    public LifetimeStatsSubscreen lifetimeStatsScreen;

    public void InitializeAndSetup(string _playerPlayfabID)
    {
        if(_playerPlayfabID == null)
        {
            string lastLogInID = PlayerPrefs.GetString(PlayFabManager.PREF_PLAYFAB_PLAYER_ID, string.Empty);
            // With a null ID, the label adds the last stored ID when there is one: a stored "X"
            // gives "Not Logged In - X", and an empty or missing pref gives plain "Not Logged In".
            playfabIDText.text = "Not Logged In" + ( string.Empty != lastLogInID ? " - "+ lastLogInID : string.Empty);
        }
        else
        {
            playfabIDText.text = "PlayerID: " + _playerPlayfabID;
        }
        Initialize();
    }

    public override void Initialize()
    {
        contactScreen.HideScreen();
        lifetimeStatsScreen.Initialize();

        // A missing Muted key reads as 0, which takes the HandleAudioOff branch.
        int isMuted = PlayerPrefs.GetInt("Muted");
        if (isMuted == 1)
        {
            HandleAudioOn();
        }
        else
        {
            HandleAudioOff();
        }

        HandleNotificationPrefChange();
        

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Audio_On, HandleAudioOn);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Audio_Off, HandleAudioOff);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.PrefNotificationChange, HandleNotificationPrefChange);
    }

    public override void OnMinionReset()
    {
       
    }

    public void RateGame()
    {
        GameManager.Instance.LaunchRateGame();
    }
    
    public void ShowContactUsWindow()
    {
        GameManager.Instance.audioManager.PlaySound(SoundType.CLICK);
        // ChangeScreenActive toggles the window, so a second tap closes the contact window again.
        contactScreen.ChangeScreenActive();
    }

    public void ShowLifetimeStatsWindow()
    {
        GameManager.Instance.audioManager.PlaySound(SoundType.CLICK);
        lifetimeStatsScreen.ShowAndUpdate();
    }


    private void HandleAudioOff()
    {
        // The mapping runs against the names: audio off shows the audioOn sprite, and
        // HandleAudioOn shows audioOff.
        audioButtonImage.sprite = audioOn;
    }

    private void HandleAudioOn()
    {
        audioButtonImage.sprite = audioOff;
    }

    public void ManualDataSync()
    {
        GameManager.Instance.purchaser.RestorePurchases();
    }


    //Notifications
    void HandleNotificationPrefChange()
    {
        // The button tint and the label both follow the flag stored in GameManager: white with
        // "ON", gray with "OFF".
        if (GameManager.Instance.GetPrefNotificationsOn())
        {
            notificationButton.GetComponent<Image>().color = Color.white;
            notificationText.text = "ON";
        }
        else
        {
            notificationButton.GetComponent<Image>().color = Color.gray;
            notificationText.text = "OFF";
        }
    }

    public void ChangeNotificationPref()
    {
        // This only flips the stored flag. The button changes only when a PrefNotificationChange
        // message reaches HandleNotificationPrefChange.
        GameManager.Instance.SetPrefNotificationsOn(!GameManager.Instance.GetPrefNotificationsOn());
    }
}
