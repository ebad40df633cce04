/*
 * Runs the main menu. Start wires up services, refreshes the buttons and alert badges, and
 * launches coroutines for silent sign-in, the first-launch or cross-promotion flow, a native
 * banner refresh every 10 seconds, and topic subscription. Update polls every frame for an update
 * flag, the back key, a cloud-save prompt, social-availability changes and the news reload. The
 * Start button goes through resume, rate-us or subscribe prompts to GoToActionPhase, which either
 * opens the start-game dialog or shows an interstitial before StartPhoenix opens the Loading
 * scene. Remove-ads purchases run through the IAP manager, server verification and ClampUserRole,
 * and each step closes and replaces the single static GameManager.mLoadingDialog.
 */
using MyClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Controller cho MainMenu scene
/// </summary>
public class MainMenuScene : BaseGameScene
{
    /// <summary>
    /// Filled by Zenject before the scene runs. Start falls back to AccountManager.Instance for
    /// _accManager, and Invite_Social looks up _facebookManager, so a missing binding there is
    /// tolerated.
    /// </summary>
    [Inject]
    protected AnalyticsManager _analyticsManager;
    [Inject]
    protected AdsManager _adManager;
    [Inject]
    protected AccountManager _accManager;
    [Inject]
    protected WebviewManager _webviewManager;
    [Inject]
    protected FacebookManager _facebookManager;
    [Inject]
    protected SaveManager saveManager;
    [Inject]
    protected CloudSaveManager cloudSaveManager;
	[Inject]
	protected GameInputController _inputController;
    [Inject]
    private IAPManager iapManager;

	/// <summary>
	/// Not injected. Start fills it from ServicesManager.Instance, and both sign-in coroutines read
	/// it, so those coroutines must not start before that assignment.
	/// </summary>
	protected ServicesManager _servicesManager;

	/// <summary>
	/// Each prefab is passed to gameManager.DIALOG_OPENER.OpenDialog. Several results are cast
	/// straight to a concrete dialog class, so each prefab must carry the matching component or the
	/// cast throws.
	/// </summary>
	public BaseGameDialog prefabAgeGate;
	public BaseGameDialog prefabSetting;
	public BaseGameDialog prefabEmail;
	public BaseGameDialog prefabLeaderBoard;
	public BaseGameDialog prefabStartGame;
    public BaseGameDialog prefabSaveLoad;
    public BaseGameDialog prefabLoadingAd;
    public BaseGameDialog prefabSignIn;
	public BaseGameDialog prefabRemoveAds;
	public BaseGameDialog prefabDorbetorForever;
    public BaseGameDialog prefabSubscribeNews;
    public BaseGameDialog prefabDialogControl;

    /// <summary>
    /// StartPhoenix uses it to open the "Loading" scene.
    /// </summary>
    public SceneOpener sceneOpener;
	/// <summary>
	/// Start looks up its children "NewsWebview" and "IconLoading" by name. While it is active in
	/// the hierarchy, Escape hides the webview instead of opening the exit dialog.
	/// </summary>
	public GameObject webviewNews;
	/// <summary>
	/// RefreshAlert toggles these two badges every frame.
	/// </summary>
	public GameObject alertNoAds;
	public GameObject alertNews;
    public Button btnLeader;
    public Button btnNoAds;
	public GameObject moreGamesButton;
	public Image leaderboardIcon;
	public Text leaderboardText;

    [System.NonSerialized]
    public bool hideDorbetorForever = false;
    /// <summary>
    /// Only ShowNativeBanner sets this true, and only after all of its checks pass.
    /// HideNativeBanner and OnDisable clear it. RefreshBanner reads it to decide whether to hide
    /// and re-show the banner.
    /// </summary>
    public bool isShowingNativeBanner;
    /// <summary>
    /// Latch that makes ShowNewGameInterstitialAd request an ad at most once. Nothing in this class
    /// clears it, so a second GoToActionPhase with no saves and ads enabled does nothing.
    /// </summary>
    public bool hasNewGameWatchAdConfirmed = false;
    public bool hasAdWatchDialogShown = false;
    public bool hasAdWatchConfirmed = false;
    /// <summary>
    /// Debounce for the Start button. OnBtnStartClicked sets it and releases it one second later.
    /// OnBtnMoreGameClicked only reads it.
    /// </summary>
    public bool lockAllButtons = false;
	/// <summary>
	/// Set true in WaitThenLoadAllAds just before the cross-promotion check.
	/// </summary>
	public bool isReadyToShowXPromo = false;
    /// <summary>
    /// True on each enable and false once StartPhoenix leaves for the Loading scene.
    /// </summary>
    public bool CanPlayMusic;

    /// <summary>
    /// Kept so ClampUserRole can tell the first-launch offer dialog that the purchase succeeded.
    /// </summary>
    DialogDorbetorForever dialogDorbetorForever = null;

	GameObject webViewIconLoading;
	RectTransform webViewRectTrans;
	GameObject ageGatePanel;

	DialogLoading dialogLoadingSync = null;

	private DialogConfirmation dialogNoAdsPurchaseSuccess;
	private DialogConfirmation dialogRemoveAdConfirmed;
	private DialogRemoveAds dialogRemoveAds;
	private DialogSubscribeNews dialogSubscribe;

	/// <summary>
	/// Built on the first Settings click and reused after that.
	/// </summary>
	List<EnumCollection.SettingsType> enabledSettingsTypeList;

	/// <summary>
	/// Snapshot of AgeGatePolicy.IsSocialNetworksAvailable. Update compares it each frame and
	/// refreshes the leaderboard button only when the value flips.
	/// </summary>
	bool isLastSocialAvailable = false;
	/// <summary>
	/// Lets ShowSubscribeDialog open the dialog at most once per instance.
	/// </summary>
	bool isFirstCrossPromotion = true;

