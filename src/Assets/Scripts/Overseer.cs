using System;
using UnityEngine;
using UnityEngine.UI;

public class Overseer
{
	/// <summary>
	/// data sent to player file
	/// </summary>
	private OverseerData data;
	/// <summary>
	/// Read Only definition of overseer
	/// </summary>
	private OverseerDefinition def;

	private double costsToHire;

	//Applies To Business
	public BusinessMeta appliesToBusiness;

	private Sprite icon;

	/// <summary>
	/// Initialization with OverseerDefinition and OverseerData
	/// </summary>
	public Overseer(OverseerDefinition _def, OverseerData _data, BusinessMeta _appliesToBusiness)
	{
		def = _def;
		data = _data;
		appliesToBusiness = _appliesToBusiness;
		costsToHire = def.baseToHire * Math.Pow(10, def.powToHire);
	}

	public void Setup(Sprite _icon)
	{
		icon = _icon;
	}

	/// <summary>
	/// Resets isHired to false
	/// </summary>
	public void Reset()
	{
		data = new OverseerData();
	}

	/// <summary>
	/// Unlocks the Overseer
	/// </summary>
	public void SetIsHired(bool isHired)
	{
		data.isHired = isHired;
	}

	/// <summary>
	/// Calls upon overseer's toJSON method for saving
	/// </summary>
	/// <returns>Class into JSONObject</returns>
	public JSONObject toJSON()
	{
		return data.toJSON();
	}

	public bool isHired
	{
		get
		{
			return data.isHired;
		}
	}

	public double CostToHire
	{
		get
		{
			return costsToHire;
		}
	}
	
	public float RevenueMultiplier
	{
		get
		{
			return def.revenueMultiplier;
		}
	}

	public Sprite Icon
	{
		get
		{
			return icon;
		}
	}

	public String SaveIdentifier
	{
		get
		{
			return def.SaveIdentifier;
		}
	}

}
