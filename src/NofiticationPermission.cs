/*
 * Keeps two PlayerPrefs flags: whether to show the notification permission prompt and whether
 * notifications are allowed. Both default to true. ShowNotificationPermission opens a native
 * Android popup and passes it this object's name and the callback method name. The answer then
 * arrives in OnNotificationPermissionCallback, which clears the show flag, stores the answer and
 * switches to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using MyClasses;
using MiniJSON;

public class NofiticationPermission : MonoBehaviour
{
	public GameObject MainMenu;

	const string key_show_notification_permission = "key_show_notification_permission";
	const string key_allow_notification_permission = "key_allow_notification_permission";
	public static bool ShowNotification {
		// The default of 1 makes both flags read true until something writes them.
		get { return PlayerPrefs.GetInt (key_show_notification_permission, 1) > 0; }
		set { PlayerPrefs.SetInt (key_show_notification_permission, value ? 1 : 0); }
	}

	public static bool AllowNotification {
		get { return PlayerPrefs.GetInt (key_allow_notification_permission, 1) > 0; }
		set { PlayerPrefs.SetInt (key_allow_notification_permission, value ? 1 : 0); }
	}

	void Start ()
	{
	}

	/// <summary>
	/// Hides this object and shows MainMenu, which must be assigned.
	/// </summary>
	void Next ()
	{
		gameObject.SetActive (false);
		MainMenu.SetActive (true);
	}

	void SaveAppDataToFile ()
	{
		AndroidJavaClass nativeNotification = new AndroidJavaClass ("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");
		if (nativeNotification != null) {
			Dictionary<string, object> appData = new Dictionary<string, object> ();
			appData.Add ("AppName", Application.productName);
			string json = MiniJSON.Json.Serialize (appData);
			// Sends the plugin a JSON object with the product name under "AppName", to be saved as
			// AppData.txt.
			nativeNotification.CallStatic ("SaveData", "AppData.txt", json);
		}
	}

	void ShowNotificationPermission ()
	{
		AndroidJavaClass nativeNotification = new AndroidJavaClass ("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");
		if (nativeNotification != null) {
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_PUSH_NOTIFICATION_PERMISSION");
			// The product name is wrapped in double quotes before it fills the localized content
			// format.
			string appName = '"' + Application.productName + '"';
			string content = string.Format (MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_PUSH_NOTIFICATION_PERMISSION"), appName);
			string btnPositive = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_ALLOW");
			string btnNegative = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_DENY");
			// The name of this GameObject and the callback method name let the popup's answer come
			// back to this component.
			nativeNotification.CallStatic ("ShowMessagePopup", title, content, btnPositive, btnNegative, name, "OnNotificationPermissionCallback");
		} else {
			Next ();
		}
	}

	void OnNotificationPermissionCallback (string data)
	{
		ShowNotification = false;
		// Only the string "1" counts as allowed; any other answer turns notifications off.
		AllowNotification = data.Equals ("1") ? true : false;
		Next ();
	}
}
