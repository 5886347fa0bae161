/*
 * Schedules local notifications for when the ad boost runs out and when the alchemy storeroom
 * fills, controlled by the notifications preference. SetupAndInitialize listens for preference
 * changes and, if notifications are on, runs Initialize, which starts the notification service,
 * schedules both notifications and reschedules them on ad-watch and supply changes. Turning the
 * preference off removes those listeners and cancels all pending notifications.
 */
using UnityEngine;
using UTNotifications;

public class NotificationsManager : MonoBehaviour
{	
    /// <summary>
    /// Each notification kind has its own fixed ID, so the two are scheduled independently of each
    /// other.
    /// </summary>
    int AD_BOOST_EMPTY_NOTIFIACTION_ID = 9991001;
    int ALCHEMY_SUPPLY_FULL_NOTIFICATION = 9991002;

    public void SetupAndInitialize()
    {
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.PrefNotificationChange, HandleNotificationPrefChange);

        if (GameManager.Instance.GetPrefNotificationsOn()) { Initialize(); }
    }

    void Initialize()
    {
        Manager.Instance.Initialize(false, 0, false);

        ScheduleAdBoostNotification();
        ScheduleAlchemySupplyFullNotification();

        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AdWatchesChange, ScheduleAdBoostNotification);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AlchemySupplyChange, ScheduleAlchemySupplyFullNotification);
    }

    public void ScheduleAdBoostNotification()
    {
        // The cast truncates, so less than one second of boost left gives 0 and nothing is
        // scheduled.
        if (GameManager.Instance.GetPrefNotificationsOn() && (int)GameManager.Instance.AdBoostTimeRemaining > 0)
        {
            Manager.Instance.ScheduleNotification((int)GameManager.Instance.AdBoostTimeRemaining,
                                                            "Your Ad Boost Has Run Out!",
                                                            "Keep your profits climbing by watching additional ads",
                                                            AD_BOOST_EMPTY_NOTIFIACTION_ID);
        }
    }

    public void ScheduleAlchemySupplyFullNotification()
    {
        if (GameManager.Instance.GetPrefNotificationsOn())
        {
            // Time to fill is the free slots times the seconds per delivery. For example,
            // MaxStorage 50, supply 30 and TimeForDelivery 60 give 20 * 60 = 1200 seconds. Full or
            // overfull storage gives zero or less and is skipped.
            int seconds = (int)((GameManager.Instance.MaxStorage - GameManager.Instance.AlchemySupplyAmount) * GameManager.Instance.TimeForDelivery);

            if (seconds > 0)
            {
                Manager.Instance.ScheduleNotification(seconds,
                                                            "Alchemy Storeroom is Full!",
                                                            "Open alchemy supplies to receive more deliveries",
                                                            ALCHEMY_SUPPLY_FULL_NOTIFICATION);
            }
        }
    }

    public void HandleNotificationPrefChange()
    {
        if (!GameManager.Instance.GetPrefNotificationsOn())
        {
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.AdWatchesChange, ScheduleAdBoostNotification);
            GameManager.Instance.MessagingManager.Unsubscribe(MessagingManager.MessageType.AlchemySupplyChange, ScheduleAlchemySupplyFullNotification);

            Manager.Instance.CancelAllNotifications();
        }
        else
        {
            // Re-enabling runs the whole Initialize, which reschedules from the current state and
            // subscribes both handlers again.
            Initialize();
        }
    }
}
