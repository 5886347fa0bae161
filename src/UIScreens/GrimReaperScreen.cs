/*
 * Shows the reset confirmation dialog. Each ToClaimMinionChange message rewrites the confirm line
 * and an advice line from the claimable and available minion counts. ConfirmReset broadcasts
 * MinionResetStarted, and the MinionResetCompleted message hides both this screen and its
 * animation screen. Initialize hides both screens and registers the two message handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrimReaperScreen: Screen
{
    public GrimReaperAnimationScreen animationScreen;
    public Text ConfirmText;
    public Text GrimDialogText;

    public override void Initialize() 
    {
        HideScreen();
        
        animationScreen.Initialize();
        animationScreen.HideScreen();

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.ToClaimMinionChange, UpdateAllToClaimMinionText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MinionResetCompleted, ResetComplete);
    }

    public override void OnMinionReset() {}

    public void UpdateAllToClaimMinionText()
    {
        double toClaim = GameManager.Instance.ToClaimMinions;
        double currentAvailable = GameManager.Instance.AvailableMinions;

        NumberDetails details = UtilityTools.MoneyTools.GetNumberDetails(toClaim);
        // When the formatter returns no scale suffix, the raw count is printed with thousands
        // separators; otherwise the short form is printed followed by its suffix.
        ConfirmText.text = "Are you sure you want to reset? You will gain " + (details.Scale.Equals(string.Empty) ? toClaim.ToString("#,##0") : details.FormattedNumber + " " + details.Scale) + " additional undead workers.";
        // Example with 10 available: 25 to claim passes both tests (25 > 20 and 25 > 10), 15 falls
        // to the middle message, and 5 falls to the last one.
        if (toClaim > (currentAvailable * 2) && toClaim > 10)
        {
            GrimDialogText.text = "There's lots of souls to claim, I would reset";
        }
        else if (toClaim > currentAvailable)
        {
            GrimDialogText.text = "I would wait for more souls before resetting";
        }
        else
        {
            GrimDialogText.text = "I would not reset yet, you won't get many workers";
        }
    }

    public void ConfirmReset()
    {
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.MinionResetStarted);
    }

    public void ResetComplete() 
    {
        animationScreen.HideScreen();
        HideScreen();
    }

    public void CancelReset() {
        HideScreen();
    }
}
