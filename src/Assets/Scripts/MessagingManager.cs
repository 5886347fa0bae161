/*
 * Acts as a message hub that lasts across scene loads: components register Actions per
 * MessageType, and BroadCast calls those for one type. Removal is deferred. Unsubscribe only
 * queues the handler, and the queue for a type is applied at the start of that type's next
 * BroadCast, before any handler runs, so handlers can unsubscribe themselves while being called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessagingManager : MonoBehaviour
{
	public enum MessageType
	{
		MoneyChange,
		SoulGemChange,
		AvailableMinionChange,
		ToClaimMinionChange,
		MinionResetStarted,
		MinionResetCompleted,
		NecromancyLevelChange,
		NecromancyXpChange,
		NecromancySummon,
		NecromancySummonReady,
		NecromancyModifierChange,
		NecromancyAllEnemiesGone,
		CharacterSpellcastAnimationComplete,
		StarterBoostOwnedChange,
		EnemyDestroyed,
		GlobalModifierChange,
		BuyMultipleChange,
		AdBoostOutOfTime,
		AdBoostUpdate,
		AdWatched,
		AdWatchesChange,
		DialogContinue,
		GameStart,
		AlchemySupplyChange,
		AlchemyTimerChange,
		AlchemyChestOpened,
		AlchemyRewardComplete,
		AlchemyChestFaded,
		AlchemyPotionTimerChange,
		AlchemyPotionProfitUsed,
		AlchemyPotionSpeedUsed,
		AlchemyPotionNecromancyUsed,
		AlchemyPotionInstantProfitChange,
		AlchemyPotionInstantMinionChange,
		PlayfabLogin,
		BusinessPurchased,
		BusinessNewLevelUnlock,
		BusinessMaxLevelUnlock,
		PropertyPurchased,
		OverseerAvailable,
		OverseerUnavailable,
		TravelHideGlow,
		Tutorial_MonteyIntroComplete,
		Tutorial_MonteyBusinessUnlock,
		Tutorial_MonteyIntroFirstRealSummonComplete,
		Tutorial_MonteySpawnComplete,
		Tutorial_MonteyIntroFirstRealEnemyDestroyed,
		TutorialMonteyFirstPurchaseComplete,
		TutorialShopDialogComplete,
		TutorialAlchemyDialogComplete1,
		TutorialAlchemyDialogComplete2,
		TutorialAlchemyFirstClaimComplete,
		TutorialTravelDialogComplete1,
		TutorialTravelDialogComplete2,
		AlchemyRoomUpgradeShown,
		AlchemyRoomUpgradePurchased,
		Audio_On,
		Audio_Off,
		PrefNotificationChange,
		save_sections_start,
		save_sections_processing,
		None
	};

	/// <summary>
	/// Only a reference to the queue of the type being broadcast; clearing it clears that same
	/// queue inside upcomingUnsubscribers.
	/// </summary>
	List<Action> unsubscribers;
	private Dictionary<MessageType, List<Action>> subscribers = new Dictionary<MessageType, List<Action>>();
	private Dictionary<MessageType, List<Action>> upcomingUnsubscribers = new Dictionary<MessageType, List<Action>>();

	/// <summary>
	/// Every MessageType gets both lists here, so Subscribe, Unsubscribe and BroadCast throw
	/// KeyNotFoundException if called before this Awake.
	/// </summary>
	void Awake()
	{
		foreach (MessageType type in Enum.GetValues(typeof(MessageType)))
		{
			subscribers[type] = new List<Action>();
			upcomingUnsubscribers[type] = new List<Action>();
		}

		DontDestroyOnLoad(gameObject);
	}

	public void Subscribe(MessageType type, Action subscriber)
	{
		// Cancels a pending unsubscription, so unsubscribing and then subscribing again before the
		// next broadcast keeps the handler registered once; None is never registered.
		upcomingUnsubscribers[type].Remove(subscriber);
		if (!subscribers[type].Contains(subscriber) && type != MessageType.None) { subscribers[type].Add(subscriber); }
	}

	public void Unsubscribe(MessageType type, Action subscriber)
	{
		// Queued instead of removed, so the subscriber list is not changed while BroadCast is
		// iterating it.
		if (!upcomingUnsubscribers[type].Contains(subscriber)) { upcomingUnsubscribers[type].Add(subscriber); }
	}

	public void ClearAllSubscribers(MessageType type)
	{
		// Pending unsubscriptions for the type stay queued; at the next broadcast, removing them
		// finds nothing and does nothing.
		subscribers[type].Clear();
	}

	public void BroadCast(MessageType type)
	{
		if (type != MessageType.None)
		{
			unsubscribers = upcomingUnsubscribers[type];

			if (unsubscribers.Count > 0)
			{
				foreach (Action unsubscriber in unsubscribers) { if (subscribers[type].Contains(unsubscriber)) { subscribers[type].Remove(unsubscriber); } }

				unsubscribers.Clear();
			}

			// Example: if handler A calls Unsubscribe on itself when run, it still finishes this
			// pass and is dropped at the start of the next broadcast of this type.
			foreach (Action subscriber in subscribers[type]) { subscriber(); }
		}
	}
}
