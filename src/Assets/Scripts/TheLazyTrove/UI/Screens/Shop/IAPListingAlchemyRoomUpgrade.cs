/*
 * Fills the base listing, then replaces its second description with fixed text about the alchemy
 * room upgrade.
 */
using UnityEngine;

public class IAPListingAlchemyRoomUpgrade : IAPListingUIElement
{
    public override void Setup(IAPItem listing)
    {
        base.Setup(listing);
        this.description2.text = "Permanent upgrade to your alchemy room giving you double storage capacity and double the number of deliveries per day.";
    }
}
