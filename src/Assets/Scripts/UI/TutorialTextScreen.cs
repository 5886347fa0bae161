/*
 * Shows a tutorial hint by setting its text and local position and activating the object; hiding
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

// A tutorial hint shown over the play screen
public class TutorialTextScreen : MonoBehaviour
{
    public Text tutorialText;

    public void ShowTutorialText(Vector3 position, string text)
    {
        tutorialText.text = text;
        tutorialText.transform.localPosition = position;
        gameObject.SetActive(true);
    }

    public void HideTutorialText()
    {
        gameObject.SetActive(false);
    }
}
