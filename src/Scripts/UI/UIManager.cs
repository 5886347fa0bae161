/*
 * Sets up every game screen at start and plays queued dialog sequences one at a time on the shared
 * DialogScreen. Initialize must run first. It gives the main screens their data, initializes and
 * hides the popups, hides the side screens, and subscribes ShowNextDialog to DialogContinue, the
 * message that moves a shown dialog on. ShowDialogSequence queues a sequence together with its end
 * message. ShowNextDialog then shows the next dialog of the current sequence; once that sequence
 * runs out, it hides the screen, broadcasts the end message and starts the next waiting sequence.
 */
using System.Collections.Generic;
using UnityEngine;

// Holds every screen of the game and the dialog sequences shown on the DialogScreen
public class UIManager : MonoBehaviour
{
    [Header("Screens")]
    public PlayScreen playWindow;
    public OverseerScreen overseerWindow;
    public MinionScreen minionsWindow;
    public TravelScreen travelScreen;
    public OfflineScreen offlineWindow;
    public AdBoostScreen adBoostScreen;
    public AlchemyScreen alchemyScreen;
    public StoreScreen storeWindow;
    public SettingsScreen settingsScreen;
    public ConnectSocialScreen connectSocialScreen;
    public RedeemCodeScreen redeemCodeScreen;

    [Header("Popups")]
    public IAPSuccessScreen iapSuccessScreen;
    public IAPFailureScreen iapFailureScreen;
    public SaveExitScreen saveExitScreen;
    public ConfirmationScreen confirmationScreen;
    public OutOfItemScreen outOfItemScreen;
    public DialogScreen dialogScreen;
    public ExitScreen exitScreen;
    public RatingScreen ratingScreen;
    public TutorialTextScreen tutorialTextScreen;

    /// <summary>
    /// Null exactly while no sequence is showing; ShowDialogSequence checks this to decide whether
    /// to start one at once.
    /// </summary>
    private Queue<DialogDefinition> currentDialogs;
    private MessagingManager.MessageType currentDialogsEndMessage;
    private Queue<KeyValuePair<Queue<DialogDefinition>, MessagingManager.MessageType>> waitingDialogs = new Queue<KeyValuePair<Queue<DialogDefinition>, MessagingManager.MessageType>>();

    public void Initialize(Region[] regions, Overseer[][] overseers, MinionUpgrade[] minionUpgrades, string playerPlayfabID)
    {
        // Only the first region goes to the play screen, so regions must hold at least one entry.
        playWindow.InitializeAndSetup(regions[0]);
        overseerWindow.InitializeAndSetup(overseers);
        minionsWindow.InitializeAndSetup(minionUpgrades);
        travelScreen.InitializeAndSetup(regions);
        settingsScreen.InitializeAndSetup(playerPlayfabID);

        // Only these popups get Initialize here; the screens above are set up through
        // InitializeAndSetup instead.
        Screen[] screens = { offlineWindow, adBoostScreen, alchemyScreen, storeWindow, connectSocialScreen, redeemCodeScreen, iapSuccessScreen,
            iapFailureScreen, saveExitScreen, confirmationScreen, outOfItemScreen, dialogScreen, exitScreen, ratingScreen };
        foreach (Screen screen in screens)
        {
            screen.Initialize();
            screen.HideScreen();
        }
        foreach (Screen screen in new Screen[] { overseerWindow, minionsWindow, travelScreen, settingsScreen }) { screen.HideScreen(); }

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.DialogContinue, ShowNextDialog);
    }

    public void ShowStartUpScreen()
    {
        // Example: 200 seconds offline shows the offline screen and 120 seconds does not; it is
        // also skipped if it is already active.
        if (UtilityTools.TimeTools.TimeSpentOffline(GameManager.Instance.LastTimeOnline).TotalSeconds > 180f && !offlineWindow.gameObject.activeSelf)
        {
            offlineWindow.ShowStartUpScreen();
        }
    }

    public void ShowTutorialWelcomeScreen()
    {
        playWindow.gameObject.SetActive(true);
    }

    public void ShowExitScreen()
    {
        exitScreen.ShowScreen();
    }

    public void ShowRatingWindow()
    {
        ratingScreen.ShowScreen();
    }

    // Shows the dialogs one by one, then broadcasts endMessage; a sequence asked for while another shows waits its turn
    public void ShowDialogSequence(Queue<DialogDefinition> dialogs, MessagingManager.MessageType endMessage)
    {
        waitingDialogs.Enqueue(new KeyValuePair<Queue<DialogDefinition>, MessagingManager.MessageType>(dialogs, endMessage));
        // Example: while A shows, a request for B only queues it; continuing past A's last dialog
        // broadcasts A's end message and then starts B.
        if (currentDialogs == null)
        {
            ShowNextDialog();
        }
    }

    /// <summary>
    /// With no current sequence and nothing waiting, a DialogContinue message does nothing.
    /// </summary>
    private void ShowNextDialog()
    {
        if (currentDialogs != null && currentDialogs.Count > 0)
        {
            dialogScreen.SetDialogDefinition(currentDialogs.Dequeue(), true);
            return;
        }
        if (currentDialogs != null)
        {
            // This is cleared before the broadcast. A listener that asks for another sequence
            // therefore starts the next waiting one at once, and the check below then finds a
            // current sequence and does nothing more.
            currentDialogs = null;
            dialogScreen.HideScreen();
            GameManager.Instance.MessagingManager.BroadCast(currentDialogsEndMessage);
        }
        if (currentDialogs == null && waitingDialogs.Count > 0)
        {
            KeyValuePair<Queue<DialogDefinition>, MessagingManager.MessageType> next = waitingDialogs.Dequeue();
            currentDialogs = next.Key;
            currentDialogsEndMessage = next.Value;
            dialogScreen.ShowScreen();
            // For an empty sequence this call finds no dialog, so it hides the screen again,
            // broadcasts that sequence's end message and moves on to the next one.
            ShowNextDialog();
        }
    }
}
