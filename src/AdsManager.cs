/*
 * Runs the game's ads: MoPub interstitials, native and banner ads, Tapdaq cross-promotion and
 * "more apps", and Fyber rewarded video, and sends ad analytics and AppsFlyer events. Each ad kind
 * moves through load, callback, show and dismiss, with private flags for loading, available and
 * showing, and a public willShow…AfterLoading flag that defers a show until the load callback
 * arrives. Foreground loads open a shared loading dialog and schedule a 10-second Invoke timeout
 * that the load callbacks cancel. If loading fails, that dialog becomes a cancel prompt.
 * InitAndPreload starts a coroutine that calls Init and then preloads both native slots and an
 * interstitial. Most public members do nothing, or report false, until isAdsManagerInited is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public partial class AdsManager : MonoBehaviour
{
    [Inject]
    private AnalyticsManager mAnalyticsManager;

    [Inject]
    protected GameManager gameManager;

    public static String NoahPass_AppID = string.Empty;
    public static String NoahPass_SecretKey = String.Empty;
    public static String NoahPass_ActionID = String.Empty;

    /// <summary>
    /// Slot indexes passed to the native ad wrapper: 0 for the main menu and 1 for the pause menu.
    /// WaitForInit preloads both.
    /// </summary>
    public static int NATIVE_ADS_MAIN_MENU_INDEX = 0;
    public static int NATIVE_ADS_PAUSE_MENU_INDEX = 1;

    CaldeZaMoPubNativeAd mCaldeZaMoPubNativeAd;

    private string nextTrackingEventType = String.Empty;
    private string nextTrackingEventPoint = String.Empty;

    /// <summary>
    /// Gate for most calls. While it is false, loads and shows return early and the state
    /// properties report false. IsTapdaqInterstitialShowing is the one property that reports true
    /// instead.
    /// </summary>
    public bool isAdsManagerInited = false;
    /// <summary>
    /// Each willShow flag records that the matching ad should be shown as soon as its load callback
    /// reports success, so a load can be started early and displayed later.
    /// </summary>
    public bool willShowXPromotionAfterLoading = false;
    public bool willShowMoreGamesAfterLoading = false;
    public bool willShowInterstitialAfterLoading = false;
    public bool willShowFyberRewardVideoAfterLoading = false;

    private bool isInterstitialAvailable = false;
    private bool isInterstitialLoading = false;
    private bool isInterstitialShowing = false;

    public bool skipShowingAdOnResume = false;
    private bool isFyberRewardVideoAvailable = false;
    private bool isFyberRewardVideoLoading = false;
    private bool isFyberRewardVideoShowing = false;

    private bool isTapdaqXPromoLoading = false;
    private bool isTapdaqXPromoShowing = false;
    private bool isTapdaqXPromoLoaded = false;

    public bool isTapdaqXPromoShown = false;
    /// <summary>
    /// Counts down once per failed interstitial load. A retry is made while the value stays at zero
    /// or above after the decrement. For example, 2 gives two retries: the count goes 2→1 (retry),
    /// 1→0 (retry), 0→−1 (give up).
    /// </summary>
    public int interstitialReloadAttempts;
    public int fyberRVReloadAttempts;

    public GameManager GameManager
    {
        set { gameManager = value; }
        get { return gameManager; }
    }

    /// <summary>
    /// Selects the interstitial network. Only the Mopub branch of the load and show switches issues
    /// a request, so a request is made only while this is Mopub.
    /// </summary>
    IAdType m_InterstitialType = IAdType.Mopub;

    public Action<string> onActionBannerLoadedEvent;
    public Action<string> onActionInterstitialLoadedEvent;
    public Action<string> onActionInterstitialFailedEvent;
    public Action<string> onActionInterstitialDismissedEvent;

    public Action<string> onActionRewardedVideoFyberLoadedEvent;
    public Action<string> onActionRewardedVideoFyberFailedEvent;
    public Action<string> onActionRewardedVideoFyberReceivedRewardEvent;

    public Action<string> onActionCrossPromotionLoadedEvent;
    public Action<string> onActionCrossPromotionFailedEvent;

    public Action<string> onTapdaqCrossPromotionDismissed;

    /// <summary>
    /// One loading dialog is shared by the interstitial and the Fyber foreground loads. It is
    /// created lazily and reused while it is non-null. The timeouts act only while it exists.
    /// </summary>
    public DialogLoading dialogLoading;
    public DialogConfirmation dialogConfirm;

    private FyberPlugin.Ad fyberRewardVideoAd;

    private AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;

    public bool IsInterstitialLoading
    {
        get
        {
            if (isAdsManagerInited)
                return isInterstitialLoading;
            else
                return false;
        }
    }

    public bool IsInterstitialLoaded
    {
        get
        {
            if (isAdsManagerInited)
                return isInterstitialAvailable;
            else
                return false;
        }
    }

    public bool IsInterstitialShowing
    {
        get
        {
            if (isAdsManagerInited)
                return isInterstitialShowing;
            else
                return false;
        }
    }

    /// <summary>
    /// Depends only on the stored Fyber ad object, not on isFyberRewardVideoAvailable. The object
    /// is set when an ad becomes available and set back to null when it starts or is reported
    /// unavailable.
    /// </summary>
    public bool IsFyberRewardVideoLoaded
    {
        get
        {
            if (!isAdsManagerInited)
                return false;
            if (fyberRewardVideoAd == null)
                return false;
            return true;
        }
    }

    /// <summary>
    /// The seconds argument is not read; the delay is fixed at 0.1 s. Init must run before the
    /// preloads because LoadNativeAd and LoadInterstitialInBackground return early until the
    /// manager is initialised.
    /// </summary>
    public IEnumerator WaitForInit(float seconds)
    {
        yield return new WaitForSeconds(0.1f);
        Init();

        LoadNativeAd(NATIVE_ADS_MAIN_MENU_INDEX);
        LoadNativeAd(NATIVE_ADS_PAUSE_MENU_INDEX);

        LoadInterstitialInBackground();

        yield return 0;
    }

    public string NextTrackingEventType
    {
        get { return nextTrackingEventType; }
        set { nextTrackingEventType = value; }
    }

    public string NextTrackingEventPoint
    {
        get { return nextTrackingEventPoint; }
        set { nextTrackingEventPoint = value; }
    }

    #region Initialization

    public void InitAndPreload()
    {
        StartCoroutine(WaitForInit(0.1f));
    }

    /// <summary>
    /// Returns without touching willShowInterstitialAfterLoading when a load is already in flight.
    /// A background call can therefore neither cancel nor add a pending show for the current
    /// request.
    /// </summary>
    public void LoadInterstitialInBackground(bool showWhenDone = false)
    {
        PhoenixDebug.LogErrorFormat("#ADS - LOAD IN BACKGROUND - isAdManagerInited = {0} | isInterstitialLoading = {1} | willShow = {2}", isAdsManagerInited, isInterstitialLoading, showWhenDone);
        if (!isAdsManagerInited)
            return;
        if (isInterstitialLoading)
            return;

        // Marked as loading before the request is sent, so a second call made before a callback
        // arrives is rejected by the guard above.
        isInterstitialLoading = true;
        willShowInterstitialAfterLoading = showWhenDone;

        switch (m_InterstitialType)
        {
            case IAdType.Mopub:
                MoPub.requestInterstitialAd(GameConfigs.Interstitial_ID[0]);
                break;
            case IAdType.AppLovin:
                break;
        }
    }

    /// <summary>
    /// Unlike the background load, this opens the loading dialog and always schedules
    /// TimeoutInterstitialLoad. Repeated calls can schedule several timeouts, but CancelInvoke by
    /// name in the load callbacks removes all of them.
    /// </summary>
    public void LoadInterstitialInForeground(bool showWhenDone = false)
    {
        PhoenixDebug.LogErrorFormat("#ADS - LOAD IN FOREGROUND - isAdManagerInited = {0} | isInterstitialLoading = {1} | willShow = {2}", isAdsManagerInited, isInterstitialLoading, showWhenDone);
        if (!isAdsManagerInited)
            return;

        // The dialog is made non-dismissable, with its button hidden, while loading.
        // OnInterstitialFailed later re-enables the button as a cancel action.
        if (dialogLoading == null)
        {
            String message = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING");
            dialogLoading = gameManager.CreateLoadingDialog(String.Empty, message);

            if (dialogLoading != null)
            {
                dialogLoading.CanBeClosedByPhysicalBackBtn = false;
                dialogLoading.SetActiveButton(false);
            }
        }

        if (!isInterstitialLoading)
        {
            isInterstitialLoading = true;
            willShowInterstitialAfterLoading = showWhenDone;

            switch (m_InterstitialType)
            {
                case IAdType.Mopub:
                    MoPub.requestInterstitialAd(GameConfigs.Interstitial_ID[0]);
                    break;
                case IAdType.AppLovin:
                    break;
            }
        }
        else
        {
            // When a request is already in flight, none is sent. Forcing the show flag makes that
            // pending request display as soon as it loads.
            willShowInterstitialAfterLoading = true;
        }

        Invoke("TimeoutInterstitialLoad", 10f);
    }

    #endregion

    #region MoPub Interstitial Ads

    /// <summary>
    /// Success callback. It stops the foreground timeout, marks an ad available, logs analytics and
    /// shows the ad at once if a show was pending.
    /// </summary>
    private void OnInterstitialLoaded(string data = null)
    {
        CancelInvoke("TimeoutInterstitialLoad");

        PhoenixDebug.Log("#ADS - MOPUB - INTERSTITIAL LOADED - willShow = " + willShowInterstitialAfterLoading);
        isInterstitialLoading = false;
        // Must be set before ShowInterstitial below, because ShowInterstitial refuses to show
        // unless isInterstitialAvailable is true.
        isInterstitialAvailable = true;

        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.interstitial);
        this.mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.interstitial);

        if (willShowInterstitialAfterLoading)
        {
            ShowInterstitial();
            // Cleared after the show request, so a later load does not show by itself.
            willShowInterstitialAfterLoading = false;
        }

        if (onActionInterstitialLoadedEvent != null)
            onActionInterstitialLoadedEvent(data);
    }

    /// <summary>
    /// Failure callback, also reached from the timeout. It retries while attempts remain and
    /// otherwise turns the loading dialog into a cancel prompt.
    /// </summary>
    private void OnInterstitialFailed(string data = null)
    {
        CancelInvoke("TimeoutInterstitialLoad");

        PhoenixDebug.LogError("#ADS - ___OnInterstitialFailed - attempts = " + interstitialReloadAttempts);

        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.interstitial);

        // Cleared before the retry; otherwise the isInterstitialLoading guard in
        // LoadInterstitialInBackground would reject the retry.
        isInterstitialLoading = false;

        interstitialReloadAttempts--;

        if (interstitialReloadAttempts >= 0)
        {
            // The pending show flag is passed on, so a foreground request that fails once can
            // still show when the retry succeeds.
            LoadInterstitialInBackground(willShowInterstitialAfterLoading);
        }
        else
        {
            // Out of retries: the pending show is dropped, and the dialog's cancel button now runs
            // OnInterstitialDismissed to close it.
            willShowInterstitialAfterLoading = false;

            if (dialogLoading != null)
            {
                dialogLoading.txtTitle.text = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED");
                dialogLoading.txtButtonDone.text = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
                // The dialog may be reused, so the handler is removed before it is added and a
                // second exhausted failure on the same dialog does not add it twice.
                dialogLoading.loadingCancelAction -= OnInterstitialDismissed;
                dialogLoading.loadingCancelAction += OnInterstitialDismissed;
                dialogLoading.SetActiveButton(true);
            }

            if (onActionInterstitialFailedEvent != null)
                onActionInterstitialFailedEvent(data);
        }
    }

    /// <summary>
    /// Shows the loaded ad; the shown and dismissed callbacks set and clear the flags.
    /// </summary>
    public void ShowInterstitial()
    {
        PhoenixDebug.LogErrorFormat("#ADS - SHOW INTERSTITIAL - isAdManagerInited = {0} | isInterstitialAvailable = {1}", isAdsManagerInited, isInterstitialAvailable);
        if (!isAdsManagerInited || !isInterstitialAvailable)
            return;

        switch (m_InterstitialType)
        {
            case IAdType.Mopub:
                MoPub.showInterstitialAd(GameConfigs.Interstitial_ID[0]);
                break;
            case IAdType.AppLovin:
                break;
        }
    }

    /// <summary>
    /// Public because it also serves as the loading dialog's cancel handler after a failed load. In
    /// either case it clears the flags, preloads the next interstitial and restores music.
    /// </summary>
    public void OnInterstitialDismissed(string data = null)
    {
        isInterstitialShowing = false;
        isInterstitialAvailable = false;

        // Called right away, so the next interstitial loads in the background while the game
        // resumes.
        LoadInterstitialInBackground();

        if (gameManager.PlayGameScene)
            gameManager.PlayGameScene.SetMusicVolume(1f);

        // The dialog's pop action is cleared first, and then the loading dialog is closed. This
        // happens whether an ad was watched or the failure prompt was cancelled.
        if (dialogLoading != null)
        {
            dialogLoading.onClosePopDialogAction = null;
            dialogLoading.OnCloseClicked();
        }

        if (onActionInterstitialDismissedEvent != null)
            onActionInterstitialDismissedEvent(data);
    }

    /// <summary>
    /// Marks the ad as on screen and consumed, and mutes game music through SetMusicVolume(0f).
    /// OnInterstitialDismissed sets the volume back to 1f.
    /// </summary>
    private void OnInterstitialShown(string data = null)
    {
        PhoenixDebug.Log("#ADS - ___OnInterstitialShown called");
        isInterstitialShowing = true;
        isInterstitialAvailable = false;

        if (gameManager.PlayGameScene)
        {
            gameManager.PlayGameScene.SetMusicVolume(0f);
        }
    }

    /// <summary>
    /// A clicked ad counts as used, so ShowInterstitial refuses until a new load succeeds.
    /// </summary>
    private void OnInterstitialPressed(string data = null)
    {
        PhoenixDebug.Log("#ADS - INTERSTITIAL PRESSED");
        this.mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.interstitial);
        isInterstitialAvailable = false;
    }

    /// <summary>
    /// An expired ad cannot be shown, so availability is cleared and a new load is needed.
    /// </summary>
    private void OnInterstitialExpired(string data = null)
    {
        PhoenixDebug.Log("#ADS - INTERSTIAL EXPIRED");
        isInterstitialAvailable = false;
    }

    /// <summary>
    /// Scheduled 10 s after a foreground load and cancelled by either load callback. It acts only
    /// while a loading dialog exists.
    /// </summary>
    private void TimeoutInterstitialLoad()
    {
        if (dialogLoading != null)
        {
            // Setting attempts to 0 means the OnInterstitialFailed call below decrements it to −1,
            // so it gives up at once instead of retrying.
            interstitialReloadAttempts = 0;

            // Covers the case where the ad loaded but was not shown yet. Any other state at
            // timeout is treated as a failure.
            if (willShowInterstitialAfterLoading && isInterstitialAvailable)
            {
                PhoenixDebug.LogError("#ADS - MOPUB - AD TIMEOUT - SUCCESS");
                ShowInterstitial();
            }
            else
            {
                PhoenixDebug.LogError("#ADS - MOPUB - AD TIMEOUT - FAILED - WILLSHOW = FALSE");
                OnInterstitialFailed();
            }
        }
    }

    /// <summary>
    /// Clears the main menu's ad-confirmation state so the watch-ad confirmation flow starts fresh.
    /// It does nothing when no main menu scene is loaded.
    /// </summary>
    private void ResetInterstitialAdConfirmationFlags()
    {
        if (gameManager.MainMenuScene)
        {
            gameManager.MainMenuScene.hasNewGameWatchAdConfirmed = false;
            gameManager.MainMenuScene.hasAdWatchConfirmed = false;
            gameManager.MainMenuScene.hasAdWatchDialogShown = false;
        }
    }


    #endregion

    #region MoPub Native Ads

    /**
     * #COUNTER: NATIVE_ADS - INIT NATIVE AD - CALL BEFORE LOADING THE AD
     * 
     * 
     */
    public void InitNativeAd(String goName)
    {
        // Forwards to the native ad wrapper when one exists. Unlike load and show, this does not
        // check isAdsManagerInited.
        if (mCaldeZaMoPubNativeAd != null)
            mCaldeZaMoPubNativeAd.InitNativeAd(goName);
    }

    /**
     * #COUNTER: NATIVE_ADS - SET KEYWORD - CALL BEFORE LOADING THE AD
     * 
     * 
     */
    public void SetKeywordNativeAd(String kw = "")
    {
        if (mCaldeZaMoPubNativeAd != null)
            mCaldeZaMoPubNativeAd.SetKeywordNativeAd(kw);
    }

    /// <summary>
    /// Index selects the slot, such as NATIVE_ADS_MAIN_MENU_INDEX or NATIVE_ADS_PAUSE_MENU_INDEX.
    /// It is a no-op before init or without a wrapper.
    /// </summary>
    public void LoadNativeAd(int index)
    {
        if (isAdsManagerInited == false)
            return;

        if (mCaldeZaMoPubNativeAd != null)
            mCaldeZaMoPubNativeAd.LoadNativeAd(index);
    }

    /// <summary>
    /// Reports false before init or when no native wrapper exists; otherwise the wrapper answers.
    /// </summary>
    public bool IsNativeAdLoaded(int index)
    {
        if (isAdsManagerInited == false)
            return false;

        if (mCaldeZaMoPubNativeAd != null)
            return mCaldeZaMoPubNativeAd.IsNativeAdLoaded(index);

        return false;
    }

    public void ShowNativeAd(int index, bool isShow)
    {
        if (isAdsManagerInited == false)
            return;

        if (mCaldeZaMoPubNativeAd != null)
            mCaldeZaMoPubNativeAd.ShowNativeAds(index, isShow);
    }

    #endregion

    #region MoPub Banner Ads

    public void DestroyBanner()
    {
        if (isAdsManagerInited == false)
            return;

        // Only the first configured banner ID is destroyed.
        MoPub.destroyBanner(GameConfigs.Banner_ID[0]);
    }

    public void DestroyBanner(int index)
    {
        if (isAdsManagerInited == false)
            return;
    }

    #endregion

    #region Tapdaq Cross Promotion

    /// <summary>
    /// Before init this reports true rather than false, so callers that wait for the promotion to
    /// close treat it as still showing.
    /// </summary>
    public bool IsTapdaqInterstitialShowing
    {
        get
        {
            if (!isAdsManagerInited)
                return true;

            return isTapdaqXPromoShowing;
        }

        set { isTapdaqXPromoShowing = value; }
    }


    /***
     * 
     * #INTERSTISIAL EVENT CALLBACKS
     * 
     * 
     * */
    void OnTDAdAvailable(Tapdaq.TDAdEvent e)
    {
        // The ad type is compared as an exact string. Only an "INTERSTITIAL" event can trigger the
        // deferred cross-promotion show.
        if (e.adType.Equals("INTERSTITIAL"))
        {
            PhoenixDebug.LogFormat("TAPDAQ AD AVAILABLE = {0} | TAG = {1} | SHOW WHEN DONE = {2}", e.adType, e.tag, willShowXPromotionAfterLoading);
            // All three must hold: the current scene is the main menu, a show is pending, and the
            // menu reports it is ready. Otherwise the ad stays loaded for a later ShowXPromotion.
            if (gameManager.CurrenetScene is MainMenuScene && willShowXPromotionAfterLoading
                && gameManager.MainMenuScene.isReadyToShowXPromo)
            {
                // Cleared before showing, so a second availability event does not show the
                // promotion again.
                willShowXPromotionAfterLoading = false;
                PhoenixDebug.Log("TAPDAQ WILL SHOW XPROMO AFTER LOADING");
                ShowXPromotion();
            }
        }

        if (e.adType.Equals("MORE_APPS"))
        {
            PhoenixDebug.LogFormat("TAPDAQ AD AVAILABLE = {0} | TAG = {1} | SHOW WHEN DONE = {2}", e.adType, e.tag, willShowXPromotionAfterLoading);
        }

        // Raised for every available ad type, including "MORE_APPS", not only for the
        // cross-promotion interstitial.
        if (onActionCrossPromotionLoadedEvent != null)
            onActionCrossPromotionLoadedEvent(e.message);
    }

    void OnTDAdNotAvailable(Tapdaq.TDAdEvent e)
    {
        PhoenixDebug.Log("TAPDAQ AD NOT AVAILABLE: " + e.adType + " | " + e.tag + " | " + e.message);

        if (onActionCrossPromotionFailedEvent != null)
            onActionCrossPromotionFailedEvent(e.message);
    }

    /// <summary>
    /// Clears the showing flag for any closed Tapdaq ad type, and then notifies listeners with the
    /// event message.
    /// </summary>
    void OnTDAdClose(Tapdaq.TDAdEvent e)
    {
        if (e.adType.Equals("MORE_APPS"))
        {
            PhoenixDebug.Log("TAPDAQ MORE APPS CLOSED");
        }
        isTapdaqXPromoShowing = false;

        if (onTapdaqCrossPromotionDismissed != null)
            onTapdaqCrossPromotionDismissed(e.message);
    }

    /// <summary>
    /// The startup promotion is loaded with showWhenDone = true only if the account allows it, none
    /// has been shown this session, and the app-open count is above 1. For example, a count of 1
    /// skips it and a count of 2 loads it. "More apps" is loaded in every case.
    /// </summary>
    void OnTDConfigLoaded()
    {
        PhoenixDebug.Log("TAPDAQ CONFIG LOADED");

        if (AccountManager.Instance.ShowCrossPromotionOnStartUp)
        {
            PhoenixDebug.Log("TAPDAQ CALL XPROMO ON START MAINMENU | APPOPEN = " + this.mAnalyticsManager.CacheCountAppOpen);
            if (!isTapdaqXPromoShown && this.mAnalyticsManager.CacheCountAppOpen > 1)
                LoadXPromotion(true);
        }
        else
        {
            PhoenixDebug.Log("TAPDAQ SHOW ADS ON START UP = FALSE");
        }

        LoadMoreAppsWithPredefinedConfig();
    }

    public void LoadMoreAppsWithPredefinedConfig()
    {
        PhoenixDebug.Log("TAPDAQ LOADING MORE APPS WITH CONFIG");
        // Colours are 0–255 channel values divided by 255. For example, 33f / 255 gives about
        // 0.129 for each channel of the background.
        Tapdaq.TDMoreAppsConfig moreAppsConfig = new Tapdaq.TDMoreAppsConfig();

        // Set more apps configs
        moreAppsConfig.headerText = MyLocalizationManager.LoadKey("Tapdaq Header");
        moreAppsConfig.installedAppButtonText = "Play";

        moreAppsConfig.SetHeaderTextColor(Color.white);
        moreAppsConfig.SetHeaderColor(new Color(3f / 255, 3f / 255, 4f / 255));
        moreAppsConfig.SetHeaderCloseButtonColor(new Color(235f / 255, 73f / 255, 77f / 255));

        moreAppsConfig.SetBackgroundColor(new Color(33f / 255, 33f / 255, 33f / 255));

        moreAppsConfig.SetAppNameColor(Color.white);

        moreAppsConfig.SetAppButtonColor(new Color(59f / 255, 133f / 255, 37f / 255));
        moreAppsConfig.SetAppButtonTextColor(Color.white);

        moreAppsConfig.SetInstalledAppButtonColor(new Color(40f / 255, 90f / 255, 245f / 255));
        moreAppsConfig.SetInstalledAppButtonTextColor(Color.white);

        Tapdaq.AdManager.LoadMoreAppsWithConfig(moreAppsConfig);
    }

    /// <summary>
    /// Reports the SDK's readiness directly, with no isAdsManagerInited check, unlike ShowMoreApps.
    /// </summary>
    public bool IsMoreAppsReady()
    {
        if (Tapdaq.AdManager.IsMoreAppsReady())
            PhoenixDebug.Log("TAPDAQ MORE APPS READY");
        else
            PhoenixDebug.Log("TAPDAQ MORE APPS NOT READY");

        return Tapdaq.AdManager.IsMoreAppsReady();
    }

    public void ShowMoreApps()
    {
        if (!isAdsManagerInited)
            return;

        PhoenixDebug.Log("TAPDAQ SHOW MORE APPS");
        Tapdaq.AdManager.ShowMoreApps();
    }

    public void LoadCrossPromotion()
    {
        if (!isAdsManagerInited)
            return;

        PhoenixDebug.Log("TAPDAQ LOADING INTERSTITIAL");
        Tapdaq.AdManager.LoadInterstitial("main_menu");
    }

    /// <summary>
    /// The show schedule is updated before the loading guard. A call made while a load is in flight
    /// still changes whether that load shows when OnTDAdAvailable fires.
    /// </summary>
    public void LoadXPromotion(bool showWhenDone = false, string tag = "main_menu")
    {
        ScheduleXPromotionToShowAfterLoading(showWhenDone);

        PhoenixDebug.Log("TAPDAQ LOADING [" + tag + "] | SHOW WHEN DONE = " + showWhenDone);
        if (isTapdaqXPromoLoading)
            return;

        Tapdaq.AdManager.LoadInterstitial(tag);

        // Only set to true here. While it stays true, later calls just update the schedule and
        // send no new request.
        isTapdaqXPromoLoading = true;
    }

    /// <summary>
    /// Before init this returns false without querying Tapdaq, so ShowXPromotion also does nothing
    /// until init.
    /// </summary>
    public bool IsXPromotionReady(string tag = "main_menu")
    {
        if (!isAdsManagerInited)
        {
            PhoenixDebug.Log("TAPDAQ ADS NOT INITIALISED - NOT READY");
            return false;
        }

        if (Tapdaq.AdManager.IsInterstitialReady(tag))
        {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] READY");
            return true;
        }
        else
        {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] NOT READY");
            return false;
        }
    }

    public void ScheduleXPromotionToShowAfterLoading(bool enabled)
    {
        willShowXPromotionAfterLoading = enabled;
    }

    /// <summary>
    /// OnTDAdClose clears the showing flag. The shown flag keeps the startup promotion to once.
    /// </summary>
    public void ShowXPromotion(string tag = "main_menu")
    {
        if (!IsXPromotionReady(tag))
            return;

        isTapdaqXPromoShowing = true;
        isTapdaqXPromoShown = true;
        Tapdaq.AdManager.ShowInterstitial(tag);
    }

    #endregion

    #region Fyber Reward Video

    /// <summary>
    /// Opens the shared loading dialog, requests a video if none is loading, forces a show on
    /// arrival, and schedules a 10-second timeout.
    /// </summary>
    public void LoadFyberRewardVideoInForeground()
    {
        /**
         * #COUNTER: REWARD VIDEO - LOAD IN FOREGROUND
         * 
         * 
         */
        
        PhoenixDebug.LogError("#ADS - FYBER - AD LOAD IN FOREGROUND");

        if (!isAdsManagerInited)
            return;

        if (dialogLoading == null)
        {
            String message = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING");
            dialogLoading = gameManager.CreateLoadingDialog(String.Empty, message);

            if (dialogLoading != null)
            {
                dialogLoading.CanBeClosedByPhysicalBackBtn = false;
                dialogLoading.SetActiveButton(false);
            }
        }

        // The request is made without notifying the user on completion. The result comes back
        // through the OnFyber… callbacks.
        if (!isFyberRewardVideoLoading)
            FyberPlugin.RewardedVideoRequester.Create().NotifyUserOnCompletion(false).Request();

        willShowFyberRewardVideoAfterLoading = true;

        Invoke("TimeoutFyberRewardVideoLoad", 10f);
    }

    /// <summary>
    /// isShow replaces any pending show flag, so a background call with false cancels a show
    /// requested earlier.
    /// </summary>
    public void LoadFyberRewardVideoInBackground(bool isShow)
    {
        /**
         * #COUNTER: REWARD VIDEO - LOAD IN BACKGROUND
         * 
         * 
         */
        
        if (!isAdsManagerInited)
            return;

        if (!isFyberRewardVideoLoading)
            FyberPlugin.RewardedVideoRequester.Create().NotifyUserOnCompletion(false).Request();
        willShowFyberRewardVideoAfterLoading = isShow;
    }

    /// <summary>
    /// OnFyberAdStarted drops the ad object and OnFyberAdFinished clears the showing flag.
    /// </summary>
    public void ShowFyberRewardVideo()
    {
        PhoenixDebug.Log("#ADS - FYBER - SHOW REWARD VIDEO");
        if (!IsFyberRewardVideoLoaded)
            return;

        // Set before Start, so IsShowingFyberRewardVideo reports true for the whole playback.
        // OnFyberAdFinished and the failure-cancel handler clear it.
        isFyberRewardVideoShowing = true;
        fyberRewardVideoAd.Start();
    }

    private void OnFyberNativeExceptionReceivedFromSDK(string message)
    {
        /**
         * #COUNTER: REWARD VIDEO - NATIVE EXCEPTION
         * 
         * 
         */
        
        PhoenixDebug.LogError("#ADS OnNativeExceptionReceivedFromSDK \nError: " + message);
    }

    /// <summary>
    /// Reports false before init, regardless of the stored flag.
    /// </summary>
    public bool IsShowingFyberRewardVideo
    {
        get
        {
            if (!isAdsManagerInited)
                return false;

            return isFyberRewardVideoShowing;
        }
    }

    #region Fyber Callbacks

    /// <summary>
    /// The timeout is cancelled for any format, but only rewarded video is stored. Other formats
    /// are otherwise ignored.
    /// </summary>
    void OnFyberAdAvailable(FyberPlugin.Ad ad)
    {
        CancelInvoke("TimeoutFyberRewardVideoLoad");

        PhoenixDebug.Log("#ADS - FYBER - AD AVAILABLE");

        switch (ad.AdFormat)
        {
            case FyberPlugin.AdFormat.REWARDED_VIDEO:
                // The ad object must be stored before ShowFyberRewardVideo, whose
                // IsFyberRewardVideoLoaded check requires it to be non-null.
                fyberRewardVideoAd = ad;
                isFyberRewardVideoAvailable = true;

                if (willShowFyberRewardVideoAfterLoading)
                    ShowFyberRewardVideo();

                if (onActionRewardedVideoFyberLoadedEvent != null)
                    onActionRewardedVideoFyberLoadedEvent("REWARDED_VIDEO");
                break;
        }
    }

    void OnFyberAdNotAvailable(FyberPlugin.AdFormat adFormat)
    {
        CancelInvoke("TimeoutFyberRewardVideoLoad");

        PhoenixDebug.Log("#ADS - FYBER - AD NOT AVAILABLE");

        switch (adFormat)
        {
            case FyberPlugin.AdFormat.REWARDED_VIDEO:
                // Clears both the object and the availability flag, so neither show path nor the
                // timeout can start a video.
                fyberRewardVideoAd = null;
                isFyberRewardVideoAvailable = false;

                if (dialogLoading != null)
                {
                    DisplayFyberRVLoadFailedDialog();
                }

                // Sends an "ad_failed" AppsFlyer view event with content type "save_game" and an
                // empty ad ID.
                sendAppsFlyerAdViewEvent("ad_failed", "save_game", string.Empty);

                if (onActionRewardedVideoFyberFailedEvent != null)
                    onActionRewardedVideoFyberFailedEvent("REWARDED_VIDEO");
                break;
        }
    }

    /// <summary>
    /// A request error reaches listeners as the error description, while the not-available path
    /// passes "REWARDED_VIDEO".
    /// </summary>
    void OnFyberRequestFailed(FyberPlugin.RequestError error)
    {
        CancelInvoke("TimeoutFyberRewardVideoLoad");

        PhoenixDebug.LogError("#ADS - FYBER - REQUEST FAILED");

        if (dialogLoading != null)
        {
            DisplayFyberRVLoadFailedDialog();
        }

        if (onActionRewardedVideoFyberFailedEvent != null)
            onActionRewardedVideoFyberFailedEvent(error.Description);
    }

    /// <summary>
    /// The ad is dropped as soon as playback starts, so the same ad object cannot be started twice.
    /// </summary>
    void OnFyberAdStarted(FyberPlugin.Ad ad)
    {
        PhoenixDebug.Log("#ADS - FYBER - AD STARTED");

        switch (ad.AdFormat)
        {
            case FyberPlugin.AdFormat.REWARDED_VIDEO:
                fyberRewardVideoAd = null;
                isFyberRewardVideoAvailable = false;
                break;
        }
    }

    /// <summary>
    /// Runs as the failure dialog's cancel handler. It raises the received-reward event, so the
    /// reward action runs even though no video played.
    /// </summary>
    void OnFyberAdCloseAfterLoadingFailed(string data)
    {
        CancelInvoke("TimeoutFyberRewardVideoLoad");

        PhoenixDebug.Log("#ADS - FYBER - AD FAILED - SAVING");

        if (onActionRewardedVideoFyberReceivedRewardEvent != null)
            onActionRewardedVideoFyberReceivedRewardEvent("REWARDED_VIDEO");

        isFyberRewardVideoShowing = false;
    }

    /// <summary>
    /// Only rewarded video is handled. The dialog closes on both "CLOSE_FINISHED" and
    /// "CLOSE_ABORTED", but the reward event fires only for "CLOSE_FINISHED".
    /// </summary>
    void OnFyberAdFinished(FyberPlugin.AdResult result)
    {
        CancelInvoke("TimeoutFyberRewardVideoLoad");
        PhoenixDebug.LogErrorFormat("#ADS - FYBER - AD FINISHED | result.Message: {0} | result.Status: {1} | result.Status: {2}", String.Empty, result.Message, result.Status, result.AdFormat);

        switch (result.AdFormat)
        {
            case FyberPlugin.AdFormat.REWARDED_VIDEO:

                if (result.Message.Equals("CLOSE_FINISHED"))
                {
                    PhoenixDebug.Log("#ADS - FYBER - RECIEVE REWARD");
                    if (dialogLoading != null)
                        dialogLoading.OnCloseClicked();

                    if (onActionRewardedVideoFyberReceivedRewardEvent != null)
                        onActionRewardedVideoFyberReceivedRewardEvent("REWARDED_VIDEO");
                }
                else if (result.Message.Equals("CLOSE_ABORTED"))
                {
                    if (dialogLoading != null)
                        dialogLoading.OnCloseClicked();
                }

                // Cleared for every rewarded-video result, including messages that are neither
                // finished nor aborted.
                isFyberRewardVideoShowing = false;
                break;
            case FyberPlugin.AdFormat.INTERSTITIAL:
                break;
        }
    }

    #endregion

    /// <summary>
    /// Scheduled by the foreground load and acts only while a loading dialog exists. It checks the
    /// availability flag, while ShowFyberRewardVideo itself checks the stored ad object.
    /// </summary>
    void TimeoutFyberRewardVideoLoad()
    {
        if (dialogLoading != null)
        {
            if (isFyberRewardVideoAvailable)
            {
                ShowFyberRewardVideo();
            }
            else
            {
                DisplayFyberRVLoadFailedDialog();
            }
        }
    }

    /// <summary>
    /// The caller must ensure dialogLoading is not null. The handler is removed before it is added,
    /// so repeated failures on one dialog leave one handler.
    /// </summary>
    void DisplayFyberRVLoadFailedDialog()
    {
        String message = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED");
        String buttonText = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");

        dialogLoading.txtTitle.text = message;
        dialogLoading.txtButtonDone.text = buttonText;
        dialogLoading.SetActiveButton(true);
        dialogLoading.loadingCancelAction -= OnFyberAdCloseAfterLoadingFailed;
        dialogLoading.loadingCancelAction += OnFyberAdCloseAfterLoadingFailed;
    }

    #endregion

    #region Private Callbacks

    /// <summary>
    /// The message is not used, and a height of 0 is passed on.
    /// </summary>
    public void onAdBannerLoadedEvent(string msg)
    {
        onAdLoadedEvent(0);
    }

    /// <summary>
    /// Logs one banner completion, request and impression per load, then notifies listeners with a
    /// fixed "onAdLoadedEvent" string. The height argument is not read.
    /// </summary>
    private void onAdLoadedEvent(float height)
    {
        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.banner);
        this.mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.banner);

        if (onActionBannerLoadedEvent != null)
            onActionBannerLoadedEvent("onAdLoadedEvent");
    }

    private void onAdFailedEvent(string errorMsg)
    {
        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.banner);
    }

    private void onAdClickedEvent(string adUnitId)
    {
        this.mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.banner);
    }

    private void onAdExpandedEvent(string adUnitId)
    {
    }

    private void onAdCollapsedEvent(string adUnitId)
    {
    }

    #endregion

    #region App Flyers Callbacks

    /// <summary>
    /// The three keys are fixed and distinct, so Add cannot hit a duplicate key. An omitted ad ID
    /// is sent as an empty string.
    /// </summary>
    public void sendAppsFlyerAdViewEvent(string view_complete, string content_type, string ad_id = "")
    {
        var eventValue = new Dictionary<string, string>();
        eventValue.Add("view_complete", view_complete);
        eventValue.Add("content_type", content_type);
        eventValue.Add("ad_id", ad_id);
        AppsFlyer.trackRichEvent("ad_view", eventValue);
    }


    public void SendRewindEvent(string rewindStatus)
    {
        var eventValue = new Dictionary<string, string>();
        eventValue.Add("rewind_status", rewindStatus);
        AppsFlyer.trackRichEvent("rewind", eventValue);
    }

    #endregion

    #region App Lovin Callbacks

    /// <summary>
    /// The first three events are matched by substring and checked in order, so a string containing
    /// "DISPLAYEDINTER" always counts as shown. "LOADINTERFAILED" must match exactly.
    /// </summary>
    void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("DISPLAYEDINTER"))
        {
            OnInterstitialShown();
        }
        else if (ev.Contains("HIDDENINTER"))
        {
            OnInterstitialDismissed();
        }
        else if (ev.Contains("LOADEDINTER"))
        {
            OnInterstitialLoaded();
        }
        else if (ev.Equals("LOADINTERFAILED"))
        {
            OnInterstitialFailed();
        }
    }

    #endregion

    #region Native Ads Plugin Callbacks

    /// <summary>
    /// Raises skipShowingAdOnResume. Nothing in this class resets it to false.
    /// </summary>
    public void OnNativeAdClicked()
    {
        PhoenixDebug.Log("PHX - NATIVE AD CALLED FROM PLUGIN");
        skipShowingAdOnResume = true;
    }

    /// <summary>
    /// Sets the same skip flag as a native ad click.
    /// </summary>
    public void OnNativeAdPrivacyPolicyClicked()
    {
        PhoenixDebug.Log("PHX - NATIVE AD PRIVACY POLICY CALLED FROM PLUGIN");
        skipShowingAdOnResume = true;
    }

    #endregion
}
