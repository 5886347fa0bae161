/*
 * Drives one business card on the play screen. The card shows either a buy-to-own face or an owned
 * face with level progress, revenue, countdown and an invest button. Setup wires the two buttons;
 * SetBusiness binds a Business, picks the face from IsOwned, and subscribes refresh methods to
 * global MessagingManager messages and to the Business's own messages. Buying and investing go
 * through Level, which pays out partial revenue when an unlock is reached and chooses the sound.
 * passGameTime moves the revenue bar and countdown from the business's stored time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UtilityTools;

public class BusinessUIElement : MonoBehaviour
{
    // refrences to the business
    [HideInInspector] public Business info;

    // Not owned UI element
    [HideInInspector]
    [Header("Not owned business")]
    public GameObject ownBusinessElement;
    public Text ownBusinessName;
    public Text ownBusinessFor;
    public Button ownBusinessButton;
    public Image ownBusinessMoneyImage;

    // Owned UI element
    [Header("Owned business")]
    public GameObject businessUIElement;
    public Text currentLevelText;
    public Image levelProgressBar;
    public Image businessIcon;
    public Text businessName;
    public Button InvestButton;
    public Text InvestCostText;
    public Text InvestScaleText;
    public Text InvestBuyMultiplier;
    public Image revenueProgressBar;
    public Text revenueMoneyText;
    public Text timeLeftText;
    public GameObject levelupShineObject;
    /// <summary>
    /// Cycles shorter than this many seconds are not animated: the bar stays full and revenue is
    /// shown per second.
    /// </summary>
    public static float MIN_PROG_BAR_ANIM_TIME = 0.25f;
    /// <summary>
    /// At or above this level the level bar stays full, and crossing it plays the max-level sound
    /// and broadcasts BusinessMaxLevelUnlock.
    /// </summary>
    private static int MAX_UNLOCK_LEVEL = 500;

    public void Setup()
    {
        // Subscribe to purchases in onclick events, so we can subscribe to their events
        ownBusinessButton.onClick.RemoveAllListeners();
        ownBusinessButton.onClick.AddListener(BuyThisBusinessCurrentMultiplier);

        InvestButton.onClick.RemoveAllListeners();
        InvestButton.onClick.AddListener(InvestCurrentMultiplier);
    }

    // Sets what needs to be displayed
    public void SetBusiness(Business b)
    {
        // The UNLOCK subscription moves from the previously bound business to the new one, so a
        // reused card doesn't animate for its old business.
        if(info != null)
        {
            info.UnsubscribeBusiness(Business.BusinessMessage.UNLOCK, AnimateBusinessNewLevelUnlock);
        }
        info = b;
        info.SubscribeBusiness(Business.BusinessMessage.UNLOCK, AnimateBusinessNewLevelUnlock);

        // if not owned
        if (!info.IsOwned)
        {
            businessUIElement.SetActive(false);
            ownBusinessElement.SetActive(true);

            // Setup the front
            ownBusinessName.text = "Renovate";
            // The single-unit price shows until the next BuyMultipleChange, when
            // UpdateOwnButtonMultiplier swaps in the multi-buy price. The button's enabled state
            // waits for the next MoneyChange.
            NumberDetails nd = MoneyTools.GetNumberDetails(info.CurrentSingleOwnCost);
            ownBusinessFor.text = nd.FormattedNumber + " " + nd.Scale;
            businessName.text = info.BusinessMeta.businessName;

            // Set listeners
            SetupUnownedListeners();
        }
        else // owned and unlocked
        {
            ownBusinessElement.SetActive(false);
            businessUIElement.SetActive(true);

            // Setup the front
            businessIcon.sprite = info.BusinessMeta.icon;
            businessName.text = info.BusinessMeta.businessName;
            UpdateCurrentLevelUI();
            UpdateTimeUI();
            UpdateRevenueText();
            UpdateRevenueProgressBarUI();
            UpdateInvestButton();
            UpdateInvestButtonMultiplier();
            // UpdateRevenueProgressBarUI runs after UpdateRevenueText and overwrites its full bar,
            // so fast cycles are set full again here.
            if (info.RevenueProgressBarTime < MIN_PROG_BAR_ANIM_TIME)
            {
                revenueProgressBar.fillAmount = 1;
            }
            SetupOwnedListeners();
        }
    }


    /// <summary>
    /// Money and multiplier changes refresh the invest button. Minion, necromancy, global modifier
    /// and multiplier changes refresh the revenue text. The business's LEVEL_UP and MODIFIER_CHANGE
    /// messages refresh the level, cost and revenue.
    /// </summary>
    private void SetupOwnedListeners()
    {
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.MoneyChange, InvestButtonChange);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.AvailableMinionChange, UpdateRevenueText);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.NecromancyLevelChange, UpdateRevenueText);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.GlobalModifierChange, UpdateRevenueText);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.BuyMultipleChange, UpdateInvestButton);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.BuyMultipleChange, InvestButtonChange);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.BuyMultipleChange, UpdateInvestButtonMultiplier);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.BuyMultipleChange, UpdateRevenueText);
        info.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, UpdateRevenueText);
        info.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, UpdateCurrentLevelUI);
        info.SubscribeBusiness(Business.BusinessMessage.LEVEL_UP, UpdateInvestButton);
        info.SubscribeBusiness(Business.BusinessMessage.MODIFIER_CHANGE, UpdateCurrentLevelUI);
        info.SubscribeBusiness(Business.BusinessMessage.MODIFIER_CHANGE, UpdateInvestButton);
        info.SubscribeBusiness(Business.BusinessMessage.MODIFIER_CHANGE, UpdateRevenueText);
    }

    /// <summary>
    /// While unowned, MoneyChange toggles the renovate button and BuyMultipleChange reprices it.
    /// </summary>
    private void SetupUnownedListeners()
    {
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.MoneyChange, OwnBusinessButtonChange);
        GameManager.Instance.MessagingManager.Subscribe(
            MessagingManager.MessageType.BuyMultipleChange, UpdateOwnButtonMultiplier);
    }

    private void OwnBusinessButtonChange()
    {
        // When the multi-buy own cost can't be paid, the button is disabled and its name, price
        // and money icon are greyed out.
        if(GameManager.Instance.HasEnoughMoney(info.CurrentMultiOwnCost))
        {
            ownBusinessButton.interactable = true;
            ownBusinessName.color = Color.white;
            ownBusinessFor.color = Color.white;
            ownBusinessMoneyImage.color = Color.white;
        }
        else
        {
            ownBusinessButton.interactable = false;
            ownBusinessName.color = Color.gray;
            ownBusinessFor.color = Color.gray;
            ownBusinessMoneyImage.color = Color.gray;
        }
    }

    // Updates the button state ability
    private void InvestButtonChange()
    {
        // The check uses the multi-buy cost, so the button follows the current buy multiplier.
        if (GameManager.Instance.HasEnoughMoney(info.CurrentMultiInvestCost))
        {
            InvestButton.interactable = true;
        }
        else
        {
            InvestButton.interactable = false;
        }
    }

    public void UpdateRevenueText()
    {
        // For fast cycles, revenue per cycle is scaled to per second: 10 per 0.1 s cycle shows
        // "100/sec". The countdown is pinned to "0.0s" because passGameTime stops updating it.
        if(info.RevenueProgressBarTime < MIN_PROG_BAR_ANIM_TIME)
        {
            revenueProgressBar.fillAmount = 1;
            timeLeftText.text = "0.0s";
            double amountGain = info.CurrentRevenue * (1 / info.RevenueProgressBarTime);
            // set text
            NumberDetails nd = MoneyTools.GetNumberDetails(amountGain);
            revenueMoneyText.text = nd.FormattedNumber + " " + nd.Scale + "/sec";
        }
        else
        {
            // set text
            NumberDetails nd = MoneyTools.GetNumberDetails(info.CurrentRevenue);
            revenueMoneyText.text = nd.FormattedNumber + " " + nd.Scale;
        }
    }

    private void UpdateInvestButton()
    {
        // The number and scale go to separate texts on the invest button.
        NumberDetails nd = MoneyTools.GetNumberDetails(info.CurrentMultiInvestCost);
        this.InvestCostText.text = nd.FormattedNumber;
        this.InvestScaleText.text = nd.Scale;
    }

    private void UpdateInvestButtonMultiplier()
    {
        // The multiplier is shown in the form "10x".
        InvestBuyMultiplier.text = GameManager.Instance.ui.playWindow.CurrentBuyMultiplier + "x";
    }

    private void UpdateOwnButtonMultiplier()
    {
        // set cost text
        NumberDetails nd = MoneyTools.GetNumberDetails(info.CurrentMultiOwnCost);
        // The name replaces the "Renovate" label set in SetBusiness. A multiplier of 1 leaves the
        // name bare; 10 appends " (x10)".
        ownBusinessFor.text = nd.FormattedNumber + " " + nd.Scale;

        // get buy multiplier
        int multiplier = GameManager.Instance.ui.playWindow.CurrentBuyMultiplier;

        // Setup the front
        ownBusinessName.text = info.BusinessMeta.businessName + 
            ((multiplier != 1) ? (" (x"+multiplier+")") : string.Empty);
    }

    private void UpdateRevenueProgressBarUI()
    {
        // The fill is elapsed time over cycle time: 1.5 s stored of a 6 s cycle gives 0.25.
        this.revenueProgressBar.fillAmount = (float)((info.StoredCurrentTime) / info.RevenueProgressBarTime);
    }

    private void UpdateTimeUI()
    {
        // Remaining time is cycle time minus elapsed. Under 5 s it shows tenths, so 3.27 s gives
        // "3.3s". Otherwise, zero hours and minutes are dropped, so 3725 s gives "1h2m5s" and 3605
        // s gives "1h5s".
        TimeSpan t = TimeSpan.FromSeconds((info.RevenueProgressBarTime - info.StoredCurrentTime));
        if (t.TotalSeconds < 5)
        {
            timeLeftText.text = t.TotalSeconds.ToString("F1") + "s";
        }
        else
        {
            timeLeftText.text = (t.Hours <= 0 ? string.Empty : t.Hours.ToString() + "h")
                                + (t.Minutes <= 0 ? string.Empty : t.Minutes.ToString() + "m")
                                + t.Seconds.ToString() + "s";
        }
    }

    /// <summary>
    /// The bar shows progress between the previous and next unlock levels. With the previous unlock
    /// at 25, the next at 50 and level 30, it shows (30 - 25) / (50 - 25) = 0.2. At
    /// MAX_UNLOCK_LEVEL or above it is full.
    /// </summary>
    private void UpdateCurrentLevelUI()
    {
        // Update progress bar
        levelProgressBar.fillAmount = info.CurrentLevel < MAX_UNLOCK_LEVEL ? 
            ((float)(info.CurrentLevel - info.GetUnlock(info.CurrentUnlockPosition - 1).levelToUnlock) 
            / (float)(info.GetUnlock(info.CurrentUnlockPosition).levelToUnlock - info.GetUnlock(info.CurrentUnlockPosition - 1).levelToUnlock)) : 1;
        // set level text
        if(info.CurrentLevel >= MAX_UNLOCK_LEVEL)
        {
            currentLevelText.text = info.CurrentLevel.ToString();
        }
        else
        {
            currentLevelText.text = info.CurrentLevel.ToString();
        }
    }

    // When the button is pressed down on button that needs to buy business
    private void BuyThisBusinessCurrentMultiplier()
    {
        // Any multiplier other than 1 takes the multi-buy path.
        BuyThisBusiness(GameManager.Instance.ui.playWindow.CurrentBuyMultiplier == 1 ? false : true);
    }
    private void BuyThisBusiness(bool isMultiBuy)
    {
        // The cost is read before leveling, so the amount charged at LoseMoney is the price that
        // passed this check.
        if (GameManager.Instance.HasEnoughMoney(isMultiBuy ? info.CurrentMultiOwnCost : info.CurrentSingleOwnCost))
        {
            double spentMoney = isMultiBuy ? info.CurrentMultiOwnCost : info.CurrentSingleOwnCost;
            if(isMultiBuy)
            {
                // Invest levels by the current multiplier, broadcasts LEVEL_UP and
                // BuyMultipleChange, and charges only at level 1 or above, so at level 0 the
                // charge below is the only one.
                Invest(true);
            }
            else
            {
                Level(1);
                // Broadcast that it has leveled up once, for cases of owning cheap businesses early
                info.BroadCast(Business.BusinessMessage.LEVEL_UP);
                GameManager.Instance.ParticleAt(0, ownBusinessButton.transform.position);
                GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.BuyMultipleChange);
            }
            
            // After the charge, the card switches to the owned face and refreshes it the same way
            // SetBusiness does for an owned business.
            info.SetOwned();
            GameManager.Instance.LoseMoney(spentMoney);


            ownBusinessElement.SetActive(false);
            businessUIElement.SetActive(true);

            // Setup the front
            businessIcon.sprite = info.BusinessMeta.icon;
            businessName.text = info.BusinessMeta.businessName;
            UpdateCurrentLevelUI();
            UpdateTimeUI();
            UpdateRevenueText();
            UpdateRevenueProgressBarUI();
            UpdateInvestButton();
            UpdateInvestButtonMultiplier();
            SetupOwnedListeners();
            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.BusinessPurchased);
        }
    }

    // When the button is pressed down on button that needs to level up business
    private void InvestCurrentMultiplier()
    {
        // The invest button always uses the current multiplier.
        Invest(true);
    }
    private void Invest(bool isMultiBuy)
    {
        if(GameManager.Instance.HasEnoughMoney(isMultiBuy ? info.CurrentMultiInvestCost : info.CurrentSingleInvestCost))
        {
            // Money is only taken here for a business already at level 1 or above; at level 0,
            // BuyThisBusiness charges instead.
            if(info.CurrentLevel >= 1)
                GameManager.Instance.LoseMoney(isMultiBuy ? info.CurrentMultiInvestCost : info.CurrentSingleInvestCost);
            int leveling = isMultiBuy ? GameManager.Instance.ui.playWindow.CurrentBuyMultiplier : 1;
            GameManager.Instance.ParticleAt(0, InvestButton.transform.position);
            Level(leveling);
            // Broadcast leveling has taken place
            info.BroadCast(Business.BusinessMessage.LEVEL_UP);
        }
        // BuyMultipleChange is broadcast even when the money check fails, so subscribed cost and
        // button displays refresh either way.
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.BuyMultipleChange);
    }

    // what ever lvl up needs to happen
    private void Level(int levels)
    {
        // The level and unlock position are captured before LevelUp so the sound choice below can
        // detect a crossed threshold.
        int beforeLevelCount = info.CurrentLevel;
        int unlockFrom = info.CurrentUnlockPosition;
        info.LevelUp(levels);

        // Check to unlocks
        for (int i = 0; i < levels; i++)
        {
            if (info.CurrentUnlockPosition <= info.GetUnlocksSize() - 1)
            {
                // The bounds check keeps GetUnlock inside the unlock list, and level 0 never
                // triggers an unlock.
                if (info.CurrentLevel >= info.GetUnlock(info.CurrentUnlockPosition).levelToUnlock && info.CurrentLevel != 0)
                {
                    // The elapsed share of the current cycle is paid out before the reset: revenue
                    // 100 with 3 s stored of a 12 s cycle adds 25, then the cycle restarts from
                    // zero.
                    double moneyEarnt = info.CurrentRevenue * (info.StoredCurrentTime / info.RevenueProgressBarTime);
                    info.StoredCurrentTime = 0;
                    GameManager.Instance.AddMoney(moneyEarnt, true);
                    info.SyncUnlocks(true);
                }
            }
        }

        // Crossing MAX_UNLOCK_LEVEL takes priority. An unchanged unlock position gives the invest
        // sound, and any other case gives the level-up sound.
        if (info.CurrentLevel >= MAX_UNLOCK_LEVEL && beforeLevelCount < MAX_UNLOCK_LEVEL)
        {
            GameManager.Instance.audioManager.PlaySound(SoundType.BUSINESS_MAX_LEVELUP);
            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.BusinessMaxLevelUnlock);
        }
        else if (unlockFrom == info.CurrentUnlockPosition)
        {
            
            GameManager.Instance.audioManager.PlaySound(SoundType.BUSINESS_INVEST);
        }
        else
        {
            GameManager.Instance.audioManager.PlaySound(SoundType.BUSINESS_LEVELUP);
        }
    }

    // Main game loop, passes delta time so it can update time progress and UI
    public void passGameTime(float deltaTime)
    {

        // animate progress bar
        if (info.RevenueProgressBarTime < MIN_PROG_BAR_ANIM_TIME)
        {
            // do nothing
        }
        else
        {
            // Fast cycles are skipped so their bar stays full, as UpdateRevenueText set it.
            UpdateRevenueProgressBarUI();
            UpdateTimeUI();
        }
    }
    // Animates the new Unlock level
    public void AnimateBusinessNewLevelUnlock()
    {
        // This runs on the bound business's UNLOCK message, which SetBusiness subscribes to.
        this.levelupShineObject.GetComponent<Animator>().SetTrigger("Animate");
    }

    // When the player has reset the game, need to called to reset ui
    public void Reset()
    {
        
    }
}
