/*
 * Keeps the device subscribed to one notification topic in each of three categories (age band,
 * paying status, app build) and records the current topic of each category in PlayerPrefs. Each
 * public Subscribe method returns at once when notifications are not allowed, then builds the
 * topic it wants. Only when that topic differs from the stored one does it unsubscribe the old
 * topic (if any), subscribe the new one and store it. Repeated calls with nothing changed
 * therefore make no subscription calls.
 */
using UnityEngine;

public class FirebaseSubscribeTopic
{
	//prefs name for topics' subscription
	private const string subscribe_age = "subscribe_age";
	private const string subscribe_user_pays = "subscribe_user_pays";
	private const string subscribe_app_version = "subscribe_app_version";

	//settter getter for subscribed topics
	private static string SubscribedAgeTopic
	{
		get { return PlayerPrefs.GetString (subscribe_age, string.Empty); }
		set { PlayerPrefs.SetString (subscribe_age, value); }
	}

	private static string SubscribedUserPaysTopic
	{
		get { return PlayerPrefs.GetString (subscribe_user_pays, string.Empty); }
		set { PlayerPrefs.SetString (subscribe_user_pays, value); }
	}

	private static string SubscribedAppVersionTopic
	{
		get { return PlayerPrefs.GetString (subscribe_app_version, string.Empty); }
		set { PlayerPrefs.SetString (subscribe_app_version, value); }
	}

	//subscribe topic by age
	public static void SubscribeAge (int age)
	{
		if (!NofiticationPermission.AllowNotification)
			return;

		// Ages below AgeGatePolicy.STANDARD_AGE map to the Under_13 topic and every other age maps
		// to Equal_Or_Greater_Than_13, so only a change of band causes a resubscription.
		string ageTopics = age < AgeGatePolicy.STANDARD_AGE ? EnumCollection.SubscribedTopic.Under_13.ToString () : EnumCollection.SubscribedTopic.Equal_Or_Greater_Than_13.ToString ();
		if (!SubscribedAgeTopic.Equals (ageTopics)) {
			// An empty stored topic means nothing was subscribed, so there is nothing to
			// unsubscribe first.
			if (!string.IsNullOrEmpty (SubscribedAgeTopic)) {
				FirebaseNotifications.UnsubscribeToTopic (SubscribedAgeTopic);
			}
			FirebaseNotifications.SubscribeToTopic (ageTopics);
			// Stored only after subscribing, so the next call compares against the topic actually
			// requested.
			SubscribedAgeTopic = ageTopics;
		}
	}

	//subscribe topic by user paid
	public static void SubscribeUserPays ()
	{
		if (!NofiticationPermission.AllowNotification)
			return;

		string userPayTopics = AccountManager.Instance.IsNoAdsVersion ? EnumCollection.SubscribedTopic.Payers.ToString () : EnumCollection.SubscribedTopic.Non_Payers.ToString ();
		if (!SubscribedUserPaysTopic.Equals (userPayTopics)) {
			if (!string.IsNullOrEmpty (SubscribedUserPaysTopic)) {
				FirebaseNotifications.UnsubscribeToTopic (SubscribedUserPaysTopic);
			}
			FirebaseNotifications.SubscribeToTopic (userPayTopics);
			SubscribedUserPaysTopic = userPayTopics;
		}
	}

	//subscribe topic by build version
	public static void SubscribeAppVersion ()
	{
		if (!NofiticationPermission.AllowNotification)
			return;

		string platform = string.Empty;
		// Platforms other than Android and iPhone leave platform empty, so the topic gets two
		// underscores in a row.
		switch (Application.platform) {
		case RuntimePlatform.Android:
			platform = "Android";
			break;
		case RuntimePlatform.IPhonePlayer:
			platform = "Ios";
			break;
		}

		// For example, Android with build "1.2" gives "App_Version_Android_1.2"; a new build
		// changes the topic and moves the subscription.
		string appVersionTopics = EnumCollection.SubscribedTopic.App_Version.ToString () + "_" + platform + "_" + GetBuildVersion ();
		if (!SubscribedAppVersionTopic.Equals (appVersionTopics)) {
			if (!string.IsNullOrEmpty (SubscribedAppVersionTopic)) {
				FirebaseNotifications.UnsubscribeToTopic (SubscribedAppVersionTopic);
			}
			FirebaseNotifications.SubscribeToTopic (appVersionTopics);
			SubscribedAppVersionTopic = appVersionTopics;
		}
	}

	/// <summary>
	/// Reads the first line of the Configs/build_version text asset and returns the part after its
	/// first '=', so "version=1.2" gives "1.2"; a missing asset gives an empty string.
	/// </summary>
	static string GetBuildVersion()
	{
		TextAsset buildVersion = Resources.Load ("Configs/build_version") as TextAsset;
		if (buildVersion != null) {
			string[] lines = buildVersion.text.Split('\n');
			return lines [0].Split ('=')[1];
		}
		return string.Empty;
	}
}
