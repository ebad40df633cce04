/*
 * Schedules the game's local reminder notifications, and only logs a message when the age gate
 * does not allow push notifications. RemindUserToComeback picks an interval table by mode, looks
 * up a PushNotificationManager in the scene if none was injected, then schedules one notification
 * per configured entry. Each entry's time comes from GetScheduledTime. The mode, the chosen table
 * and the manager are static, so every call shares them.
 */
using Assets.SimpleAndroidNotifications;
using System;
using UnityEngine;
using Zenject;

public class NotificationDispatcher
{
    /// <summary>
    /// GetScheduledTime also reads this, so the mode decides whether long delays snap to a fixed
    /// time of day.
    /// </summary>
    static NOTIFICATION_MODE testMode = NOTIFICATION_MODE.RELEASE;
    static int[] repeatIntervals = null;
    [Inject] static PushNotificationManager pushNotificationManager;

    private static bool notificationScheduled = false;

    private static int[] repeatIntervals_TEST = new int[] { 30, 30, 30, 30, 30, 30, 30 };
    private static int[] repeatIntervals_QA = new int[] { 60, 300, 300, 300, 300, 300, 300 };

    /// <summary>
    /// 1 hour, 2 days, 3 days, 7 days, 14 days, 30 days, 45 days
    /// </summary>
    private static int[] repeatIntervals_RELEASE = new int[] { HOUR, 2 * DAY, 3 * DAY, 7 * DAY, 14 * DAY, 30 * DAY, 45 * DAY };

    /// <summary>
    /// DAY works out to 86,400 seconds, so the release table runs from 3,600 up to 45 × 86,400 =
    /// 3,888,000 seconds.
    /// </summary>
    const int HOUR = 3600;
    const int DAY = 24 * HOUR;

    public static void RemindUserToComeback()
    {
        // The mode is reset to RELEASE on every call before the table is chosen, and
        // GetScheduledTime later sees the same value.
        testMode = NOTIFICATION_MODE.RELEASE;

        if (AgeGatePolicy.IsPushNotificationsAvailable)
        {
            if (pushNotificationManager == null)
            {
                // This lookup runs only when injection left the static field null, and its result
                // is kept for later calls.
                pushNotificationManager = GameObject.FindObjectOfType<PushNotificationManager>();
            }

            // The style is cast to NotificationType and goes up by one per entry, so entry 0 gets
            // type 1, entry 1 gets type 2, and so on.
            int style = 1;

            switch (testMode)
            {
                case NOTIFICATION_MODE.TEST:
                    repeatIntervals = repeatIntervals_TEST;
                    break;
                case NOTIFICATION_MODE.QA:
                    repeatIntervals = repeatIntervals_QA;
                    break;
                case NOTIFICATION_MODE.RELEASE:
                    repeatIntervals = repeatIntervals_RELEASE;
                    break;
            }

            var smallIcon = "app_icon";
            var largeIcon = "app_icon";

            PhoenixDebug.Log("#LCN - DEPLOYING NOTIFICATIONS \n - MODE: " + testMode + "\n - TOTAL: " + repeatIntervals.Length);

            //NOTIFICATIONS WITH CONTENT
            DateTime scheduledTime;
            long delayInSeconds = repeatIntervals[0];

            for (int index = 0; index < GameConfigs.localNotificationData.Length; index++)
            {
                scheduledTime = GetScheduledTime(DateTime.Now.ToLocalTime(), GameConfigs.localNotificationData[index].delay, GameConfigs.localNotificationData[index].hour, GameConfigs.localNotificationData[index].minute, 0);

                // The loop index doubles as the notification id, so each configured entry keeps
                // the same id on every call.
                pushNotificationManager.ScheduleNotifications(index, GameConfigs.localNotificationData[index].title, GameConfigs.localNotificationData[index].content, scheduledTime,
                                            (PushNotificationManager.NotificationType)(style++), smallIcon, largeIcon,
                                            true, true, true);
            }
        }
        else
        {
            PhoenixDebug.Log("NOTIFICATION NOT ALLOWED");
        }
    }

    /// <summary>
    /// In RELEASE mode, a delay of more than one hour keeps only the resulting date and sets the
    /// clock to hour:minute:second. For example, starting at 10:00 with a delay of 172,800 seconds
    /// and the default arguments gives 17:15 two days later. A delay of exactly 3,600 seconds gives
    /// now plus one hour.
    /// </summary>
    static DateTime GetScheduledTime(DateTime originTime, long seconds, int hour = 17, int minute = 15, int second = 0)
    {
        DateTime deployedTime = originTime.AddSeconds(seconds);

        //Should be consider as DAYS
        if(testMode == NOTIFICATION_MODE.RELEASE && seconds > HOUR)
        {
            return new DateTime(deployedTime.Year, deployedTime.Month, deployedTime.Day, hour, minute, second, DateTimeKind.Local);
        }

        return deployedTime;
    }
}
