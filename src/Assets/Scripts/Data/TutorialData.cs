/*
 * Records which tutorial steps and feature unlocks the player has reached as seventeen bool flags,
 * and converts them to and from a JSONObject. Every flag starts false in the constructor. fromJSON
 * copies each present key through the JSON bool accessor and, for an absent key, keeps false and
 * logs a warning. toJSON writes every flag under a key identical to its field name, so the field
 * list, the constructor and both methods must be kept in step when a flag is added.
 */
using System;

[Serializable]
public class TutorialData : AbstractData<TutorialData>
{
	[UnityEngine.SerializeField]
	public bool WelcomeMessageComplete;
	/// <summary>
	/// The key text is SummonMonteyComplete in both methods; renaming the field alone leaves saves
	/// readable, but changing the key string in only one method makes every load read false.
	/// </summary>
	[UnityEngine.SerializeField]
	public bool SummonMonteyComplete;
	[UnityEngine.SerializeField]
	public bool FirstBusinessPurchased;
	[UnityEngine.SerializeField]
	public bool FirstBusinessUnlockComplete;
	[UnityEngine.SerializeField]
	public bool OverseerButtonUnlocked;
	[UnityEngine.SerializeField]
	public bool AdBoostButtonUnlocked;
	[UnityEngine.SerializeField]
	public bool MinionResetUnlocked;
	[UnityEngine.SerializeField]
	public bool SoulGemShopUnlocked;
	[UnityEngine.SerializeField]
	public bool AlchemyButtonUnlocked;
	[UnityEngine.SerializeField]
	public bool AlchemyDialog2Complete;
	[UnityEngine.SerializeField]
	public bool AlchemyFirstDeliveryOpened;
	[UnityEngine.SerializeField]
	public bool MapButtonUnlocked;
	[UnityEngine.SerializeField]
	public bool MapDialog2Complete;
	[UnityEngine.SerializeField]
	public bool BusinessFirstMaxComplete;
	[UnityEngine.SerializeField]
	public bool AlchemyFirstClose;
	[UnityEngine.SerializeField]
	public bool AlchemyRoomUpgradeShown;
	[UnityEngine.SerializeField]
	public bool OkToCloseReminder;

