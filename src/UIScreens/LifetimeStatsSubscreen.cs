/*
 * Fills a stats panel with session money, lifetime money, lifetime minions and the reset count
 * each time ShowAndUpdate opens it; Initialize only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifetimeStatsSubscreen: Screen
{
    public Text sessionMoney;
    public Text lifetimeMoney;
    public Text lifetimeMinions;
    public Text resets;

    public void ShowAndUpdate()
    {
        ShowScreen();

        NumberDetails sessionMoneyDetails = UtilityTools.MoneyTools.GetNumberDetails(GameManager.Instance.SessionMoneyGained);
        // The short form and the scale suffix are joined with a space, so an empty suffix leaves a
        // trailing space.
        sessionMoney.text = sessionMoneyDetails.FormattedNumber + " " + sessionMoneyDetails.Scale;

        NumberDetails lifetimeMoneyDetails = UtilityTools.MoneyTools.GetNumberDetails(GameManager.Instance.AllTimeMoneyGained);
        lifetimeMoney.text = lifetimeMoneyDetails.FormattedNumber + " " + lifetimeMoneyDetails.Scale;

        // Minions still waiting to be claimed are counted in the lifetime figure.
        NumberDetails lifetimeMinionsDetails = UtilityTools.MoneyTools.GetNumberDetails(GameManager.Instance.LifetimeMinionsGained + GameManager.Instance.ToClaimMinions);
        lifetimeMinions.text = lifetimeMinionsDetails.FormattedNumber + " " + lifetimeMinionsDetails.Scale;

        resets.text = GameManager.Instance.LifetimeNumberResets.ToString();
    }

    public override void Initialize() 
    {
        HideScreen();
    }
    public override void OnMinionReset() {}
}
