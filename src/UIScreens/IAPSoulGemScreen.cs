/*
 * Builds the soul gem store listing and keeps it in step with purchases. Initialize instantiates
 * the starter boost listing, then one listing per store item, then the alchemy room upgrade
 * listing, parenting each under the container in that order so they appear in that order. It then
 * hides any one-off listing that is already owned and subscribes to the soul gem balance and
 * ownership messages.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPSoulGemScreen: Screen
{
    public Text soulGemAmountText;
    public GameObject IAPSoulGemContainer;
    public IAPListingUIElement listingPrefab;
    public IAPListingStartBoost startBoostPrefab;
    public IAPListingAlchemyRoomUpgrade alchemyUpgradePrefab;

    [Space]
    public IAPItem startBoostItem;
    public IAPItem[] storeItems;
    public IAPItem alchemyRoomUpgrade;

    IAPListingStartBoost startBoostListingUIElement;
    IAPListingUIElement alchemyRoomUpgradeUIElement;

    public override void Initialize() 
    {
        startBoostListingUIElement = Instantiate(startBoostPrefab);
        startBoostListingUIElement.Setup(startBoostItem);
        // Passing false to SetParent keeps the prefab's local layout values instead of preserving
        // its world position.
        startBoostListingUIElement.transform.SetParent(IAPSoulGemContainer.transform, false);

        for (int i = 0; i < storeItems.Length; i++) 
        {
            IAPListingUIElement newListing = Instantiate(listingPrefab);
            newListing.Setup(storeItems[i]);
            newListing.transform.SetParent(IAPSoulGemContainer.transform, false);
        }

        alchemyRoomUpgradeUIElement = Instantiate(alchemyUpgradePrefab);
        alchemyRoomUpgradeUIElement.Setup(alchemyRoomUpgrade);
        alchemyRoomUpgradeUIElement.transform.SetParent(IAPSoulGemContainer.transform, false);        

        // These run once here so that an item already owned at startup has its listing hidden,
        // since the subscriptions below only react to later changes.
        HandleStarterBoostOwnedChange();
        HandleAlchemyRoomOwnedChange();

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.SoulGemChange, UpdateSoulGemAmountText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.StarterBoostOwnedChange, HandleStarterBoostOwnedChange);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyRoomUpgradePurchased, HandleAlchemyRoomOwnedChange);
    }

    public override void OnMinionReset() {}

    public void UpdateSoulGemAmountText()
    {
        soulGemAmountText.text = GameManager.Instance.CurrentSoulGems.ToString("#,##0");
    }

    void HandleStarterBoostOwnedChange()
    {
        // The handler only hides the listing; nothing in this class shows it again.
        if (GameManager.Instance.IsStarterBoostOwned)
        {
            startBoostListingUIElement.gameObject.SetActive(false);
        }
    }

    void HandleAlchemyRoomOwnedChange()
    {
        if (GameManager.Instance.IsAlchemyRoomUpgradeOwned)
        {
            alchemyRoomUpgradeUIElement.gameObject.SetActive(false);
        }
    }
}
