/*
 * Drives the main gameplay HUD. It creates ten business rows under a container and binds them to a
 * region's ten businesses. It keeps the money, soul gem, necromancy, ad boost and alchemy supply
 * readouts current by subscribing their update methods to messaging events. InitializeAndSetup
 * must run first: it builds the rows and the summon and necromancy area elements, calls Initialize
 * to reset state and subscribe, then calls SetRegion to bind the businesses. Business rows and the
 * summon cooldown advance only when the caller passes a delta time in, and several menu buttons
 * get an attention animation that a one-shot click listener switches off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UtilityTools;

public class PlayScreen : Screen
{

    [Header("General UI Elements")]
    public GameObject businessUIElementPrefab;
    public GameObject businessesContainer;
    public Button multipleBuyButton;
    public Text multipleBuyText;

    [Header("Gameplay Screen")]
    public Text moneyText;
    public Text scaleText;
    public Text soulgemText;
    public UnlockPopupUIElement unlockPopup;

    [Header("Necromancy Panel")]
    public Text necromanyLevelText;
    public Image necromancyXpBarImage; 
    public SummonUIElement summonUIElement;
    public CharacterUIElement characterUIElement;
    public NecromancyAreaUI necromanyAreaUI;
    public Image necromancyAreaBackground;

    [Header("Ad Boost")]
    public Image adBoostProgressBar;
    public Text adBoostTime;
    public Text adBoostMultiplier;

    [Header("Alchemy Supplies")]
    public Image alchemySupplyProgressBar;
    public Text alchemySupplyAmountText;

    [Header("Buttons")]
    public PlayMenuButtonUI overseerButton;
    public PlayMenuButtonUI soulgemShopButton;
    public PlayMenuButtonUI minionButton;
    public PlayMenuButtonUI adboostButton;

    public Button SettingsButton;
    public Button AlchemyButton;
    public Button TravelButton;

    /// <summary>
    /// The multipliers the buy button cycles through, in order; being static, the array and the
    /// position below are shared by every PlayScreen instance.
    /// </summary>
    private static int[] buyMultiples = new int[] { 1, 10, 100, 500 };
    /// <summary>
    /// Index into buyMultiples, kept in 0..3 by ChangeBuyMultiplier's wrap-around and by callers
    /// passing valid positions to SetBuyMultiplier.
    /// </summary>
    private static int currBuyMultiplePos = 0;

    /// <summary>
    /// Looks up the multiplier at the current position, so position 2 yields 100.
    /// </summary>
    public int CurrentBuyMultiplier
    {
        get
        {
            return buyMultiples[currBuyMultiplePos];
        }
    }

    /// <summary>
    /// Ten slots, one per region business; SetRegion fills positions 0 to 9 from business0 to
    /// business9, and the pulse and unlock-level methods index into the same slots.
    /// </summary>
    BusinessUIElement[] businessUIElements = new BusinessUIElement[10];

    public void InitializeAndSetup(Region initRegion)
    {
        // A fresh array is built on each call, and every slot is filled with a new instance of the
        // prefab before anything reads it.
        businessUIElements = new BusinessUIElement[10];
        for (int i = 0; i < businessUIElements.Length; i++)
        {
            GameObject go = Instantiate(businessUIElementPrefab);
            BusinessUIElement businessUIElement = go.GetComponent<BusinessUIElement>();
            // Passing false for worldPositionStays makes the row adopt the container's local
            // layout instead of keeping its spawn position.
            businessUIElement.gameObject.transform.SetParent(businessesContainer.transform, false);
            businessUIElement.Setup();

            businessUIElements[i] = businessUIElement;
        }

        // The summon element resumes from the necromancy time stored in the game manager.
        summonUIElement.SetupElement(GameManager.Instance.NecromancyStoredCurrentTime);
        necromanyAreaUI.SetupElement(initRegion.GetRegionMeta());

        // Initialize resets the buy multiplier to position 0 before SetRegion saves and reapplies
        // it, so setup always starts at 1x.
        Initialize(); // calls initialize of the screen
        SetRegion(initRegion);
    }

    //Initializes PLAY Screen
    public override void Initialize()
    {
        UpdateAdBoostUI();
        // Any multiplier chosen before re-initialization is discarded here.
        currBuyMultiplePos = 0;
        multipleBuyText.text = buyMultiples[currBuyMultiplePos] + "x";

        unlockPopup.SetupElement();

        overseerButton.DeactivateButtonNotification();
        soulgemShopButton.DeactivateButtonNotification();
        minionButton.DeactivateButtonNotification();
        adboostButton.DeactivateButtonNotification();
        // All four notifications were just cleared, so the minion notification is recomputed from
        // current minion counts.
        HandleToClaimMinionChange();

        // Overseer availability is counted from scratch; only the OverseerAvailable and
        // OverseerUnavailable handlers change it afterwards.
        availableOverseers = 0;
        
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, UpdateMoneyText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.SoulGemChange, UpdateSoulGemText);
        // GlobalModifierChange is subscribed twice, once for business revenue text and once for
        // the ad boost multiplier label below.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GlobalModifierChange, UpdateBusinessRevText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancyLevelChange, UpdateNecromancyLevelText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancyXpChange, UpdateNecromancyXpBar);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AdBoostUpdate, UpdateAdBoostUI);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemySupplyChange, UpdateAlchemySupplyAmount);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GlobalModifierChange, UpdateAdBoostMultiplier);

        // These two subscriptions route necromancy animation events straight to the character
        // element rather than through this class.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, characterUIElement.SummonAnimation);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.CharacterSpellcastAnimationComplete, characterUIElement.HandlePlayerAnimationComplete);

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.OverseerAvailable, HandleOverseerAvailable);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.OverseerUnavailable, HandleOverseerUnavailable);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.ToClaimMinionChange, HandleToClaimMinionChange);

    }

    /// <summary>
    /// Opens the exit screen while Escape or Home is held, but only when no other screen is open
    /// and the shared back cooldown has run out; GetKey stays true on every frame the key is down.
    /// </summary>
    private void Update()
    {
        //OpenScreens always works if it exists... therefore always protect for back logic by making sure we are not inside a screen
        if(Screen.openScreens != null && Screen.openScreens.Count == 0 && Screen.backcooldown <= 0)
        {
            if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
            {
                if(GameManager.Instance != null)
                {
                    GameManager.Instance.ui.ShowExitScreen();
                }
            }
        }
    }

    public void ChangeBuyMultiplier()
    {
        GameManager.Instance.audioManager.PlaySound(SoundType.CLICK);
        // Advances one step and wraps, so from position 3 (500x) the next position 4 is past the
        // end and becomes 0 (1x).
        int nextpos = currBuyMultiplePos + 1;
        if (nextpos > buyMultiples.Length -1)
        {
            nextpos = 0;
        }
        SetBuyMultiplier(nextpos);
    }

    /// <summary>
    /// Besides updating the label, this broadcasts BuyMultipleChange so that listeners elsewhere
    /// can recompute their buy amounts for the new multiplier.
    /// </summary>
    private void SetBuyMultiplier(int pos)
    {
        currBuyMultiplePos = pos;
        multipleBuyText.text = buyMultiples[currBuyMultiplePos] + "x";
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.BuyMultipleChange);
    }

    public void ResetBuyMultiplier()
    {
        SetBuyMultiplier(0);
    }


    /// <summary>
    /// Each business row is reset and the overseer count is zeroed, then the overseer window is
    /// asked to resync availability with this screen.
    /// </summary>
    public override void OnMinionReset()
    {
        foreach (BusinessUIElement u in businessUIElements)
        {
            u.Reset();
        }
        availableOverseers = 0;
        GameManager.Instance.ui.overseerWindow.ForceOverseerAvailableSync();
    }

    public void UpdateMoneyText()
    {
        // MoneyTools splits the amount into a formatted number and a scale word.
        NumberDetails details = MoneyTools.GetNumberDetails(GameManager.Instance.CurrentMoney);

        moneyText.text = details.FormattedNumber;
        // When the scale is empty the label falls back to "Total money".
        scaleText.text = !string.Empty.Equals(details.Scale) ?  details.Scale : "Total money";
    }

    /// <summary>
    /// Only owned businesses get their revenue text refreshed when global modifiers change.
    /// </summary>
    public void UpdateBusinessRevText()
    {
        for(int i = 0; i < businessUIElements.Length; i++)
        {
            if (businessUIElements[i].info.IsOwned)
            {
                businessUIElements[i].UpdateRevenueText();
            }
        }
    }

    /// <summary>
    /// Sets all businesses and unlockable portion to specific region
    /// </summary>
    /// <param name="r">Region</param>
    public void SetRegion(Region r)
    {
        // Saved before the rows are rebound, because the reset further down sets the position to
        // 0.
        int savedCurrBuyPos = currBuyMultiplePos;

        SetBusinessToUI(r.business0, 0);
        SetBusinessToUI(r.business1, 1);
        SetBusinessToUI(r.business2, 2);
        SetBusinessToUI(r.business3, 3);
        SetBusinessToUI(r.business4, 4);
        SetBusinessToUI(r.business5, 5);
        SetBusinessToUI(r.business6, 6);
        SetBusinessToUI(r.business7, 7);
        SetBusinessToUI(r.business8, 8);
        SetBusinessToUI(r.business9, 9);

        necromancyAreaBackground.sprite = r.GetRegionMeta().necromancyAreaBackground;

        // since we are resetting the UI; we have to force update the UI incase of changed button states
        ResetBuyMultiplier();
        // The reset and then the restore cause two broadcasts even when the position is unchanged,
        // and the saved choice is the one left standing.
        SetBuyMultiplier(savedCurrBuyPos);
    }

    private void SetBusinessToUI(Business b, int pos)
    {
        businessUIElements[pos].SetBusiness(b);
    }
    
    /// <summary>
    /// Passes the elapsed time to every one of the ten rows, owned or not.
    /// </summary>
    public void UpdateBusinessUI(float deltaTime)
    {
        // Update all of the UI buyables
        for (int i = 0; i < businessUIElements.Length; i++)
        {
            businessUIElements[i].passGameTime(deltaTime);
        }
    }

    public void UpdateSoulGemText()
    {
        // F0 shows the soul gem count with no decimals.
        soulgemText.text = GameManager.Instance.CurrentSoulGems.ToString("F0");
    }

    /// <summary>
    /// Pos is a row index 0 to 9; the row's own-business button must carry an Animator with a
    /// "pulse" bool.
    /// </summary>
    public void StartBusinessBuyButtonPulse(int pos)
    {
        businessUIElements[pos].ownBusinessButton.GetComponent<Animator>().SetBool("pulse", true);
    }

    public void StopBusinessBuyButtonPulse(int pos)
    {
        businessUIElements[pos].ownBusinessButton.GetComponent<Animator>().SetBool("pulse", false);
    }

    /// <summary>
    /// Reads the unlock position tracked by the row at pos, not by the Business itself.
    /// </summary>
    public int UnlockBusinessCurrentLevel(int pos)
    {
        return businessUIElements[pos].info.CurrentUnlockPosition;
    }

    /// <summary>
    /// Starts the attention animation and adds a listener that stops it on the next click; the same
    /// pattern repeats for the ad boost, minion, shop, alchemy and travel buttons.
    /// </summary>
    public void StartAnimateOverseerButton()
    {
        overseerButton.button.GetComponent<Animator>().SetBool("Animate", true);

        overseerButton.button.onClick.AddListener(TurnOffOverseerButtonAnimator);
    }
    /// <summary>
    /// Removes itself first so the listener fires once per StartAnimateOverseerButton call.
    /// </summary>
    private void TurnOffOverseerButtonAnimator()
    {
        overseerButton.button.onClick.RemoveListener(TurnOffOverseerButtonAnimator);

        overseerButton.button.GetComponent<Animator>().SetBool("Animate", false);
    }

    public void StartAnimateAdBoostButton()
    {
        adboostButton.button.GetComponent<Animator>().SetBool("Animate", true);

        adboostButton.button.onClick.AddListener(TurnOffAdBoostButtonAnimator);
    }

    private void TurnOffAdBoostButtonAnimator()
    {
        adboostButton.button.onClick.RemoveListener(TurnOffAdBoostButtonAnimator);

        adboostButton.button.GetComponent<Animator>().SetBool("Animate", false);
    }

    public void StartAnimateMinionButton()
    {
        minionButton.button.GetComponent<Animator>().SetBool("Animate", true);

        minionButton.button.onClick.AddListener(TurnOffAnimateButtonAnimator);
    }

    private void TurnOffAnimateButtonAnimator()
    {
        minionButton.button.onClick.RemoveListener(TurnOffAnimateButtonAnimator);

        minionButton.button.GetComponent<Animator>().SetBool("Animate", false);
    }

    public void StartAnimateShopButton()
    {
        soulgemShopButton.button.GetComponent<Animator>().SetBool("Animate", true);

        soulgemShopButton.button.onClick.AddListener(TurnOffAnimateShopButton);
    }

    private void TurnOffAnimateShopButton()
    {
        soulgemShopButton.button.onClick.RemoveListener(TurnOffAnimateShopButton);

        soulgemShopButton.button.GetComponent<Animator>().SetBool("Animate", false);
    }

    public void StartAnimateAlchemyButton()
    {
        AlchemyButton.GetComponent<Animator>().SetBool("Animate", true);

        AlchemyButton.onClick.AddListener(TurnoffAnimateAlchemyButton);
    }

    private void TurnoffAnimateAlchemyButton()
    {
        AlchemyButton.onClick.RemoveListener(TurnoffAnimateAlchemyButton);

        AlchemyButton.GetComponent<Animator>().SetBool("Animate", false);
    }

    public void StartAnimateTravelButton()
    {
        TravelButton.GetComponent<Animator>().SetBool("Animate", true);

        TravelButton.onClick.AddListener(TurnoffAnimateTravelButton);
    }

    private void TurnoffAnimateTravelButton()
    {
        TravelButton.onClick.RemoveListener(TurnoffAnimateTravelButton);

        TravelButton.GetComponent<Animator>().SetBool("Animate", false);
    }


    /// <summary>
    /// Count of overseers reported available, kept at zero or above by HandleOverseerUnavailable;
    /// the notification shows while it is positive.
    /// </summary>
    int availableOverseers;
    public void HandleOverseerAvailable()
    {
        availableOverseers++;

        if(availableOverseers > 0){
            overseerButton.ActivateButtonNotification();
        }
        else
        {
            overseerButton.DeactivateButtonNotification();
        }
    }

    /// <summary>
    /// Decrements and clamps at zero, so an extra unavailable message cannot push the count
    /// negative and hide a later available one.
    /// </summary>
    public void HandleOverseerUnavailable()
    {
        availableOverseers--;

        if (availableOverseers < 0){
            availableOverseers = 0;
        }

        if (availableOverseers > 0)
        {
            overseerButton.ActivateButtonNotification();
        }
        else
        {
            overseerButton.DeactivateButtonNotification();
        }

    }

    /// <summary>
    /// With 25 to claim and 10 available, 25 &gt; 20 and 25 &gt; 10 turns the notification on; it
    /// turns off only once to-claim drops below available, for example 5 &lt; 10, and in between it
    /// is left as it is.
    /// </summary>
    private void HandleToClaimMinionChange()
    {
        // if we have extra accululated minions that can summon; about 200%
        if (GameManager.Instance.ToClaimMinions > GameManager.Instance.AvailableMinions * 2
            && GameManager.Instance.ToClaimMinions > 10
            && !minionButton.notificationImage.gameObject.activeSelf)
        {
            minionButton.ActivateButtonNotification();
        }
        else if(GameManager.Instance.ToClaimMinions < GameManager.Instance.AvailableMinions
            && minionButton.notificationImage.gameObject.activeSelf)
        {
            minionButton.DeactivateButtonNotification();
        }
    }

    public void UpdateNecromancyLevelText()
    {
        int nLvl = GameManager.Instance.NecromancyLevel;
        // A level of 7 renders as "Lvl. 7".
        necromanyLevelText.text = "Lvl. " + nLvl.ToString("F0");
    }

    public void UpdateNecromancyXpBar()
    {
        // The bar fill is the fraction of the current level earned, for example 30 of 120 XP gives
        // 0.25.
        float normXpBar = (float)GameManager.Instance.NecromancyCurrentXp / (float)GameManager.Instance.NecromancyXpToNextLevel;
        necromancyXpBarImage.fillAmount = normXpBar;
    }

    public void UpdateNecromancySummonCooldown(float deltaTime)
    {
        summonUIElement.PassTime(deltaTime);
    }

    public void UpdateAdBoostUI()
    {
        // Hours include whole days, so 90061 seconds (1 day, 1 h, 1 min, 1 s) show as "25:01:01".
        TimeSpan boostRemainingTime = TimeSpan.FromSeconds(GameManager.Instance.AdBoostTimeRemaining);
        int usesRemaining = GameManager.Instance.AdBoostUsesRemaining;

        adBoostTime.text = (boostRemainingTime.Days * 24 + boostRemainingTime.Hours).ToString("00") + ":" + boostRemainingTime.Minutes.ToString("00") 
                            + ":" + boostRemainingTime.Seconds.ToString("00");
        // The bar's full length is the number of watches used today (limit minus uses remaining,
        // at least 1) times the seconds one watch grants, so with two watches used a full bar
        // means 2 × AD_BOOST_PER_WATCH_SECONDS remain.
        adBoostProgressBar.fillAmount = Mathf.Clamp((float)boostRemainingTime.TotalSeconds
            / (Math.Max(1, AdBoostData.AD_LIMIT_PER_DAY - usesRemaining) * AdBoostData.AD_BOOST_PER_WATCH_SECONDS), 
                                                    0f, 1f);
    }

    public void UpdateAdBoostMultiplier()
    {
        // A modifier of 1 is treated as 0 before adding 2, so modifier 1 shows "x2" and modifier 3
        // shows "x5".
        adBoostMultiplier.text = "x" + ((int)((GameManager.Instance.ShopAdBoostRevModifier == 1 ? 0 : GameManager.Instance.ShopAdBoostRevModifier) + 2)).ToString("##");
    }

    public void UpdateAlchemySupplyAmount()
    {
        int currSupply = GameManager.Instance.AlchemySupplyAmount;
        // Shows current over maximum, for example "40 / 100", and the bar fills to 0.4, clamped
        // into 0..1.
        alchemySupplyAmountText.text = currSupply.ToString() + " / " + GameManager.Instance.MaxStorage.ToString();
        alchemySupplyProgressBar.fillAmount = Mathf.Clamp((float)currSupply / (float)GameManager.Instance.MaxStorage, 0, 1);
    }
}
