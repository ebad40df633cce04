/*
 * Forwards ad requests from Unity to an Android Java plugin through JNI. The m_UseNativeAd flag
 * picks either a native-ad plugin class or a banner plugin class. Most methods follow one pattern:
 * fetch Unity's current activity, look up the plugin class, and post a static call to it with
 * runOnUiThread. InitNativeAd hands the plugin an ad unit ID list and a GameObject name. The other
 * methods then refer to ads by an integer index, and IsNativeAdLoaded is the one call that waits
 * for a result.
 */
using UnityEngine;

public class CaldeZaMoPubNativeAd : MonoBehaviour {
	/// <summary>
	/// Chooses the plugin class for every method: true means the native-ad class and
	/// GameConfigs.Native_Ad_ID, false means the banner class and GameConfigs.Banner_ID. It is only
	/// assigned here.
	/// </summary>
	private bool m_UseNativeAd = true;

    public void InitNativeAd(string goName)
    {
        if (m_UseNativeAd)
        {
            // The whole ID array goes to Java in one call, and Unity's JNI bridge passes the C#
            // string[] as a Java String array.
            string[] adUnitIds = GameConfigs.Native_Ad_ID;
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd");

            // Android views may only be changed on the UI thread, and Unity scripts run on a
            // different thread. The plugin call is therefore queued on the activity's UI thread,
            // and it can run after this method has returned.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The lambda captures goName and the ID array, so the Java side gets the values
                // that were current when this method ran.
                jc.CallStatic("InitNativeAd", goName, adUnitIds);
            }));
        }
        else
        {
            string[] adUnitIds = GameConfigs.Banner_ID;
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            // The banner class is called by the same Java method names as the native class, so
            // both plugins must expose InitNativeAd, LoadNativeAd, ShowAds and IsAdsLoaded.
            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubbannerad.CaldeZaMopubBannerAd");

            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                jc.CallStatic("InitNativeAd", goName, adUnitIds);
            }));
        }
    }

	/// <summary>
	/// Only the native-ad plugin receives a keyword, so with the flag false this call sends
	/// nothing. If the argument is left out, an empty string is sent.
	/// </summary>
	public void SetKeywordNativeAd(string kw = ""){
		if(m_UseNativeAd){
			AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");

			AndroidJavaClass jc = new AndroidJavaClass ("net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd");

			activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
				jc.CallStatic ("SetKeywordNativeAd", kw);
			}));
		}
	}

    public void LoadNativeAd(int index)
    {
        if (m_UseNativeAd)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd");

            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                jc.CallStatic("LoadNativeAd", index);
            }));
        }
        else
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubbannerad.CaldeZaMopubBannerAd");

            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                jc.CallStatic("LoadNativeAd", index);
            }));
        }
    }

    public void ShowNativeAds(int index, bool isShow)
    {
        if (m_UseNativeAd)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd");

            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The Java method takes (isShow, index), the reverse of this method's parameter
                // order.
                jc.CallStatic("ShowAds", isShow, index);
            }));
        }
        else
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubbannerad.CaldeZaMopubBannerAd");

            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                jc.CallStatic("ShowAds", isShow, index);
            }));
        }
    }

    /// <summary>
    /// This method calls Java directly on the calling thread, without runOnUiThread, because it has
    /// to return the boolean answer at once.
    /// </summary>
    public bool IsNativeAdLoaded(int index)
    {
        if (m_UseNativeAd)
        {
            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd");
            return jc.CallStatic<bool>("IsAdsLoaded", index);
        }
        else
        {
            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubbannerad.CaldeZaMopubBannerAd");
            bool isLoaded = jc.CallStatic<bool>("IsAdsLoaded", index);
            PhoenixDebug.Log("#ADS - IS BANNER LOADED: " + isLoaded);
            return isLoaded;
        }
    }

    /// <summary>
    /// No index is passed, so the plugin is addressed as a whole; in banner mode nothing is sent.
    /// </summary>
    public void DestroyNativeAd()
    {
        if (m_UseNativeAd)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass jc = new AndroidJavaClass("net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd");

            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                jc.CallStatic("DestroyNativeAd");
            }));
        }
    }

    public void DestroyBanner(int index)
    {
        if (m_UseNativeAd)
        {
            // Native Ad doesn't need to hide
        }
    }
}
