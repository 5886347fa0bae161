/*
 * Shows an unlock's title, icon and multipliers for SHOW_TIME_SECONDS, playing the unlock sound,
 * and then hides itself; SetupElement starts it hidden.
 */
using UnityEngine;
using UnityEngine.UI;

// Pops up for a few seconds when a business or tower unlock is reached
public class UnlockPopupUIElement : MonoBehaviour
{
    public Text titleText;
    public Image unlockIcon;
    public Text descriptionText;

    public static float SHOW_TIME_SECONDS = 3f;

    public void SetupElement()
    {
        gameObject.SetActive(false);
    }

    public void ShowUnlockDetails(string title, Sprite icon, Unlock unlock)
    {
        titleText.text = title;
        unlockIcon.sprite = icon;
        // Only multipliers other than 1 are shown: revenue 2 and time 1 give "Profits x2 ".
        descriptionText.text = (unlock.revenueMultiplier != 1 ? "Profits x" + unlock.revenueMultiplier + " " : string.Empty)
            + (unlock.timeMultiplier != 1 ? "Speed x" + unlock.timeMultiplier : string.Empty);
        gameObject.SetActive(true);
        GameManager.Instance.audioManager.PlaySound(SoundType.UNLOCK);
        // Cancelling the pending hide lets a new popup stay its full three seconds instead of
        // being hidden early by the timer of an earlier one.
        CancelInvoke("HidePopup");
        Invoke("HidePopup", SHOW_TIME_SECONDS);
    }

    void HidePopup()
    {
        gameObject.SetActive(false);
    }
}
