/*
 * Runs a first-time-player tutorial that hides parts of the play screen and reveals them step by
 * step, showing scripted dialogs and recording each step in a shared TutorialData object.
 * SetupAndInitializeTutorial must be called first with the loaded data. For each step it either
 * shows the UI element and marks the step done, or hides the element and subscribes a handler to a
 * MessagingManager message. Most handlers unsubscribe themselves when their condition is met, so
 * they act once. They then show dialogs, set flags, log a Unity Analytics event and save. Several
 * handlers pass a message type to ShowDialogSequence that the next handler in the chain is
 * subscribed to, which links the intro steps together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Events;
/// <summary>
/// Lives on a scene object because it relies on MonoBehaviour.Invoke, which calls the delayed
/// dialog methods by their string names; renaming any of those methods silently breaks its delayed
/// step.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    #region Tweakables
    /// <summary>
    /// Each DialogDefinition array below is copied in order into a fresh Queue and handed to
    /// ui.ShowDialogSequence by one handler. The element order set in the Inspector is therefore
    /// the order the lines are shown.
    /// </summary>
    public DialogDefinition[] monteyIntroDefs;
    [Space]
    public DialogDefinition[] monteyFirstNecroSummonDefs;
    [Space]
    public DialogDefinition[] monteyBusinessUnlockDefs;
    [Space]
    public DialogDefinition[] monteyFirstPurchaseDefs;
    [Space]
    public DialogDefinition[] firstBusinessUnlockDefs;
    [Space]
    public DialogDefinition[] overseerTutorialDefs;
    [Space]
    public DialogDefinition[] minionClaimTutorialDefs;
    [Space]
    public DialogDefinition[] adboostTutorialDefs;
    [Space]
    public DialogDefinition[] shopTutorialDefs;
    [Space]
    public DialogDefinition[] alchemyTutorial1Defs;
    [Space]
    public DialogDefinition[] alchemyTutorial2Defs;
    [Space]
    public DialogDefinition[] alchemyTutorialsoulgemdefs;
    [Space]
    public DialogDefinition[] okToCloseReminderDefs;
    [Space]
    public DialogDefinition[] mapTutorial1Defs;
    [Space]
    public DialogDefinition[] mapTutorial2Defs;
    [Space]
    public DialogDefinition[] businessMaxLevelDefs;
    [Space]
    public DialogDefinition[] necromancyReminderDefs;

    /// <summary>
    /// Unlock thresholds are compared with GameManager.Instance.AllTimeMoneyGained, not current
    /// money, so spending never hides a button again. Example: with 2500 gained and the overseer
    /// not yet unlocked, the button stays hidden until a MoneyChange arrives with at least 3000
    /// gained.
    /// </summary>
    static double OVERSEER_UNLOCK_MONEY = 3000;
    static double AD_BOOST_UNLOCK_MONEY = 200000;
    static double NECROMANCY_REMINDER_AMOUNT = 1500000;
    static double ALCHEMY_UNLOCK_MONEY = 5000000;
    static double SOUL_GEM_SHOP_UNLOCK_MONEY = 100000000;
    /// <summary>
    /// Compared with GameManager.Instance.ToClaimMinions on ToClaimMinionChange rather than with
    /// money, although it is typed as a double like the money thresholds.
    /// </summary>
    static double MINION_CLAIM_UNLOCK_COUNT = 10;
    static double MAP_UNLOCK_MONEY = 3000000000;
    #endregion
    #region Setup
    //All the data
    TutorialData data;
    /// <summary>
    /// Prefix for every analytics event name, so the flag "SummonMonteyComplete" is logged as
    /// "Tutorial - SummonMonteyComplete".
    /// </summary>
    string EVENT_TAG = "Tutorial - ";

    /// <summary>
    /// Must run once with loaded data before any handler or property below, since they read data
    /// without creating it. Flags it sets in the else branches are not saved by this method; they
    /// persist only when a later Save runs.
    /// </summary>
    public void SetupAndInitializeTutorial(TutorialData _data)
    {
        data = _data;

        // New players get the welcome screen on GameStart. HandleFirstEverSummon swaps it for the
        // normal start-up screen at the first summon, so both GameStart handlers are never
        // subscribed together.
        if (!data.WelcomeMessageComplete)
        {
            //tell the ui to show the initial welcome screens, then after that, send regular startup screens (resume from ad/continue)
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GameStart, GameManager.Instance.ui.ShowTutorialWelcomeScreen);
            //detect the very first necromancy sommon ever to remove the initial welcome screens and use the standard one from now on
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, HandleFirstEverSummon);
        }
        else
        {
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GameStart, GameManager.Instance.ui.ShowStartUpScreen);
        }
        // Intro chain for a new player. First summon leads to SummonMonteyFirstTime.
        // Tutorial_MonteySpawnComplete triggers the intro dialogs. Their completion message runs
        // three handlers, and a later enemy kill leads to the business unlock dialog and then
        // UnlockBusinesses.
        if (!data.SummonMonteyComplete)
        {
            //show the text prompt
            GameManager.Instance.ui.playWindow.businessesContainer.SetActive(false);
            GameManager.Instance.ui.playWindow.summonUIElement.NecromancyButtonAnimateStart();
            GameManager.Instance.ui.tutorialTextScreen.ShowTutorialText(new Vector3(0, -35, 0), "Click the spellbook to practice your necromancy spellcasting!");
            //listen for the summon
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, GameManager.Instance.ui.tutorialTextScreen.HideTutorialText); 
            // The normal StartSummonAnimation and ResetSummonButton handlers are not registered on
            // this path. HandleMontySummonReset adds them only after the intro dialogs, so the
            // first summon plays Montey's entrance instead.
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, SummonMonteyFirstTime);
            //Msg: SummonMonteyComplete
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteySpawnComplete, ShowIntroDialogs);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteyIntroComplete, HandleMontySummonReset);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteyIntroComplete, MonteyOffscreenAnimation); 
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteyIntroComplete, ShowTutorialTextFirstSummon);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteyIntroFirstRealEnemyDestroyed, ShowTutorialTextPreBusinessUnlock);          
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteyBusinessUnlock, UnlockBusinesses);  
        }
        else
        {
            if (!data.SummonMonteyComplete)
            {
                data.SummonMonteyComplete = true;
                HandleUnityCustomEvent("SummonMonteyComplete");
            }
            // Players past the intro get the regular summon handlers straight away, the same pair
            // HandleMontySummonReset adds for new players.
            GameManager.Instance.ui.playWindow.businessesContainer.SetActive(true);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, GameManager.Instance.ui.playWindow.necromanyAreaUI.StartSummonAnimation);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, GameManager.Instance.ui.playWindow.summonUIElement.ResetSummonButton);
        }      
        // Index 0 is the first business; its buy button pulses until HandleFirstBusinessPurchased
        // stops it and saves the flag.
        if(!data.FirstBusinessPurchased)
        {
            //just light up the purchase button
            GameManager.Instance.ui.playWindow.StartBusinessBuyButtonPulse(0);
            //listen for when player purchases the first one     
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.BusinessPurchased, HandleFirstBusinessPurchased);
        }
        else
        {
            GameManager.Instance.ui.playWindow.StopBusinessBuyButtonPulse(0);
        }
        // Listens until the first business reaches unlock level 2. If it is already at level 2 or
        // more on load with the flag unset, the flag is set and logged without showing the dialog.
        if (GameManager.Instance.ui.playWindow.UnlockBusinessCurrentLevel(0) < 2 && !data.FirstBusinessUnlockComplete)
        {
            //pulse light on purchase when second business unlock
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.BusinessNewLevelUnlock, HandleFirstBusinessLevelUnlock);
        }
        else
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.BusinessNewLevelUnlock, HandleFirstBusinessLevelUnlock);
            if (!data.FirstBusinessUnlockComplete)
            {
                data.FirstBusinessUnlockComplete = true;
                HandleUnityCustomEvent("FirstBusinessUnlockComplete");
            }
        }
        // Each money-gated button follows the same pattern. Below the threshold and never
        // unlocked, it is hidden and a MoneyChange handler waits. Otherwise it is shown, and a
        // missing flag is set and logged.
        if (GameManager.Instance.AllTimeMoneyGained < OVERSEER_UNLOCK_MONEY && !data.OverseerButtonUnlocked)
        {
            GameManager.Instance.ui.playWindow.overseerButton.button.gameObject.SetActive(false);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, ShowOverseerTutorial);
        }
        else
        {
            GameManager.Instance.ui.playWindow.overseerButton.button.gameObject.SetActive(true);
            if (!data.OverseerButtonUnlocked)
            {
                data.OverseerButtonUnlocked = true;
                HandleUnityCustomEvent("OverseerButtonUnlocked");
            }
        }
        // ShowAdBoostTutorial also requires OverseerButtonUnlocked, so the ad boost reveal can
        // never come before the overseer reveal.
        if (GameManager.Instance.AllTimeMoneyGained < AD_BOOST_UNLOCK_MONEY && !data.AdBoostButtonUnlocked)
        {
            GameManager.Instance.ui.playWindow.adboostButton.button.gameObject.SetActive(false);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, ShowAdBoostTutorial);
        }
        else
        {
            GameManager.Instance.ui.playWindow.adboostButton.button.gameObject.SetActive(true);
            if (!data.AdBoostButtonUnlocked)
            {
                data.AdBoostButtonUnlocked = true;
                HandleUnityCustomEvent("AdBoostButtonUnlocked");
            }
        }
        // ShowSoulGemShopTutorial waits on AlchemyButtonUnlocked, so this alchemy gate also
        // controls when the shop can appear.
        if (GameManager.Instance.AllTimeMoneyGained < ALCHEMY_UNLOCK_MONEY && !data.AlchemyButtonUnlocked)
        {
            GameManager.Instance.ui.playWindow.AlchemyButton.gameObject.SetActive(false);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, ShowAlchemyTutorial1);
        }
        else
        {
            GameManager.Instance.ui.playWindow.AlchemyButton.gameObject.SetActive(true);
            if (!data.AlchemyButtonUnlocked)
            {
                data.AlchemyButtonUnlocked = true;
                HandleUnityCustomEvent("AlchemyButtonUnlocked");
            }
        }
        // The second alchemy dialog is tied to the first click on the alchemy button, whether or
        // not the button is visible yet. Players who have already seen it get AlchemyFirstClose
        // set, which the AlchemyFirstClose property reports.
        if (!data.AlchemyDialog2Complete)
        {
            GameManager.Instance.ui.playWindow.AlchemyButton.onClick.AddListener(ShowAlchemyTutorial2);
        } else
        {
            data.AlchemyFirstClose = true;
        }
        // Besides the reveal, this path also listens for the end of the shop dialog so
        // HandleShopDialogTutorialComplete can grant the starter soul gems.
        if (GameManager.Instance.AllTimeMoneyGained < SOUL_GEM_SHOP_UNLOCK_MONEY && !data.SoulGemShopUnlocked)
        {
            GameManager.Instance.ui.playWindow.soulgemShopButton.button.gameObject.SetActive(false);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, ShowSoulGemShopTutorial);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.TutorialShopDialogComplete, HandleShopDialogTutorialComplete);
        }
        else
        {
            GameManager.Instance.ui.playWindow.soulgemShopButton.button.gameObject.SetActive(true);
            if (!data.SoulGemShopUnlocked)
            {
                data.SoulGemShopUnlocked = true;
                HandleUnityCustomEvent("SoulGemShopUnlocked");
            }
        }
        // The minion button is gated only by its flag. ShowMinionClaimTutorial reveals it once
        // enough minions are waiting to be claimed and ad boost is unlocked.
        if (!data.MinionResetUnlocked)
        {
            GameManager.Instance.ui.playWindow.minionButton.button.gameObject.SetActive(false);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.ToClaimMinionChange, ShowMinionClaimTutorial);
        }
        else
        {
            GameManager.Instance.ui.playWindow.minionButton.button.gameObject.SetActive(true);
            if (!data.MinionResetUnlocked)
            {
                data.MinionResetUnlocked = true;
                HandleUnityCustomEvent("MinionResetUnlocked");
            }
        }
        if (GameManager.Instance.AllTimeMoneyGained < MAP_UNLOCK_MONEY && !data.MapButtonUnlocked)
        {
            GameManager.Instance.ui.playWindow.TravelButton.gameObject.SetActive(false);
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, ShowMapTutorial1);
        }
        else
        {
            GameManager.Instance.ui.playWindow.TravelButton.gameObject.SetActive(true);
            if (!data.MapButtonUnlocked)
            {
                data.MapButtonUnlocked = true;
                HandleUnityCustomEvent("MapButtonUnlocked");
            }
        }
        // Like alchemy, the second map dialog is attached to the first click on the travel button
        // and removes itself in ShowMapTutorial2.
        if (!data.MapDialog2Complete)
        {
            GameManager.Instance.ui.playWindow.TravelButton.onClick.AddListener(ShowMapTutorial2);
        }
        // Shows the max-level dialog the first time any BusinessMaxLevelUnlock message arrives.
        if (!data.BusinessFirstMaxComplete)
        {
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.BusinessMaxLevelUnlock, ShowMaxLevelBusinessTutorial);
        }
        else
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.BusinessMaxLevelUnlock, ShowMaxLevelBusinessTutorial);
        }
        // After the first MinionResetCompleted, ShowOkToCloseReminder schedules a reminder; the
        // flag stops it being scheduled on later loads.
        if (!data.OkToCloseReminder)
        {
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MinionResetCompleted, ShowOkToCloseReminder);
        }
        // There is no saved flag for this reminder; the money test alone limits it. Once
        // AllTimeMoneyGained has reached the amount, later loads skip the subscription as long as
        // that total does not fall.
        if (GameManager.Instance.AllTimeMoneyGained < NECROMANCY_REMINDER_AMOUNT && GameManager.Instance.NecromancyLevel == 1)
        {
            GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, ShowNecromancyReminder);
        }
    }

    /// <summary>
    /// Runs on the first summon of a player who has not finished the welcome. It saves at once so
    /// the welcome screen is not shown again on the next GameStart, even after a restart.
    /// </summary>
    void HandleFirstEverSummon()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.NecromancySummon, HandleFirstEverSummon);
        //no longer show the Welcome screen
        data.WelcomeMessageComplete = true;
        HandleUnityCustomEvent("WelcomeMessageComplete");
        Save();

        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.GameStart, GameManager.Instance.ui.ShowTutorialWelcomeScreen);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GameStart, GameManager.Instance.ui.ShowStartUpScreen);
    }

    /// <summary>
    /// Runs once on the first summon. It marks and saves the step, stops the spellbook animation
    /// and starts Montey's entrance, which is expected to lead to Tutorial_MonteySpawnComplete.
    /// </summary>
    void SummonMonteyFirstTime()
    {
        data.SummonMonteyComplete = true;
        HandleUnityCustomEvent("SummonMonteyComplete");
        Save();
        GameManager.Instance.ui.playWindow.summonUIElement.NecromancyButtonAnimateStop();
        //summon monty
        GameManager.Instance.ui.playWindow.necromanyAreaUI.SummonMontey();
        // Shortened cooldown for the practice summon; ShowMonteyFirstRealNecromancySummonDialog
        // sets it back to 10 on the next summon.
        UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS = 5;
        //go ahead and unsubscribe from the summon so it doesnt repeat
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.NecromancySummon, SummonMonteyFirstTime);
    }

    /// <summary>
    /// From here on, summons use the normal animation and button reset. The direct
    /// ResetSummonButton call resets the button now instead of waiting for the next summon.
    /// </summary>
    void HandleMontySummonReset()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteyIntroComplete, HandleMontySummonReset);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, GameManager.Instance.ui.playWindow.necromanyAreaUI.StartSummonAnimation);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, GameManager.Instance.ui.playWindow.summonUIElement.ResetSummonButton);
        GameManager.Instance.ui.playWindow.summonUIElement.ResetSummonButton();
    }

    void ShowIntroDialogs()
    {
        // Unsubscribes first so a repeated spawn message cannot start a second copy of the intro
        // sequence. The completion type passed below is the one HandleMontySummonReset,
        // MonteyOffscreenAnimation and ShowTutorialTextFirstSummon listen for.
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteySpawnComplete, ShowIntroDialogs);
        Queue<DialogDefinition> introDefs = new Queue<DialogDefinition>();
        for (int i = 0; i < monteyIntroDefs.Length; i++)
        {
            introDefs.Enqueue(monteyIntroDefs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(introDefs, MessagingManager.MessageType.Tutorial_MonteyIntroComplete);
    }

    void MonteyOffscreenAnimation()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteyIntroComplete, MonteyOffscreenAnimation);
        GameManager.Instance.ui.playWindow.necromanyAreaUI.AnimateMonteyOffscreen();
        // Arms the next two intro steps. The next summon shows Montey's reaction, and the end of
        // the cooldown updates the hint text.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummon, ShowMonteyFirstRealNecromancySummonDialog);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancySummonReady, UpdateTutorialTextFirstSummon);
    }

    void ShowTutorialTextFirstSummon()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteyIntroComplete, ShowTutorialTextFirstSummon);
        GameManager.Instance.ui.tutorialTextScreen.ShowTutorialText(new Vector3(0, -35, 0),"Necromancy can take a lot out of you! You'll be able to summon the undead after your powers recharge a little");
    }

    /// <summary>
    /// Fires once when the cooldown first finishes after the intro. It restarts the spellbook
    /// animation and replaces the recharge hint with a prompt to summon again.
    /// </summary>
    void UpdateTutorialTextFirstSummon()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.NecromancySummonReady, UpdateTutorialTextFirstSummon);
        GameManager.Instance.ui.playWindow.summonUIElement.NecromancyButtonAnimateStart();
        GameManager.Instance.ui.tutorialTextScreen.ShowTutorialText(new Vector3(0, -35, 0),"Click the spellbook to keep practicing your necromancy spellcasting!");
    }
    /// <summary>
    /// Handles the first summon after the intro. Because HandleMontySummonReset has already
    /// subscribed ResetSummonButton, the button reset runs both there and here.
    /// </summary>
    void ShowMonteyFirstRealNecromancySummonDialog()
    {
        GameManager.Instance.ui.playWindow.summonUIElement.ResetSummonButton();
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.NecromancySummon, ShowMonteyFirstRealNecromancySummonDialog);
        //reset the real necromancy cooldown
        UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS = 10;
        // The 0.6 second delay is given in seconds to Invoke and refers to the method by its
        // string name.
        Invoke("ShowMontyFirstNecroSummonDefs",.6f);
    }

    void ShowMontyFirstNecroSummonDefs()
    {
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < monteyFirstNecroSummonDefs.Length; i++)
        {
            dialogQueue.Enqueue(monteyFirstNecroSummonDefs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.Tutorial_MonteyIntroFirstRealSummonComplete);
        // Subscribed after the sequence is started; ShowTutorialTapSummonText then waits for
        // Tutorial_MonteyIntroFirstRealSummonComplete.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.Tutorial_MonteyIntroFirstRealSummonComplete, ShowTutorialTapSummonText);
    }

    void ShowTutorialTapSummonText()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteyIntroFirstRealSummonComplete, ShowTutorialTapSummonText);
        GameManager.Instance.ui.tutorialTextScreen.ShowTutorialText(new Vector3(0, -35, 0),"Tap one of the recently raised minions to transform them into a shower of money!");
        // The first EnemyDestroyed after this hint clears it and moves the chain on.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.EnemyDestroyed, HideTutorialTapSummonText);
    }

    void HideTutorialTapSummonText()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.EnemyDestroyed, HideTutorialTapSummonText);
        GameManager.Instance.ui.tutorialTextScreen.HideTutorialText();
        // ShowTutorialTextPreBusinessUnlock is subscribed to this message in
        // SetupAndInitializeTutorial, so this broadcast is what continues the intro toward the
        // business unlock.
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.Tutorial_MonteyIntroFirstRealEnemyDestroyed);
    }

    void ShowTutorialTextPreBusinessUnlock()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteyIntroFirstRealEnemyDestroyed, ShowTutorialTextPreBusinessUnlock);       
        //...okay time for businesses, but wait a bit, then do dialog
        Invoke("ShowBusinessUnlockDialogs", 1f);
    }

    void ShowBusinessUnlockDialogs()
    {
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < monteyBusinessUnlockDefs.Length; i++)
        {
            dialogQueue.Enqueue(monteyBusinessUnlockDefs[i]);
        }
        // The completion type Tutorial_MonteyBusinessUnlock is what UnlockBusinesses waits for, so
        // the businesses appear only after this dialog ends.
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.Tutorial_MonteyBusinessUnlock);
    }

    void UnlockBusinesses()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.Tutorial_MonteyBusinessUnlock, UnlockBusinesses);
        GameManager.Instance.ui.playWindow.businessesContainer.SetActive(true);
        //start the business pulse
        GameManager.Instance.ui.playWindow.StartBusinessBuyButtonPulse(0);
        // Particle index 1 plays at the businesses container to draw attention to the newly shown
        // panel.
        GameManager.Instance.ParticleAt(1, GameManager.Instance.ui.playWindow.businessesContainer.transform.position);
    }

    /// <summary>
    /// Runs on the first BusinessPurchased message only. The flag is saved before the dialog, which
    /// follows 2.5 seconds later.
    /// </summary>
    void HandleFirstBusinessPurchased()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.BusinessPurchased, HandleFirstBusinessPurchased);
        GameManager.Instance.ui.playWindow.StopBusinessBuyButtonPulse(0);
        data.FirstBusinessPurchased = true;
        HandleUnityCustomEvent("FirstBusinessPurchased");
        Save();
        Invoke("FirstPurchaseCompleteDialog", 2.5f);
    }

    void FirstPurchaseCompleteDialog()
    {
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < monteyFirstPurchaseDefs.Length; i++)
        {
            dialogQueue.Enqueue(monteyFirstPurchaseDefs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.TutorialMonteyFirstPurchaseComplete);
    }

    /// <summary>
    /// Runs on every BusinessNewLevelUnlock but acts only when business 0 is at exactly level 2.
    /// Unlocks of other businesses or levels leave it subscribed. The flag is saved at once, while
    /// the dialog follows 1.5 seconds later.
    /// </summary>
    void HandleFirstBusinessLevelUnlock()
    {
        if (GameManager.Instance.ui.playWindow.UnlockBusinessCurrentLevel(0) == 2)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.BusinessNewLevelUnlock, HandleFirstBusinessLevelUnlock);
            //do a dialog
            Invoke("ShowFirstBusinessLevelUnlockDialog",1.5f);
            data.FirstBusinessUnlockComplete = true;
            HandleUnityCustomEvent("FirstBusinessUnlockComplete");
            Save();
        }
    }

    void ShowFirstBusinessLevelUnlockDialog()
    {
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < firstBusinessUnlockDefs.Length; i++)
        {
            dialogQueue.Enqueue(firstBusinessUnlockDefs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);        
    }

    /// <summary>
    /// Checked on every MoneyChange until the threshold is met, then unsubscribed. It shows the
    /// dialog, reveals and animates the button, and sets, logs and saves the flag.
    /// </summary>
    void ShowOverseerTutorial()
    {
        if (GameManager.Instance.AllTimeMoneyGained >= OVERSEER_UNLOCK_MONEY)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MoneyChange, ShowOverseerTutorial);
            //show dialog            
            Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
            for (int i = 0; i < overseerTutorialDefs.Length; i++)
            {
                dialogQueue.Enqueue(overseerTutorialDefs[i]);
            }
            GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
            GameManager.Instance.ui.playWindow.overseerButton.button.gameObject.SetActive(true);
            GameManager.Instance.ui.playWindow.StartAnimateOverseerButton();
            data.OverseerButtonUnlocked = true;
            HandleUnityCustomEvent("OverseerButtonUnlocked");
            Save();
        }
    }

    void ShowAdBoostTutorial()
    {
        // If money passes 200000 before the overseer is unlocked, the handler stays subscribed and
        // fires on the first MoneyChange after that flag becomes true.
        if (GameManager.Instance.AllTimeMoneyGained >= AD_BOOST_UNLOCK_MONEY && data.OverseerButtonUnlocked)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MoneyChange, ShowAdBoostTutorial);
            //show dialog            
            Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
            for (int i = 0; i < adboostTutorialDefs.Length; i++)
            {
                dialogQueue.Enqueue(adboostTutorialDefs[i]);
            }
            GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
            GameManager.Instance.ui.playWindow.adboostButton.button.gameObject.SetActive(true);
            GameManager.Instance.ui.playWindow.StartAnimateAdBoostButton();
            data.AdBoostButtonUnlocked = true;
            HandleUnityCustomEvent("AdBoostButtonUnlocked");
            Save();
        }
    }

    void ShowMinionClaimTutorial()
    {
        // Requires at least 10 minions waiting to be claimed and ad boost already unlocked.
        // Example: 12 waiting before the ad boost unlock keeps it subscribed until the next
        // ToClaimMinionChange after that unlock.
        if (GameManager.Instance.ToClaimMinions >= MINION_CLAIM_UNLOCK_COUNT && data.AdBoostButtonUnlocked)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.ToClaimMinionChange, ShowMinionClaimTutorial);
            //show dialog            
            Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
            for (int i = 0; i < minionClaimTutorialDefs.Length; i++)
            {
                dialogQueue.Enqueue(minionClaimTutorialDefs[i]);
            }
            GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
            GameManager.Instance.ui.playWindow.minionButton.button.gameObject.SetActive(true);
            GameManager.Instance.ui.playWindow.StartAnimateMinionButton();
            data.MinionResetUnlocked = true;
            HandleUnityCustomEvent("MinionResetUnlocked");
            Save();
        }
    }

    void ShowSoulGemShopTutorial()
    {
        // Needs the alchemy unlock as well as the money. Its completion type
        // TutorialShopDialogComplete triggers the gem grant in HandleShopDialogTutorialComplete.
        if (GameManager.Instance.AllTimeMoneyGained >= SOUL_GEM_SHOP_UNLOCK_MONEY && data.AlchemyButtonUnlocked)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MoneyChange, ShowSoulGemShopTutorial);
            //show dialog         
            Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
            for (int i = 0; i < shopTutorialDefs.Length; i++)
            {
                dialogQueue.Enqueue(shopTutorialDefs[i]);
            }
            GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.TutorialShopDialogComplete);
            GameManager.Instance.ui.playWindow.soulgemShopButton.button.gameObject.SetActive(true);
            GameManager.Instance.ui.playWindow.StartAnimateShopButton();
            data.SoulGemShopUnlocked = true;
            HandleUnityCustomEvent("SoulGemShopUnlocked");
            Save();
        }
    }

    /// <summary>
    /// Runs once when the shop dialog ends: adds 10 soul gems and plays particle index 2 at the
    /// soul gem counter.
    /// </summary>
    void HandleShopDialogTutorialComplete()
    {
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.TutorialShopDialogComplete, HandleShopDialogTutorialComplete);
        //add soul gems
        GameManager.Instance.AddSoulGem(10, false);
        GameManager.Instance.ParticleAt(2, GameManager.Instance.ui.playWindow.soulgemText.transform.position);
    }

    void ShowAlchemyTutorial1()
    {
        if (GameManager.Instance.AllTimeMoneyGained >= ALCHEMY_UNLOCK_MONEY)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MoneyChange, ShowAlchemyTutorial1);
            //show dialog         
            Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
            for (int i = 0; i < alchemyTutorial1Defs.Length; i++)
            {
                dialogQueue.Enqueue(alchemyTutorial1Defs[i]);
            }
            // TutorialAlchemyDialogComplete1 is sent to ShowDialogSequence; nothing in this class
            // subscribes to it.
            GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.TutorialAlchemyDialogComplete1);
            GameManager.Instance.ui.playWindow.AlchemyButton.gameObject.SetActive(true);
            GameManager.Instance.ui.playWindow.StartAnimateAlchemyButton();
            data.AlchemyButtonUnlocked = true;
            HandleUnityCustomEvent("AlchemyButtonUnlocked");
            Save();
        }
    }
    //this is when the button is clicked
    void ShowAlchemyTutorial2()
    {
        // Removing the listener makes only the first alchemy button click show this dialog.
        // SetupAndInitializeTutorial re-adds it on load only while AlchemyDialog2Complete is still
        // false.
        GameManager.Instance.ui.playWindow.AlchemyButton.onClick.RemoveListener(ShowAlchemyTutorial2);
        //show dialog 2
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < alchemyTutorial2Defs.Length; i++)
        {
            dialogQueue.Enqueue(alchemyTutorial2Defs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.TutorialAlchemyDialogComplete2);
        //listen for the alchemy factory delivery close. in that state, we will queue up soulgemalchemy3
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemyRewardComplete, ShowSoulGemAlchemyDialog);
        data.AlchemyDialog2Complete = true;
        HandleUnityCustomEvent("AlchemyDialog2Complete");
        Save();
    }

    void ShowSoulGemAlchemyDialog()
    {
        // Runs once on the first alchemy reward. It sets and logs AlchemyFirstDeliveryOpened but
        // does not call Save, so the flag persists with the next save from elsewhere.
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.AlchemyRewardComplete, ShowSoulGemAlchemyDialog);
        //show dialog 3
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < alchemyTutorialsoulgemdefs.Length; i++)
        {
            dialogQueue.Enqueue(alchemyTutorialsoulgemdefs[i]);
        }
        //set it so that we can now trigger soul gem shop messages
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.TutorialAlchemyFirstClaimComplete);
        data.AlchemyFirstDeliveryOpened = true;
        HandleUnityCustomEvent("AlchemyFirstDeliveryOpened");
    }

    void ShowMapTutorial1()
    {
        if (GameManager.Instance.AllTimeMoneyGained >= MAP_UNLOCK_MONEY)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MoneyChange, ShowMapTutorial1);
            // Unlike the other reveals, the travel button is activated before its dialog starts.
            GameManager.Instance.ui.playWindow.TravelButton.gameObject.SetActive(true);
            //show dialog         
            Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
            for (int i = 0; i < mapTutorial1Defs.Length; i++)
            {
                dialogQueue.Enqueue(mapTutorial1Defs[i]);
            }
            GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.TutorialTravelDialogComplete1);
            GameManager.Instance.ui.playWindow.StartAnimateTravelButton();
            data.MapButtonUnlocked = true;
            HandleUnityCustomEvent("MapButtonUnlocked");
            Save();
        }
    }

    void ShowMapTutorial2()
    {
        // Removing the listener limits this dialog to the first travel click; the saved
        // MapDialog2Complete flag stops it being re-added on load.
        GameManager.Instance.ui.playWindow.TravelButton.onClick.RemoveListener(ShowMapTutorial2);
        //show dialog         
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < mapTutorial2Defs.Length; i++)
        {
            dialogQueue.Enqueue(mapTutorial2Defs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
        data.MapDialog2Complete = true;
        HandleUnityCustomEvent("MapDialog2Complete");
        Save();
    }

    void ShowMaxLevelBusinessTutorial()
    {        
        // Runs on the first max-level message. It saves BusinessFirstMaxComplete but, unlike the
        // other steps, logs no analytics event.
        GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.BusinessMaxLevelUnlock, ShowMaxLevelBusinessTutorial);
        //show dialog         
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        for (int i = 0; i < businessMaxLevelDefs.Length; i++)
        {
            dialogQueue.Enqueue(businessMaxLevelDefs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
        data.BusinessFirstMaxComplete = true;
        Save();
    }

    /// <summary>
    /// The flag is set and logged at once but not saved here. The dialog itself comes 90 seconds
    /// after the first completed minion reset.
    /// </summary>
    void ShowOkToCloseReminder()
    {
        if (!data.OkToCloseReminder)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MinionResetCompleted, ShowOkToCloseReminder);
            Invoke("DisplayOKToCloseReminder", 90f);
            data.OkToCloseReminder = true;
            HandleUnityCustomEvent("OkToCloseReminder");       
        }
    }

    //the reason why this is here is that right after the reset, our in game timer sets at about 1:30 because we save first and stave off saving for
    //about a minute, we want this to display longer than a minute, so we use this as a safety net to delay it after the reset.
    void DisplayOKToCloseReminder()
    {
        //show dialog         
        Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
        // Runs from the 90 second Invoke in ShowOkToCloseReminder; it has no completion follow-up.
        for (int i = 0; i < okToCloseReminderDefs.Length; i++)
        {
            dialogQueue.Enqueue(okToCloseReminderDefs[i]);
        }
        GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
        
    }

    /// <summary>
    /// Unsubscribes once the amount is reached whatever the level. The dialog shows only if
    /// NecromancyLevel is still 1 at that moment, so levelling up earlier cancels it for good.
    /// </summary>
    void ShowNecromancyReminder()
    {
        if (GameManager.Instance.AllTimeMoneyGained >= NECROMANCY_REMINDER_AMOUNT)
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.MoneyChange, ShowNecromancyReminder);
            if (GameManager.Instance.NecromancyLevel == 1)
            {
                //show dialog         
                Queue<DialogDefinition> dialogQueue = new Queue<DialogDefinition>();
                for (int i = 0; i < necromancyReminderDefs.Length; i++)
                {
                    dialogQueue.Enqueue(necromancyReminderDefs[i]);
                }
                GameManager.Instance.ui.ShowDialogSequence(dialogQueue, MessagingManager.MessageType.None);
            }
        }
    }

    public void Save()
    {
        // Every tutorial step that saves goes through this one call, so all of them share the same
        // save arguments.
        GameManager.Instance.SaveLocalAndOnlineSections(false, true);
    }

    public TutorialData GetSaveData()
    {
        // Hands out the same data object this class keeps using, so later flag changes here appear
        // in whatever the caller stores.
        return data;
    }

    public bool AlchemyTutorial2Complete
    {
        get
        {
            // Reads data with no null check, so it is only usable after
            // SetupAndInitializeTutorial.
            return data.AlchemyDialog2Complete;
        }
    }

    public bool AlchemyFirstClose
    {
        get
        {
            // The only accessor that checks data for null; it reports false before setup has run.
            if(data != null)
            {
                return data.AlchemyFirstClose;
            }
            return false;
        }
    }

    public bool AlchemyRoomUpgradeShown
    {
        get
        {
            return data.AlchemyRoomUpgradeShown;
        }
    }

    //added so that alchemy does not trigger an update until this is clicked once by player
    public bool FirstBusinessPurchased
    {
        get
        {
            return data.FirstBusinessPurchased;
        }
    }
    //because the alchemy pattern goes weird if it goes off screen, this was added ot fix it
    public void SetAlchemyRoomUpgradeShown()
    {
        // Sets the flag without saving and broadcasts AlchemyRoomUpgradeShown to whoever listens;
        // the flag persists with the next save.
        data.AlchemyRoomUpgradeShown = true;
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyRoomUpgradeShown);
    }
    //because the hint arrow is forever glowing otherwise
    public void NotifyAlchemyFirstClose()
    {  
        // Saves at once so the closed state survives a restart.
        data.AlchemyFirstClose = true;
        Save();
    }

    void HandleUnityCustomEvent(string tutorialEvent)
    {
        // Sends a Unity Analytics custom event named with the EVENT_TAG prefix and no extra
        // parameters.
        Analytics.CustomEvent(EVENT_TAG + tutorialEvent);
    }
}
#endregion
