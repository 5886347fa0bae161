/*
 * Shows a confirm/cancel prompt that holds one pending action. SetAndShowConfirmation stores the
 * action, texts and particle data, then shows the screen. OK runs the action, may spawn a
 * particle, then clears and hides. Cancel only clears and hides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationScreen : Screen
{
    public Button okButton;
    public Button cancelButton;

    public Text headerText;
    public Text descriptionText;

    private Action currentAction;

    /// <summary>
    /// A negative value means no particle on confirm; for example, -1 skips the ParticleAt call.
    /// </summary>
    private int particlePos;
    private Vector3 particleVector;

    public override void Initialize()
    {
        // Starts hidden with no pending action, so an OK click before any SetAndShowConfirmation
        // does nothing.
        HideAndReset();

        okButton.onClick.AddListener(ConfirmClicked);
        cancelButton.onClick.AddListener(HideAndReset);
    }

    public override void OnMinionReset()
    {

    }

    public void SetAndShowConfirmation(Action confirmAction, int particlePos, Vector3 particleVector, string _headerText, string _descriptionText)
    {
        currentAction = confirmAction;

        headerText.text = _headerText;
        descriptionText.text = _descriptionText;

        this.particlePos = particlePos;
        this.particleVector = particleVector;

        ShowScreen();
    }

    private void HideAndReset()
    {
        currentAction = null;

        HideScreen();

        headerText.text = String.Empty;
        descriptionText.text = String.Empty;
    }

    private void ConfirmClicked()
    {
        if (currentAction != null)
        {
            currentAction();

            if (particlePos >= 0)
            {
                GameManager.Instance.ParticleAt(particlePos, particleVector);
            }

            // Clearing currentAction here means a second OK click cannot run the action again.
            HideAndReset();
        }
    }
}
