/*
 * Holds process-wide settings read from a JSON text asset in Resources: store item ids, a
 * high-score address, ad unit ids, start-button mode data and seven local notification schedules.
 * LoadConfig fills the static fields, sets configLoaded and computes GameClientVersion. The
 * properties below read those fields, so they expect LoadConfig to have run first. The ad id
 * properties choose tablet or phone lists from the screen's physical diagonal. A missing key
 * becomes an empty string through GetValue, which logs each miss.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using MyClasses;

public static class GameConfigs
{
	/// <summary>
	/// Set at the end of LoadConfig even when the asset is missing or its JSON is not an object.
	/// </summary>
	public static bool configLoaded = false;

    public static string gameKey = string.Empty;
	public static uint hiScoreAddress = 0;
	public static bool isDecimal = false;

    public static bool useDynamicStartButton = false;
    /// <summary>
    /// Stays at -1 unless the dynamic start button entries parse.
    /// </summary>
    public static int gameModeAddress = -1;
    /// <summary>
    /// Filled from the semicolon-separated actionModeList entry.
    /// </summary>
    public static List<int> actionModeList = new List<int>();

    public static string Android_NoAdsItem = string.Empty;
    public static string Android_SubscriptionItem = string.Empty;
    public static string googlePublicKey = string.Empty;

    public static string iOS_NoAdsItem = string.Empty;
    public static string iOS_SubscriptionItem = string.Empty;
    public static string iOS_leaderboardName = string.Empty;
    public static string iOS_AppId = string.Empty;

    public static string androidNoahPassAppID = string.Empty;
    public static string androidNoahPassSecretKey = string.Empty;
    public static string androidNoahPassActionID = string.Empty;

    public static string iosNoahPassAppID = string.Empty;
    public static string iosNoahPassSecretKey = string.Empty;
    public static string iosNoahPassActionID = string.Empty;

	/// <summary>
	/// Derived from Application.version by internalGetClientVersion at the end of LoadConfig.
	/// </summary>
	public static int GameClientVersion = 0;
	private const string resourceConfigPath = "Configs/Config";

    public static int rewindDuration = 15;

    public static string KEY_IS_NEW_VERSION_AVAILABLE = "IS_NEW_VERSION_AVAILABLE";
    public static string KEY_URL_NEW_VERSION = "KEY_URL_NEW_VERSION";

	public static string KEY_CONTROLLER_OPACITY = "KEY_CONTROLLER_OPACITY";
	public static string KEY_CONTROLLER_STYLE = "KEY_CONTROLLER_STYLE";

	public static string KEY_BUTTON_LAYOUT = "KEY_BUTTON_LAYOUT";

	public static string KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION = "KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION";


    public const string romName = "RevengeOfShinobi";
    /// <summary>
    /// Holds seven entries, created by LoadConfig, one for each local_notification_N key with N
    /// from 1 to 7.
    /// </summary>
    public static LocalNotificationData[] localNotificationData;

	public const bool DEBUG_MODE = false;

	[Serializable]
	public class LocalNotificationData
	{
		public string title;
		public string content;
		public long delay;
		public int hour;
		public int minute;
		public int second;
        /// <summary>
        /// Takes the local time at which the object is constructed; LoadConfig does not change it.
        /// </summary>
        public DateTime scheduledTime = DateTime.Now;
	}

	#region ========================= AD CAHCING =========================

	public static string iOS_banner_phone;
	public static string iOS_banner_tablet;
	public static string iOS_fullscreen_phone;
	public static string iOS_fullscreen_tablet;
	public static string iOS_nativead_phone;
	public static string iOS_nativead_tablet;
	public static string iOS_fyber_id;
	public static string iOS_fyber_security_token;

	public static string android_banner_phone;
	public static string android_banner_tablet;
	public static string android_fullscreen_phone;
	public static string android_fullscreen_tablet;
	public static string android_nativead_phone;
	public static string android_nativead_tablet;
	public static string android_fyber_id;
	public static string android_fyber_security_token;

	public static string android_tapdaq_applicationId;
	public static string android_tapdaq_clientKey;

	public static string iOS_tapdaq_applicationId;
	public static string iOS_tapdaq_clientKey;

	public static string facebookAppID;
	public static string facebookAppLinkURL;
	public static string facebookAppImageURL;
	#endregion
	
	
	/// <summary>
	/// Splits the tablet or phone string on commas: "a,b" gives ["a","b"], and an empty string
	/// gives one empty entry. Before LoadConfig the field is null, so Split throws.
	/// </summary>
	public static string[] Android_Banner_ID
	{
		get
		{
			if(IsTablet())
			{
				return android_banner_tablet.Split(',');
			}
			else
			{
				return android_banner_phone.Split(',');
			}
		}
	}
	
	public static string[] Android_Interstitial_ID
	{
		get
		{
			if(IsTablet())
			{
				return android_fullscreen_tablet.Split(',');
			}
			else
			{
				return android_fullscreen_phone.Split(',');
			}
		}	
	}
	
	public static string[] Android_Native_Ad_ID
	{
		get
		{
			if(IsTablet())
			{
				return android_nativead_tablet.Split(',');
			}
			else
			{
				return android_nativead_phone.Split(',');
			}			
		}
	}
	
	public static string[] iOS_Banner_ID
	{
		get
		{
			if(IsTablet())
			{
				return iOS_banner_tablet.Split(',');
			}
			else
			{
				return iOS_banner_phone.Split(',');
			}
		}
	}
	
	public static string[] iOS_Interstitial_ID
	{
		get
		{
			if(IsTablet())
			{
				return iOS_fullscreen_tablet.Split(',');
			}
			else
			{
				return iOS_fullscreen_phone.Split(',');
			}			
		}	
	}
	
	public static string[] iOS_Native_Ad_ID
	{
		get
		{
			if(IsTablet())
			{
				return iOS_nativead_tablet.Split(',');
			}
			else
			{
				return iOS_nativead_phone.Split(',');
			}			
		}
	}
	
	/// <summary>
	/// As written, these platform-neutral accessors return the Android values on every platform.
	/// </summary>
	public static string[] Banner_ID
	{
		get
		{
			return Android_Banner_ID;
		}
	}
	
	public static string[] Interstitial_ID
	{
		get
		{
			return Android_Interstitial_ID;
		}
	}
	
	public static string[] Native_Ad_ID
	{
		get
		{
			return Android_Native_Ad_ID;
		}
	}
	
	public static string Fyber_App_ID
	{
		get
		{
			return android_fyber_id;
		}
	}
	
	
	public static string Fyber_Security_Token
	{
		get
		{
			return android_fyber_security_token;
		}
	}

    /// <summary>
    /// Removes the dots and parses the rest, so "1.2.3" gives 123. A version that does not parse,
    /// such as "1.0b", gives 0.
    /// </summary>
    static int internalGetClientVersion()
    {
        string clientVersion = Application.version;
        clientVersion = clientVersion.Replace(".", string.Empty);
        int version;
        if (int.TryParse(clientVersion, out version))
        {
            return version;
        }
        return 0;
    }

    private static void Awake()
    {
    }

	public static void LoadConfig()
	{
		// The defaults are rebuilt on every call: empty text, zero delay and 17:15:00. Entries
		// without a matching key keep these values.
		localNotificationData = new LocalNotificationData[7];
		for (int i = 0; i < localNotificationData.Length; i++) {
			localNotificationData[i] = new LocalNotificationData ();
			localNotificationData [i].title = string.Empty;
			localNotificationData [i].content = string.Empty;
			localNotificationData [i].delay = 0;
			localNotificationData [i].hour = 17;
			localNotificationData [i].minute = 15;
			localNotificationData [i].second = 0;
		}

		// The path has no extension and is resolved under a Resources folder. If the asset is
		// missing, every other field keeps its previous value.
		TextAsset configAsset = Resources.Load<TextAsset>(resourceConfigPath);
		
		if (configAsset != null)
        {
            // A JSON array or unparsable text gives null, and then all parsing is skipped.
            Dictionary<string, object> dict = Json.Deserialize(configAsset.text) as Dictionary<string, object>;

            if (dict != null)
            {
                gameKey = GetValue("gameKey", dict);

                // This key is read directly rather than through GetValue. A missing key, or a
                // non-numeric or negative value, therefore throws and ends LoadConfig before
                // configLoaded is set.
                hiScoreAddress = uint.Parse(dict["hiscoreAddress"].ToString());

                // Only the exact text "1" enables the flag.
                isDecimal = GetValue("hiscoreDecimal", dict) == "1";

				Android_SubscriptionItem = GetValue("android_Subscription", dict);
				googlePublicKey = GetValue("android_PublicKey", dict);
				Android_NoAdsItem = GetValue("android_NoAds", dict);

				iOS_AppId = GetValue("iOS_AppId", dict);
				iOS_NoAdsItem = GetValue("iOS_NoAds", dict);
				iOS_SubscriptionItem = GetValue("iOS_Subscription", dict);
				iOS_leaderboardName = GetValue("iOS_LeaderboardName", dict);


                androidNoahPassAppID = GetValue("android_Noah_App_ID", dict);
                androidNoahPassSecretKey = GetValue("android_Noah_SecretKey", dict);
                androidNoahPassActionID = GetValue("android_Noah_ActionID", dict);

                iosNoahPassAppID = GetValue("iOS_Noah_App_ID", dict);
                iosNoahPassSecretKey = GetValue("iOS_Noah_SecretKey", dict);
                iosNoahPassActionID = GetValue("iOS_Noah_ActionID", dict);

                // Logs the ids with the secret key masked as asterisks.
                PhoenixDebug.LogError("[LoadConfig]: - NoahConfiguration:: iosNoahPassAppID=" + iosNoahPassAppID + " - iosNoahPassSecretKey="
                    + "***" + " - iOS_Noah_ActionID=" + iosNoahPassActionID);


				iOS_banner_phone = GetValue("iOS_Banner_Phone", dict);
				iOS_banner_tablet = GetValue("iOS_Banner_Tablet", dict);
				iOS_fullscreen_phone = GetValue("iOS_Fullscreen_Phone", dict);
				iOS_fullscreen_tablet = GetValue("iOS_Fullscreen_Tablet", dict);
				iOS_nativead_phone = GetValue("iOS_NativeAd_Phone", dict);
				iOS_nativead_tablet = GetValue("iOS_NativeAd_Tablet", dict);
				iOS_fyber_id = GetValue("iOS_Fyber_App_Id", dict);
				iOS_fyber_security_token = GetValue("iOS_Fyber_Security_Token", dict);
				
				android_banner_phone = GetValue("Android_Banner_Phone", dict);
				android_banner_tablet = GetValue("Android_Banner_Tablet", dict);
				android_fullscreen_phone = GetValue("Android_Fullscreen_Phone", dict);
				android_fullscreen_tablet = GetValue("Android_Fullscreen_Tablet", dict);
				android_nativead_phone = GetValue("Android_NativeAd_Phone", dict);
				android_nativead_tablet = GetValue("Android_NativeAd_Tablet", dict);
				android_fyber_id = GetValue("Android_Fyber_App_Id", dict);
				android_fyber_security_token = GetValue("Android_Fyber_Security_Token", dict);


                ///////////////// CONFIG START BUTTON /////////////////////////
                if(dict.ContainsKey("dynamicStartButton"))
                {
                    // DYNAMIC START BUTTON
                    try
                    {
                        // Any number above zero enables the button. An actionModeList value of
                        // "1;3;;5" adds 1, 3 and 5, and the empty piece is skipped.
                        useDynamicStartButton = int.Parse(GetValue("dynamicStartButton", dict)) > 0;
                        gameModeAddress = int.Parse(GetValue("gameModeAddress", dict));

                        string[] actionModes = GetValue("actionModeList", dict).Split(';');
                        if(actionModes != null && actionModes.Length > 0)
                        {
                            for(int i = 0; i < actionModes.Length; i++)
                            {
                                if(!string.IsNullOrEmpty(actionModes[i]))
                                {
                                    actionModeList.Add(int.Parse(actionModes[i]));
                                }
                            }
                        }
                    } 
                    catch (Exception)
                    {
                        // After any parse failure the flag and the list are reset, but
                        // gameModeAddress keeps whatever value parsed before the failure.
                        PhoenixDebug.LogError("[LoadConfig] - Cannot config start button");
                        useDynamicStartButton = false;
                        actionModeList.Clear();

                    }
                }
                ///////////////// CONFIG START BUTTON /////////////////////////
                
				
                
                for(int i = 0; i < 7; i++)
        		{
        			// The value format is "N-unit-hh:mm:ss", where unit "h" means hours and any
        			// other unit means days. For example, "2-d-09:30:00" gives a delay of
        			// 2*3600*24 = 172800 seconds at 9:30:00, while "6-h-..." gives 21600.
        			if (dict.ContainsKey("local_notification_" + (i+1)) && dict ["local_notification_" + (i+1)] != null) {
        				string[] strSplit = dict ["local_notification_" + (i+1)].ToString().Split ('-');
        				if (strSplit [1].Equals ("h"))
        					localNotificationData[i].delay = long.Parse (strSplit [0]) * 3600;
        				else
        					localNotificationData[i].delay = long.Parse (strSplit [0]) * 3600 * 24;
        				string[] strSplit2 = strSplit [2].Split (':');
						// The title is the product name, and the content comes from the
						// localization key _LOCAL_NOTIFICATION_N, where N counts from 1.
						localNotificationData[i].title = Application.productName;
						localNotificationData[i].content = MyLocalizationManager.LoadKey ("_LOCAL_NOTIFICATION_" + (i+1));
						localNotificationData[i].hour = int.Parse (strSplit2 [0]);
						localNotificationData[i].minute = int.Parse (strSplit2 [1]);
						localNotificationData[i].second = int.Parse (strSplit2 [2]);
        			}
        		}
        		
				android_tapdaq_applicationId = GetValue("android_tapdaq_applicationId", dict);
				android_tapdaq_clientKey = GetValue("android_tapdaq_clientKey", dict);
				iOS_tapdaq_applicationId = GetValue("iOS_tapdaq_applicationId", dict);
				iOS_tapdaq_clientKey = GetValue("iOS_tapdaq_clientKey", dict);

				facebookAppID = GetValue("FacebookAppID", dict);
                facebookAppLinkURL = GetValue("FacebookAppLinkURL", dict);
                facebookAppImageURL = GetValue("FacebookAppImageURL", dict);
			}
		}

		// Reached whether or not the asset was found or parsed.
		configLoaded = true;
		GameClientVersion = internalGetClientVersion();
	}

	/// <summary>
	/// A diagonal of 6 inches or more counts as a tablet.
	/// </summary>
	public static bool IsTablet()
	{
		if(GetScreenSize() >= 6.0f)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the diagonal in pixels divided by dots per inch, which gives inches. For example,
	/// 1920x1080 at 440 dpi gives about 2203/440 ≈ 5.0, which counts as a phone.
	/// </summary>
	public static float GetScreenSize()
	{
		float dpi = Screen.dpi;
		// Screen.dpi is 0 when the platform cannot report it, so 96 is used instead to avoid
		// dividing by zero.
		if(dpi == 0f)
		{
			dpi = 96f;
		}
		return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
	}
	
	/// <summary>
	/// Returns the stored object's ToString, so a JSON number comes back as text, for example 5
	/// becomes "5". A missing key logs an error and returns an empty string.
	/// </summary>
	public static string GetValue(string key, Dictionary<string, object> dict)
	{
		if(dict.ContainsKey(key))
		{
			return dict[key].ToString();
		}
		
		Debug.LogErrorFormat("ERROR - NO CONFIG FOUND FOR KEY {0}", key);
		
		return string.Empty;
	}
}
