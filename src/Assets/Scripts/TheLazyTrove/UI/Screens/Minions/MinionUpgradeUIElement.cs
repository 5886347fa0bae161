/*
 * Shows one purchasable minion upgrade and buys it with available minions. SetupUI fills the icon,
 * effect lines and cost, hooks the buy button to TryApllyUpgrade, and subscribes ButtonsChange to
 * AvailableMinionChange so affordability stays current. A purchase may pass through the
 * confirmation screen, which calls back into ApplyUpgrade. ApplyUpgrade unsubscribes and destroys
 * this element, so each element can be bought at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using UtilityTools;

public class MinionUpgradeUIElement : MonoBehaviour
{
    public Button buyButton;
    public Text costText;
    public Text effectLine1;
    public Text effectLine2;
    public Image icon;
    public Sprite speedIcon;
    public Sprite profitIcon;
    public Sprite speedandProfitIcon;
    private MinionUpgrade upgrade;

    // Update so user can't accidently buy the upgrades when they change the settings
    public void ButtonsChange()
    {
        // When affordable, the button is enabled and tinted lime green (157, 255, 0); otherwise it
        // is disabled and left white.
        if (GameManager.Instance.HasEnoughMinions(upgrade.MinionCost))
        {
            buyButton.interactable = true;
            buyButton.GetComponent<Image>().color = new Color(157f/255, 1f, 0);
        }
        else
        {
            buyButton.interactable = false;
            buyButton.GetComponent<Image>().color = Color.white;
        }
    }
    // Setup the information in the UI
    public void SetupUI(MinionUpgrade u)
    {
        // Remove any previous listeners
        buyButton.onClick.RemoveAllListeners();

        upgrade = u;

        // Branches are checked in order. Speed 2 with revenue 3 gives "x3 All Profits" and "x2 All
        // Speeds". If neither modifier is above 1, the icon and texts keep their previous values.
        if (upgrade.SpeedModifier > 1 && upgrade.RevenueModifier > 1)
        {
            icon.sprite = speedandProfitIcon;
            effectLine1.text = "x" + upgrade.RevenueModifier + " All Profits";
            effectLine2.text = "x" + upgrade.SpeedModifier + " All Speeds";
        }
        else if (upgrade.SpeedModifier > 1)
        {
            icon.sprite = speedIcon;
            effectLine1.text = "x" + upgrade.SpeedModifier + " All Speeds";
            effectLine2.text = string.Empty;
        }
        else if (upgrade.RevenueModifier > 1)
        {
            icon.sprite = profitIcon;
            effectLine1.text = "x" + upgrade.RevenueModifier + " All Profits";
            effectLine2.text = string.Empty;
        }

        {
            NumberDetails nd = MoneyTools.GetNumberDetails(upgrade.MinionCost);
            costText.text = nd.FormattedNumber + " " + nd.Scale;

            // Subscribe
            buyButton.onClick.AddListener(TryApllyUpgrade);
            // The button starts disabled and is only enabled by the next AvailableMinionChange
            // broadcast reaching ButtonsChange.
            buyButton.interactable = false;
            GameManager.Instance.MessagingManager.Subscribe(
                MessagingManager.MessageType.AvailableMinionChange, ButtonsChange);
        }
    }

    // Called by the object that is destroyed or not active
    public void removeAllListeners()
    {
        // This undoes both subscriptions made in SetupUI; it must run before the element goes
        // away, or the messaging manager keeps a handler on it.
        GameManager.Instance.MessagingManager.Unsubscribe(
                MessagingManager.MessageType.AvailableMinionChange, ButtonsChange);
        buyButton.onClick.RemoveAllListeners();
    }

    public void TryApllyUpgrade()
    {
        if (GameManager.Instance.HasEnoughMinions(upgrade.MinionCost))
        {
            // This is the share of available minions the upgrade would consume.
            double percentCost = upgrade.MinionCost / GameManager.Instance.AvailableMinions;
            // Spending more than a tenth of available minions asks for confirmation first. The
            // percentage is shown with no decimals, so 0.25 appears as "25". ApplyUpgrade is
            // passed as the confirm callback.
            if (percentCost > 0.1d)
            {
                GameManager.Instance.ui.minionsWindow.minionConfirmScreen.SetAndShow(
                    (percentCost * 100d).ToString("#0"), ApplyUpgrade);
            }
            else
            {
                ApplyUpgrade();
            }
        }
    }

    public void ApplyUpgrade()
    {
        // The minion check is repeated because the confirmation callback can run after the minion
        // count has changed.
        if (GameManager.Instance.HasEnoughMinions(upgrade.MinionCost))
        {
            // The isUnlocked guard stops a second confirm from applying the upgrade twice.
            if (!upgrade.isUnlocked)
            {
                // Remove
                upgrade.SetIsUnlocked(true);
                GameManager.Instance.ApplyMinionUpgrade(upgrade);
                // Unsubscribing before Destroy keeps later AvailableMinionChange broadcasts from
                // calling ButtonsChange on a destroyed element.
                GameManager.Instance.MessagingManager.Unsubscribe(
                    MessagingManager.MessageType.AvailableMinionChange, ButtonsChange);
                GameManager.Instance.LoseAvailableMinions(upgrade.MinionCost);
                GameManager.Instance.audioManager.PlaySound(SoundType.UPGRADE);
                // Destroy takes effect only at the end of the frame, so the element is detached
                // first to leave its layout parent at once.
                gameObject.transform.SetParent(null, false);
                Destroy(gameObject);
                // Listeners such as the business cards' UpdateRevenueText refresh on this
                // broadcast to show the new modifiers.
                GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.GlobalModifierChange);
            }
        }
        // The confirmation screen is hidden on every path, including when the purchase check
        // fails.
        GameManager.Instance.ui.minionsWindow.minionConfirmScreen.HideScreen();
    }
}
