/*
 * Builds one UI row per not-yet-unlocked minion upgrade, ordered from cheapest to most expensive,
 * and keeps the minion counts, necromancy bonus text and reset button current through message
 * subscriptions. InitializeAndSetup stores the upgrade array and must run before OnMinionReset,
 * which reuses that array. On a reset, every row is torn down and rebuilt from the reset upgrades.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MinionScreen: Screen
{
    [HideInInspector]
    public static float BonusPctPerNecromancyLevel = 1.0f;

    [Header("General UI Elements")]
    public GameObject upgradeUIElementPrefab;
    public GameObject upgradesContainer;    
    public GrimReaperScreen grimReaperScreen;
    public MinionConfirmScreen minionConfirmScreen;

    [Header("Undead Minion Screen")]
    public Button minionResetButton;
    public Text availableMinionText;
    public Text toClaimMinionText;
    public Text necromancyBonusText;

    /// <summary>
    /// The {1} and {2} markers are filled by string Replace in UpdateNecromancyLevelText, not by
    /// string.Format.
    /// </summary>
    string NecromancyBonusString = "{1}% profit bonus per worker\n(based on level {2} necromancy)";

    List<MinionUpgradeUIElement> minionUpgradeUIs;
    MinionUpgrade[] minionUpgrades;

    public void InitializeAndSetup(MinionUpgrade[] _minionUpgrades) 
    {
        minionUpgrades = _minionUpgrades;

        List<MinionUpgrade> minionUpgradesSortedList = new List<MinionUpgrade>();
        for (int i = 0; i < minionUpgrades.Length; i++)
        {
            minionUpgradesSortedList.Add(minionUpgrades[i]);
        }

        // Sorts ascending by MinionCost so rows appear cheapest first. List.Sort is not stable, so
        // upgrades with equal cost may come out in any order.
        minionUpgradesSortedList.Sort((MinionUpgrade a, MinionUpgrade b) => a.MinionCost.CompareTo(b.MinionCost));

        minionUpgradeUIs = new List<MinionUpgradeUIElement>();
        for (int i = 0; i < minionUpgradesSortedList.Count; i++)
        {
            AddUpgradeToUI(minionUpgradesSortedList[i]);
        }        

        Initialize();
    }

    public override void Initialize() 
    {
        minionResetButton.interactable = false;
        UpdateNecromancyLevelText();
        UpdateResetButton();

        grimReaperScreen.Initialize();
        minionConfirmScreen.Initialize();

        // Two handlers share ToClaimMinionChange so the claim count text and the reset button's
        // enabled state update together.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.ToClaimMinionChange, UpdateToClaimMinionText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.ToClaimMinionChange, UpdateResetButton);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AvailableMinionChange, UpdateAvailableMinionsText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.NecromancyLevelChange, UpdateNecromancyLevelText);
    }

    void AddUpgradeToUI(MinionUpgrade u)
    {
        // Unlocked upgrades get no row, so minionUpgradeUIs holds only locked ones.
        if (u.isUnlocked) 
        {
            return;
        }

        GameObject upgradeUIElementGO = Instantiate(upgradeUIElementPrefab);
        MinionUpgradeUIElement upgradeUIElement = upgradeUIElementGO.GetComponent<MinionUpgradeUIElement>();
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the container.
        upgradeUIElement.gameObject.transform.SetParent(upgradesContainer.transform, false);
        upgradeUIElement.SetupUI(u);
        minionUpgradeUIs.Add(upgradeUIElement);
    }

    public override void OnMinionReset()
    {
        foreach (MinionUpgradeUIElement upgradeUI in minionUpgradeUIs)
        {
            // Detaches listeners before the row objects are destroyed below.
            upgradeUI.removeAllListeners();
        }

        minionUpgradeUIs.Clear();

        // Destroys every child of the container, including any child not tracked in
        // minionUpgradeUIs.
        int count = upgradesContainer.transform.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            Destroy(upgradesContainer.transform.GetChild(i).gameObject);
        }

        List<MinionUpgrade> minionUpgradesSortedList = new List<MinionUpgrade>();
        for (int i = 0; i < minionUpgrades.Length; i++)
        {
            // Each upgrade is reset before AddUpgradeToUI runs, so its unlocked check sees the
            // post-reset state.
            minionUpgrades[i].Reset();
            minionUpgradesSortedList.Add(minionUpgrades[i]);
        }

        minionUpgradesSortedList.Sort((MinionUpgrade a, MinionUpgrade b) => a.MinionCost.CompareTo(b.MinionCost));

        minionUpgradeUIs = new List<MinionUpgradeUIElement>();
        for (int i = 0; i < minionUpgradesSortedList.Count; i++)
        {
            AddUpgradeToUI(minionUpgradesSortedList[i]);
        }

        // The reset button stays disabled until UpdateResetButton sees more than one minion to
        // claim again.
        minionResetButton.interactable = false;
    }

    public void UpdateNecromancyLevelText()
    {
        int level = GameManager.Instance.NecromancyLevel;
        // For example, level 5 gives 5 * 1.0 = 5, shown as "5% profit bonus per worker (based on
        // level 5 necromancy)".
        float bonus = level * BonusPctPerNecromancyLevel;
        
        string tmp = NecromancyBonusString;
        tmp = tmp.Replace("{1}", bonus.ToString("F0"));
        tmp = tmp.Replace("{2}", level.ToString("F0"));
        necromancyBonusText.text = tmp;
    }

    public void UpdateAvailableMinionsText()
    {
        NumberDetails availableMinionDetails = UtilityTools.MoneyTools.GetNumberDetails(GameManager.Instance.AvailableMinions);
        // When GetNumberDetails returns no scale suffix, the raw count is shown with thousands
        // separators, so 12345 becomes "12,345".
        availableMinionText.text = !availableMinionDetails.Scale.Equals(string.Empty) ? availableMinionDetails.FormattedNumber + " " + availableMinionDetails.Scale : GameManager.Instance.AvailableMinions.ToString("#,##0");
    }

    public void UpdateToClaimMinionText()
    {
        NumberDetails toClaimMinionDetails = UtilityTools.MoneyTools.GetNumberDetails(GameManager.Instance.ToClaimMinions);
        toClaimMinionText.text = !toClaimMinionDetails.Scale.Equals(string.Empty) ? toClaimMinionDetails.FormattedNumber + " " + toClaimMinionDetails.Scale : GameManager.Instance.ToClaimMinions.ToString("#,##0");
    }

    public void UpdateResetButton()
    {
        // This only ever enables the button. A count of exactly 1 is not enough, and disabling
        // happens only in Initialize and OnMinionReset.
        if (!minionResetButton.interactable && GameManager.Instance.ToClaimMinions > 1)
        {
            minionResetButton.interactable = true;
        }
    }

    public void ShowGrimReaperScreen() {
        GameManager.Instance.audioManager.PlaySound(SoundType.CLICK);
        grimReaperScreen.ChangeScreenActive();
    }

    /// <summary>
    /// Returns the array passed to InitializeAndSetup, whose upgrades OnMinionReset has reset in
    /// place.
    /// </summary>
    public MinionUpgrade[] GetMinionUpgrades() {return minionUpgrades;}
}
