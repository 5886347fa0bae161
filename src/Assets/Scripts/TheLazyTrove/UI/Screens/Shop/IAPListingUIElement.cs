/*
 * Fills a shop listing's icon and both descriptions from an IAPItem, and makes the buy button call
 * the purchaser's BuyConsumable with that item.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPListingUIElement : MonoBehaviour
{
    public Button BuyButton;
    public Image icon;
    public Text description;
    public Text description2;

    public virtual void Setup(IAPItem listing)
    {
        this.icon.sprite = listing.image;
        this.description.text = listing.description1;
        this.description2.text = listing.description2;
        BuyButton.onClick.AddListener(() => {GameManager.Instance.purchaser.BuyConsumable(listing);});
    }
}
