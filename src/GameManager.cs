/*
 * A game controller that outlives scene loads, keeps the sound and rate-us settings in
 * PlayerPrefs, and builds the game's dialogs. Each Create…Dialog method first finds the scene's
 * DialogOpener if none is cached, then opens a prefab through it. It fills in the texts, assigns
 * only the callbacks it was given, and returns the instance or null. The rate-us and subscribe
 * checks combine flags stored in PlayerPrefs, flags that last only for this session, and the
 * app-open count cached by the injected analytics manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MyClasses;
using Zenject;
using MoPubInternal.ThirdParty.MiniJSON;

public class GameManager : MonoBehaviour
{
    #region Member

    PhoenixManager phoenixManager;

    public static bool isPremiumUser;
    public static bool usingCloudSave = true;
    public static bool usingCompression = true;

    string loadFilePath;
    /// <summary>
    /// The opener belongs to the current scene. OnLevelWasLoaded refreshes it, and DIALOG_OPENER
    /// and every Create method look it up again when it is null.
    /// </summary>
    DialogOpener mDialogOpener;

    SplashScene splashScene;
    MainMenuScene mainMenuScene;
    PlayGameScene playGameScene;

    public DialogLoading mLoadingWaitingDialog;
    public Dialog2Buttons m2ButtonsDialog = null;
    public Dialog2Buttons prefabDialog2Options;
    public DialogConfirmation mConfirmDialog;
    public Dialog2Buttons mRewindAdsIAPDialog = null;

    public static DialogLoading mLoadingDialog;

    /// <summary>
    /// Supplied by Zenject injection. Both dialog checks read its cached app-open count, so they
    /// need injection to have happened first.
    /// </summary>
    [Inject] AnalyticsManager mAnalyticsManager;


    /// <summary>
    /// Not stored in PlayerPrefs, so it limits the rate-us dialog to once per lifetime of this
    /// manager. HasRated, which is stored, blocks the dialog for good.
    /// </summary>
    public bool HasShowedRateUs = false;

    /// <summary>
    /// The PlayerPrefs key that holds the sound switch as 1 for on or 0 for off.
    /// </summary>
    string soundPref = "SoundSetting";

    private bool soundSetting = true;

    public bool SOUND_ENABLE
    {
        get { return soundSetting; }
    }

    #endregion

    #region Property
    public string LoadFilePath
    {
        get { return loadFilePath; }
        set { loadFilePath = value; }
    }

    /// <summary>
    /// Searches the scene on first use and caches the result; it returns null when the scene has no
    /// DialogOpener.
    /// </summary>
    public DialogOpener DIALOG_OPENER
    {
        get
        {
            if (mDialogOpener == null)
            {
                mDialogOpener = FindObjectOfType<DialogOpener>();
            }

            return mDialogOpener;
        }
    }

    public SplashScene SplashScene
    {
        get
        {
            return splashScene;
        }
        set
        {
            splashScene = value;
        }
    }

    public MainMenuScene MainMenuScene
    {
        get
        {
            return mainMenuScene;
        }
        set
        {
            mainMenuScene = value;
        }
    }

    public PlayGameScene PlayGameScene
    {
        get
        {
            return playGameScene;
        }
        set
        {
            playGameScene = value;
        }
    }

    /// <summary>
    /// Prefers the main menu: when mainMenuScene is set it is returned, otherwise playGameScene,
    /// which may also be null. Unity's null check also treats a destroyed scene object as null.
    /// </summary>
    public BaseGameScene CurrenetScene
    {
        get
        {
            return (mainMenuScene == null ? (BaseGameScene)playGameScene : mainMenuScene);
        }
    }
    #endregion

    void Awake()
    {
        loadFilePath = string.Empty;

        LoadSoundSetting();

        // Loading is skipped whenever GameConfigs.configLoaded is already true.
        if (!GameConfigs.configLoaded)
        {
            GameConfigs.LoadConfig();
        }

        // Keeps this object and its cached state alive across scene loads. References owned by a
        // scene, such as the dialog opener, therefore have to be looked up again after each load.
        DontDestroyOnLoad(gameObject);

    }

    void LoadSoundSetting()
    {
        // A missing key defaults to 1, so sound starts on for a new install, and any stored value
        // other than 1 counts as off.
        int storedValue = PlayerPrefs.GetInt(soundPref, 1);
        soundSetting = (storedValue == 1 ? true : false);

        EnableAudioLib(soundSetting);
    }

    public void SaveSoundSetting(bool enable)
    {
        soundSetting = enable;
        // Written to disk at once, so the choice survives even if the app is killed before
        // PlayerPrefs would save on quit.
        PlayerPrefs.SetInt(soundPref, (soundSetting ? 1 : 0));
        PlayerPrefs.Save();

        EnableAudioLib(soundSetting);
    }

    void EnableAudioLib(bool enable)
    {
    }

    /// <summary>
    /// Unity calls this after a scene has loaded, and the opener cached from the previous scene is
    /// replaced by the new scene's one.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        mDialogOpener = FindObjectOfType<DialogOpener>();

    }

    /// <summary>
    /// Opens a two-button dialog. A customData of "usedialog2options" picks prefabDialog2Options
    /// and any other value picks m2ButtonsDialog. customData is also passed to OpenDialog as the
    /// dialog's load data.
    /// </summary>
    public Dialog2Buttons CreateYesNoDialog(string customData,
                                            string title,
                                            string content,
                                            string PositiveButtonName,
                                            string NegativeButtonName,
                                            Action<String> onPositiveButtonClicked = null,
                                            Action<String> onNegativeButtonClicked = null,
                                            bool showCloseButton = true,
                                            bool closeWithEscape = true,
                                            Action<String> onCloseButtonClicked = null)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }
        Dialog2Buttons d = null;

        if (customData == "usedialog2options")
        {
            d = (Dialog2Buttons)mDialogOpener.OpenDialog(prefabDialog2Options, customData);
        }
        else
        {
            d = (Dialog2Buttons)mDialogOpener.OpenDialog(m2ButtonsDialog, customData);
        }

        if (d != null)
        {
            // Closing by the back button is turned off while the dialog is set up, and
            // closeWithEscape is applied only at the end.
            d.CanBeClosedByPhysicalBackBtn = false;
            d.txtTitle.text = title;
            d.txtContent.text = content;
            d.txtButtonNamePositive.text = PositiveButtonName;
            d.txtButtonNameNegative.text = NegativeButtonName;

            // A null callback is not assigned, so the dialog instance keeps whatever action it
            // already holds.
            if (onPositiveButtonClicked != null) d.positiveAction = onPositiveButtonClicked;
            if (onNegativeButtonClicked != null) d.negativeAction = onNegativeButtonClicked;
            if (onCloseButtonClicked != null) d.closeAction = onCloseButtonClicked;

            d.ActiveCloseButton(showCloseButton);
            d.CanBeClosedByPhysicalBackBtn = closeWithEscape;
        }

        // Null when the opener did not open the dialog.
        return d;
    }

    public Dialog2Buttons CreateNoInternetDialog(string customData,
                                                Action<String> onPositiveButtonClicked = null,
                                                Action<String> onNegativeButtonClicked = null,
                                                bool closeWithEscape = true)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }
        Dialog2Buttons d = (Dialog2Buttons)mDialogOpener.OpenDialog(m2ButtonsDialog, customData);

        if (d != null)
        {
            d.CanBeClosedByPhysicalBackBtn = false;
            d.txtTitle.text = MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET");
            d.txtContent.text = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET");
            d.txtButtonNameNegative.text = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
            d.txtButtonNamePositive.text = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");

            if (onPositiveButtonClicked != null) d.positiveAction = onPositiveButtonClicked;
            // A negative callback, when given, also becomes the close-button and back-button
            // action, so every way of dismissing the dialog runs the same handler. The positive
            // button carries the try-again text.
            if (onNegativeButtonClicked != null)
            {
                d.negativeAction = onNegativeButtonClicked;
                d.closeAction = onNegativeButtonClicked;
                d.backBtnCloseAction = onNegativeButtonClicked;
            }

            d.ActiveCloseButton(true);
            d.CanBeClosedByPhysicalBackBtn = closeWithEscape;
        }

        return d;
    }

    public Dialog2Buttons CreateNoInternetSignInRequiredDialog(Action<String> onPositiveButtonClicked = null,
                                                Action<String> onNegativeButtonClicked = null, string customData = null,
                                                bool closeWithEscape = true)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }
        Dialog2Buttons d = (Dialog2Buttons)mDialogOpener.OpenDialog(m2ButtonsDialog, customData);

        if (d != null)
        {
            d.CanBeClosedByPhysicalBackBtn = false;
            d.txtTitle.text = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED");
            // customData picks the content key: "SignInFB" gives the key ending in _FB, and
            // "OnlyInternetRequired" the key ending in _IOS. Null or any other value gives the key
            // ending in _ANDROID.
            if(customData != null && customData.Equals("SignInFB"))
            {
                d.txtContent.text = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED_FB");
            }
            else if (customData != null && customData.Equals("OnlyInternetRequired"))
            {
                d.txtContent.text = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED_IOS");
            }
            else
            {
                d.txtContent.text = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED_ANDROID");
            }
            d.txtButtonNameNegative.text = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
            d.txtButtonNamePositive.text = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");

            if (onPositiveButtonClicked != null) d.positiveAction = onPositiveButtonClicked;
            if (onNegativeButtonClicked != null)
            {
                d.negativeAction = onNegativeButtonClicked;
                d.closeAction = onNegativeButtonClicked;
                d.backBtnCloseAction = onNegativeButtonClicked;
            }

            d.ActiveCloseButton(true);
            d.CanBeClosedByPhysicalBackBtn = closeWithEscape;
        }

        return d;
    }

    public DialogLoading CreateLoadingDialog(string customData,
                                              string title,
                                              Action<String> onCancelAction = null)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }

        DialogLoading d = (DialogLoading)mDialogOpener.OpenDialog(mLoadingWaitingDialog, customData);
        if (d != null)
        {
            // Closing by the back button stays off for this dialog, so only its button or
            // FinishedLoading closes it. The title argument is written after the dialog has
            // opened.
            d.CanBeClosedByPhysicalBackBtn = false;
            d.txtTitle.text = title;

            if (onCancelAction != null) d.loadingCancelAction = onCancelAction;

            return d;
        }

        return null;
    }

    /// <summary>
    /// Returns null when the scene has no DialogOpener and also when the opener does not open the
    /// dialog. The close button is left as the prefab sets it.
    /// </summary>
    public DialogConfirmation CreateConfirmationDialog(string customData,
                       string title,
                       string content,
                       Action<String> confirmAction = null)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }

        if (mDialogOpener != null)
        {
            DialogConfirmation d = (DialogConfirmation)mDialogOpener.OpenDialog(mConfirmDialog, customData);

            if (d != null)
            {
                d.txtTitle.text = title;
                d.txtContent.text = content;

                if (confirmAction != null) d.confirmAction = confirmAction;

                return d;
            }
        }

        return null;
    }

    /// <summary>
    /// Works like CreateConfirmationDialog but also turns on the close button. It can also set
    /// closeAction, which DialogConfirmation.OnClose calls with "closed".
    /// </summary>
    public DialogConfirmation CreateConfirmationDialogWithCloseButton(string customData,
                       string title,
                       string content,
                       Action<String> confirmAction = null,
                       Action<String> closeAction = null)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }

        if (mDialogOpener != null)
        {
            DialogConfirmation d = (DialogConfirmation)mDialogOpener.OpenDialog(mConfirmDialog, customData);

            if (d != null)
            {
                d.ActiveCloseButton(true);
                d.txtTitle.text = title;
                d.txtContent.text = content;

                if (confirmAction != null) d.confirmAction = confirmAction;
                if (closeAction != null) d.closeAction = closeAction;

                return d;
            }
        }

        return null;
    }

    /// <summary>
    /// Built the same way as CreateYesNoDialog, but it always uses the mRewindAdsIAPDialog prefab,
    /// whatever customData holds.
    /// </summary>
    public Dialog2Buttons CreateRewindAdsIAPDialog(string customData,
                                            string title,
                                            string content,
                                            string PositiveButtonName,
                                            string NegativeButtonName,
                                            Action<String> onPositiveButtonClicked = null,
                                            Action<String> onNegativeButtonClicked = null,
                                            bool showCloseButton = true,
                                            bool closeWithEscape = true,
                                            Action<String> onCloseButtonClicked = null)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }

        Dialog2Buttons d = (Dialog2Buttons)mDialogOpener.OpenDialog(mRewindAdsIAPDialog, customData);

        if (d != null)
        {
            d.CanBeClosedByPhysicalBackBtn = false;
            d.txtTitle.text = title;
            d.txtContent.text = content;
            d.txtButtonNamePositive.text = PositiveButtonName;
            d.txtButtonNameNegative.text = NegativeButtonName;
            if (onPositiveButtonClicked != null) d.positiveAction = onPositiveButtonClicked;
            if (onNegativeButtonClicked != null) d.negativeAction = onNegativeButtonClicked;
            if (onCloseButtonClicked != null) d.closeAction = onCloseButtonClicked;

            d.ActiveCloseButton(showCloseButton);
            d.CanBeClosedByPhysicalBackBtn = closeWithEscape;
        }

        return d;
    }

    /// <summary>
    /// An overload with no title, so the title text stays as the prefab has it. The header is
    /// hidden only when showHeader is false, and a true value leaves its visibility unchanged.
    /// </summary>
    public DialogConfirmation CreateConfirmationDialog(string customData,
                                                   string content,
                                                   bool showHeader,
                                                   Action<String> confirmAction = null)
    {
        if (mDialogOpener == null)
        {
            mDialogOpener = FindObjectOfType<DialogOpener>();
        }

        if (mDialogOpener != null)
        {
            DialogConfirmation d = (DialogConfirmation)mDialogOpener.OpenDialog(mConfirmDialog, customData);

            if (d != null)
            {
                if (!showHeader)
                {
                    d.SetHeaderVisibility(false);
                }

                d.txtContent.text = content;

                if (confirmAction != null) d.confirmAction = confirmAction;

                return d;
            }
        }

        return null;
    }

    /// <summary>
    /// Where the rate-us prompt is asked for; ShouldShowRateUsDialog applies a different app-open
    /// rule to each placement.
    /// </summary>
    public enum RateUsPlacement
    {
        MainMenu,
        CloudSave
    }

    /// <summary>
    /// How many times the rate-us dialog has been shown. It is stored in PlayerPrefs and raised by
    /// CreateRateUsDialog, and zero means the player has never been asked.
    /// </summary>
    public int RateUsCount
    {
        get
        {
            return PlayerPrefs.GetInt("RateUsCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("RateUsCount", value);
        }
    }

    // Has rated check will be automatically on to avoid asking rate us multi times
    public bool HasRated
    {
        get
        {
            // Stored as 1 or 0, and any positive stored value counts as rated.
            return PlayerPrefs.GetInt("HasRated", 0) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("HasRated", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Example: with HasRated false, not yet shown this session, RateUsCount 0 and appOpenCount 4,
    /// both placements give true. With RateUsCount 1 and appOpenCount 2, MainMenu gives true but
    /// CloudSave gives false. With appOpenCount 3, CloudSave gives true whatever RateUsCount is,
    /// while MainMenu with RateUsCount 1 and appOpenCount 5 gives false.
    /// </summary>
    public bool ShouldShowRateUsDialog(RateUsPlacement placement)
    {
        if (HasRated || HasShowedRateUs)
        {
            return false;
        }

        // Read from cache instead of hard-read from PlayerPref
        int appOpenCount = mAnalyticsManager.CacheCountAppOpen;
        
        // A player never asked is asked from the fourth app open on; besides that, the main menu
        // asks on exactly the second open and cloud save on the third or later.
        if (RateUsCount == 0 && appOpenCount > 3)
        {
            return true;
        }
        else
        {
            if (placement == RateUsPlacement.MainMenu && appOpenCount == 2)
            {
                return true;
            }
            else if (placement == RateUsPlacement.CloudSave && appOpenCount >= 3)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Marks the player as rated before leaving the app, so the rate-us check returns false from
    /// then on whether or not they rate. The data parameter is ignored, which lets this method
    /// serve as an Action&lt;String&gt; dialog callback.
    /// </summary>
    public void OpenAppStore(string data = null)
    {
        HasRated = true;
        // Unity's bool test on an object is false when no play scene is set or it has been
        // destroyed, so the skip flag is set only while a play scene exists.
        if (PlayGameScene)
            PlayGameScene.skipShowingAdOnResume = true;
        // Opens the Android market page for this app's bundle identifier.
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }

    public Dialog2Buttons CreateRateUsDialog(Action<String> onRateButtonClicked,
                                             Action<String> onFeedbackButtonClicked,
                                             Action<String> onCloseButtonClicked)
    {
        string title = MyLocalizationManager.LoadKey("_RATE_APP_TITLE");
        // The localized content is a format string whose placeholder receives the game title.
        string content = string.Format(MyLocalizationManager.LoadKey("_RATE_APP_CONTENT_ANDROID"),
  AccountManager.Instance.GameTitle);
        string positive = MyLocalizationManager.LoadKey("_RATE_APP_CONFIRM");
        string negative = MyLocalizationManager.LoadKey("_RATE_APP_LEAVE_FEEDBACK");

        // The counters change before the dialog opens, so the prompt counts as shown even if
        // opening fails.
        RateUsCount++;
        HasShowedRateUs = true;

        // customData is a JSON string that makes the negative button blue. It is not
        // "usedialog2options", so the standard two-button prefab is used. The rate callback goes
        // on the positive button and the feedback callback on the negative one.
        return CreateYesNoDialog("{\"negativeColor\":\"Blue\"}", title, content, positive, negative,
            onRateButtonClicked, onFeedbackButtonClicked, true, true, onCloseButtonClicked);
    }

    /// <summary>
    /// A flag for this session, read by ShouldShowSubscribeDialog; nothing in this class sets it.
    /// </summary>
    public bool hasShowSubscribeDialog = false;

    /// <summary>
    /// Returns true from the third app open on, unless the dialog is hidden by DialogSubscribeNews,
    /// was already shown this session, or the device is offline. For example, 2 opens while online
    /// gives false and 3 gives true.
    /// </summary>
    public bool ShouldShowSubscribeDialog()
    {
        if (DialogSubscribeNews.HideSubscribeDialog || hasShowSubscribeDialog || !NetworkManager.Instance.IsConnect)
        {
            return false;
        }

        // Read from cache instead of hard-read from PlayerPref
        int appOpenCount = mAnalyticsManager.CacheCountAppOpen;

        if (appOpenCount >= 3)
        {
            return true;
        }

        return false;
    }
}
