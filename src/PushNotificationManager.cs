using UnityEngine;
using System;
using DG.Tweening;
using MyClasses;
using Assets.SimpleAndroidNotifications;

public class PushNotificationManager : MonoBehaviour
{
	public enum NotificationType
	{
		TYPE_1,
		TYPE_2,
		TYPE_3,
		TYPE_4,
		TYPE_5,
		TYPE_6,
		TYPE_7,
		TYPE_8,
		TYPE_9,
		TYPE_10,
		TYPE_11,
		TYPE_12,
		TYPE_13,
		TYPE_14,
		TYPE_15,
	}
	
	private AndroidJavaClass nativeNotification;
	private AndroidJavaClass customFirebaseInstanceIDService;

	bool wasRunningInBackground;

	void Awake()
	{
		wasRunningInBackground = false;
		RegisterForNotification();
	}

	void OnEnable()
	{
		#if !UNITY_IOS
		RefreshFirebaseToken();
		#endif
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (!wasRunningInBackground)
			{
				wasRunningInBackground = true;
			}
		}
		else if (wasRunningInBackground)
		{
			wasRunningInBackground = false;
		}
	}
	
	void OnApplicationFocus(bool hasFocus)
	{
		
		if (!hasFocus)
			DeployLocalNotifications("LOSE FOCUS");
	}
	
	void OnApplicationQuit()
	{
		DeployLocalNotifications("QUIT");
	}
	
	private void RegisterForNotification()
	{
		#if !UNITY_IOS
		if (nativeNotification == null)
			nativeNotification = new AndroidJavaClass("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");

		if (customFirebaseInstanceIDService == null)
			customFirebaseInstanceIDService = new AndroidJavaClass("net.caldeza.games.unity.plugins.pushnotification.CustomFirebaseInstanceIDService");

		#endif
	}
	
	private void RefreshFirebaseToken()
	{
		#if !UNITY_IOS
		nativeNotification.CallStatic("RefreshToken");
		#endif
	}

	void DeployLocalNotifications(string launchPoint = "")
	{
		if (!launchPoint.Equals(String.Empty))
			PhoenixDebug.Log("#LCN - CALL LOCAL NOTIFICATIONS ON " + launchPoint);

		CancelAllNotifications();
		ClearAllNotification();
		NotificationDispatcher.RemindUserToComeback();
	}
	
	public void ScheduleNotifications(int id, string title, string message, DateTime scheduledTime, NotificationType notiType = NotificationType.TYPE_1,
	                                  string largeIcon = "", string smallIcon = "",
	                                  bool sound = true, bool vibrate = true, bool lights = true, int colorRGB = 0)
	{
		PhoenixDebug.Log("#LCN - NOTIFICATION_" + (id + 1) + "\n"
		                 + " - TITLE  : " + title + "\n"
		                 + " - TEXT   : " + message + "\n"
		                 + " - CURRENT: " + DateTime.Now.ToLocalTime().ToString() + "\n"
		                 + " - NEXT   : " + scheduledTime.ToLocalTime());
		
		var myNotification = new NotificationParams 
		{
			Id = UnityEngine.Random.Range(0, int.MaxValue),
			Delay = scheduledTime.ToLocalTime() - DateTime.Now.ToLocalTime(),
			
			Title = title,
			Message = message,
			
			Sound = sound,
			Vibrate = vibrate,
			Light = lights,
			
			SmallIcon = NotificationIcon.Message,
			SmallIconColor = new Color(0, 0.5f, 0),
			LargeIcon = "app_icon"
		};
		
		NotificationManager.SendCustom(myNotification);
	}
	
	private void CancelAllNotifications()
	{		
		#if !UNITY_IOS
		if (nativeNotification != null)
		{
			foreach (NotificationType notiType in Enum.GetValues(typeof(NotificationType)))
				nativeNotification.CallStatic("CancelAllLocalNotifications", (int) notiType);
		}
		#endif
		NotificationManager.CancelAll();
	}
	
	private void ClearAllNotification()
	{
		#if !UNITY_IOS
		if (nativeNotification != null)
		{
			nativeNotification.CallStatic("ClearLocalNotifications");
		}

		#endif
	}
}
