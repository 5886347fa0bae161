/*
 * Shows the failure message passed to ShowIAPFailure in the screen's text field, and starts out
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPFailureScreen: Screen
{
    public Text successText;

    public override void Initialize() 
    {
        HideScreen();
    }

    public override void OnMinionReset() {}

    public void ShowIAPFailure(string failureText) {
        successText.text = failureText;

        ShowScreen();
    }
}
