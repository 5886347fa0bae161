/*
 * Screen that holds an error label, a code input field and a loading blocker. Initialization
 * clears the error text and hides the blocker, and the reset hook does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedeemCodeScreen : Screen
{

    public Text ErrorMessageText;
    public InputField codeInput;

    public Image LoadingBlocker;

    public RedeemCodeScreen() { }

    public override void Initialize()
    {
        ErrorMessageText.text = string.Empty;
        LoadingBlocker.gameObject.SetActive(false);
    }

    public override void OnMinionReset()
    {
        
    }
}
