using System;
using UnityEngine;
using UnityEngine.UI;

public class MinionUpgrade
{
	/// <summary>
	/// data sent to player file
	/// </summary>
	private MinionUpgradeData data;
	/// <summary>
	/// Read Only definition of upgrade
	/// </summary>
	private MinionUpgradeDefinition def;

	private double minionCost;

	public MinionUpgrade(MinionUpgradeDefinition _def, MinionUpgradeData _data)
	{
		data = _data;
		if (data == null)
		{
			Reset();
		}
		def = _def;
		minionCost = def.costBase * Math.Pow(10, def.costPow);
	}


	/// <summary>
	/// Resets isUnlocked to false
	/// </summary>
	public void Reset()
	{
		data = new MinionUpgradeData();
	}

	/// <summary>
	/// Sets whether the upgrade is unlocked
	/// </summary>
	public void SetIsUnlocked(bool _isUnlocked)
	{
		data.isUnlocked = _isUnlocked;
	}

	/// <summary>
	/// Calls upon the upgrade data's toJSON method for saving
	/// </summary>
	/// <returns>Class into JSONObject</returns>
	public JSONObject toJSON()
	{
		return data.toJSON();
	}

	public double MinionCost
	{
		get
		{
			return minionCost;
		}
	}
	
	public double RevenueModifier
	{
		get
		{
			return def.revenueMultiplier;
		}
	}

	public double SpeedModifier
	{
		get
		{
			return def.speedMultiplier;
		}
	}

	public bool isUnlocked
	{
		get
		{
			return data.isUnlocked;
		}
	}

	public string UpgradeIdentifier
	{
		get
		{
			return def.upgradeIdentifier;
		}
	}


}
