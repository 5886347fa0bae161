/*
 * Uses the base listing setup unchanged and adds no behavior of its own.
 */
using UnityEngine;

public class IAPListingStartBoost : IAPListingUIElement
{
    public override void Setup(IAPItem listing)
    {
        base.Setup(listing);
    }

}
