/*
 * Editor asset for a business: its starting cost, revenue, coefficient, invest cost and time, with
 * large values given as base and power pairs, plus its unlocks.
 */
using UnityEngine;

[CreateAssetMenu()]
public class BusinessDefinition : ScriptableObject
{
	[Header("Starting Stats")]
	public double costsToOwnBase;
	public double costsToOwnPow;
	[Space]
	public double startingRevenueBase;
	public double startingRevenuePow;
	[Space]
	public float coefficient;
	[Space]
	public double startingInvestCostBase;
	public double startingInvestCostPow;
	public float startingTime;

	[Header("Unlocks")]
	public Unlock[] unlocks;
}
