using UnityEngine;

public partial class AdsManager
{
    /// <summary>
    /// Called once from WaitForInit. Connects the SDK callbacks to the handlers in AdsManager.cs,
    /// starts the SDKs with the ids from GameConfigs and attaches the native ad helper. The inited
    /// flag is set last, so the loads WaitForInit makes right after this are the first to go out.
    /// </summary>
    private void Init()
    {
        if (isAdsManagerInited)
            return;

        PhoenixDebug.Log("#ADS - INIT");

        // MoPub interstitial
        MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
        MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed;
        MoPubManager.onInterstitialShownEvent += OnInterstitialShown;
        MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed;
        MoPubManager.onInterstitialClickedEvent += OnInterstitialPressed;
        MoPubManager.onInterstitialExpiredEvent += OnInterstitialExpired;

        // MoPub banner
        MoPubManager.onAdLoadedEvent += onAdLoadedEvent;
        MoPubManager.onAdFailedEvent += onAdFailedEvent;
        MoPubManager.onAdClickedEvent += onAdClickedEvent;
        MoPubManager.onAdExpandedEvent += onAdExpandedEvent;
        MoPubManager.onAdCollapsedEvent += onAdCollapsedEvent;

        // Tapdaq cross promotion and More Apps
        Tapdaq.TDCallbacks.TapdaqConfigLoaded += OnTDConfigLoaded;
        Tapdaq.TDCallbacks.AdAvailable += OnTDAdAvailable;
        Tapdaq.TDCallbacks.AdNotAvailable += OnTDAdNotAvailable;
        Tapdaq.TDCallbacks.AdClosed += OnTDAdClose;

        // Fyber rewarded video
        FyberPlugin.FyberCallback.NativeError += OnFyberNativeExceptionReceivedFromSDK;
        FyberPlugin.FyberCallback.AdAvailable += OnFyberAdAvailable;
        FyberPlugin.FyberCallback.AdNotAvailable += OnFyberAdNotAvailable;
        FyberPlugin.FyberCallback.RequestFail += OnFyberRequestFailed;
        FyberPlugin.FyberCallback.AdStarted += OnFyberAdStarted;
        FyberPlugin.FyberCallback.AdFinished += OnFyberAdFinished;

        MoPub.loadInterstitialPluginsForAdUnits(GameConfigs.Interstitial_ID);
        Tapdaq.AdManager.Init();
        FyberPlugin.Fyber.With(GameConfigs.Fyber_App_ID).WithSecurityToken(GameConfigs.Fyber_Security_Token).Start();

        // AppsFlyer sends its callbacks to this receiver; the events themselves need no set-up.
        appsFlyerTrackerCallbacks = gameObject.AddComponent<AppsFlyerTrackerCallbacks>();

        // The native ad plugin sends its clicks and loads back as messages to this object's name
        // (OnNativeAdClicked, OnNativeAdPrivacyPolicyClicked, onAdBannerLoadedEvent).
        mCaldeZaMoPubNativeAd = gameObject.AddComponent<CaldeZaMoPubNativeAd>();
        InitNativeAd(gameObject.name);

        this.mAnalyticsManager.AdInitialize();

        isAdsManagerInited = true;
    }
}
