/*
 * A confirmation dialog that shows the given percentage of workers to spend and runs the given
 * action when Yes is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MinionConfirmScreen: Screen
{
    public Text confirmText;
    public Button yesButton;

    public override void Initialize() 
    {
        HideScreen();
    }
    public override void OnMinionReset() {}

    public void SetAndShow(string pctSpend, Action confirmAction) {
        ShowScreen();

        confirmText.text = "Are you sure you want to spend " + pctSpend + "% of your workers?";
        // Clearing the listeners first means only the latest action runs.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() => confirmAction());
    }
}
