/*
 * Drives a save progress bar from messages. Subscriptions made in Initialize set the bar back to
 * 0.1 when a save starts and add 0.3 for each processing message, but only while this screen is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveExitScreen : Screen
{
    public Image loadingBar;

    public override void Initialize()
    {
        loadingBar.fillAmount = .1f;
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.save_sections_start, HandleSaveStart);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.save_sections_processing, HandleSaveProgress);
    }

    public override void OnMinionReset()
    {
        
    }

    void HandleSaveStart()
    {
        if (gameObject.activeSelf)
        {
            loadingBar.fillAmount = .1f;
        }
    }

    void HandleSaveProgress()
    { 
        if (gameObject.activeSelf)
        {
            // Three processing messages take 0.1 to about 1.0; Unity's Image clamps fillAmount to
            // the 0–1 range.
            loadingBar.fillAmount += .3f;
        }
    }
}
