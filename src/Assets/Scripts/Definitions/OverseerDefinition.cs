/*
 * Overseer computes CostToHire as baseToHire * 10^powToHire; revenueMultiplier defaults to 2.
 */
using System;

[Serializable]
public class OverseerDefinition
{
	public double baseToHire;
	public double powToHire;
	public string SaveIdentifier;
	public float revenueMultiplier = 2f;
}
