// Stand-in for the Simple Android Notifications plugin's NotificationManager (beside the game's own
// NotificationParams and NotificationIcon): each notification is recorded in memory and printed as
// "[standin] notification <title> at <time>"; nothing reaches a device. Not the plugin.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        /// <summary>The notifications scheduled and not cancelled, with the local time each is due (for tests and the player).</summary>
        internal static readonly List<(NotificationParams notification, DateTime at)> Scheduled = new List<(NotificationParams, DateTime)>();

        public static int SendCustom(NotificationParams notificationParams)
        {
            var at = DateTime.Now + notificationParams.Delay;
            Scheduled.Add((notificationParams, at));
            Console.WriteLine("[standin] notification " + notificationParams.Title + " at " + at.ToString("yyyy-MM-dd HH:mm:ss"));
            return notificationParams.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Console.WriteLine("[standin] notification cancel all");
        }
    }
}
