// Stand-in for the UTNotifications asset (device notifications): Manager.Instance logs to stderr and keeps the
// scheduled notifications in Scheduled (one per id, a later one replaces it); CancelAllNotifications clears them.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class ScheduledNotification
    {
        public int TriggerInSeconds;
        public string Title;
        public string Text;
        public int Id;
    }

    public class Manager
    {
        public static Manager Instance { get; private set; } = new Manager();

        public static void Reset() { Instance = new Manager(); }

        public bool Initialized;
        public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            Initialized = true;
            Console.Error.WriteLine("Notifications: initialized");
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
            Scheduled.Add(new ScheduledNotification { TriggerInSeconds = triggerInSeconds, Title = title, Text = text, Id = id });
            Console.Error.WriteLine("Notifications: #" + id + " \"" + title + "\" in " + triggerInSeconds + " s");
        }

        public void CancelAllNotifications()
        {
            Scheduled.Clear();
            Console.Error.WriteLine("Notifications: all cancelled");
        }
    }
}
