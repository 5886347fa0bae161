/*
 * A reusable dialog whose header, description, two buttons and button icon are filled on each call
 * to SetAndShowDialogDetails. The navigate helpers close the dialog and open the store window,
 * optionally on its soul gem page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OutOfItemScreen: Screen
{
    public Text headerText;
    public Text descriptionText;

    public Button navigateButton;
    public Text navigateButtonText;
    public Image navigateButtonImage;
    public Button cancelButton;
    public Text cancelButtonText;

    [Space]
    [Header("Audio")]
    public Sprite soulGemIcon;
    public Sprite rushDeliveryIcon;
    public Sprite noneSprite;


    public override void Initialize() {}
    public override void OnMinionReset() {}

    public void SetAndShowDialogDetails(string header, string description, string navigateButtonString, bool showNavigateButtonIcon, Sprite navigateButtonIcon, Action navigationAction, Action cancelButtonAction = null, bool cancelButtonActive = true, string cancelButtonString = "No Thanks")
    {
        headerText.text = header;
        descriptionText.text = description;

        // Listeners are cleared on every call because the same buttons serve every dialog; without
        // this, actions from earlier dialogs would also fire.
        navigateButton.onClick.RemoveAllListeners();
       
        // With no navigation action, the button just closes the dialog, matching the default
        // cancel behaviour below.
        if (navigationAction == null) 
        {
            navigateButton.onClick.AddListener(() => HideOutOfItemScreen());
        }
        else 
        {
            navigateButton.onClick.AddListener(() => navigationAction());
        }

        navigateButtonText.text = navigateButtonString;
        if (showNavigateButtonIcon)
        {
            navigateButtonImage.gameObject.SetActive(true);
            // The icon argument is only read when showNavigateButtonIcon is true.
            navigateButtonImage.sprite = navigateButtonIcon;
        }
        else
        {
            navigateButtonImage.gameObject.SetActive(false);
        }

        cancelButton.onClick.RemoveAllListeners();
        if (cancelButtonAction == null) 
        {
            cancelButton.onClick.AddListener(() => HideOutOfItemScreen());
        }
        else 
        {
            cancelButton.onClick.AddListener(() => cancelButtonAction());
        }
        
        cancelButtonText.text = cancelButtonString;
        // When cancelButtonActive is false the cancel button is hidden entirely, though its
        // listener is still set.
        cancelButton.gameObject.SetActive(cancelButtonActive);

        gameObject.SetActive(true);
    }

    public void ShowOutOfItemScreen()
    {
        // This toggles rather than shows, so calling it on an open dialog closes it.
        gameObject.SetActive(!gameObject.activeSelf);
    }

    public void HideOutOfItemScreen() 
    {
        gameObject.SetActive(false);
    }

    public void NavigateToShop(Screen currentScreen) 
    {
        gameObject.SetActive(false);
        
        currentScreen.HideScreen();
        GameManager.Instance.ui.storeWindow.ShowScreen();
    }

    public void NavigateToSoulGemIAPShop(Screen currentScreen) 
    {
        NavigateToShop(currentScreen);
        // NavigateToShop shows the store window first, and then its soul gem page is shown.
        GameManager.Instance.ui.storeWindow.iapSoulGems.ShowScreen();
    }
}
