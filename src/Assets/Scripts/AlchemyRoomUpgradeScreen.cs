/*
 * Confirmation dialog for the alchemy room upgrade: it starts hidden, Buy forwards to the alchemy
 * screen's purchase method, Cancel hides it, and it hides itself when the purchase message is
 * broadcast.
 */
using UnityEngine.UI;

public class AlchemyRoomUpgradeScreen : Screen
{
    public Button BuyUpgradeButton;
    public Button CancelButton;

    public override void Initialize()
    {
        HideScreen();

        BuyUpgradeButton.onClick.AddListener(OnBuyClick);
        CancelButton.onClick.AddListener(OnCancelClick);

        // OnBuyClick does not hide the screen itself; only this message does.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyRoomUpgradePurchased, HideScreen);
    }

    public override void OnMinionReset()
    {
        // No upgrades on reset for this
    }

    void OnBuyClick()
    {
        GameManager.Instance.ui.alchemyScreen.BuyAlchemyRoomUpgrade();
    }

    void OnCancelClick()
    {
        HideScreen();
    }
}
