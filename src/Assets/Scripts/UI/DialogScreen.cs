/*
 * Fills the dialog box from one DialogDefinition (portrait, text and speaker name). A continue
 * press plays a sound and broadcasts DialogContinue through the MessagingManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogScreen : Screen
{
    public Image dialogPortrait;
    public Text dialogText;
    public Text nameplateText;
    public Button continueButton;

    public override void Initialize()
    {
        
    }

    public override void OnMinionReset()
    {
        
    }

    void Update()
	{
       
	}

    public void DialogContinue()
    {
        GameManager.Instance.audioManager.PlaySound(SoundType.DIALOG_CONTINUE);
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.DialogContinue);
    }

    public void SetDialogDefinition(DialogDefinition def, bool delay)
    {
        dialogPortrait.sprite = def.sprite;
        dialogText.text = def.text;
        nameplateText.text = def.characterName;

        // With delay, the continue button stays disabled for 0.35 seconds, so a tap meant for the
        // previous line cannot skip the new one.
        if (delay)
        {
            continueButton.interactable = false;

            // Invoke looks the method up by its name string, so renaming
            // SetContinueButtonInteractable stops this call from working.
            Invoke("SetContinueButtonInteractable", 0.35f);
        }
        else
        {
            SetContinueButtonInteractable();
        }
    }

    public void SetContinueButtonInteractable()
    {
        continueButton.interactable = true;
    }
}
