/*
 * Runs the alchemy room UI. It builds a weighted loot list from the recipe subscreen's recipes and
 * keeps three chests in step with the game manager's saved open flags and active ingredients. It
 * reacts to broadcast messages about supply, timer, chest, potion, tutorial and room-upgrade
 * changes. A delivery runs as a chain: AlchemyChestOpened messages lead, once all three chests are
 * open, to rolling the next recipe and scheduling FadeChests; AlchemyChestFaded messages lead,
 * once all three have faded, to showing the reward; the claim button then hands the reward and
 * next ingredients to the game manager and resets the chests. The m-prefixed fields carry state
 * between those steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlchemyScreen : Screen
{
    [Header("Screens")]
    public AlchemyRecipeSubscreen recipeScreen;
    public AlchemyRoomUpgradeScreen upgradeScreen;

    public IAPItem RushDeliveryItemListing;
    public IAPItem AlchemyRoomUpgradeListing;

    [Header("UI Elements")]
    public Text deliveryTimer;
    public Text alchemySupplyAmount;
    public ParticleSystem cauldronBubbles;
    public Button homeButton;
    public Button roomUpgradeButton;

    [Header("Chests")]
    public GameObject chestContainer;
    public GameObject noSupplyContainer;
    public GameObject noSupplyTutorialContainer;

    public AlchemyRewardUIElement rewardContainer;

    public AlchemyChestUI chest1;
    public AlchemyChestUI chest2;
    public AlchemyChestUI chest3;

    [Header("Potion Buttons")]
    public AlchemyPotionButtonUI profitButton;
    public AlchemyPotionButtonUI speedButton;
    public AlchemyPotionButtonUI necromancyBoostButton;
    public AlchemyPotionButtonUI instaMinionButton;
    public AlchemyPotionButtonUI instaProfitButton;

    [Serializable]
    public enum AlchemyRewardIdentifier
    {
        SOUL_GEM_1, SOUL_GEM_2, SOUL_GEM_3,
        SPEED_POTION, PROFIT_POTION, NECRO_POTION,
        INSTA_PROFITS_POTION, INSTA_MINIONS_POTION,
        SNAKE_OIL
    }

    /// <summary>
    /// Pool used to fill ingredient slots that a rolled recipe leaves empty; it holds every recipe
    /// except the three soul gems and snake oil.
    /// </summary>
    private List<AlchemyRecipe> multiIngredientRecipes;
    private List<AlchemyRecipe> singleIngredientRecipes;
    /// <summary>
    /// Holds every recipe, including soul gems and snake oil, weighted by each recipe's chance;
    /// each full opening of the chests draws one item from it to decide the next delivery.
    /// </summary>
    private LootList<AlchemyRecipe> rewardList;

    /// <summary>
    /// Reward revealed and claimed in the current round, copied from GameManager.ActiveRecipeReward
    /// rather than from the random roll.
    /// </summary>
    private AlchemyRewardIdentifier mCurrentRewardIdentifier;
    private double mAmountGained;
    private AlchemyRewardIdentifier mNextRecipe;
    /// <summary>
    /// Three entries whose indexes match chest1, chest2 and chest3; ClaimAlchemyRewards reads all
    /// three, so every slot must be filled.
    /// </summary>
    private AlchemyRecipe[] mNextIngredients;

    /// <summary>
    /// The subscreens are initialized before recipeScreen.recipes is read, and the dictionary is
    /// then used both for the loot list and for the chest setup.
    /// </summary>
    public override void Initialize()
    {
        recipeScreen.Initialize();
        upgradeScreen.Initialize();

        multiIngredientRecipes = new List<AlchemyRecipe>();
        singleIngredientRecipes = new List<AlchemyRecipe>();

        rewardList = new LootList<AlchemyRecipe>();
        Dictionary<AlchemyRewardIdentifier, AlchemyRecipe> recipeList = recipeScreen.recipes;
        foreach (AlchemyRewardIdentifier type in recipeList.Keys)
        {
            AlchemyRecipe alchemyRecipe = recipeList[type];
            rewardList.AddLootItem(alchemyRecipe, alchemyRecipe.chance);

            // Soul gems go to their own list, snake oil to neither list, and all other recipes can
            // also appear as filler ingredients.
            if (type == AlchemyRewardIdentifier.SOUL_GEM_1 || type == AlchemyRewardIdentifier.SOUL_GEM_2 || type == AlchemyRewardIdentifier.SOUL_GEM_3)
            {
                singleIngredientRecipes.Add(alchemyRecipe);
            }
            else if (type == AlchemyRewardIdentifier.SNAKE_OIL)
            {
                // do nothing
            }
            else
            {
                multiIngredientRecipes.Add(alchemyRecipe);
            }
        }

        // Each saved ActiveChestIngredient must be a key of the recipes dictionary; otherwise the
        // Dictionary indexer throws KeyNotFoundException.
        chest1.Setup(GameManager.Instance.AlchemyChestIsOpen[0], recipeList[GameManager.Instance.ActiveChestIngredient[0]].RequiredIngredient);
        chest2.Setup(GameManager.Instance.AlchemyChestIsOpen[1], recipeList[GameManager.Instance.ActiveChestIngredient[1]].RequiredIngredient);
        chest3.Setup(GameManager.Instance.AlchemyChestIsOpen[2], recipeList[GameManager.Instance.ActiveChestIngredient[2]].RequiredIngredient);

        

        // Two handlers share the supply message, so one change refreshes both the count text and
        // which claim section is visible.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemySupplyChange, UpdateAlchemySupplyText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemySupplyChange, ChangeAlchemyClaimSection);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyTimerChange, UpdateAlchemyDeliveryTimer);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyChestOpened, HandleAlchemyChestOpened);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyChestFaded, HandleAlchemyChestFaded);

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyPotionProfitUsed, UpdatePotionButtons);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyPotionSpeedUsed, UpdatePotionButtons);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyPotionNecromancyUsed, UpdatePotionButtons);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyPotionInstantMinionChange, UpdatePotionButtons);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyPotionInstantProfitChange, UpdatePotionButtons);

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.TutorialAlchemyDialogComplete2, StartCauldronBubbles);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.TutorialAlchemyFirstClaimComplete, HandleFirstClaimComplete);

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyRoomUpgradeShown, HandleAlchemyRoomUpgradeShown);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyRoomUpgradePurchased, HandleAlchemyRoomUpgradePurchased);

        profitButton.Setup(GameManager.AlchemyPotionIdentifier.PROFIT_BOOST);
        speedButton.Setup(GameManager.AlchemyPotionIdentifier.SPEED_BOOST);
        necromancyBoostButton.Setup(GameManager.AlchemyPotionIdentifier.NECROMANCY_BOOST);
        instaMinionButton.Setup(GameManager.AlchemyPotionIdentifier.INSTANT_MINION);
        instaProfitButton.Setup(GameManager.AlchemyPotionIdentifier.INSTANT_PROFITS);

        // The reward panel starts hidden, because ChangeAlchemyClaimSection does nothing while it
        // is active.
        rewardContainer.gameObject.SetActive(false);
        roomUpgradeButton.gameObject.SetActive(false);

        // Brings the visible section and potion counts in line with current values, since the
        // subscriptions fire only on later changes; the supply and timer texts are left until
        // their next message.
        ChangeAlchemyClaimSection();
        UpdatePotionButtons();
    }

    /// <summary>
    /// Does nothing while the reward panel is visible, so a supply change during a reveal cannot
    /// replace it. Otherwise it shows exactly one of three containers: the chests when supply is
    /// above zero, the tutorial empty-state panel until AlchemyFirstClose is set, and the plain
    /// empty-state panel after that.
    /// </summary>
    public void ChangeAlchemyClaimSection()
    {
        if (!rewardContainer.gameObject.activeSelf)
        {
            // if the user has supplies, set the chest container as active
            if (GameManager.Instance.AlchemySupplyAmount > 0)
            {
                chestContainer.SetActive(true);

                Dictionary<AlchemyRewardIdentifier, AlchemyRecipe> recipeList = recipeScreen.recipes;
                // The chests are set up again from the saved state on every supply change, so they
                // match any ingredients or open flags the game manager changed.
                chest1.Setup(GameManager.Instance.AlchemyChestIsOpen[0], recipeList[GameManager.Instance.ActiveChestIngredient[0]].RequiredIngredient);
                chest2.Setup(GameManager.Instance.AlchemyChestIsOpen[1], recipeList[GameManager.Instance.ActiveChestIngredient[1]].RequiredIngredient);
                chest3.Setup(GameManager.Instance.AlchemyChestIsOpen[2], recipeList[GameManager.Instance.ActiveChestIngredient[2]].RequiredIngredient);

                noSupplyContainer.SetActive(false);
                noSupplyTutorialContainer.SetActive(false);
            }
            else
            {
                if (!GameManager.Instance.tutorialManager.AlchemyFirstClose)
                {
                    noSupplyTutorialContainer.SetActive(true);

                    chestContainer.SetActive(false);
                    noSupplyContainer.SetActive(false);
                }
                else
                {
                    chestContainer.SetActive(false);
                    noSupplyContainer.SetActive(true);
                    noSupplyTutorialContainer.SetActive(false);
                }
            }
        }
    }

    public override void OnMinionReset()
    {

    }

    /// <summary>
    /// Toggles the recipe subscreen and then checks its new state. If it is now hidden, the bubbles
    /// resume, but only after the second alchemy tutorial is complete. If it is now shown, Clear
    /// followed by Stop removes the live particles at once instead of letting them finish.
    /// </summary>
    public void ShowRecipeSubscreen()
    {
        GameManager.Instance.audioManager.PlaySound(SoundType.CLICK);
        recipeScreen.ChangeScreenActive();

        if (!recipeScreen.gameObject.activeSelf)
        {
            if (GameManager.Instance.tutorialManager.AlchemyTutorial2Complete)
            {
                cauldronBubbles.Play();
            }
        }
        else
        {
            cauldronBubbles.Clear();
            cauldronBubbles.Stop();
        }
    }

    private void UpdateAlchemySupplyText()
    {
        // Shows current against maximum storage, for example 7 and 20 become "7 / 20".
        alchemySupplyAmount.text = GameManager.Instance.AlchemySupplyAmount.ToString() + " / " + GameManager.Instance.MaxStorage.ToString();
    }

    private void UpdateAlchemyDeliveryTimer()
    {
        // Only minutes and seconds are shown, so hours are dropped: 3725 seconds is 1 h 2 min 5 s
        // and displays "02:05".
        TimeSpan timeSpan = TimeSpan.FromSeconds(GameManager.Instance.AlchemyTimeToNextDelivery);
        deliveryTimer.text = timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
    }

    /// <summary>
    /// Runs on every AlchemyChestOpened message but acts only when all three chests report open.
    /// </summary>
    private void HandleAlchemyChestOpened()
    {
        if (chest1.IsOpen && chest2.IsOpen && chest3.IsOpen)
        {
            // The reward shown now is the one already saved; the roll below decides the recipe and
            // ingredients of the following delivery.
            mCurrentRewardIdentifier = GameManager.Instance.ActiveRecipeReward;
            AlchemyRecipe rewardRecipe = rewardList.getRandomItem();
            AlchemyRecipe[] ingredients = new AlchemyRecipe[3];
            // The first RequiredIngredientCount slots take the rolled recipe itself; for example,
            // a count of 3 fills all chests with it.
            for (int i = 0; i < rewardRecipe.RequiredIngredientCount; ++i)
            {
                ingredients[i] = rewardRecipe;
            }

            // Leftover slots take random filler recipes. With a count of 0, slot 0 gets a random
            // pool index, which becomes firstIndex, and slots 1 and 2 each reroll until they
            // differ from it. With a count of 1 or 2, firstIndex stays 0, so the later slots
            // reroll until they avoid pool index 0. Slots 1 and 2 may still match each other.
            if (rewardRecipe.RequiredIngredientCount < 3)
            {
                int requiredIngredients = rewardRecipe.RequiredIngredientCount;
                int firstIndex = 0;
                if (requiredIngredients == 0)
                {
                    firstIndex = UnityEngine.Random.Range(0, multiIngredientRecipes.Count);
                    ingredients[0] = multiIngredientRecipes[firstIndex];
                    ++requiredIngredients;
                }

                for (int i = requiredIngredients; i < 3; ++i)
                {
                    int nextIndex = firstIndex;
                    while (nextIndex == firstIndex)
                    {
                        nextIndex = UnityEngine.Random.Range(0, multiIngredientRecipes.Count);
                    }
                    ingredients[i] = multiIngredientRecipes[nextIndex];
                }
            }

            // Soul gem rewards give fixed amounts of 1, 5 or 20. Every other reward, potions
            // included, gets the value from CalculateSnakeOilMoneyGain.
            if (mCurrentRewardIdentifier == AlchemyRewardIdentifier.SOUL_GEM_1)
            {
                mAmountGained = 1;
            }
            else if (mCurrentRewardIdentifier == AlchemyRewardIdentifier.SOUL_GEM_2)
            {
                mAmountGained = 5;
            }
            else if (mCurrentRewardIdentifier == AlchemyRewardIdentifier.SOUL_GEM_3)
            {
                mAmountGained = 20;
            }
            else
            {
                mAmountGained = GameManager.Instance.CalculateSnakeOilMoneyGain();
            }

            // Kept until ClaimCurrentRewards passes them to the game manager; nothing is saved
            // until then.
            mNextIngredients = ingredients;
            mNextRecipe = rewardRecipe.RewardIdentifier;

            // Invoke finds FadeChests by its string name after 0.75 seconds, so renaming that
            // method also requires changing this string.
            Invoke("FadeChests", 0.75f);
        }
    }

    private void FadeChests()
    {
        chest1.FadeAway();
        chest2.FadeAway();
        chest3.FadeAway();
    }

    /// <summary>
    /// Like the open handler, it acts only once all three chests report faded.
    /// </summary>
    private void HandleAlchemyChestFaded()
    {
        if (chest1.IsFaded && chest2.IsFaded && chest3.IsFaded)
        {
            // The displayed recipe is looked up by the current reward, not by mNextRecipe.
            ShowAlchemyReward(recipeScreen.recipes[mCurrentRewardIdentifier], mAmountGained);
        }
    }

    /// <summary>
    /// Hides the chest and plain empty-state panels, shows the reward panel, and leaves the
    /// tutorial empty-state panel as it is.
    /// </summary>
    private void ShowAlchemyReward(AlchemyRecipe recipe, double amountGained)
    {
        rewardContainer.SetReward(recipe, amountGained);
        chestContainer.SetActive(false);
        noSupplyContainer.SetActive(false);
        rewardContainer.gameObject.SetActive(true);

        GameManager.Instance.audioManager.PlaySound(SoundType.ALCHEMY_REWARD_SHOWN);
    }

    /// <summary>
    /// Hides the reward panel first, so later supply messages can switch sections again. Only snake
    /// oil and soul gem rewards get a particle at their counter; potions get none.
    /// </summary>
    public void ClaimCurrentRewards()
    {
        rewardContainer.gameObject.SetActive(false);

        if (mCurrentRewardIdentifier == AlchemyRewardIdentifier.SNAKE_OIL)
        {
            GameManager.Instance.ParticleAt(0, GameManager.Instance.ui.playWindow.moneyText.transform.position);
        }
        else if (mCurrentRewardIdentifier == AlchemyRewardIdentifier.SOUL_GEM_1 || mCurrentRewardIdentifier == AlchemyRewardIdentifier.SOUL_GEM_2 || mCurrentRewardIdentifier == AlchemyRewardIdentifier.SOUL_GEM_3)
        {
            GameManager.Instance.ParticleAt(2, GameManager.Instance.ui.playWindow.soulgemText.transform.position);
        }

        ClaimAlchemyRewards(mCurrentRewardIdentifier, mAmountGained, mNextRecipe, mNextIngredients);
    }

    /// <summary>
    /// The game manager records the reward and next ingredients before the potion counts refresh
    /// and before the chests are reset with the new ingredients. AlchemyRewardComplete is broadcast
    /// only after all of that.
    /// </summary>
    private void ClaimAlchemyRewards(AlchemyRewardIdentifier currentRewardIdentifier, double amountGained, AlchemyRewardIdentifier nextRecipe, AlchemyRecipe[] nextIngredients)
    {
        GameManager.Instance.DataGainAlchemyReward(currentRewardIdentifier, amountGained, nextRecipe, nextIngredients);
        UpdatePotionButtons();

        chest1.Reset(nextIngredients[0].RequiredIngredient);
        chest2.Reset(nextIngredients[1].RequiredIngredient);
        chest3.Reset(nextIngredients[2].RequiredIngredient);

        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyRewardComplete);
    }

    private void UpdatePotionButtons()
    {
        profitButton.UpdatePotionAmountText();
        speedButton.UpdatePotionAmountText();
        necromancyBoostButton.UpdatePotionAmountText();
        instaMinionButton.UpdatePotionAmountText();
        instaProfitButton.UpdatePotionAmountText();
    }

    public void BuyRushDeliveryIAP()
    {
        GameManager.Instance.purchaser.BuyConsumable(RushDeliveryItemListing);
    }

    public void BuyAlchemyRoomUpgrade()
    {
        GameManager.Instance.purchaser.BuyNonConsumable(AlchemyRoomUpgradeListing);
    }

    /// <summary>
    /// Exchanges 100 soul gems for 20 alchemy supply, shows the delivery success screen and saves.
    /// If the player cannot afford it, a dialog offers the soul gem purchase shop instead.
    /// </summary>
    public void BuyRushDeliverySoulGems()
    {
        if (GameManager.Instance.HasEnoughSoulGems(100))
        {
            GameManager.Instance.LoseSoulGem(100, false);
            GameManager.Instance.AddAlchemySupply(20);
            GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(GameManager.Instance.purchaser.AlchemyDelivery1);
            GameManager.Instance.SaveLocalAndOnlineSections(true, false);
        }
        else
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You don't have enough soul gems, would you like to head over to the shop to purchase soul gems?", "Shop!", true, GameManager.Instance.ui.outOfItemScreen.soulGemIcon, NavigateToIAPShopWindow, null, true, "No Thanks");
        }        
    }

    /// <summary>
    /// When a potion is available, the confirmation screen receives the game manager's use method
    /// and calls it on confirm. Otherwise an informational dialog with no shop link is shown.
    /// </summary>
    public void UseAlchemyProfitPotion()
    {
        if (GameManager.Instance.HasAvailablePotions(GameManager.AlchemyPotionIdentifier.PROFIT_BOOST))
        {
            GameManager.Instance.ui.confirmationScreen.SetAndShowConfirmation(GameManager.Instance.UseAlchemyProfitPotion, -1, new Vector3(), "Use Potion", "Would you like to use a Profit Boost Potion and increase profits by 4x? The effects will last for 5 minutes (the effects will pause while the game is closed)");
        }
        else
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You don't have any Profit Boost potions available. If you're lucky, you'll be able to create one from an alchemy delivery.", "Okay", false, GameManager.Instance.ui.outOfItemScreen.noneSprite, null, null, false, String.Empty);
        }
    }

    /// <summary>
    /// Follows the same pattern as the profit potion, using the speed boost identifier and use
    /// method.
    /// </summary>
    public void UseAlchemySpeedPotion()
    {
        if (GameManager.Instance.HasAvailablePotions(GameManager.AlchemyPotionIdentifier.SPEED_BOOST))
        {
            GameManager.Instance.ui.confirmationScreen.SetAndShowConfirmation(GameManager.Instance.UseAlchemySpeedPotion, -1, new Vector3(), "Use Potion", "Would you like to use a Speed Boost Potion and increase profit collection speed by 4x? The effects will last for 5 minutes (the effects will pause while the game is closed)");
        }
        else
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You don't have any Speed Boost potions available. If you're lucky, you'll be able to create one from an alchemy delivery.", "Okay", false, GameManager.Instance.ui.outOfItemScreen.noneSprite, null, null, false, String.Empty);
        }
    }

    /// <summary>
    /// Follows the same pattern as the profit potion, using the necromancy identifier and the game
    /// manager's UseAlchemyNecroPotion.
    /// </summary>
    public void UseAlchemyNecromancyPotion()
    {
        if (GameManager.Instance.HasAvailablePotions(GameManager.AlchemyPotionIdentifier.NECROMANCY_BOOST))
        {
            GameManager.Instance.ui.confirmationScreen.SetAndShowConfirmation(GameManager.Instance.UseAlchemyNecroPotion, -1, new Vector3(), "Use Potion", "Would you like to use a Necromancy Potion and increase XP by 50%? The effects will last for 30 minutes (the effects will pause while the game is closed)");
        }
        else
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You don't have any Necromancy Boost potions available. If you're lucky, you'll be able to create one from an alchemy delivery.", "Okay", false, GameManager.Instance.ui.outOfItemScreen.noneSprite, null, null, false, String.Empty);
        }
    }

    /// <summary>
    /// The branch order matters. A potion plus more than one to-claim minion asks for confirmation.
    /// One minion or fewer shows "It's Not Time" whether or not potions remain. Only no potions
    /// with more than one minion offers the shop. For example, 0 potions and 1 minion gives "It's
    /// Not Time".
    /// </summary>
    public void UseAlchemyInstantMinionPotion()
    {
        if (GameManager.Instance.HasAvailablePotions(GameManager.AlchemyPotionIdentifier.INSTANT_MINION) && GameManager.Instance.ToClaimMinions > 1)
        {
            // The to-claim count is split into a formatted number and a scale word for the message
            // text.
            NumberDetails numberDetails = UtilityTools.MoneyTools.GetNumberDetails(GameManager.Instance.ToClaimMinions);
            GameManager.Instance.ui.confirmationScreen.SetAndShowConfirmation(GameManager.Instance.UseInstantMinionPotion, -1, new Vector3(), "Use Potion", "Would you like to use an Instant Minion Claim Potion? This potion will add your " + numberDetails.FormattedNumber + " " + numberDetails.Scale + " 'to claim' minions to your 'available' minions without resetting your businesses.");
        }
        else if (GameManager.Instance.ToClaimMinions <= 1)
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("It's Not Time", "You don't have any minions to claim at the moment, so you can't use this potion", "Okay", false, GameManager.Instance.ui.outOfItemScreen.noneSprite, null, null, true, "No Thanks");
        }
        else
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You're out of Instant Minion Claim Potions. You can purchase them in the shop for " + GameManager.Instance.ui.storeWindow.minionPotion.storeListing.SoulGemCost + " Soul Gems, would you like to visit the shop now?", "Shop!", true, GameManager.Instance.ui.storeWindow.minionPotion.storeListing.displaySprite, NavigateToShopWindow, null, true, "No Thanks");
        }
    }

    /// <summary>
    /// If the player is out of potions, the dialog reads the soul gem cost and sprite from the
    /// store window's profit potion listing.
    /// </summary>
    public void UseAlchemyInstantProfitPotion()
    {
        if (GameManager.Instance.HasAvailablePotions(GameManager.AlchemyPotionIdentifier.INSTANT_PROFITS))
        {
            GameManager.Instance.ui.confirmationScreen.SetAndShowConfirmation(GameManager.Instance.UseInstantProfitPotion, 0, GameManager.Instance.ui.playWindow.moneyText.transform.position, "Use Potion", "Would you like to use an Instant Profit Potion? You will gain 24 hours worth of profits instantly.");
        }
        else
        {
            GameManager.Instance.ui.outOfItemScreen.SetAndShowDialogDetails("Yikes!", "Uh oh! You're out of Instant Profit Potions. You can purchase them in the shop for " + GameManager.Instance.ui.storeWindow.profitPotion.storeListing.SoulGemCost + " Soul Gems, would you like to visit the shop now?", "Shop!", true, GameManager.Instance.ui.storeWindow.profitPotion.storeListing.displaySprite, NavigateToShopWindow, null, true, "No Thanks");
        }
    }

    private void NavigateToShopWindow()
    {
        GameManager.Instance.ui.outOfItemScreen.NavigateToShop(this);
    }

    private void NavigateToIAPShopWindow()
    {
        GameManager.Instance.ui.outOfItemScreen.NavigateToSoulGemIAPShop(this);
    }

    /// <summary>
    /// Bubbles start only while this screen's object is active, so the tutorial message does
    /// nothing if the screen is closed.
    /// </summary>
    private void StartCauldronBubbles()
    {
        if (gameObject.activeSelf)
        {
            cauldronBubbles.Play();
        }
    }

    /// <summary>
    /// One-shot tutorial step: it unsubscribes itself, makes the home button pulse, and attaches
    /// HandleFirstHomeClick, which undoes both.
    /// </summary>
    private void HandleFirstClaimComplete()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.TutorialAlchemyFirstClaimComplete, HandleFirstClaimComplete);
        homeButton.onClick.AddListener(HandleFirstHomeClick);

        homeButton.GetComponent<Animator>().SetBool("Pulse", true);
    }

    /// <summary>
    /// Removes its own listener and stops the pulse, so the tutorial close is reported only through
    /// the first home click.
    /// </summary>
    private void HandleFirstHomeClick()
    {
        homeButton.onClick.RemoveListener(HandleFirstHomeClick);
        
        homeButton.GetComponent<Animator>().SetBool("Pulse", false);

        GameManager.Instance.tutorialManager.NotifyAlchemyFirstClose();
    }

    /// <summary>
    /// Finishes the first-close tutorial step and then closes the screen.
    /// </summary>
    public void TutorialBackButton()
    {
        HandleFirstHomeClick();

        HideScreen();
    }

    /// <summary>
    /// GetKey is true on every frame the key is held, so the shared Screen.backcooldown of 0.6
    /// seconds stops repeated closes. Closing through Escape also completes the first-close
    /// tutorial step if it is still pending.
    /// </summary>
    void Update()
    {
        if (Screen.backcooldown > 0) return;
        if (Input.GetKey(KeyCode.Escape))
        {
            HideScreen();

            Screen.backcooldown = 0.6f;

            if (!GameManager.Instance.tutorialManager.AlchemyFirstClose)
            {
                HandleFirstHomeClick();
            }
        }
    }

    /// <summary>
    /// Once 15 lifetime supplies have been opened, the first visit marks the upgrade as shown and
    /// opens the upgrade screen without enabling the button here. Later visits enable the button
    /// while the upgrade is not owned.
    /// </summary>
    public override void ShowScreen()
    {
        if (!GameManager.Instance.tutorialManager.AlchemyRoomUpgradeShown && GameManager.Instance.LifetimeAlchemySuppliesOpened >= 15)
        {
            GameManager.Instance.tutorialManager.SetAlchemyRoomUpgradeShown();
            upgradeScreen.ShowScreen();
        }
        else if (!GameManager.Instance.IsAlchemyRoomUpgradeOwned && GameManager.Instance.tutorialManager.AlchemyRoomUpgradeShown)
        {
            roomUpgradeButton.gameObject.SetActive(true);
        }

        base.ShowScreen();
    }

    /// <summary>
    /// Reveals the upgrade button only when the upgrade has been shown and is not yet owned.
    /// </summary>
    private void HandleAlchemyRoomUpgradeShown()
    {
        if (GameManager.Instance.tutorialManager.AlchemyRoomUpgradeShown && !GameManager.Instance.IsAlchemyRoomUpgradeOwned)
        {
            roomUpgradeButton.gameObject.SetActive(true);
        }
    }

    private void HandleAlchemyRoomUpgradePurchased()
    {
        roomUpgradeButton.gameObject.SetActive(false);
    }
}
