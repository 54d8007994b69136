// Stand-in for the Area730 Android local-notifications plugin: it records the notifications it is asked to
// schedule, cancel and clear; nothing is shown.
using System.Collections.Generic;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id;
        public string Title;
        public string Body;
        public int DelayMs;
        public string Ticker;
        public string SmallIcon;
        public string LargeIcon;
        public bool AutoCancel;
        public bool AlertOnlyOnce;
        public int Defaults;
    }

    public class NotificationBuilder
    {
        readonly Notification notification;

        public NotificationBuilder(int id, string title, string body)
        {
            notification = new Notification { Id = id, Title = title, Body = body };
        }

        public NotificationBuilder setDelay(int delayMs) { notification.DelayMs = delayMs; return this; }
        public NotificationBuilder setTicker(string ticker) { notification.Ticker = ticker; return this; }
        public NotificationBuilder setSmallIcon(string icon) { notification.SmallIcon = icon; return this; }
        public NotificationBuilder setLargeIcon(string icon) { notification.LargeIcon = icon; return this; }
        public NotificationBuilder setAutoCancel(bool value) { notification.AutoCancel = value; return this; }
        public NotificationBuilder setAlertOnlyOnce(bool value) { notification.AlertOnlyOnce = value; return this; }
        public NotificationBuilder setDefaults(int defaults) { notification.Defaults = defaults; return this; }
        public Notification build() { return notification; }
    }

    public class AndroidNotifications
    {
        /// <summary>Scheduled and not cancelled, by id.</summary>
        public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();
        public static readonly List<string> Toasts = new List<string>();

        public static void scheduleNotification(Notification notification) { Scheduled[notification.Id] = notification; }
        public static void cancelNotification(int id) { Scheduled.Remove(id); }
        public static void cancelAll() { Scheduled.Clear(); }
        public static void clear(int id) { }
        public static void clearAll() { }
        public static void showToast(string message) { Toasts.Add(message); }
    }
}