	/// <summary>
	/// Time.time after which Update may reload news. OnEnable sets it half a second ahead, and each
	/// reload pushes it 120 seconds further.
	/// </summary>
	float timeUpdateAlert = 0;

	readonly string key_email_filled = "key_email_filled";

	readonly string key_game_loaded = "key_game_loaded";
	/// <summary>
	/// Stored as a PlayerPrefs int. Any positive value reads as true, and a missing key reads as
	/// false.
	/// </summary>
	public bool IsGameLoaded
	{
		get
		{
			return (PlayerPrefs.GetInt(key_game_loaded, 0) > 0);
		}
		set
		{
			PlayerPrefs.SetInt(key_game_loaded, value ? 1 : 0);
		}
	}
	readonly string key_age_avaliable = "key_age_avaliable";
	/// <summary>
	/// Same PlayerPrefs pattern: a positive value reads as true, and a missing key reads as false.
	/// </summary>
	public bool IsAgeAvaliable
	{
		get
		{
			return (PlayerPrefs.GetInt(key_age_avaliable, 0) > 0);
		}
		set
		{
			PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0);
		}
	}
	/// <summary>
	/// Defaults to 1 when the key is missing, so the no-ads badge shows until OnNoAdsButtonClicked
	/// stores 0.
	/// </summary>
	public bool IsNoAdsAlert
	{
		get
		{
			return (PlayerPrefs.GetInt("no_ads_alert", 1) > 0);
		}
		set
		{
			PlayerPrefs.SetInt("no_ads_alert", value ? 1 : 0);
		}
	}

    /// <summary>
    /// Display Advertisement
    /// </summary>
	void Start()
    {
        // When the new-version flag is 1, only the update-dialog coroutine starts and the rest of
        // the setup below is skipped. isCallingShowDialogUpdate keeps Start and Update from
        // starting it twice.
        if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0) == 1 && !isCallingShowDialogUpdate)
        {
            StartCoroutine(ShowDialogUpdateNewVersion());
            return;
        }
        
        if (_servicesManager == null)
        {
            _servicesManager = ServicesManager.Instance;
        }

        // Created lazily here and in Update. LoadAllAds and ClampUserRoleCallback use it without a
        // null check, so they rely on one of these paths having run.
        if (GameSceneComponent == null)
            GameSceneComponent = new GameSceneComponent(this);
        GameSceneComponent.UpdateNoAdsButton();

        GameSceneComponent.UpdateLeaderboardButton();

        RefreshAlert();
        // Seeds the snapshot that Update compares against.
        isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;

        if (gameManager == null)
        {
            gameManager = GameObject.FindObjectOfType<GameManager>();
        }

		if (_accManager == null)
		{
			_accManager = AccountManager.Instance;
		}

        if (webViewRectTrans == null)
        {
            // Throws if webviewNews or its "NewsWebview" child is missing, because GetComponent is
            // called on the lookup result.
            webViewRectTrans = MyUtilities.FindChildObject(webviewNews, "NewsWebview").GetComponent<RectTransform>();
        }

        if (webViewIconLoading == null)
        {
            webViewIconLoading = MyUtilities.FindChildObject(webviewNews, "IconLoading");
        }

        // OnEnableIconLoading becomes the callback that toggles the loading icon while a page
        // loads.
        if(_webviewManager != null)
        {
            _webviewManager.onEnableIconLoading = new WebviewManager.OnSetIconLoading(OnEnableIconLoading);
        }

        // The single-sign-on request is consumed once. Setting isSigningServer to true makes
        // WaitThenLoadAllAds wait while no current scene exists, until WaitThenSignInGenesis
        // clears the flag or a scene appears.
        if (_servicesManager.SingleSignOn)
        {
            _servicesManager.SingleSignOn = false;
            _servicesManager.isSigningServer = true;

            StartCoroutine(WaitThenSignInGenesis());
        }

        PhoenixDebug.Log("TPX - TAPDAQ - FIRST TIME LAUNCH GAME: " + AgeGateGG.FirstTimeLauchGame);
        StartCoroutine(WaitThenLoadAllAds());
        // Loops forever every 10 seconds. It stops only when Unity stops the coroutine, for
        // example when the object is deactivated or destroyed.
        StartCoroutine(CRRefreshNativeAds());

		// Visible when cross-promotion is enabled on start-up, or for any user who is not under
		// age.
		moreGamesButton.gameObject.SetActive(_accManager.ShowCrossPromotionOnStartUp || !(_accManager.IsUnderAge));

        StartCoroutine(SubscribeTopics());

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Writes the default only when the key is missing, so a stored choice is kept.
        if (!PlayerPrefs.HasKey("key_fps_cap"))
        {
            PlayerPrefs.SetInt("key_fps_cap", 3);
        }

        // Re-arms the cloud-save prompt on each Start, but only for an authenticated account.
        // Update consumes the flag.
        _accManager.IsReadyToPromptForCloudSaveTransfer = _accManager.IsAuthenticated;
	}

    /// <summary>
    /// Each pass calls RefreshBanner, which reloads the native ad and re-shows it if it was
    /// visible.
    /// </summary>
    IEnumerator CRRefreshNativeAds()
    {
        while (true)
        {
            yield return new WaitForSeconds(10f);
            RefreshBanner();
        }
    }

    IEnumerator SubscribeTopics()
    {
        // Waits three seconds before subscribing to the version and paying-user topics.
        yield return new WaitForSeconds(3f);
        FirebaseSubscribeTopic.SubscribeAppVersion();
        FirebaseSubscribeTopic.SubscribeUserPays();
    }

    /// <summary>
    /// Runs before Start in Unity's order, so gameManager must already be set here on the first
    /// enable. The FindObjectOfType fallback in Start comes later.
    /// </summary>
    void OnEnable()
    {
		_inputController.enabled = false;
        CanPlayMusic = true;

        // Lets the first news reload in Update happen about half a second after the menu is
        // enabled.
        timeUpdateAlert = Time.time + 0.5f;
        gameManager.MainMenuScene = this;

        // Paid users get a non-interactable No Ads button, which also keeps the badge off through
        // RefreshAlert.
        if (AccountManager.Instance.IsLocalPaidUser) 
        {
            btnNoAds.interactable = false;
        }
    }

    void Update()
    {
        // Checked every frame, so an update flag raised while the menu is open still opens the
        // dialog. The isCallingShowDialogUpdate guard stops duplicate coroutines.
        if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0) == 1 && !isCallingShowDialogUpdate)
        {
            StartCoroutine(ShowDialogUpdateNewVersion());
        }

        // Back-key priority: close an open webview; quit if the forced-update dialog exists; show
        // the exit prompt when this scene is in the foreground; otherwise close the top dialog.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (webviewNews != null && webviewNews.activeInHierarchy)
            {
                _webviewManager.Hide();
            }
            else if(dialogForceUpdateNewVersion != null)
            {
                Application.Quit();
            }
            else if (IsForeground)
            {
                string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_EXIT_GAME");
                string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_EXIT_GAME");
                string confirm = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
                string cancel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");

                gameManager.CreateYesNoDialog(string.Empty, title, content, confirm, cancel, onClickExit, null, true, true);
            }
            else
            {
                ClosePopDialog(string.Empty);
            }
        }

        // Fires only when all five conditions hold. The flag is cleared before the dialog opens,
        // so later frames do not open the dialog again.
        if(NetworkManager.Instance.IsConnect && _accManager.HasLocalSaveForReconnect && _accManager.IsAuthenticated && _accManager.IsPaidUser && _accManager.IsReadyToPromptForCloudSaveTransfer)
        {
            _accManager.IsReadyToPromptForCloudSaveTransfer = false;
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_CONNECTION_DETECTED");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_CONNECTION_DETECTED");
            string confirm = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
            string cancel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");

            gameManager.CreateYesNoDialog(string.Empty, title, content, confirm, cancel, onClickSyncSave, null, true, true);
        }

        if(isLastSocialAvailable != AgeGatePolicy.IsSocialNetworksAvailable)
        {
            if (GameSceneComponent == null)
                GameSceneComponent = new GameSceneComponent(this);
            GameSceneComponent.UpdateLeaderboardButton();
            isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;
        }

        // When offline this check fails every frame, so the reload happens on the first frame that
        // is both past the deadline and connected.
        if(Time.time > timeUpdateAlert && NetworkManager.Instance.IsConnect)
        {
            timeUpdateAlert = Time.time + 120f;
            AccountManager.Instance.LoadNewsUpdate();
        }
	    // Runs every frame so the news badge follows IsNewNews as soon as a reload changes it.
	    RefreshAlert();
    }

	/// <summary>
	/// Android-only exit: moves the activity to the back, then kills the current process by its pid
	/// from android.os.Process.
	/// </summary>
	void onClickExit(string data)
	{
		AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jUnityActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		jUnityActivity.Call<bool>("moveTaskToBack", true);

		// Kill
		AndroidJavaClass jcProc = new AndroidJavaClass("android.os.Process"); 
		int mypid = jcProc.CallStatic<int>("myPid");
		jcProc.CallStatic("killProcess", mypid);
	}

    void onClickSyncSave(string data)
    {
        // The "uploadLocalSave" data tells the save/load dialog what to do with the local save.
        DialogSaveLoad dialog = (DialogSaveLoad)gameManager.DIALOG_OPENER.OpenDialog(prefabSaveLoad, "uploadLocalSave");
    }

    /// <summary>
    /// One-shot handler. It removes itself first, so it runs once per subscription from
    /// WaitThenLoadAllAds, then may offer the newsletter to an adult with no stored email.
    /// </summary>
    void OnTapdaqMoreGamesDismissed(string obj)
    {
        PhoenixDebug.Log("TAPDAQ MORE GAMES DISMISSED");
        _adManager.onTapdaqCrossPromotionDismissed -= OnTapdaqMoreGamesDismissed;
        if (!_accManager.IsEmailFilled && !DialogSubscribeNews.HideSubscribeDialog && !_accManager.IsUnderAge)
        {
            ShowSubscribeDialog();
        }
    }
        
    /// <summary>
    /// Clears the badge for good, then picks one path. Offline opens a retry dialog that calls this
    /// method again. Signed out asks for sign-in. Otherwise the offer opens if either product is
    /// allowed and not yet owned. For example, a premium user with subscriptions allowed and no
    /// subscription still gets the dialog. If none of these hold, nothing opens.
    /// </summary>
    public void OnNoAdsButtonClicked(string data)
    {

        IsNoAdsAlert = false;
        RefreshAlert();

        PhoenixDebug.Log("TPX - ON NO ADS BUTTON CLICKED\n" +
            " - AccountManager.Instance.isSubscriptionAllowed : " + AccountManager.Instance.isSubscriptionAllowed + "\n" +
            " - !AccountManager.Instance.IsSubscribeUser      : " + !AccountManager.Instance.IsSubscribeUser + "\n" +
            " - AccountManager.Instance.isProductionAllowed   : " + AccountManager.Instance.isProductionAllowed + "\n" +
            " - !AccountManager.Instance.IsPremiumUser        : " + !AccountManager.Instance.IsPremiumUser);

        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, (this != null));
        }
        else if (!_accManager.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
        else if ((AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser) || (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser))
        {
			// The dialog's two buttons route back to RemoveAdsThisGame and RemoveAdsAllGames on
			// this scene.
			dialogRemoveAds = (DialogRemoveAds)gameManager.DIALOG_OPENER.OpenDialog(prefabRemoveAds, null);
			dialogRemoveAds.RemoveAdsThisGame = RemoveAdsThisGame;
			dialogRemoveAds.RemoveAdsAllGames = RemoveAdsAllGames;
        }
    }
    /// <summary>
    /// Opens Settings and configures it with the title, the menu music and every settings type.
    /// </summary>
    public void OnBtnSettingsClicked()
    {
        DialogSettings dialog = (DialogSettings)gameManager.DIALOG_OPENER.OpenDialog(prefabSetting);
        if (dialog != null)
        {
            string settingsTitle = MyLocalizationManager.LoadKey("_SETTINGS_TITLE");
            if(enabledSettingsTypeList == null)
            {
                enabledSettingsTypeList = new List<EnumCollection.SettingsType>();
                // Enum.GetValues can repeat a value that several names share, so the Contains
                // check keeps each type once.
                foreach (EnumCollection.SettingsType settingsType in Enum.GetValues(typeof(EnumCollection.SettingsType)))
                {
                    if (!enabledSettingsTypeList.Contains(settingsType))
                    {
                        enabledSettingsTypeList.Add(settingsType);
                    }

                }
            }

            // Throws if no MainMenuAnimator exists in the scene.
            AudioClip backgroundMusic = GameObject.FindObjectOfType<MainMenuAnimator>().backgroundMusic;
            dialog.Preconfigure(this, backgroundMusic, settingsTitle, enabledSettingsTypeList);
            dialog.onBtnFBInvitedClicked = Invite_Social;
        }

        _analyticsManager.EmulationBoot();
    }
    /// <summary>
    /// Finds the "BottomLabel" child of "ButtonStart" and writes the no-ads and paid-user flags
    /// into its text. Throws if "ButtonStart" is not found.
    /// </summary>
    void DisplayDebugText()
    {
        string country = AccountManager.Instance.Country;
        string language = AccountManager.Instance.Language;

        GameObject MenuButton = GameObject.Find("ButtonStart");
        foreach (Transform t in MenuButton.transform)
        {
            if (t.name == "BottomLabel")
            {
                string c = "IsNoAd: " + _accManager.IsNoAdsVersion + " | IsPaidUser: " + _accManager.IsPaidUser;
                t.gameObject.GetComponent<Text>().text = c;
            }
        }
    }
    /// <summary>
    /// Offline opens a retry dialog that calls this method again. Signed in opens the leaderboard.
    /// Otherwise sign-in is required.
    /// </summary>
    public void OnBtnSocialClicked(string data)
    {
        _analyticsManager.EmulationBoot();
        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetSignInRequiredDialog(OnBtnSocialClicked, null, null, true);
        }
        else if (AccountManager.Instance.IsAuthenticated)
        {
            _analyticsManager.LeaderboardOpen();
            gameManager.DIALOG_OPENER.OpenDialog(prefabLeaderBoard);
        }
        else
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
    }

    public void OnBtnEmailClicked()
    {
        _analyticsManager.EmulationBoot();

        DialogSendMessage dialog = (DialogSendMessage)gameManager.DIALOG_OPENER.OpenDialog(prefabEmail);
    }
    /// <summary>
    /// The first branch that matches wins: local paid save, rate-us, newsletter prompt, then
    /// straight to GoToActionPhase. Every branch ends in StartPhoenix or GoToActionPhase through a
    /// dialog callback.
    /// </summary>
    public void OnBtnStartClicked()
    {
        if(lockAllButtons == true)
        {
            return;
        }
        lockAllButtons = true;

        _analyticsManager.EmulationBoot();

        // Resume points the game at the reconnect slot. Start Over deletes that slot.
        if (AccountManager.Instance.HasLocalSaveForReconnect && AccountManager.Instance.IsLocalPaidUser)
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_HAVE_LOCAL_SAVE_NO_INTERNET");
            string confirm = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RESUME");
            string cancel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_START_OVER");

            gameManager.CreateYesNoDialog(string.Empty, title, content, confirm, cancel, ResumeLocalSave, StartOver);
        }
        else if (gameManager.ShouldShowRateUsDialog(GameManager.RateUsPlacement.MainMenu))
        {
            // Store, feedback and later all lead on into the game. Closing the dialog also calls
            // GoToActionPhase.
            Dialog2Buttons dialog = gameManager.CreateRateUsDialog(OpenAppStoreAndStartPhoenix, OpenFeedbackDialog, GoToActionPhase);
            dialog.onClosePopDialogAction += CloseRateUsDialog;
        }
		else if ((_analyticsManager.CacheCountAppOpen >= 3) && NetworkManager.Instance.IsConnect && !(AccountManager.Instance.IsEmailFilled || DialogSubscribeNews.HideSubscribeDialog) && !_accManager.IsUnderAge)
        {
            dialogSubscribe = (DialogSubscribeNews)gameManager.DIALOG_OPENER.OpenDialog(prefabSubscribeNews);
            dialogSubscribe.onSubscribe = OnSubscribe;
			dialogSubscribe.closeAction += GoToActionPhase;
        }
        else
        {
            GoToActionPhase();
        }

        PhoenixDebug.Log("APP OPEN TIMES: " + _analyticsManager.CacheCountAppOpen);

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }

		// Releases the debounce one second later, whichever branch ran.
		CallActionDelay(() => 
		{
			lockAllButtons = false;
		}, 1f);
    }

    /// <summary>
    /// Sets skipShowingAd so GoToActionPhase skips the interstitial after a rating. GoToActionPhase
    /// clears the flag again.
    /// </summary>
    void OpenAppStoreAndStartPhoenix(string data = null)
    {
        gameManager.OpenAppStore();
        skipShowingAd = true;
        GoToActionPhase();
    }

    void CloseRateUsDialog(GameObject sender = null)
    {
        GoToActionPhase();
    }

	/// <summary>
	/// With any saves it opens the start-game dialog. Offline, no-ads, under-age or skip-ad users
	/// start at once. Everyone else gets the interstitial. If the interstitial latch is already
	/// set, nothing happens.
	/// </summary>
	void GoToActionPhase(string data = null)
	{
		if(GameSave.Instance.CountSave > 0)
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefabStartGame);
		}
		else if(!NetworkManager.Instance.IsConnect || AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge || skipShowingAd)
		{
			skipShowingAd = false;
			StartPhoenix();
		}
		else if(!hasNewGameWatchAdConfirmed)
		{
			ShowNewGameInterstitialAd();
		}
	}

    /// <summary>
    /// The dismissal handler is attached before the show, so closing the ad starts the game. If no
    /// ad is loaded yet, a foreground load with 3 attempts starts, and the handler stays attached
    /// for that ad's dismissal.
    /// </summary>
    public void ShowNewGameInterstitialAd(string data = null)
    {
        if(!hasNewGameWatchAdConfirmed)
        {
            hasNewGameWatchAdConfirmed = true;
            _adManager.onActionInterstitialDismissedEvent += __OnStartGameInterstitialClosed;
            if (_adManager.IsInterstitialLoaded)
            {
                _adManager.ShowInterstitial();
				_adManager.sendAppsFlyerAdViewEvent("successful_view", "launch_game");
            }
            else
            {
				PhoenixDebug.Log ("#ADS - MainMenu INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
                _adManager.interstitialReloadAttempts = 3;
                _adManager.LoadInterstitialInForeground(true);
            }
        }
        else
        {
            PhoenixDebug.LogError("#ADS - ShowNewGameInterstitialAd was called twice, prevented");
        }
    }

    /// <summary>
    /// Detaches itself before starting, so a later dismissal does not open the Loading scene twice.
    /// </summary>
    public void __OnStartGameInterstitialClosed(string data = null)
    {
        _adManager.onActionInterstitialDismissedEvent -= __OnStartGameInterstitialClosed;
        StartPhoenix();
    }

	/// <summary>
	/// Offline opens a retry dialog that calls this method again. Online opens the contact page in
	/// the webview.
	/// </summary>
	void OpenFeedbackDialog(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect)
        {
			gameManager.CreateNoInternetDialog(string.Empty, OpenFeedbackDialog, null, true);
        }
		else
        {
			PhoenixWebview.ShowWebPage(_webviewManager.LinkContact);
        }

		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	void OnCloseFeedbackDialog()
	{
		if (webviewNews != null)
        {
			webviewNews.SetActive (false);
		}

		OnEnableIconLoading(false);

		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}

		GoToActionPhase();
	}
    /// <summary>
    /// Ignored while the Start button's lock is held. The delayed call still clears the lock after
    /// one second, whichever branch ran.
    /// </summary>
    public void OnBtnMoreGameClicked(string data = null)
    {
        if(lockAllButtons == true)
        {
            return;
        }

        if (!NetworkManager.Instance.IsConnect)
        {
			gameManager.CreateNoInternetDialog(string.Empty, OnBtnMoreGameClicked, null, true);
        }
        else if (_adManager.IsMoreAppsReady())
        {
            PhoenixDebug.Log("TAPDAQ - BTN MORE GAMES CLICKED: ");
            _adManager.ShowMoreApps();
        }
        CallActionDelay(() => 
        {
            lockAllButtons = false;
        }, 1f);
    }

	public void UpdateMoreGamesButton()
	{
		// Unlike Start, this ignores the age check and uses only the cross-promotion flag.
		moreGamesButton.SetActive (AccountManager.Instance.ShowCrossPromotionOnStartUp);
	}

    /// <summary>
    /// Online opens the news page and clears the news flag and badge. Offline opens a retry dialog
    /// that calls this method again.
    /// </summary>
    public void OnBtnNewsClicked(string data)
    {
        _analyticsManager.EmulationBoot();
        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetDialog(string.Empty, OnBtnNewsClicked, null, true);
        }
        else
        {
            AccountManager.Instance.IsNewNews = false;
            RefreshAlert();
            PhoenixWebview.ShowWebPage(_webviewManager.LinkNews);
        }
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
    }
    /// <summary>
    /// Stops music, hides the banner, and assigns null to the interstitial dismissal event, which
    /// drops every handler, before opening the "Loading" scene.
    /// </summary>
    public void StartPhoenix(string data = null)
    {
		PhoenixDebug.LogError("#ADS/PHX - START PHOENIX");
		StopMusic();
        CanPlayMusic = false;
        HideNativeBanner();

        _adManager.onActionInterstitialDismissedEvent = null;
        sceneOpener.OpenScene("Loading");
    }

    /// <summary>
    /// Deletes the reconnect slot (-1) and clears the current path so the game starts fresh.
    /// Clearing HasLocalSaveForReconnect keeps the prompt from coming back.
    /// </summary>
    void StartOver(string data = null)
    {
        _accManager.HasLocalSaveForReconnect = false;
        GameSave.Instance.Delete(-1);
        GameSave.Instance.CurFilePath = null;
        StartPhoenix();
    }

    /// <summary>
    /// Points the current path at slot -1 so the Loading scene resumes that save.
    /// </summary>
    void ResumeLocalSave(string data = null)
    {
        _accManager.HasLocalSaveForReconnect = false;
        GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(-1);
        StartPhoenix();
    }

    /// <summary>
    /// Polls every half second until a current scene exists. It signs in only with an earlier
    /// sign-in and a valid token. Otherwise it clears isSigningServer so WaitThenLoadAllAds stops
    /// waiting.
    /// </summary>
    public IEnumerator WaitThenSignInGenesis()
    {
        while(sceneController.CurrentGameScene == null)
        {
            yield return new WaitForSeconds(0.5f);
        }
        if (_servicesManager.hasSignedInBefore && _servicesManager.isAccessTokenValid())
        {
            _servicesManager.SignIn(_servicesManager.SelfSignInCallBack, true);
        }
        else
        {
            _servicesManager.isSigningServer = false;
        }
    }

    /// <summary>
    /// Waits every 0.2 seconds while no scene exists and sign-in is still running.
    /// </summary>
    public IEnumerator WaitThenLoadAllAds()
    {
        while(sceneController.CurrentGameScene == null && _servicesManager.isSigningServer)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // First launch: after one second it opens the offer dialog, clears the first-launch flag,
        // turns on notifications, social and ads, and marks cross-promotion as shown. Later
        // launches subscribe the dismissal handler and show cross-promotion when it is ready.
        if (AgeGateGG.FirstTimeLauchGame)
        {
            yield return new WaitForSeconds(1f);

            dialogDorbetorForever = (DialogDorbetorForever)gameManager.DIALOG_OPENER.OpenDialog(prefabDorbetorForever);
			dialogDorbetorForever.SetupIAPManager(iapManager);

			dialogDorbetorForever.RemoveAdsThisGame = RemoveAdsThisGame;

            AgeGateGG.FirstTimeLauchGame = false;
            AgeGatePolicy.IsPushNotificationsAvailable = true;
            AgeGatePolicy.IsSocialNetworksAvailable = true;
            AgeGatePolicy.IsAdsAvailable = true;
            _adManager.isTapdaqXPromoShown = true;
        }
        else
        {
            _adManager.onTapdaqCrossPromotionDismissed += OnTapdaqMoreGamesDismissed;

            if (!NetworkManager.Instance.IsConnect)
            {
                // Rechecks connectivity after 2.5 seconds, and NonPayerOffline shows the
                // no-internet notice if the device is still offline.
                NetworkManager.Instance.CheckConnection(NonPayerOffline, 2.5f);
            }

            isReadyToShowXPromo = true;
            if (_adManager.IsXPromotionReady("main_menu") && isReadyToShowXPromo)
            {
                _adManager.ShowXPromotion("main_menu");
            }
        }
    }

    void NonPayerOffline(bool online)
    {
        if (!online && !NetworkManager.Instance.IsConnect)
        {
            GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE"), MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY"), null);
        }
    }

    /// <summary>
    /// Updates ads without the flag GameSceneComponent.UpdateAds takes, then clears the stored
    /// game-loaded flag.
    /// </summary>
    public void LoadAllAds()
    {
        GameSceneComponent.UpdateAds(false);

        if (IsGameLoaded)
        {
            IsGameLoaded = false;
		}
   }

    public void SetLoadFilePath(string filepath)
    {
        gameManager.LoadFilePath = filepath;
    }

    /// <summary>
    /// Registers its handler only when the event has no subscriber at all, so the 10-second refresh
    /// does not stack handlers. It re-shows a visible banner, then requests a new native ad.
    /// </summary>
    public void RefreshBanner()
    {
        if (_adManager.onActionBannerLoadedEvent == null)
        {
            _adManager.onActionBannerLoadedEvent += onActionBannerLoadedEvent;
        }
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
            ShowNativeBanner();
        }
         LoadNativeBanner();
    }

    /// <summary>
    /// One-shot: removes itself, then shows the banner only in the foreground and only for users
    /// who may see ads.
    /// </summary>
    void onActionBannerLoadedEvent(string arg)
    {
        _adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;
        if (IsForeground)
        {
            // need to show ad again
            if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
            {
                HideNativeBanner();
            }
            else
            {
                ShowNativeBanner();
            }
        }
        else
        {
            HideNativeBanner();
        }
    }

    void OnCloseNews()
	{
		if (webviewNews != null)
        {
			webviewNews.gameObject.SetActive (false);
			if (!AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion && !AccountManager.Instance.IsNoAdsVersion)
			{
				ShowNativeBanner();
			}
        }
		OnEnableIconLoading(false);

		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}
	}

    /// <summary>
    /// Returning to the foreground brings the banner back unless the user is no-ads or under age in
    /// an ad-blocked region.
    /// </summary>
    public override void OnBecomeForeground()
    {
        base.OnBecomeForeground();
        if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
        {
            HideNativeBanner();
        }
        else
        {
            ShowNativeBanner();
        }
    }

    /// <summary>
    /// Hides the banner so it does not sit over dialogs or other scenes.
    /// </summary>
    public override void OnBecomeBackground()
    {
        base.OnBecomeBackground();
        HideNativeBanner();
    }

    /// <summary>
    /// If injection left the manager empty, it looks it up on the "GameCore(Clone)" object, which
    /// must exist.
    /// </summary>
    public void Invite_Social(GameObject sender = null)
    {
		if (_facebookManager == null)
		{
			_facebookManager = GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();
		}
        _facebookManager.OnInvite();
    }

    private void OnEnableIconLoading(bool status)
    {
        webViewIconLoading.SetActive(status);
    }

    /// <summary>
    /// Offline opens the sign-in-required dialog, which retries through OnNoAdsButtonClicked. An
    /// existing loading dialog blocks the purchase, so a second tap does not start another one
    /// while the first is open.
    /// </summary>
    public void RemoveAdsThisGame()
    {
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this != null);
		}
		else if (GameManager.mLoadingDialog == null)
        {
			purchaseItem("RemoveAdsThisGame", false);
		}
    }

	/// <summary>
	/// Same guards as RemoveAdsThisGame, but it buys the subscription product.
	/// </summary>
	public void RemoveAdsAllGames()
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this != null);
		}
		else if (GameManager.mLoadingDialog == null)
        {
			purchaseItem("RemoveAdsAllGames", true);
		}
	}

	/// <summary>
	/// Replaces any open loading dialog with a new one that has its button disabled and stores it
	/// in the static field. Then it calls the product or subscription purchase, both with the same
	/// two callbacks.
	/// </summary>
	public void purchaseItem(string productID, bool isSubscription = false)
    {
        PhoenixDebug.Log("TPX - purchaseItem CALLED");
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
        var loadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
        GameManager.mLoadingDialog = loadingDialog;

        GameManager.mLoadingDialog.SetActiveButton(false);

		if (!isSubscription)
		{
            iapManager.purchaseProduct(productID, OnPurchaseSuccessed, OnPurchaseFailed);
		}
		else
		{
			iapManager.purchaseSubscription(productID, OnPurchaseSuccessed, OnPurchaseFailed);
		}
    }

    /// <summary>
    /// PURCHASE SUCCEESSED
    /// </summary>
    /// <param name="purchaseInfo"></param>
	void OnPurchaseSuccessed(OnePF.Purchase purchaseInfo)
    {
		PhoenixDebug.Log("TPX - OnPurchaseSuccess CALLED");

		bool isRemoveThisGame = false;

		if (purchaseInfo.Sku == GameConfigs.Android_SubscriptionItem)
		{
			isRemoveThisGame = true;
		}

		PhoenixDebug.Log("TPX - OnPurchaseSuccessed: " + purchaseInfo);

        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
        if (purchaseInfo != null)
        {
            var loadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
            GameManager.mLoadingDialog = loadingDialog;

            GameManager.mLoadingDialog.SetActiveButton(false);
			_accManager.VerifyGooglePayment(purchaseInfo, iapManager.selectedSku.CurrencyCode, _OnCheckPayment, isRemoveThisGame);
        }
    }

    /// <summary>
    /// Givin error code and message from iap module
    /// </summary>
    /// <param name="error"></param>
    /// <param name="message"></param>
    void OnPurchaseFailed(int error, string message)
    {
        PhoenixDebug.LogError("TPX - OnPurchaseFailed: eror: " + error + " ; message: " + message);
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
		if (message.Contains ("Item Already Owned")) {
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR");
			string content = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED");
			GameManager.CreateConfirmationDialog (string.Empty, title, content, null);
		}
    }

    void _OnCheckPayment(string msg)
    {
		PhoenixDebug.Log("TPX - _OnCheckPayment CALLED - PAYMENT ID: " + msg);
		bool isRemoveThisGame = false;
		// selectedSku is cleared on the next line, so its SKU has to be read before that.
		if (iapManager.selectedSku.Sku == "RemoveAdsAllGames")
		{
			isRemoveThisGame = true;
		}
		iapManager.selectedSku = null;

        // An empty reply or one containing ERROR: is shown as a failure, once the loading dialog is
        // closed. Any other reply is taken as the payment id and becomes the confirm data of the
        // success dialog.
        if ((string.IsNullOrEmpty(msg) || msg.Contains("ERROR:")) && GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
        // The empty-reply branch is checked first, so a null msg never reaches the Contains calls.
        // On success the loading dialog stays open until ClampUserRole closes it.
        if (string.IsNullOrEmpty(msg))
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY");
            GameManager.CreateConfirmationDialog(string.Empty, title, content, null);
        }
        else if (msg.Contains("ERROR:"))
        {
            GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), msg, null);
        }
        else
        {
            FirebaseSubscribeTopic.SubscribeUserPays();
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS");
            dialogNoAdsPurchaseSuccess = GameManager.CreateConfirmationDialog(string.Empty, title, content, null);
            // Confirming and closing both call ClampUserRole with the payment id. Confirm gets it
            // through confirmData, and close captures msg.
            dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
            dialogNoAdsPurchaseSuccess.closeAction = _ => ClampUserRole(msg);
            dialogNoAdsPurchaseSuccess.confirmData = msg;
        }
    }

    /// <summary>
    /// Closes the loading dialog, tells the first-launch offer dialog the purchase succeeded, and
    /// asks the account manager to upgrade the role for this payment id.
    /// </summary>
    void ClampUserRole(string paymentID)
    {
        PhoenixDebug.Log("TPX - ClampUserRole: " + paymentID);
        if (GameManager.mLoadingDialog != null)
        {
            PhoenixDebug.Log("TPX - ClampUserRole - GameManager.mLoadingDialog != null - CLOSING mLoadingDialog");
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }

        if (dialogDorbetorForever != null)
        {
            dialogDorbetorForever.PurchaseSuccess();
        }

        _accManager.ClampUserRole(paymentID, ClampUserRoleCallback);
    }

    /// <summary>
    /// An error code is the text after the last colon. For example, "ERROR:120" yields "120", the
    /// already-used case. Any other code triggers a connectivity check. On success the text is
    /// chosen premium first, then subscriber, and stays empty if neither flag is set. Then ads, the
    /// No Ads button and the badges refresh.
    /// </summary>
    void ClampUserRoleCallback(string msg)
	{
		PhoenixDebug.Log("ClampUserRoleCallback.msg: " + msg);
		if (msg.Contains("ERROR:"))
        {
			string code = msg.Substring(msg.LastIndexOf(":") + 1);
			PhoenixDebug.Log("Cannot upgrade User's Role");
            if (code == "120")
            {
				string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE");
				string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE");
				GameManager.CreateConfirmationDialog(string.Empty, title, content, null);
            }
			else
			{
				StartCoroutine(ServicesManager.Instance.checkInternetConnection(ClampUser_Error));
			}
		}
		else
		{
            string content = string.Empty;

            if (AccountManager.Instance.IsPremiumUser)
            {
                content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME");
            }
            else if (AccountManager.Instance.IsSubscribeUser)
            {
                content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
            }

            PhoenixDebug.Log("TPX - CLAMP USER ROLE CALLBACK\n" +
                " - IS PREMIUM USER: " + AccountManager.Instance.IsPremiumUser + "\n" +
                " - IS NO ADS VERSION: " + AccountManager.Instance.IsNoAdsVersion);

            dialogRemoveAdConfirmed = GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), content, CloseAllDialogsAfterBuyingNoAdsSuccess);
            GameSceneComponent.UpdateAds(false);
            GameSceneComponent.UpdateNoAdsButton();
            RefreshAlert();
        }
	}

	/// <summary>
	/// Closes every dialog, keeping only the role-confirmation dialog passed in.
	/// </summary>
	void CloseAllDialogsAfterBuyingNoAdsSuccess(string msg = "")
	{
		sceneController.CurrentGameScene.CloseAllDialog(dialogRemoveAdConfirmed);
	}

	/// <summary>
	/// With no connection it shows the connection error. With a connection it shows a
	/// restore-purchase error.
	/// </summary>
	void ClampUser_Error(bool isConnected)
    {
        if (!isConnected)
        {
			ServicesManager.Instance.showConnectionError();
		}
		else
		{
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR");
			GameManager.CreateConfirmationDialog(string.Empty, title, content, null);
		}
    }

	/// <summary>
	/// Example: an interactable No Ads button with IsNoAdsAlert true shows the badge. A paid user's
	/// disabled button, or an earlier click on it, hides the badge.
	/// </summary>
	public void RefreshAlert()
	{	
		alertNoAds.SetActive((btnNoAds.interactable && IsNoAdsAlert));
		alertNews.SetActive(AccountManager.Instance.IsNewNews);
	}

    /// <summary>
    /// Shows only when online, with the main-menu native ad loaded, and for a user who is neither
    /// no-ads nor under age. Otherwise the state flag stays as it was.
    /// </summary>
    public void ShowNativeBanner()
    {
        if (NetworkManager.Instance.IsConnect && _adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX) && !AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge)
        {
            isShowingNativeBanner = true;
            _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, true);
        }
    }

    public void HideNativeBanner()
    {
        // Clears the flag and asks the ads manager to hide the main-menu slot, even if nothing was
        // showing.
        isShowingNativeBanner = false;
        _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, false);
    }

    public void LoadNativeBanner()
    {
        _adManager.LoadNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
    }

    void ShowSubscribeDialog()
    {
        // The first-time flag is cleared below even when the dialog does not open, so later
        // dismissals never offer it.
        if (isFirstCrossPromotion && gameManager.ShouldShowSubscribeDialog() && AccountManager.Instance.UserAge >= AgeGatePolicy.EMAIL_COLLECTION_AGE)
        {
            dialogSubscribe = (DialogSubscribeNews)gameManager.DIALOG_OPENER.OpenDialog(prefabSubscribeNews);
            dialogSubscribe.onSubscribe = OnSubscribe;
        }
        isFirstCrossPromotion = false;
    }

    /// <summary>
    /// Stores the email-filled key before the request starts, whatever the request returns.
    /// </summary>
    void OnSubscribe(string data = null)
    {
        PlayerPrefs.SetInt(key_email_filled, 1);
        StartCoroutine(SubscribeNews(data));
    }

    /// <summary>
    /// Set by OpenAppStoreAndStartPhoenix and read and cleared by GoToActionPhase.
    /// </summary>
    public bool skipShowingAd = false;
    private bool startBtnClicked = false;
    private bool isPauseApplication = false;

    /// <summary>
    /// Shape of the JSON error reply. SubscribeNews reads only its title.
    /// </summary>
    [Serializable]
    public class MailChimpResult
    {
        public string type;
        public string title;
        public string status;
        public string detail;
        public string instance;
    }

    /// <summary>
    /// Adds the address to the mailing list. The Authorization header is built from the credential
    /// string as HTTP Basic, ASCII then Base64. The URL template takes the region and list id.
    /// </summary>
    IEnumerator SubscribeNews(string email)
    {
        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
        GameManager.mLoadingDialog.SetActiveButton(false);

        string basicAuthentication = "apiuser:MAILCHIMP_API_KEY" + "-" + "us10";
        string url = string.Format("https://{0}.api.mailchimp.com/3.0/lists/{1}/members/", "us10", "MAILCHIMP_LIST_ID");

        // The form's fields are never sent. Only its headers dictionary is reused with the
        // Authorization entry added. The body posted is the JSON string built by concatenation.
        WWWForm form = new WWWForm();
        form.AddField("email_address", email);
        form.AddField("status", "subscribed");

        string data = "{\"status\": \"subscribed\", \"email_address\": \"" + email + "\" }";

        PhoenixDebug.Log("Form data: " + data);
        Dictionary<string, string> headers = form.headers;
        headers["Authorization"] = ("Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(basicAuthentication)));

        using WWW www = new WWW(url, System.Text.Encoding.ASCII.GetBytes(data), headers);

        // Checks for completion every half second, so the loading dialog stays up for at least one
        // such wait.
        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }

        PhoenixDebug.Log(www.text);
        GameManager.mLoadingDialog.FinishedLoading();
        GameManager.mLoadingDialog = null;
        // On success the dialog is hidden for the future and the game moves on. On an error, the
        // title field of the JSON reply is shown in the open subscribe dialog, or the request's
        // error when the reply holds no JSON (no connection).
        if (String.IsNullOrEmpty(www.error))
        {
            DialogSubscribeNews.HideSubscribeDialog = true;
            GoToActionPhase();
            PhoenixDebug.Log(www.text);
        }
        else
        {
            MailChimpResult result = null;
            try { result = JsonUtility.FromJson<MailChimpResult>(www.text); } catch (ArgumentException) { }
            dialogSubscribe.txtError.text = result != null ? result.title : www.error;
            PhoenixDebug.Log(www.error);
            PhoenixDebug.Log(www.text);
        }
    }

    void OnDisable()
    {
        // The banner is hidden whenever the menu is disabled, and the menu's loaded handlers let go,
        // so it does not come back on screen over other scenes.
        isShowingNativeBanner = false;
        _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, false);
        // With the event null again, the next RefreshBanner registers its handler afresh.
        _adManager.onActionBannerLoadedEvent = null;
    }
}
