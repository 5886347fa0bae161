/*
 * Builds one button per region from a prefab and keeps each button's label and clickability in
 * step with ownership and money. InitializeAndSetup must run before anything else, since every
 * update reads the regions and buttons it fills. It then calls Initialize, which fills the labels
 * and subscribes to MoneyChange. A click either travels to an owned region and closes the map, or
 * tries to buy the region; the labels are refreshed afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

// The map: one entry per tower, to buy it or travel to it
public class TravelScreen: Screen
{
    public Button regionEntryPrefab;
    public GameObject regionContainer;

    Region[] regions;
    Button[] regionEntries;

    public void InitializeAndSetup(Region[] _regions)
    {
        regions = _regions;
        regionEntries = new Button[regions.Length];
        for (int i = 0; i < regions.Length; i++)
        {
            Button entry = Instantiate(regionEntryPrefab);
            entry.gameObject.name = regions[i].GetRegionMeta().RegionName;
            entry.transform.SetParent(regionContainer.transform, false);
            // Each pass gets its own copy of the index; a listener capturing i itself would see
            // regions.Length once the loop ends.
            int pos = i;
            entry.onClick.AddListener(() => SelectRegion(pos));
            regionEntries[i] = entry;
        }

        Initialize();
    }

    public override void Initialize()
    {
        UpdateRegionEntries();
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MoneyChange, UpdateShownRegionEntries);
    }

    public override void ShowScreen()
    {
        // Refreshes before showing, because money changes made while the map was hidden were not
        // followed.
        UpdateRegionEntries();
        base.ShowScreen();
    }

    // Money changes every frame: the entries only need to follow it while the map is shown
    void UpdateShownRegionEntries()
    {
        if (gameObject.activeInHierarchy)
        {
            UpdateRegionEntries();
        }
    }

    public override void OnMinionReset()
    {
        UpdateRegionEntries();
    }

    void SelectRegion(int pos)
    {
        if (regions[pos].isOwned)
        {
            GameManager.Instance.SetRegion(regions[pos]);
            HideScreen();
        }
        else
        {
            // Whether the purchase goes through is left to BuyRegion; the refresh below shows the
            // outcome either way.
            GameManager.Instance.BuyRegion(regions[pos].GetRegionMeta());
        }
        UpdateRegionEntries();
    }

    void UpdateRegionEntries()
    {
        for (int i = 0; i < regions.Length; i++)
        {
            RegionMeta meta = regions[i].GetRegionMeta();
            Text entryText = regionEntries[i].GetComponent<Text>();
            if (regions[i].isOwned)
            {
                // An owned region is always clickable; it is labelled as the current spot when its
                // meta matches the active region's meta.
                entryText.text = meta.RegionName + (meta == GameManager.Instance.GetActiveRegionMeta() ? " - You are here" : " - Travel");
                regionEntries[i].interactable = true;
            }
            else
            {
                NumberDetails cost = UtilityTools.MoneyTools.GetNumberDetails(regions[i].CostToOwn);
                entryText.text = meta.RegionName + " - Buy for " + cost.FormattedNumber + " " + cost.Scale;
                // An unowned region stays clickable only while HasEnoughMoney accepts its
                // CostToOwn, and MoneyChange re-checks this while the map is shown.
                regionEntries[i].interactable = GameManager.Instance.HasEnoughMoney(regions[i].CostToOwn);
            }
        }
    }
}
