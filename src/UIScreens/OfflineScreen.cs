/*
 * Toggles the offline earnings panel. Opening it writes the time away, the money earned and the
 * alchemy deliveries from GameManager, and closing it tells GameManager to reset the offline
 * earnings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OfflineScreen: Screen
{
    [Header("Startup Screen")]
    public Text timeSpentOffline;
    public Text earnedWhileOffline;
    public Text deliveriesWhileOffline;

    public override void Initialize() {}
    public override void OnMinionReset() {}

    public void ShowStartUpScreen() 
    {
        gameObject.SetActive(!gameObject.activeSelf);
        if (gameObject.activeSelf) 
        {
            TimeSpan span = UtilityTools.TimeTools.TimeSpentOffline(GameManager.Instance.LastTimeOnline);
            // Hours come from the floored total, so spans longer than a day keep counting up: 1
            // day, 2 hours and 5 minutes shows as 26h 5m.
            timeSpentOffline.text = "You were away for " + Mathf.Floor((float)span.TotalHours) + "h " + span.Minutes + "m " + span.Seconds + "s";

            double earned = GameManager.Instance.MoneyEarnedOffline;
            NumberDetails newDetails = UtilityTools.MoneyTools.GetNumberDetails(earned);  
            earnedWhileOffline.text = newDetails.FormattedNumber + " " + newDetails.Scale;
            
            int deliveries = GameManager.Instance.AlchemyDeliveriesEarnedOffline;
            deliveriesWhileOffline.text = deliveries.ToString();
        }
        else 
        {
            GameManager.Instance.ResetEarnedOffline();
        }
    }
}
