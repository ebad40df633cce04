/*
 * Records gameplay, ad and purchase analytics. Firebase events are queued, while AppsFlyer events
 * are sent at once. Events pass through _AddIntoFirebase into mListEvent, which
 * _FlushFirebaseEvents empties in three cases: when five events are queued, when the flush timer
 * checked in Update passes, or when the app pauses. Sessions are tracked by three time targets
 * that Update steps through in turn: a ten-second minimum, an end target that activity pushes
 * back, and a one-second gap before the next session starts. Session start, end, pause time, save
 * count and ID are kept in PlayerPrefs, so Start can resume a stored session or close one that
 * timed out while the app was away.
 */
using System;
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using Zenject;
using OnePF;

/// <summary>
/// Unity drives this component through Awake, Start, Update, OnApplicationPause and OnDestroy, and
/// these calls run the session and flush logic below.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    #region pub
    /// <summary>
    /// One queued Firebase event: the enum value whose lowercased name becomes the event name, plus
    /// its parameters.
    /// </summary>
    public struct Event
    {
        public EEvent Type;
        public Dictionary<string, string> Data;
    }

    #region id
    /// <summary>
    /// Sent as event names, lowercased on the way out; only some of them are raised by this class.
    /// </summary>
    public enum EEvent
    {
        first_open,
        in_app_purchase,
        user_engagement,
        session_start, //Session
        app_update,
        app_remove,
        os_update,
        app_clear_data,
        app_exception,
        notification_foreground,
        notification_receive,
        notification_open,
        dynamic_link_firt_open,
        dynamic_link_app_open,
        dynamic_link_app_update,
        app_reopen,
        game_update,
        session_length,
        session_with_connectivity,
        session_without_connectivity,
        age_gate,
        emu_boot,
        leaderboard,
        ad_init,
        ad_complete,
        pause_start,
        pause_duration,
        saves_used,
        ad_request,
        ad_impression,
        ad_banner_clicked,
        ad_interstitial_clicked,
        ad_native_clicked,
        iap_no_ads
    }

    /// <summary>
    /// Parameter keys, used by their enum names inside event data dictionaries.
    /// </summary>
    public enum EParam
    {
        ses_id,
        timestamp,
        age,
        sec_since_startup,
        num_sec,
        type,
        with_connectivity,
        app_version,
        num_save
    }

    /// <summary>
    /// User property keys; UpdateUserProperties sets soft_ver, fcm_token, user_id and sex by their
    /// enum names.
    /// </summary>
    public enum EProperty
    {
        App_Version,
        Device_Model,
        Gender,
        Age,
        Interests,
        New,
        Established,
        OS_Version,
        user_id,
        fcm_token,
        soft_ver,
        sex
    }

    /// <summary>
    /// AdClicked maps each kind to its own click event, while request and impression events carry
    /// the kind as the type parameter.
    /// </summary>
    public enum EAdType
    {
        banner,
        interstitial,
        native
    }
    #endregion id

    #endregion pub
    #region Variables
    /// <summary>
    /// A queue that reaches this many events is flushed at once.
    /// </summary>
    private const int EVENT_FLUSH_NUMBER = 5;
    /// <summary>
    /// Milliseconds after the latest queued event before Update flushes a shorter queue.
    /// </summary>
    private const long EVENT_FLUSH_TIME = 10000;

    /// <summary>
    /// Sessions shorter than this (10 s) are not reported unless the end is forced; SessionEnd
    /// divides by 1000, so these times are in milliseconds.
    /// </summary>
    private const long SESSION_MIN_DURATION = 10000;
    private const long SESSION_TIMEOUT_DURATION = 1800000;

    /// <summary>
    /// In-memory once-only guards for AdInitialize, AdComplete and EmulationBoot; unlike the
    /// PlayerPrefs values, they start false again whenever the component is created anew.
    /// </summary>
    private bool mIsAdInit;
    private bool mIsAdInitCompleted;
    private bool mIsEmulationBooted;

    private bool mIsActivity;
    /// <summary>
    /// Firebase events waiting for _FlushFirebaseEvents; every flush clears this list.
    /// </summary>
    private List<Event> mListEvent = new List<Event>();

    #region time

    /// <summary>
    /// Set by PauseMenuOpen; -1 means no pause menu is open, so PauseMenuClose can ignore a close
    /// with no matching open.
    /// </summary>
    private long mPauseMenuOpenTime = -1;

    /// <summary>
    /// -1 means no flush is pending; otherwise Update flushes once the current time passes this
    /// value.
    /// </summary>
    private long mFlushTargetTime = -1;

    /// <summary>
    /// While positive, the session is in its first ten seconds and Update checks nothing else about
    /// it.
    /// </summary>
    private long mSessionTargetMinTime = -1;

    /// <summary>
    /// Time at which Update ends the session; activity pushes it back, and it is -1 between
    /// sessions.
    /// </summary>
    private long mSessionTargetEndTime = -1;

    /// <summary>
    /// Set one second after a reported session end; Update starts a new session once it passes.
    /// </summary>
    private long mSessionTargetNewTime = -1;

    private long mTimeEnterApp = -1; // in unixTime

    #endregion time

    /// <summary>
    /// App version stored by the last AppReOpen; it stays empty until the second launch stores it.
    /// </summary>
    public string CacheLastVersion
    {
        get
        {
            return PlayerPrefs.GetString("LastVersion", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("LastVersion", value);
        }
    }

    /// <summary>
    /// Count of app opens; it is 0 only before the first AppReOpen, and it forms part of each
    /// session ID.
    /// </summary>
    public int CacheCountAppOpen
    {
        get
        {
            return PlayerPrefs.GetInt("AppOpen", 0);
        }
        set
        {
            PlayerPrefs.SetInt("AppOpen", value);
        }
    }

    /// <summary>
    /// ID of the current session, added as ses_id to session-scoped events.
    /// </summary>
    public string CurrentSessionID
    {
        get
        {
            return PlayerPrefs.GetString("SessionID", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("SessionID", value.ToString());
        }
    }

    /// <summary>
    /// Times are stored as strings because PlayerPrefs has no long setter; the default, 0, means no
    /// session is stored.
    /// </summary>
    public long CacheSessionStartTime
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("SessionStart", "0"));
        }
        set
        {
            PlayerPrefs.SetString("SessionStart", value.ToString());
        }
    }

    /// <summary>
    /// Copy of the end target, so a later launch can tell whether the stored session has timed out.
    /// </summary>
    public long CacheSessionEndTime
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("SessionEnd", "0"));
        }
        set
        {
            PlayerPrefs.SetString("SessionEnd", value.ToString());
        }
    }

    /// <summary>
    /// Set when the app is paused during a stored session; Start uses it as the end time of a
    /// session that expired while the app was away.
    /// </summary>
    public long CacheSessionPauseTime
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("SessionPause", "0"));
        }
        set
        {
            PlayerPrefs.SetString("SessionPause", value.ToString());
        }
    }

    /// <summary>
    /// Number of saves counted by CountSave in the current session; it is reset both when a session
    /// starts and when one ends.
    /// </summary>
    public int CacheSessionCountSave
    {
        get
        {
            return PlayerPrefs.GetInt("SessionSave", 0);
        }
        set
        {
            PlayerPrefs.SetInt("SessionSave", value);
        }
    }

    #region Session
    /// <summary>
    /// Counter starting at 1, raised by one each time this component is destroyed.
    /// </summary>
    public static int Session
    {
        get { return PlayerPrefs.GetInt("FistSession", 1); }
        set { PlayerPrefs.SetInt("FistSession", value); }
    }
    #endregion Session

    #endregion Variables

    #region Unity Methods

    void Awake()
    {
        // Awake runs before Start, so Firebase is set up before any of Start's session code sends
        // events.
        FirebaseAnalytics.Init();
    }

    void Start()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] Start() ses_start=" + CacheSessionStartTime + " - ses_pause=" + CacheSessionPauseTime + " - ses_end=" + CacheSessionEndTime, string.Empty);

        // A stored session whose end target passed while the app was closed is ended at the last
        // pause time. The end is forced, so it is reported whatever its length, and then a fresh
        // session starts now. Example: start 1000, pause 900000, end 1801000 and a current time of
        // 5000000 give a session_length of 899 s.
        if (CacheSessionStartTime > 0 && CacheSessionPauseTime > 0 && CacheSessionEndTime > 0 && MyTime.CurrentUnixTime > CacheSessionEndTime)
        {
            SessionEnd(CacheSessionPauseTime);
            SessionStart(0);
        }
        else
        {
            // Otherwise the stored start is reused; a stored 0 makes SessionStart use the current
            // time instead.
            SessionStart(CacheSessionStartTime);
        }

        // Runs after SessionStart, so the session ID uses the open count from before this launch
        // raises it.
        AppReOpen();

        mTimeEnterApp = MyTime.CurrentUnixTime;
        PhoenixDebug.Log("start", string.Empty);

        // Wall-clock start read only by MarkSessionAsEnded, separate from the session tracked in
        // PlayerPrefs.
        sessionStartTime = DateTime.UtcNow;
    }

    void Update()
    {
        long currentTime = MyTime.CurrentUnixTime;

        // The else-if chain runs one session phase per frame: first the minimum-length guard, then
        // the timeout phase, then the wait for the next session.
        if (mSessionTargetMinTime > 0)
        {
            if (currentTime > mSessionTargetMinTime)
            {
                mSessionTargetMinTime = -1;
            }
        }
        else if (mSessionTargetEndTime > 0)
        {
            // Only in the timeout phase does a primary mouse button press count as activity and
            // push the end back.
            if (Input.GetMouseButtonDown(0))
            {
                OnPlayerAction();
            }

            if (currentTime > mSessionTargetEndTime)
            {
                // Unforced end; if the session is too short to report, its targets stay as they
                // are and this check repeats on later frames.
                SessionEnd();
            }
        }
        else if (mSessionTargetNewTime > 0)
        {
            if (currentTime > mSessionTargetNewTime)
            {
                // Starts the next session at the current time, one second after the last reported
                // end.
                SessionStart();
            }
        }

        // Runs whatever the session phase; it fires once the quiet period after the last queued
        // event has passed.
        if (mFlushTargetTime > 0 && currentTime > mFlushTargetTime)
        {
            _FlushFirebaseEvents();
        }
    }

    void OnApplicationPause(bool isPause)
    {
        // Resuming does nothing here; only going to the background records the pause time and
        // flushes.
        if (!isPause)
        {
            return;
        }

        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] OnApplicationPause()", string.Empty);
        if (CacheSessionStartTime > 0)
        {
            // Recorded only while a session is stored, so that Start can later close that session
            // at this time.
            CacheSessionPauseTime = MyTime.CurrentUnixTime;
        }
        // Sends whatever is queued without waiting for the flush timer.
        _FlushFirebaseEvents();


    }

    void OnApplicationQuit()
    {

    }

    void OnDestroy()
    {
        Session++;
    }
    #endregion Unity Methods

    #region pub 
    /// <summary>
    /// Sets soft_ver and fcm_token on every call; user_id and sex are set only when given, so a
    /// null argument leaves that property untouched by this call.
    /// </summary>
    public void UpdateUserProperties(string userID = null, string sex = null)
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] UpdateUserProperties() - userID=" + userID + " - sex=" + sex, string.Empty);

        FirebaseAnalytics.SetProperty(EProperty.soft_ver.ToString(), _GetBuildVersion());
        FirebaseAnalytics.SetProperty(EProperty.fcm_token.ToString(), FirebaseNotifications.GetToken());

        if (userID != null)
        {
            FirebaseAnalytics.SetProperty(EProperty.user_id.ToString(), userID);
        }
        if (sex != null)
        {
            FirebaseAnalytics.SetProperty(EProperty.sex.ToString(), sex);
        }
    }

    public void AppReOpen()
    {
        // Ignore first time
        if (CacheCountAppOpen == 0)
        {
            CacheCountAppOpen++;
            return;
        }

        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AppReOpen() - CacheCountAppOpen=" + CacheCountAppOpen, string.Empty);
        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddTimestamp(ref data);
        // Queued through _AddIntoFirebase, which also extends the session end target, because
        // SessionStart has already run in Start.
        _AddIntoFirebase(EEvent.app_reopen, data);

        // The first launch returns before the version is stored, so the second launch finds
        // CacheLastVersion empty and only stores the current version.
        CacheCountAppOpen++;

        // The stored value is compared with the current app version, and an empty stored
        // value, as on first check, sends no game_update.
        if (!string.IsNullOrEmpty(CacheLastVersion) && CacheLastVersion != Application.version)
        {
            Dictionary<string, string> gameUpdateData = new Dictionary<string, string>();
            gameUpdateData.Add(EParam.app_version.ToString(), Application.version);
            _AddIntoFirebase(EEvent.game_update, gameUpdateData);
        }
        // Stored on every launch but the first, so game_update is sent once, on the first launch
        // that runs a new version.
        CacheLastVersion = Application.version;
        UpdateUserProperties();
    }

    /// <summary>
    /// A forceStartTime above 0 resumes a stored session: its start time is kept, but the guard and
    /// timeout targets count from now. The ID is rebuilt from the current open count; for example,
    /// 3 opens and a start of 5000 give ses3_5000.
    /// </summary>
    public void SessionStart(long forceStartTime = 0)
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] SessionStart()"
            + (forceStartTime > 0 ? " - resume" : string.Empty), string.Empty);
        long currentTime = MyTime.CurrentUnixTime;

        long startTime = forceStartTime > 0 ? forceStartTime : currentTime;
        CurrentSessionID = "ses" + CacheCountAppOpen + "_" + startTime;

        mSessionTargetMinTime = currentTime + SESSION_MIN_DURATION;
        mSessionTargetEndTime = currentTime + SESSION_TIMEOUT_DURATION;
        mSessionTargetNewTime = -1;

        CacheSessionStartTime = startTime;
        CacheSessionEndTime = mSessionTargetEndTime;
        // Saves counted so far are dropped, even when a stored session is resumed.
        CacheSessionCountSave = 0;
    }

    /// <summary>
    /// A forceEndTime above 0 reports the session whatever its length; otherwise the end time is
    /// now.
    /// </summary>
    public void SessionEnd(long forceEndTime = 0)
    {
        long startTime = CacheSessionStartTime;
        long endTime = forceEndTime > 0 ? forceEndTime : MyTime.CurrentUnixTime;

        // An end before the stored start leaves all session state untouched.
        if (startTime < 0 || endTime < 0 || endTime < startTime)
            return;

        // Example: a start of 1000 and an unforced end at 7000 give 6000 ms, which is under the
        // minimum, so nothing is sent and the session keeps running.
        long duration = endTime - startTime;

        // Too short session
        if (duration >= SESSION_MIN_DURATION || forceEndTime > 0)
        {
            PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] SessionEnd()", string.Empty);
            Dictionary<string, string> data = new Dictionary<string, string>();
            _AddSessionID(ref data);
            // Whole seconds, truncated: 95500 ms gives 95.
            data.Add(EParam.num_sec.ToString(), (duration / 1000).ToString());
            _AddIntoFirebase(EEvent.session_length, data);
            _SendToAppsFlyer(EEvent.session_length.ToString(), data);

            CacheSessionStartTime = 0;
            CacheSessionEndTime = 0;
            mSessionTargetMinTime = -1;
            mSessionTargetEndTime = -1;
            // Clearing both targets moves Update to its last phase, which starts the next session
            // one second later.
            mSessionTargetNewTime = MyTime.CurrentUnixTime + 1000;

            Dictionary<string, string> savesUsedData = new Dictionary<string, string>();
            _AddSessionID(ref savesUsedData);
            savesUsedData.Add(EParam.num_save.ToString(), CacheSessionCountSave.ToString());
            // saves_used and the connectivity event go only to AppsFlyer, while session_length
            // goes to both Firebase and AppsFlyer.
            _SendToAppsFlyer(EEvent.saves_used.ToString(), savesUsedData);
            CacheSessionCountSave = 0;

            Dictionary<string, string> connectivityData = new Dictionary<string, string>();
            _AddSessionID(ref connectivityData);
            // The event name follows NetworkManager's connection flag at the moment the session
            // ends.
            _SendToAppsFlyer(NetworkManager.Instance.IsConnect ? EEvent.session_with_connectivity.ToString() : EEvent.session_without_connectivity.ToString(), connectivityData);
        }
    }

    /// <summary>
    /// Extends the end target whenever a session is running; between sessions the target is -1 and
    /// the call does nothing.
    /// </summary>
    public void OnPlayerAction()
    {
        Debug.Log("AnalyticsManager.OnPlayerAction()");
        if (mSessionTargetEndTime > 0)
        {
            _CalculateSessionEndTime();
        }
    }



    /// <summary>
    /// Only logs the wall-clock seconds since Start; it changes no session state or stored value.
    /// Ticks are 100 ns, so 905,000,000 ticks give 90 s.
    /// </summary>
    public void MarkSessionAsEnded()
    {
        sessionEndTime = DateTime.UtcNow;
        long duration = sessionEndTime.Ticks - sessionStartTime.Ticks;

        int durationInSeconds = (int)(duration / TimeSpan.TicksPerSecond);
        Debug.LogErrorFormat("Session length: {0} seconds", durationInSeconds);
    }

    #region Event Tracking
    /// <summary>
    /// isMale wins when both flags are set; with neither flag set, only the age event is sent.
    /// </summary>
    public void AgeGateComplete(int age, bool isMale, bool isFemale)
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AgeGateComplete() - age=" + age + " - isMale=" + isMale + " - isFemale=" + isFemale, string.Empty);
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(EParam.age.ToString(), age.ToString());
        _AddIntoFirebase(EEvent.age_gate, data);

        if (isMale)
        {
            UpdateUserProperties(null, "male");
        }
        else if (isFemale)
        {
            UpdateUserProperties(null, "female");
        }

    }

    /// <summary>
    /// Reports once per component instance, with whole seconds since the app started, truncated.
    /// </summary>
    public void EmulationBoot()
    {
        if (mIsEmulationBooted)
        {
            return;
        }

        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] EmulationBoot()", string.Empty);

        int secondsSinceStartup = (int)Time.realtimeSinceStartup;

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(EParam.sec_since_startup.ToString(), secondsSinceStartup.ToString());
        _AddIntoFirebase(EEvent.emu_boot, data);
        _SendToAppsFlyer(EEvent.emu_boot.ToString(), data);

        mIsEmulationBooted = true;
    }

    public void LeaderboardOpen()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] LeaderboardOpen()", string.Empty);
        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);
        _AddIntoFirebase(EEvent.leaderboard, data);
    }

    /// <summary>
    /// Sent at most once per component instance; later calls return early.
    /// </summary>
    public void AdInitialize()
    {
        if (mIsAdInit)
        {
            return;
        }

        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AdInitialize()", string.Empty);
        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddIntoFirebase(EEvent.ad_init, data);

        mIsAdInit = true;
    }

    /// <summary>
    /// Sent at most once per component instance; later calls return early.
    /// </summary>
    public void AdComplete()
    {
        if (mIsAdInitCompleted)
        {
            return;
        }

        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AdComplete()", string.Empty);
        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddIntoFirebase(EEvent.ad_complete, data);

        mIsAdInitCompleted = true;
    }

    /// <summary>
    /// Opening again before a close overwrites the stored time, so the duration counts from the
    /// latest open.
    /// </summary>
    public void PauseMenuOpen()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] PauseMenuOpen()", string.Empty);

        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);
        _AddIntoFirebase(EEvent.pause_start, data);
        _SendToAppsFlyer(EEvent.pause_start.ToString(), data);
        mPauseMenuOpenTime = MyTime.CurrentUnixTime;
    }

    public void PauseMenuClose()
    {
        if (mPauseMenuOpenTime == -1)
        {
            return;
        }

        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] PauseMenuClose()", string.Empty);

        // Whole seconds: opened at 10000 and closed at 74500 gives 64.
        int pauseDuration = (int)((MyTime.CurrentUnixTime - mPauseMenuOpenTime) / 1000);
        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);
        data.Add(EParam.num_sec.ToString(), pauseDuration.ToString());
        _AddIntoFirebase(EEvent.pause_duration, data);
        _SendToAppsFlyer(EEvent.pause_duration.ToString(), data);
        // Reset so that a second close without a new open sends nothing.
        mPauseMenuOpenTime = -1;
    }

    /// <summary>
    /// The count is reported in saves_used when the session ends.
    /// </summary>
    public void CountSave()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] CountSave()", string.Empty);
        CacheSessionCountSave++;
    }

    /// <summary>
    /// Request and impression events share the same keys; only the event name differs.
    /// </summary>
    public void AdRequest(EAdType type)
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AdRequest() - " + type.ToString(), string.Empty);

        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);
        data.Add(EParam.type.ToString(), type.ToString());
        _AddIntoFirebase(EEvent.ad_request, data);
    }

    public void AdImpression(EAdType type)
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AdImpression() - " + type.ToString(), string.Empty);

        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);
        data.Add(EParam.type.ToString(), type.ToString());
        _AddIntoFirebase(EEvent.ad_impression, data);
    }

    /// <summary>
    /// Sent only to AppsFlyer, straight away rather than queued.
    /// </summary>
    public void BuyNoAds()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] BuyNoAds()", string.Empty);
        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);
        _SendToAppsFlyer(EEvent.iap_no_ads.ToString(), data);
    }

    /// <summary>
    /// Sends af_purchase and asks AppsFlyer to validate the receipt, using the cached SKU details
    /// from AccountManager; without those details, only an error is logged.
    /// </summary>
    public void BuyNoAdsAfPurchase(Purchase purchase, string sku, string receiptId)
    {
        Dictionary<string, string> afData = new Dictionary<string, string>();
        Inventory inventory = IAPManager.getInventoryInstance();
        AccountManager.CachedSKUDetails cachedSKUDetails = AccountManager.Instance.removeAdsThisGameCachedDetails;

        if (cachedSKUDetails != null)
        {
            String googlePlayPrice = cachedSKUDetails.Price;
            // Strips every character except digits, '.' and ','. Replace drops all copies of that
            // character, and index-- rechecks the position that now holds the next one. Example:
            // "$1.99" becomes "1.99".
            for (int index = 0; index < googlePlayPrice.Length; index++)
            {
                if (!Char.IsDigit(googlePlayPrice[index]) && googlePlayPrice[index] != '.' && googlePlayPrice[index] != ',')
                {
                    String stringChar = googlePlayPrice[index].ToString();
                    googlePlayPrice = googlePlayPrice.Replace(stringChar, string.Empty);
                    index--;
                }
            }
            // float.Parse reads the stripped price using the current culture's number format.
            float revenue = float.Parse(googlePlayPrice) * 1f;
            afData.Add("af_revenue", revenue.ToString());
            afData.Add("af_content_type", cachedSKUDetails.ItemType);
            // af_price keeps the raw price text, symbols included, while af_revenue is the parsed
            // number.
            afData.Add("af_price", cachedSKUDetails.Price);
            afData.Add("af_quantity", "1");
            afData.Add("af_currency", cachedSKUDetails.CurrencyCode);
            afData.Add("af_validated", "true");
            afData.Add("af_receipt_id", receiptId);

            printDebugDictionary(afData);

            PhoenixDebug.Log("IAP - af_purchase SENT WITH DATA:\n"
                + " - REVENUE: " + revenue + "\n"
                + " - CONTENT: " + cachedSKUDetails.ItemType + "\n"
                + " - PRICE: " + cachedSKUDetails.Price + "\n"
                + " - QUANTITY: 1\n"
                + " - CURRENCY: " + cachedSKUDetails.CurrencyCode + "\n"
                + " - VALIDATED: TRUE\n"
                + " - RECEIPT ID: " + receiptId, string.Empty);
            AppsFlyer.trackRichEvent("af_purchase", afData);
            // Passes the game's public key, the purchase's original JSON and signature, the raw
            // price and the currency.
            AppsFlyer.validateReceipt(GameConfigs.googlePublicKey,
                                       purchase.OriginalJson,
                                       purchase.Signature,
                                       cachedSKUDetails.Price,
                                       cachedSKUDetails.CurrencyCode,
                                       null
                                      );
        }
        else
        {
            PhoenixDebug.LogError("IAP - cachedSKUDetails is null", string.Empty);
        }
    }

    public void AdClicked(EAdType type)
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] AdClicked() - " + type.ToString(), string.Empty);

        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);

        // A type outside these three cases queues nothing.
        switch (type)
        {
            case EAdType.banner:
                _AddIntoFirebase(EEvent.ad_banner_clicked, data);
                break;
            case EAdType.interstitial:
                _AddIntoFirebase(EEvent.ad_interstitial_clicked, data);
                break;
            case EAdType.native:
                _AddIntoFirebase(EEvent.ad_native_clicked, data);
                break;
        }
    }
    #endregion AnalyticsTracking

    #endregion pub

    #region pri

    /// <summary>
    /// Wall-clock times used only by MarkSessionAsEnded.
    /// </summary>
    DateTime sessionStartTime;
    DateTime sessionEndTime;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each of these helpers may run only once per
    /// dictionary.
    /// </summary>
    void _AddSessionID(ref Dictionary<string, string> data)
    {
        data.Add(EParam.ses_id.ToString(), CurrentSessionID);
    }

    void _AddTimestamp(ref Dictionary<string, string> data)
    {
        data.Add(EParam.timestamp.ToString(), MyTime.CurrentUnixTime.ToString());
    }

    /// <summary>
    /// Sent immediately, not queued; lowercasing leaves the enum names passed here unchanged.
    /// </summary>
    void _SendToAppsFlyer(string type, Dictionary<string, string> data)
    {
        PhoenixDebug.LogError("[" + typeof(AnalyticsManager).Name + "] _SendToAppsFlyer() - " + type.ToLower(), string.Empty);
        AppsFlyer.trackRichEvent(type.ToLower(), data);
    }
    #region EventTracking

    /// <summary>
    /// Each added event restarts the 10-second timer, so a burst is flushed 10 s after its last
    /// event, or at once when the fifth event arrives. Example: events at 0, 4000 and 8000 set the
    /// target to 18000.
    /// </summary>
    void _AddIntoFirebase(EEvent type, Dictionary<string, string> data)
    {
        Event e = new Event();
        e.Type = type;
        e.Data = data;

        mListEvent.Add(e);

        if (mListEvent.Count >= EVENT_FLUSH_NUMBER)
        {
            _FlushFirebaseEvents();
        }
        else
        {
            mFlushTargetTime = MyTime.CurrentUnixTime + EVENT_FLUSH_TIME;
        }

        // Any tracked event also counts as activity and extends the session end target while a
        // session is open.
        if (mSessionTargetEndTime > 0)
            _CalculateSessionEndTime();
    }

    /// <summary>
    /// Sends each queued event under its lowercased enum name, then clears the queue and cancels
    /// the timer; an empty queue only resets the timer.
    /// </summary>
    void _FlushFirebaseEvents()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] _Flush()", string.Empty);
        for (int i = 0, iSize = mListEvent.Count; i < iSize; i++)
        {
            Event e = mListEvent[i];

            FirebaseAnalytics.LogEvent(e.Type.ToString().ToLower(), mListEvent[i].Data);
            PhoenixDebug.Log(" -> <color=#00FFFFFF>" + e.Type.ToString() + "</color> " + MiniJSON.Json.Serialize(mListEvent[i].Data), string.Empty);
        }

        mListEvent.Clear();
        mFlushTargetTime = -1;
    }

    void _CalculateSessionEndTime()
    {
        // Ends the session at whichever comes first, the time MyTime reports for tomorrow or 30
        // minutes from now. With 10 minutes left before that point, the end target is now plus
        // 600000 ms. The end is stored too, so a restart before it resumes the session.
        long offsetMilliseconds = MyTime.TomorrowUnixTime - MyTime.CurrentUnixTime;
        if (offsetMilliseconds > SESSION_TIMEOUT_DURATION)
        { // so chenh lech thoi gian qua lon -> gioi han toi da 30 phut
            mSessionTargetEndTime = MyTime.CurrentUnixTime + SESSION_TIMEOUT_DURATION;
            Debug.Log("offsetMilliseconds > SESSION_TIMEOUT_DURATION");
        }
        else
        {
            mSessionTargetEndTime = MyTime.CurrentUnixTime + offsetMilliseconds;
            Debug.Log("offsetMilliseconds <= SESSION_TIMEOUT_DURATION");
        }
        CacheSessionEndTime = mSessionTargetEndTime;
        Debug.Log("AnalyticsManager._CalculateSessionEndTime().mSessionTargetEndTime = " + mSessionTargetEndTime);
    }
    #endregion EventTracking

    /// <summary>
    /// Returns the text after the first '=' on the first line of the Configs/build_version
    /// resource, up to any further '='; for example, ver=1.2 gives 1.2. A missing resource gives an
    /// empty string.
    /// </summary>
    string _GetBuildVersion()
    {
        TextAsset buildInfoTextFile = Resources.Load("Configs/build_version") as TextAsset;
        if (buildInfoTextFile == null)
        {
            return string.Empty;
        }
        string[] buildInfoLines = buildInfoTextFile.text.Split('\n');
        return buildInfoLines[0].Split('=')[1];
    }

    /// <summary>
    /// Logs each key and value on its own line.
    /// </summary>
    void printDebugDictionary(Dictionary<string, string> dict)
    {
        foreach (KeyValuePair<string, string> entry in dict)
        {
            PhoenixDebug.Log("Key: " + entry.Key + " value " + entry.Value, string.Empty);
        }
    }
    #endregion pri
}