	/// <summary>
	/// All false, so a new profile starts with no step complete and nothing unlocked.
	/// </summary>
	public TutorialData()
	{
		WelcomeMessageComplete = false;
		SummonMonteyComplete = false;
		FirstBusinessPurchased = false;
		FirstBusinessUnlockComplete = false;
		OverseerButtonUnlocked = false;
		AdBoostButtonUnlocked = false;
		MinionResetUnlocked = false;
		SoulGemShopUnlocked = false;
		AlchemyButtonUnlocked = false;
		AlchemyDialog2Complete = false;
		AlchemyFirstDeliveryOpened = false;
		MapButtonUnlocked = false;
		MapDialog2Complete = false;
		BusinessFirstMaxComplete = false;
		AlchemyFirstClose = false;
		AlchemyRoomUpgradeShown = false;
		OkToCloseReminder = false;
	}
    public static TutorialData fromJSON(JSONObject obj)
	{
		TutorialData output = new TutorialData();
		// Each flag is read independently, so the order of these checks has no effect, and a save
		// lacking a key simply loads that flag as false.
		if (obj.HasField("WelcomeMessageComplete"))
		{
			output.WelcomeMessageComplete = obj.GetField("WelcomeMessageComplete").b;
		} else
		{
			WarningNoField("WelcomeMessageComplete");
		}
		if (obj.HasField("SummonMonteyComplete"))
		{
			output.SummonMonteyComplete = obj.GetField("SummonMonteyComplete").b;
		}
		else
		{
			WarningNoField("SummonMonteyComplete");
		}
		if (obj.HasField("FirstBusinessPurchased"))
		{
			output.FirstBusinessPurchased = obj.GetField("FirstBusinessPurchased").b;
		}
		else
		{
			WarningNoField("FirstBusinessPurchased");
		}
		if (obj.HasField("FirstBusinessUnlockComplete"))
		{
			output.FirstBusinessUnlockComplete = obj.GetField("FirstBusinessUnlockComplete").b;
		}
		else
		{
			WarningNoField("FirstBusinessUnlockComplete");
		}
		// The unlock flags below follow the same rule: a save lacking the key leaves that flag
		// false, the same value a new profile has.
		if (obj.HasField("OverseerButtonUnlocked"))
		{
			output.OverseerButtonUnlocked = obj.GetField("OverseerButtonUnlocked").b;
		} else
		{
			WarningNoField("OverseerButtonUnlocked");
		}
		if (obj.HasField("AdBoostButtonUnlocked"))
		{
			output.AdBoostButtonUnlocked = obj.GetField("AdBoostButtonUnlocked").b;
		}
		else
		{
			WarningNoField("AdBoostButtonUnlocked");
		}
		if (obj.HasField("MinionResetUnlocked"))
		{
			output.MinionResetUnlocked = obj.GetField("MinionResetUnlocked").b;
		}
		else
		{
			WarningNoField("MinionResetUnlocked");
		}
		if (obj.HasField("SoulGemShopUnlocked"))
		{
			output.SoulGemShopUnlocked = obj.GetField("SoulGemShopUnlocked").b;
		}
		else
		{
			WarningNoField("SoulGemShopUnlocked");
		}
		if (obj.HasField("AlchemyButtonUnlocked"))
		{
			output.AlchemyButtonUnlocked = obj.GetField("AlchemyButtonUnlocked").b;
		}
		else
		{
			WarningNoField("AlchemyButtonUnlocked");
		}
		// Each alchemy flag here and below is stored under its own key, and no flag is set from
		// another one in this code.
		if (obj.HasField("AlchemyDialog2Complete"))
		{
			output.AlchemyDialog2Complete = obj.GetField("AlchemyDialog2Complete").b;
		}
		else
		{
			WarningNoField("AlchemyDialog2Complete");
		}
		if (obj.HasField("AlchemyFirstDeliveryOpened"))
		{
			output.AlchemyFirstDeliveryOpened = obj.GetField("AlchemyFirstDeliveryOpened").b;
		}
		else
		{
			WarningNoField("AlchemyFirstDeliveryOpened");
		}
		if (obj.HasField("MapButtonUnlocked"))
		{
			output.MapButtonUnlocked = obj.GetField("MapButtonUnlocked").b;
		}
		else
		{
			WarningNoField("MapButtonUnlocked");
		}
		if (obj.HasField("MapDialog2Complete"))
		{
			output.MapDialog2Complete = obj.GetField("MapDialog2Complete").b;
		}
		else
		{
			WarningNoField("MapDialog2Complete");
		}
		if (obj.HasField("BusinessFirstMaxComplete"))
		{
			output.BusinessFirstMaxComplete = obj.GetField("BusinessFirstMaxComplete").b;
		}
		else
		{
			WarningNoField("BusinessFirstMaxComplete");
		}
		if (obj.HasField("AlchemyFirstClose"))
		{
			output.AlchemyFirstClose = obj.GetField("AlchemyFirstClose").b;
		}
		else
		{
			WarningNoField("AlchemyFirstClose");
		}
		if (obj.HasField("AlchemyRoomUpgradeShown"))
		{
			output.AlchemyRoomUpgradeShown = obj.GetField("AlchemyRoomUpgradeShown").b;
		}
		else
		{
			WarningNoField("AlchemyRoomUpgradeShown");
		}
		// The last key read; adding a flag needs one more block like this, a constructor line and
		// an AddField in toJSON, or its value is lost on reload.
		if (obj.HasField("OkToCloseReminder"))
		{
			output.OkToCloseReminder = obj.GetField("OkToCloseReminder").b;
		}
		else
		{
			WarningNoField("OkToCloseReminder");
		}

		return output;
	}
	public override JSONObject toJSON()
	{
		// Writes bools as JSON booleans, which fromJSON reads back with the .b accessor; the key
		// strings here must match those in fromJSON exactly.
		JSONObject output = new JSONObject();
		output.AddField("WelcomeMessageComplete", this.WelcomeMessageComplete);
		output.AddField("SummonMonteyComplete", this.SummonMonteyComplete);
		output.AddField("FirstBusinessPurchased", this.FirstBusinessPurchased);
		output.AddField("FirstBusinessUnlockComplete", this.FirstBusinessUnlockComplete);
		output.AddField("OverseerButtonUnlocked", this.OverseerButtonUnlocked);
		output.AddField("AdBoostButtonUnlocked", this.AdBoostButtonUnlocked);
		output.AddField("MinionResetUnlocked", this.MinionResetUnlocked);
		output.AddField("SoulGemShopUnlocked", this.SoulGemShopUnlocked);
		output.AddField("AlchemyButtonUnlocked", this.AlchemyButtonUnlocked);
		output.AddField("AlchemyDialog2Complete", this.AlchemyDialog2Complete);
		output.AddField("AlchemyFirstDeliveryOpened", this.AlchemyFirstDeliveryOpened);
		output.AddField("MapButtonUnlocked", this.MapButtonUnlocked);
		output.AddField("MapDialog2Complete", this.MapDialog2Complete);
		output.AddField("BusinessFirstMaxComplete", this.BusinessFirstMaxComplete);
		output.AddField("AlchemyFirstClose", this.AlchemyFirstClose);
		output.AddField("AlchemyRoomUpgradeShown", this.AlchemyRoomUpgradeShown);
		output.AddField("OkToCloseReminder", this.OkToCloseReminder);
		return output;
	}
	public static string JSONName = "TutorialData";
}
