/*
 * Runs the in-game scene's pause, resume and exit flow, linking the game loop in phoenixManager,
 * on-screen touch controls, dialogs and the ad manager. OnSettingButtonClick and InterruptGame
 * hide the pause button, freeze the game and stop input updates. Resume then decides whether an
 * interstitial must play first; if so, it waits for the dismissal event before ReturnToGame
 * restores everything. OnApplicationPause marks an ad as due and opens the pause dialog, so coming
 * back to the app passes through Resume. The enabled flag of btnPauseImage acts as the
 * running/paused state, and touch controls come back after a short countdown in Update.
 */
using FyberPlugin;
using InControl;
using MyClasses;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PlayGameScene : BaseGameScene
{
	[Inject]
	public AnalyticsManager analyticsManager;

	[Inject]
	protected AdsManager _adManager;

	[Inject]
	protected WebviewManager _webviewManager;

	[Inject]
	protected GameInputController _inputController;

	[Inject]
	protected FacebookManager _facebookManager;

	[Inject]
	protected SaveManager saveManager;

	public Image btnPauseImage;

	public PhoenixManager phoenixManager;

	public SceneOpener sceneOpener;

	public BaseGameDialog prefabEmail;

	public BaseGameDialog prefabDialogSaveLoad;

	public BaseGameDialog prefabDialog2Buttons;

	public BaseGameDialog prefabDialogPause;

	public BaseGameDialog prefabDialogSettings;

	public BaseGameDialog prefabLoadingAd;

	public GameObject IgnoreDetectControllerZone;

	public GameObject fpsDebugArea;

	public Camera uiCamera;

	/// <summary>
	/// Built on the first Options call and reused for every later settings dialog.
	/// </summary>
	private List<EnumCollection.SettingsType> enabledSettingTypeList;

	public GameObject webviewFeedback;

	public GameObject webViewIconLoading;

	public RectTransform webViewRectTrans;

	public ControlLayoutManager controlLayoutManager;

	public DialogRewind dialogRewind;

	private DialogPause dialogPause;

	/// <summary>
	/// Snapshot of TouchManager.ControlsEnabled taken when pausing, written back when the resume
	/// countdown ends.
	/// </summary>
	private bool touchManagerEnabled;

	/// <summary>
	/// Countdown in seconds; a positive value means a touch-control restore is pending. Pausing
	/// sets -1 so a pending restore cannot fire while paused.
	/// </summary>
	private float timeResumeTouchManager;

	private bool isPauseApplication;

	/// <summary>
	/// Set in OnApplicationPause; cleared by ReturnToGame, ReturnToGameOnRewind, onSaveCompleted
	/// and Resume's skip path.
	/// </summary>
	private bool shouldShowAdOnResume;

	/// <summary>
	/// While true, OnApplicationPause does not open the pause dialog.
	/// </summary>
	public bool isInterruptedByRewindRewardVideo;

	/// <summary>
	/// Forwards to the ad manager. ShareFB and Invite_Social set it so that leaving the app to
	/// share does not cost an ad; Resume clears it on its skip path.
	/// </summary>
	public bool skipShowingAdOnResume
	{
		get
		{
			return _adManager.skipShowingAdOnResume;
		}
		set
		{
			_adManager.skipShowingAdOnResume = value;
		}
	}

	private void OnEnable()
	{
		dialogRewind.Setup(_adManager, phoenixManager);
		gameManager.PlayGameScene = this;
		_inputController.enabled = true;
		// Start calls into controlLayoutManager, so it must be found here first.
		controlLayoutManager = UnityEngine.Object.FindObjectOfType<ControlLayoutManager>();
	}

	public void Start()
	{
		if (GameSceneComponent == null)
		{
			GameSceneComponent = new GameSceneComponent(this);
		}
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on during play.
		Screen.sleepTimeout = -1;
		TouchManager.ControlsEnabled = true;
		TouchManager.Instance.enableControlsOnTouch = true;
		// Preloads the pause-menu native ad once, so it is ready when the pause dialog opens.
		if (!_adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX))
		{
			_adManager.LoadNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
		}
		// Inspector references take priority; the child lookups by name are used only when those
		// references are left empty.
		if (webViewRectTrans == null)
		{
			webViewRectTrans = MyUtilities.FindChildObject(webviewFeedback, "NewsWebview").GetComponent<RectTransform>();
		}
		if (webViewIconLoading == null)
		{
			webViewIconLoading = MyUtilities.FindChildObject(webviewFeedback, "IconLoading");
		}
		if (_webviewManager)
		{
			_webviewManager.onEnableIconLoading = OnEnableIconLoading;
		}
		SetFPSIndicatorStatus(false);
		controlLayoutManager.PrintOffsetByScreenPercent();
		controlLayoutManager.ApplyControllerLayout();
	}

	private void Update()
	{
		// Escape (the Android back button) is handled in priority order: close the webview, quit
		// if a forced-update dialog is open, open pause when the scene is in the foreground,
		// otherwise close the top dialog.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (webviewFeedback != null && webviewFeedback.activeInHierarchy)
			{
				_webviewManager.Hide();
			}
			else if (dialogForceUpdateNewVersion != null)
			{
				Application.Quit();
			}
			else if (base.IsForeground)
			{
				OnSettingButtonClick();
			}
			else
			{
				ClosePopDialog(string.Empty);
			}
		}
		// Example: ReturnToGame sets 0.1, so at 60 fps the saved control state comes back after
		// about six frames.
		if (timeResumeTouchManager > 0f)
		{
			timeResumeTouchManager -= Time.deltaTime;
			if (timeResumeTouchManager <= 0f)
			{
				TouchManager.ControlsEnabled = touchManagerEnabled;
				TouchManager.Instance.enableControlsOnTouch = true;
			}
		}
	}

	private void OnApplicationPause()
	{
		// An ad is only due for users without no-ads, paid or under-age status, and not when the
		// pause was caused by an interstitial itself.
		if (!AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsLocalPaidUser && !AccountManager.Instance.IsUnderAge && !_adManager.IsInterstitialShowing)
		{
			shouldShowAdOnResume = true;
		}
		if (!isInterruptedByRewindRewardVideo)
		{
			OnSettingButtonClick();
		}
	}

	public void SetFPSIndicatorStatus(bool enabled)
	{
		if (fpsDebugArea != null)
		{
			fpsDebugArea.SetActive(enabled);
		}
		// Stored as 1 when shown and 0 when hidden.
		PlayerPrefs.SetInt("key_show_fps", (!enabled) ? 0 : 1);
	}

	/// <summary>
	/// Pauses and asks for confirmation; the positive button leads to the exit flow and the
	/// negative one resumes through CloseDialog.
	/// </summary>
	public void OnBtnBackClicK()
	{
		phoenixManager.PauseGame();
		Dialog2Buttons dialog2Buttons = (Dialog2Buttons)GameManager.DIALOG_OPENER.OpenDialog(prefabDialog2Buttons);
		dialog2Buttons.positiveAction += ExitToMainMenu;
		dialog2Buttons.negativeAction += CloseDialog;
	}

	public void OnSettingButtonClick()
	{
		// A disabled image means the game is already paused, so repeated calls while paused do
		// nothing.
		if (btnPauseImage.enabled)
		{
			touchManagerEnabled = TouchManager.ControlsEnabled;
			timeResumeTouchManager = -1f;
			btnPauseImage.gameObject.SetActive(false);
			dialogPause = (DialogPause)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogPause);
			if (dialogPause != null)
			{
				// The dialog cannot be dismissed indirectly; closing it and pressing resume both
				// go through Resume.
				dialogPause.CanBeClosedIndirectly = false;
				dialogPause.onClosePopDialogAction += Resume;
				dialogPause.onResumeButtonClicked += Resume;
				dialogPause.onMainButtonClicked += ExitToMainMenu;
				dialogPause.onShareButtonClicked += ShareFB;
				dialogPause.onSaveButtonClicked += Save;
				dialogPause.onOptionsButtonClicked += Options;
				phoenixManager.PauseGame();
				btnPauseImage.enabled = false;
				_inputController.isEnableUpdate = false;
			}
			else
			{
				// No pause dialog opened, so the game keeps running and its pause button comes back.
				btnPauseImage.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Freezes the game the same way as pausing, but opens no dialog.
	/// </summary>
	public void InterruptGame()
	{
		if (btnPauseImage.enabled)
		{
			touchManagerEnabled = TouchManager.ControlsEnabled;
			timeResumeTouchManager = -1f;
			btnPauseImage.gameObject.SetActive(false);
			phoenixManager.PauseGame();
			btnPauseImage.enabled = false;
			_inputController.isEnableUpdate = false;
		}
	}

	public void Save(GameObject sender = null)
	{
	}

	public void Options(GameObject sender = null)
	{
		DialogSettings dialogSettings = (DialogSettings)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSettings);
		if (dialogSettings != null)
		{
			string title = MyLocalizationManager.LoadKey("_OPTIONS_TITLE");
			if (enabledSettingTypeList == null)
			{
				enabledSettingTypeList = new List<EnumCollection.SettingsType>();
				enabledSettingTypeList.Add(EnumCollection.SettingsType.GameCenter);
				enabledSettingTypeList.Add(EnumCollection.SettingsType.GooglePlus);
				enabledSettingTypeList.Add(EnumCollection.SettingsType.Music);
				enabledSettingTypeList.Add(EnumCollection.SettingsType.RestorePurchases);
				enabledSettingTypeList.Add(EnumCollection.SettingsType.ControlSettings);
			}
			dialogSettings.Preconfigure(this, null, title, enabledSettingTypeList);
			dialogSettings.onBtnFBInvitedClicked = Invite_Social;
		}
	}

	/// <summary>
	/// Three outcomes: resume at once, show a loaded interstitial and resume when it is dismissed,
	/// or start loading one and resume on its dismissal.
	/// </summary>
	public void Resume(GameObject sender = null)
	{
		if (SkipAdOnResume())
		{
			shouldShowAdOnResume = false;
			_adManager.skipShowingAdOnResume = false;
			ReturnToGame();
		}
		else if (shouldShowAdOnResume)
		{
			// Subscribed before showing so the dismissal reaches ReturnToGame, which unsubscribes
			// itself so a later ad does not resume again.
			_adManager.onActionInterstitialDismissedEvent += ReturnToGame;
			if (_adManager.IsInterstitialLoaded)
			{
				_adManager.ShowInterstitial();
				return;
			}
			PhoenixDebug.Log("#ADS - PlayGameScene INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
			// When the skip check is false, shouldShowAdOnResume is true, so this branch is always
			// reached. The subscription above stays in place while the foreground load runs up to
			// three attempts.
			_adManager.interstitialReloadAttempts = 3;
			_adManager.LoadInterstitialInForeground(true);
		}
	}

	private void CacheNextInterstitialAd(string data = "")
	{
		_adManager.LoadInterstitialInBackground(false);
	}

	/// <summary>
	/// The ad is skipped if any single condition is true, for example when there is no connection
	/// or a loading dialog is open.
	/// </summary>
	private bool SkipAdOnResume()
	{
		bool willSkip = (!NetworkManager.Instance.IsConnect || AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsLocalPaidUser || AccountManager.Instance.IsUnderAge || GameManager.mLoadingDialog != null || _adManager.skipShowingAdOnResume || !shouldShowAdOnResume);
		PhoenixDebug.LogError("#ADS - Check SkipAdOnResume\n!NetworkManager.Instance.IsConnect = " + !NetworkManager.Instance.IsConnect + "\nAccountManager.Instance.IsNoAdsVersion = " + AccountManager.Instance.IsNoAdsVersion + "\nAccountManager.Instance.IsLocalPaidUser = " + AccountManager.Instance.IsLocalPaidUser + "\nAccountManager.Instance.IsUnderAge = " + AccountManager.Instance.IsUnderAge + "\n(GameManager.mLoadingDialog != null) = " + (GameManager.mLoadingDialog != null) + "\n_adManager.skipShowingAdOnResume = " + _adManager.skipShowingAdOnResume + "\n!shouldShowAdOnResume = " + !shouldShowAdOnResume + "\nwillSkip = " + willSkip);
		return willSkip;
	}

	/// <summary>
	/// Reverses every pause step. The unused data parameter lets it serve as the
	/// interstitial-dismissed handler.
	/// </summary>
	public void ReturnToGame(string data = "")
	{
		phoenixManager.ResumeGame();
		btnPauseImage.enabled = true;
		btnPauseImage.gameObject.SetActive(true);
		timeResumeTouchManager = 0.1f;
		_inputController.isEnableUpdate = true;
		controlLayoutManager.ApplyControllerLayout();
		_adManager.onActionInterstitialDismissedEvent -= ReturnToGame;
		shouldShowAdOnResume = false;
	}

	/// <summary>
	/// Same restore as ReturnToGame, except that it does not call phoenixManager.ResumeGame.
	/// </summary>
	public void ReturnToGameOnRewind(string data = "")
	{
		btnPauseImage.enabled = true;
		btnPauseImage.gameObject.SetActive(true);
		timeResumeTouchManager = 0.1f;
		_inputController.isEnableUpdate = true;
		controlLayoutManager.ApplyControllerLayout();
		_adManager.onActionInterstitialDismissedEvent -= ReturnToGame;
		shouldShowAdOnResume = false;
	}

	/// <summary>
	/// The yes button saves and then opens the main menu; the no button opens it without saving.
	/// </summary>
	public void ExitToMainMenu(string data)
	{
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_EXIT_TO_MAIN_MENU");
		string desc = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_EXIT_TO_MAIN_MENU");
		string textPositive = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_SAVE_GAME");
		string textNegative = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_QUIT");
		gameManager.CreateYesNoDialog(string.Empty, title, desc, textPositive, textNegative, _OnClickSave, _OnClickCancel, true, true, null);
	}

	private void _OnClickCancel(string msg)
	{
		sceneOpener.OpenScene("MainMenu");
	}

	private void _OnClickSave(string msg)
	{
		saveAndGoMainMenuWhenCompleted();
	}

	public void ShareFB(GameObject sender = null)
	{
		_adManager.skipShowingAdOnResume = true;
		if (_facebookManager == null)
		{
			// If injection left the field empty, it falls back to finding the core object by name.
			_facebookManager = GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();
		}
		// The game's image data is handed to the share call before it starts.
		_facebookManager.tempData = phoenixManager.GetRawImgData();
		_facebookManager.OnShare();
	}

	public void Invite_Social(GameObject sender = null)
	{
		_adManager.skipShowingAdOnResume = true;
		if (_facebookManager == null)
		{
			_facebookManager = GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();
		}
		_facebookManager.OnInvite();
	}

	/// <summary>
	/// Saves and stays in the game, whereas saveAndGoMainMenuWhenCompleted saves and then leaves
	/// for the main menu.
	/// </summary>
	public void SaveAndCloseWhenCompleted()
	{
		DialogSaveLoad dialogSaveLoad = (DialogSaveLoad)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSaveLoad, "save");
		dialogSaveLoad.onLoadingAdCanceled = OnLoadingAdCanceled;
		dialogSaveLoad.onSaveCompleted = onSaveCompleted;
	}

	private void saveAndGoMainMenuWhenCompleted()
	{
		DialogSaveLoad dialogSaveLoad = (DialogSaveLoad)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSaveLoad, "save");
		dialogSaveLoad.onLoadingAdCanceled = OnLoadingAdCanceled;
		dialogSaveLoad.onSaveCompleted = OnSaveCompletedAndGoMainMenu;
	}

	public void CloseDialog(string data)
	{
		phoenixManager.ResumeGame();
	}

	public void OnBtnEmailClicked()
	{
		gameManager.DIALOG_OPENER.OpenDialog(prefabEmail);
	}

	public int GetGenesisHighScore()
	{
		return phoenixManager.GetLocalGenesisHighScore();
	}

	private void OpenFeedbackDialog(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			// Passes itself as the retry action, so the no-internet dialog can try again.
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

	private void OnCloseFeedbackDialog()
	{
		if (webviewFeedback != null)
		{
			webviewFeedback.SetActive(false);
		}
		OnEnableIconLoading(false);
		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}
		// Lets the pause dialog show ads again once the feedback view is closed.
		if (dialogPause != null)
		{
			dialogPause.AllowShowAds = true;
		}
	}

	private void OnSaveCompletedAndGoMainMenu(string data = null)
	{
		sceneOpener.OpenScene("MainMenu");
	}

	/// <summary>
	/// Compares data without regard to case: "true" shows success followed by the rate-us check,
	/// "false" shows an error, and any other value shows no dialog. The pending resume ad is
	/// cleared in every case.
	/// </summary>
	private void onSaveCompleted(string data = null)
	{
		sceneController.CurrentGameScene.ClosePopDialog(null);
		PhoenixDebug.LogError("PHX - SAVE COMEPLETED - DATA = " + data);
		if (data.ToLower() == "true")
		{
			PhoenixDebug.LogError("PHX - SAVE SUCCESS");
			gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_SAVE_COMPLETE"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGNED_IN_SUCCESS"), CheckAndShowRateUsDialog);
		}
		else if (data.ToLower() == "false")
		{
			PhoenixDebug.LogError("PHX - SAVE FAILED");
			gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR"), null);
		}
		shouldShowAdOnResume = false;
	}

	private void OnLoadingAdCanceled(string data = null)
	{
		// Cancelling the loading ad still leads to the rate-us check.
		CheckAndShowRateUsDialog();
	}

	private void CheckAndShowRateUsDialog(string data = null)
	{
		if (gameManager.ShouldShowRateUsDialog(GameManager.RateUsPlacement.CloudSave))
		{
			Dialog2Buttons dialog2Buttons = gameManager.CreateRateUsDialog(gameManager.OpenAppStore, OpenFeedbackDialog, null);
			// Closing the rate-us dialog leaves the other open dialogs in place.
			dialog2Buttons.forceCloseAllDialogsWhenClose = false;
		}
	}

	private void OnEnableIconLoading(bool status)
	{
		webViewIconLoading.SetActive(status);
	}

	private void OnDisable()
	{
	}
}
