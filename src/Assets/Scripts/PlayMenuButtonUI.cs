/*
 * Toggles a menu button's notification image; notificationForceOff blocks showing it but never
 * blocks hiding it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMenuButtonUI : MonoBehaviour
{
    public Image notificationImage;
    public Button button;
    public bool notificationForceOff = false;

    public void ActivateButtonNotification ()
    {
        if ( !notificationForceOff )
            notificationImage.gameObject.SetActive( true );
    }

    public void DeactivateButtonNotification ()
    {
        notificationImage.gameObject.SetActive( false );
    }
}
