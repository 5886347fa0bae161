/*
 * A purchase-success popup: hidden on Initialize, it takes the item's success text and shows
 * itself only while isVisible is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPSuccessScreen: Screen
{
    public Text successText;
    public bool isVisible = true;

    public override void Initialize() 
    {
        HideScreen();
    }

    public override void OnMinionReset() {}

    public void ShowIAPSuccess(IAPItem item) {
        successText.text = item.purchaseSuccessText;

        if (isVisible)
        {
            ShowScreen();
        }
    }
}
