/*
 * MinionUpgrade prices it at costBase * 10^costPow; both multipliers default to 1.
 */
using System;

[Serializable]
public class MinionUpgradeDefinition
{
	public double costBase;
	public double costPow;
	public string upgradeIdentifier;

	public float revenueMultiplier = 1f;

	public float speedMultiplier = 1f;
}
