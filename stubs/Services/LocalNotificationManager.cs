// Stand-in for the operating system's local notifications: scheduled notifications are kept by id,
// and scheduling an id again replaces the earlier one.
using System.Collections.Generic;

public static class LocalNotificationManager
{
    public class Notification
    {
        public double WhenEpochSeconds;
        public string AlertBody;
        public string AlertAction;
        public int BadgeCount;
    }

    public static readonly Dictionary<string, Notification> Scheduled = new Dictionary<string, Notification>();

    public static void Schedule(string id, Notification notification)
    {
        Scheduled[id] = notification;
    }
}
