/*
 * Holds handlers for the grim reaper panel. Each one reaches through GameManager's UI to the
 * reaper screens: FireLazers starts the cast animation and runs its coroutine on this component;
 * DoReset hides the reaper screen and resets minions; FadeComplete hides the animation screen and
 * broadcasts MinionResetCompleted.
 */
using UnityEngine;

public class GrimReaperAnimBgPanel : MonoBehaviour
{
    public void FadeComplete()
    {
        GameManager.Instance.ui.minionsWindow.grimReaperScreen.animationScreen.HideScreen();
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.MinionResetCompleted);
    }

    public void FireLazers()
    {
        GameManager.Instance.ui.minionsWindow.grimReaperScreen.animationScreen.StartReaperCastAnimation();
        // The coroutine runs on this MonoBehaviour, so it stops if this object is deactivated.
        StartCoroutine(GameManager.Instance.ui.minionsWindow.grimReaperScreen.animationScreen.FireLazers());
    }

    public void DoReset()
    {
        GameManager.Instance.ui.minionsWindow.grimReaperScreen.HideScreen();
        GameManager.Instance.ResetClaimMinions();
    }
}
