/*
 * Lists unhired overseers for hire, cheapest first, and drives the buy-all button.
 * InitializeAndSetup takes overseers grouped per business, sets their icons, flattens and sorts
 * them by hire cost, creates one UI element per unhired overseer, then calls Initialize to
 * subscribe to availability messages. OnMinionReset tears the list down, resets every overseer and
 * rebuilds the list the same way. BuyAllOverseers hires the longest cheapest-first run that the
 * current money covers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OverseerScreen: Screen
{
    [Header("General UI Elements")]
    public GameObject managerUIElementPrefab;
    public GameObject managersContainer;
    public Button buyAllButton;

    /// <summary>
    /// Holds the UI elements for unhired overseers in ascending cost order; ChangeBuyAllButton
    /// treats index 0 as the cheapest.
    /// </summary>
    List<OverseerUIElement> overseers;
    /// <summary>
    /// Overseers grouped per business as passed in, kept so that a reset can rebuild the list.
    /// </summary>
    Overseer[][] overseerInst;

    public void InitializeAndSetup(Overseer[][] _overseerInst)  
    {
        overseerInst = _overseerInst;

        List<Overseer> overseersSortedList = new List<Overseer>();
        for (int i = 0; i < overseerInst.Length; i++) 
        {
            Overseer[] overseersPerBusiness = overseerInst[i];

            for (int j = 0; j < overseersPerBusiness.Length; j++)
            {
                Overseer newManager = overseersPerBusiness[j];
                // Icons cycle per business by position: with three icons, the overseer at index 4
                // gets icon 1.
                newManager.Setup(newManager.appliesToBusiness.overseerIcons[j % newManager.appliesToBusiness.overseerIcons.Length]);

                overseerInst[i][j] = newManager;
                overseersSortedList.Add(overseerInst[i][j]);
            }
        }

        // List.Sort is not stable, so overseers with equal costs may appear in any order.
        overseersSortedList.Sort(delegate(Overseer a, Overseer b) {return a.CostToHire.CompareTo(b.CostToHire);});

        overseers = new List<OverseerUIElement>();
        for (int i = 0; i < overseersSortedList.Count; i++)
        {
            AddManagerToUI(overseersSortedList[i]);
        }

        Initialize();
    }

    public override void Initialize() 
    {
        buyAllButton.interactable = false;

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.OverseerAvailable, ChangeBuyAllButton);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.OverseerUnavailable, ChangeBuyAllButton);
    }

    void AddManagerToUI(Overseer o) {
        // Overseers that are already hired get no UI element, so they never enter the overseers
        // list.
        if (o.isHired) 
        {
            return;
        }

        GameObject managerGO = Instantiate(managerUIElementPrefab);
        OverseerUIElement manager = managerGO.GetComponent<OverseerUIElement>();
        manager.gameObject.transform.SetParent(managersContainer.transform, false);
        manager.SetupUI(o);
        overseers.Add(manager);
    }

    public void RemoveManagerFromList(OverseerUIElement m) 
    {
        overseers.Remove(m);
    }

    public override void OnMinionReset()
    {
        foreach (OverseerUIElement manager in overseers)
        {
            manager.removeAllListeners();
        }

        overseers.Clear();

        int count = managersContainer.transform.childCount;
        // Children are destroyed from the last index down, covering every child counted before the
        // loop.
        for (int i = count - 1; i >= 0; i--)
        {
            Destroy(managersContainer.transform.GetChild(i).gameObject);
        }

        List<Overseer> overseersSortedList = new List<Overseer>();
        for (int i = 0; i < overseerInst.Length; i++)
        {
            Overseer[] overseersPerBusiness = overseerInst[i];
            for (int j = 0; j < overseersPerBusiness.Length; j++)
            {
                overseerInst[i][j].Reset();
                overseersSortedList.Add(overseerInst[i][j]);
            }
        }
        
        overseersSortedList.Sort(delegate(Overseer a, Overseer b) {return a.CostToHire.CompareTo(b.CostToHire);});

        overseers = new List<OverseerUIElement>();
        for (int i = 0; i < overseersSortedList.Count; i++)
        {
            AddManagerToUI(overseersSortedList[i]);
        }
    }

    public void ForceOverseerAvailableSync()
    {
        foreach (OverseerUIElement manager in overseers)
        {
            manager.ChangeButtons();
        }
    }

    public void BuyAllOverseers()
    {
        if (buyAllButton.interactable)
        {
            List<int> overseersToHireIDs = new List<int>();
            double totalCost = 0;

            // Costs are summed in list order, and the loop stops at the first overseer the running
            // total can't cover. With costs 10, 20 and 50 and 40 money, the totals 10 and 30 pass
            // and 80 stops the loop, so indices 0 and 1 are chosen.
            for (int i = 0; i < overseers.Count; i++)
            {
                totalCost += overseers[i].overseer.CostToHire;
                
                if (GameManager.Instance.HasEnoughMoney(totalCost))
                {
                    overseersToHireIDs.Add(i);
                }
                else
                {
                    break;
                }
            }

            // Hires run from the last chosen index down to 0.
            for (int i = overseersToHireIDs.Count - 1; i >= 0; i--)
            {
                overseers[i].Hire();
            }
        }

        ChangeBuyAllButton();
    }

    private void ChangeBuyAllButton() 
    {
        // The button is enabled only while at least one overseer remains and the cheapest one is
        // affordable; each branch runs only when the state actually changes.
        if (overseers.Count > 0 && GameManager.Instance.HasEnoughMoney(overseers[0].overseer.CostToHire) == true && buyAllButton.interactable == false)
        {
            buyAllButton.interactable = true;
        }
        else if ((overseers.Count <= 0 || GameManager.Instance.HasEnoughMoney(overseers[0].overseer.CostToHire) == false) && buyAllButton.interactable == true)
        {
            buyAllButton.interactable = false;
        }
    }

    /// <summary>
    /// Returns the stored jagged array itself, not a copy.
    /// </summary>
    public Overseer[][] GetOverseers() {return overseerInst;}
}
