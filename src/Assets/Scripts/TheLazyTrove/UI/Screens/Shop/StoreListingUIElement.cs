/*
 * Fills a store listing's icon, name, description and soul gem cost from its StoreListing, and
 * makes its buy button call the action given to Setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreListingUIElement : MonoBehaviour
{
    public StoreListing storeListing;
    public Button buyButton;
    public Image icon;
    public Text nameText;
    public Text descriptionText;
    public Text costText;

    public void Setup(Action buyAction)
    {
        icon.sprite = storeListing.displaySprite;
        nameText.text = storeListing.displayName;
        descriptionText.text = storeListing.displayDescription;
        // The cost gets group separators and no decimals, such as 12500 shown as 12,500.
        costText.text = storeListing.SoulGemCost.ToString("#,##0");
        // Clearing first means repeated setups leave one buy action per press.
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(() => buyAction());
    }
}
