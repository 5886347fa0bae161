/*
 * Shows a message panel with the given text, and hides it again when the close button handler
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdFailedUIElement : MonoBehaviour
{
    public Text failedText;

    public void CloseButton()
    {
        this.gameObject.SetActive(false);
    }

    public void ShowSetText(string text)
    {
        this.failedText.text = text;
        this.gameObject.SetActive(true);
    }
}
