/*
 * Decides from a user's age which of push notifications, social networks and ads are allowed, and
 * stores each decision as a 0/1 int in PlayerPrefs. IsValidAge checks the age range and, when it
 * passes, hands the age to SetUserPolicyByAge. That method compares the age with a separate
 * threshold for each feature, and the three bool properties later read the stored flags back.
 */
using UnityEngine;
public class AgeGatePolicy
{
	public static int REQUIRED_AGE = 4;
	public static int MAX_AGE = 200;

	public static int RESTRICTED_AGE = 13;

	public static bool IsPushNotificationsAvailable
	{
		get
		{
			// A missing key reads as 1, so push notifications count as available until a policy is
			// written; ads behave the same way, while social networks default to unavailable.
			return PlayerPrefs.GetInt (key_pushnotifications_available, 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt (key_pushnotifications_available, value ? 1 : 0);
		}
	}
	public static bool IsSocialNetworksAvailable
	{
		get
		{
			return PlayerPrefs.GetInt (key_socialnetworks_available, 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt (key_socialnetworks_available, value ? 1 : 0);
		}
	}
	public static bool IsAdsAvailable
	{
		get
		{
			return PlayerPrefs.GetInt (key_ads_available, 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt (key_ads_available, value ? 1 : 0);
		}
	}
	
	public static int ADS_AGE = 13;
	public static int PUSHNOTIFICATIONS_AGE = 13;
	public static int SOCIALNETWORKS_AGE = 13;
	public static int STANDARD_AGE = 13;
	public static int EMAIL_COLLECTION_AGE = 13;

	public static string key_pushnotifications_available = "key_pushnotifications_available";
	public static string key_socialnetworks_available = "key_socialnetworks_available";
	public static string key_ads_available = "key_ads_available";
	
	private void Awake()
	{
		PUSHNOTIFICATIONS_AGE = RESTRICTED_AGE;
		SOCIALNETWORKS_AGE = RESTRICTED_AGE;
		STANDARD_AGE = RESTRICTED_AGE;
		EMAIL_COLLECTION_AGE = RESTRICTED_AGE;
	}

	/// <summary>
	/// Ages from REQUIRED_AGE to MAX_AGE pass and are applied as a policy, and so does -1 (age not
	/// disclosed).
	/// </summary>
	public static bool IsValidAge(int age)
	{
		// Rejected ages return before SetUserPolicyByAge, so the stored flags keep their previous
		// values; for example 3 and 201 fail, while -1 and 4 pass.
		if (age > MAX_AGE || (age < REQUIRED_AGE && age != -1))
		{
			return false;
		}
		
		SetUserPolicyByAge(age);
		
		return true;
	}
	
	public static void SetUserPolicyByAge(int age)
	{
		PhoenixDebug.Log("AGEGATE - PROCESSING USER AGE = " + age);

		//IF AGE IS -1(AGE USER SELECTED DISCLOSED)
		if (age == -1)
		{
			IsPushNotificationsAvailable = true;
			IsSocialNetworksAvailable = true;
			IsAdsAvailable = true;
		}
		else
		{
			// No range check is made here. With every threshold at 13, age 12 turns all three
			// flags off and age 13 turns all three on.
			if (age >= PUSHNOTIFICATIONS_AGE)
			{
				IsPushNotificationsAvailable = true;
			}
			else
			{
				IsPushNotificationsAvailable = false;
			}
			PhoenixDebug.Log("AGEGATE - PUSH NOTIFICATION: "+ IsPushNotificationsAvailable);
			
			if (age >= SOCIALNETWORKS_AGE)
			{
				IsSocialNetworksAvailable = true;
			}
			else
			{
				IsSocialNetworksAvailable = false;
			}
			PhoenixDebug.Log("AGEGATE - SOCIAL NETWORK: "+ IsSocialNetworksAvailable);
			
			if (age >= ADS_AGE)
			{
				IsAdsAvailable = true;
			}
			else
			{
				IsAdsAvailable = false;
			}
			PhoenixDebug.Log("AGEGATE - ADS: "+ IsAdsAvailable);
		}
	}
}
