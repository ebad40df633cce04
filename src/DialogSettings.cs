/*
 * Drives a settings dialog with toggles for cloud save, sound and a graphics filter, and buttons
 * that open sub-dialogs, a contact web page, a social invite and a purchase restore. Preconfigure
 * stores the current scene and music clip and picks which button rows show, while OnEnable and a
 * one-second timer in Update keep the cloud, sound and invite rows in step with account and sound
 * state. Handlers that need the network store themselves in NetworkManager.onRetryCallback before
 * showing a no-internet dialog, so a retry re-enters the same handler. The filter choice persists
 * in PlayerPrefs under a single key, read in Start and flipped in OnFilterOptionPressed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using MyClasses;

public class DialogSettings : BaseGameDialog {
    public delegate void OnBtnFBInviteClicked(GameObject sender);

    public DialogControls mPrefabDialogControl;
    public DialogInformation mPrefabDialogInformation;
    public DialogSendMessage mPrefabDialogSendMessage;
    public DialogGraphicsSettings mPrefabDialogGraphicSettings;
    public AgeGateGG mPrefabDialogAgeGate;

    public GameObject mBtnGooglePlus;
    public GameObject mBtnGameCenter;
    public GameObject mBtnControlSettings;
    public GameObject mBtnGraphicSettings;

    public GameObject mBtnFilter;
    public GameObject mBtnChangeAge;
    public GameObject mWebviewDorbetor;
    private RectTransform mWebviewRectTrans;
    private GameObject mIconLoading;

    public MyUGUIScrollView mScrollView;
    public Transform mGroupButton;
    public Text mTxtCloud;
    public Text mTxtSound;
    public Text mTxtGraphicFilter;

    public OnBtnFBInviteClicked onBtnFBInvitedClicked;

    private MediaPlayerCtrl mMediaPlayerCtrl;

    private BaseGameScene mCurScene;
    private AudioClip mCurAudioClip;
    private GameObject mInvite;
    private GameObject mRestore;
    private float mTimeScroll;
    private float mTimeRefresh;

    /// <summary>
    /// PlayerPrefs key for the filter mode: 1 means classic, 0 smooth, and a missing key reads as
    /// classic.
    /// </summary>
    private const string KEY_CLASSIC_FILTER = "key_classic_filter";

    #region monobehaviour

    private void Start() 
    {
        mBtnGooglePlus.SetActive(true);
        mBtnGameCenter.SetActive(false);
        mBtnGraphicSettings.SetActive(false);
        mBtnControlSettings.SetActive(true);
        mBtnChangeAge.SetActive(false);

        // The webview is looked up by name only when no object was assigned in the Inspector, so
        // mWebviewRectTrans and mIconLoading are set only in this branch and otherwise stay null.
        if (mWebviewDorbetor == null) {
            var parent = MyUtilities.FindRootObject("Canvas");
            mWebviewDorbetor = MyUtilities.FindChildObject(parent, "WebviewDorbetor");
            var newsWebview = MyUtilities.FindChildObject(mWebviewDorbetor, "NewsWebview");
            mWebviewRectTrans = newsWebview.GetComponent<RectTransform>();
            mIconLoading = MyUtilities.FindChildObject(mWebviewDorbetor, "IconLoading");
            if (mIconLoading != null)
            {
                mIconLoading.SetActive(false);
            }
        }

        // With no saved value the default 1 applies, so a first launch shows the classic label.
        var classicMode = PlayerPrefs.GetInt(KEY_CLASSIC_FILTER, 1) == 1;
        mTxtGraphicFilter.text = MyLocalizationManager.LoadKey(classicMode ? 
                                                               "_SETTINGS_FILTER_CLASSIC" : 
                                                               "_SETTINGS_FILTER_SMOOTH");
    }

    private void OnEnable() 
    {
        // Found once and cached; it can stay null when no player exists, which OnClickSound checks
        // before setting volume.
        if (mMediaPlayerCtrl == null)
        {
            mMediaPlayerCtrl = FindObjectOfType<MediaPlayerCtrl>();
        }

        _Refresh();
        // Arms both timers used by Update: a one-off scroll after 0.1 s and a refresh every second
        // while enabled.
        mTimeScroll = 0.1f;
        mTimeRefresh = 1;
    }

    private void Update() 
    {
        // Counts down once: at about 60 frames per second (deltaTime near 0.0167) the scroll view
        // moves to its start on roughly the sixth frame, then this branch stays idle until the
        // next OnEnable.
        if (mTimeScroll > 0f) {
            mTimeScroll -= Time.deltaTime;
            if (mTimeScroll <= 0f) {
                mScrollView.MoveToStart(0.2f);
            }
        }

        if (mTimeRefresh > 0f) {
            mTimeRefresh -= Time.deltaTime;
            if (mTimeRefresh <= 0f) {
                // Re-arming to 1 makes this a repeating one-second poll, so changes made elsewhere
                // (sign-in, sound) show up without reopening the dialog.
                mTimeRefresh = 1;
                _Refresh();
            }
        }
    }

    #endregion

    public void Preconfigure(BaseGameScene curGameScene,
                             AudioClip curAudioClip,
                             string dialogTitle,
                             List<EnumCollection.SettingsType> 
                             settingsTypeActiveList = null) 
    {
        mCurScene = curGameScene;
        mCurAudioClip = curAudioClip;

        // Assumes the children of mGroupButton are ordered like the SettingsType values, since
        // each value is used as a child index.
        foreach (EnumCollection.SettingsType type in Enum.GetValues(typeof(EnumCollection.SettingsType)))
        {
            var item = mGroupButton.GetChild((int)type).gameObject;
            if (item != null)
            {
                // A null list shows every row; otherwise only the listed types are shown.
                item.SetActive(settingsTypeActiveList == null || 
                               settingsTypeActiveList.Contains(type));

                if (type == EnumCollection.SettingsType.CloudSave)
                {
                    // Overrides the line above, so the CloudSave row is hidden even when listed.
                    item.SetActive(false);
                }
                else if (type == EnumCollection.SettingsType.Invite)
                {
                    // Kept so _Refresh can show or hide the invite row by the age-gate rule on
                    // every poll.
                    mInvite = item;
                }
                else if (type == EnumCollection.SettingsType.RestorePurchases)
                {
                    mRestore = item;
                }
            }
        }
    }

    public void _Refresh() 
    {
        // Looked up lazily by the spawned object's name, so the dialog works even when the field
        // was not set before the first refresh.
        if (gameManager == null)
        {
            gameManager = GameObject.Find("GameCore(Clone)")
                                    .GetComponent<GameManager>();
        }

        // Cloud shows on only when the user is authenticated and cloud save is enabled; either
        // being false gives the off label.
        mTxtCloud.text = MyLocalizationManager.LoadKey(AccountManager.Instance.IsAuthenticated &&
                                                       AccountManager.Instance.IsCloudSave ?
                                                       "_SETTINGS_CLOUD_ON" :
                                                       "_SETTINGS_CLOUD_OFF");

        mTxtSound.text = MyLocalizationManager.LoadKey(
            gameManager.SOUND_ENABLE == true ? "_SETTINGS_MUSIC_ON" : "_SETTINGS_MUSIC_OFF");

        if (mInvite != null)
        {
            // Re-evaluated on each refresh, so the invite row can appear or vanish while the
            // dialog is open; Preconfigure's choice is overwritten here.
            mInvite.SetActive(AgeGatePolicy.IsSocialNetworksAvailable);
        }
    }

    public void OnClickClose() 
    {
        OnCloseClicked("true");
    }

    public void OnClickInvite(bool isConnected) 
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            // The handler's bool signature matches the retry callback, so the retry can call it
            // directly.
            NetworkManager.Instance.onRetryCallback = OnClickInvite;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry,
                                                             null,
                                                             "SignInFB",
                                                             true);
        }
        else
        {
            if (onBtnFBInvitedClicked != null) 
            {
                onBtnFBInvitedClicked(gameObject);
            }
        }
        // The sound effect plays in both branches, including when only the no-internet dialog is
        // shown.
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
    }

    public void OnClickCloud()
    {
        if (AccountManager.Instance.IsAuthenticated && 
            ServicesManager.Instance.isAccessTokenValid()) {

            // Toggling is only possible with a valid session; otherwise the user is sent to sign
            // in or to the no-internet dialog.
            AccountManager.Instance.IsCloudSave = !AccountManager.Instance.IsCloudSave;
            _Refresh();
        }
        else
        {
            if (!NetworkManager.Instance.IsConnect)
            {
                // Wrapped in a lambda because this handler takes no argument, unlike the retry
                // callback.
                NetworkManager.Instance.onRetryCallback = isConnected => OnClickCloud();
                gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry,
                    null,
                    null,
                    true);
            }
            else
            {
                ServicesManager.Instance.ShowRequiredSignIn();
            }
        }
    }

    public void OnClickSound() 
    {
        // The label, music and video volume below all read SOUND_ENABLE after this save call.
        gameManager.SaveSoundSetting(!gameManager.SOUND_ENABLE);
        mTxtSound.text = MyLocalizationManager.LoadKey(
            gameManager.SOUND_ENABLE == true ? "_SETTINGS_MUSIC_ON" : "_SETTINGS_MUSIC_OFF");
        
        if (mCurScene != null) {
            if (!gameManager.SOUND_ENABLE) {
                mCurScene.StopMusic();
            }
            else {
                // Music restarts only when Preconfigure supplied a clip; without one, turning
                // sound on leaves the scene silent until something else plays.
                if (mCurAudioClip != null) {
                    mCurScene.PlayMusic(mCurAudioClip);
                }
            }
        }

        if (mMediaPlayerCtrl != null) {
            mMediaPlayerCtrl.SetVolume(gameManager.SOUND_ENABLE ? 1 : 0);
        }
        _Refresh();
    }

    public void OnButtonGraphicsSettingsPressed()
    {
        gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogGraphicSettings);
    }

    public void OnClickRestore(bool isConnected) 
    {
        // Decision order: in the no-ads version a user who is not a premium subscriber sees the
        // already-purchased dialog; everyone else then needs a connection, then sign-in, then a
        // scene with a game component before the restore runs.
        var showAlreadyPurchasedDialog = true;
        if (AccountManager.Instance.IsNoAdsVersion)
        {
            if (AccountManager.Instance.IsPremiumUser && 
                AccountManager.Instance.isSubscriptionAllowed)
            {
                showAlreadyPurchasedDialog = false;
            }
        }
        else
        {
            showAlreadyPurchasedDialog = false;
        }

        if (showAlreadyPurchasedDialog)
        {
            var title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_NO_ADS_ALREADY");
            var content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_NO_ADS_ALREADY");
            gameManager.CreateConfirmationDialog(string.Empty,
                                                 title,
                                                 content,
                                                 null);
        }
        else if (!NetworkManager.Instance.IsConnect) 
        {
            NetworkManager.Instance.onRetryCallback = OnClickRestore;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, 
                                                             null, 
                                                             null,
                                                             true);
        }
        else if (!AccountManager.Instance.IsAuthenticated) 
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
        else if (mCurScene != null && mCurScene.GameSceneComponent != null) 
        {
            // The flag is set before the restore call so the play scene skips an ad when the app
            // resumes.
            if (gameManager.PlayGameScene)
            {
                gameManager.PlayGameScene.skipShowingAdOnResume = true;
            }
            mCurScene.GameSceneComponent.RestorePurchase();

        }



    }


    public void OnClickControl()
    {
        gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogControl);
    }

    public void OnClickInformation(bool isConnected) {
        if (!NetworkManager.Instance.IsConnect)
        {
            // A retry reopens this handler, which checks the connection again before opening the
            // information dialog.
            NetworkManager.Instance.onRetryCallback = OnClickInformation;
            gameManager.CreateNoInternetDialog(String.Empty,
                                               NetworkManager.Instance.OnConnectionRetry,
                                               null,
                                               true);
        }
        else
        {
            gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogInformation);
        }

    }


    public void OnClickSendMessage(bool isConnected) 
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnClickSendMessage;
            gameManager.CreateNoInternetDialog(String.Empty,
                                               NetworkManager.Instance.OnConnectionRetry,
                                               null,
                                               true);
        }
        else
        {
            // Looked up on each click, and the same link is logged and then opened in the web page
            // view.
            WebviewManager wm = FindObjectOfType<WebviewManager>();

            PhoenixDebug.Log("REQUESTED LINK: " + wm.LinkContact);
            PhoenixWebview.ShowWebPage(wm.LinkContact);
        }

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }

    }

    private void OnCloseWebview() 
    {
        if (mWebviewDorbetor != null) {
            mWebviewDorbetor.SetActive(false);
        }
        // Hides the loading icon too, so a load still in progress does not leave it showing after
        // close.
        OnEnableIconLoading(false);
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.CLOSE);
        }
    }

    private void OnEnableIconLoading(bool status)
    {
        if (mIconLoading != null)
        {
            mIconLoading.SetActive(status);
        }
    }

    public void OnClickChangeAge() 
    {
        var dialog = (AgeGateGG) gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogAgeGate);
        if (dialog != null)
        {
            // Lets the device back button close the age gate when opened from settings.
            dialog.CanBeClosedByPhysicalBackBtn = true;
        }
    }

    public void OnFilterOptionPressed()
    {
        // Reads the current mode and stores the opposite: a stored 1 (classic) becomes 0, the
        // label switches to smooth, and the manager receives false.
        var isClassicMode = PlayerPrefs.GetInt(KEY_CLASSIC_FILTER, 1) == 1;
        PlayerPrefs.SetInt(KEY_CLASSIC_FILTER, isClassicMode ? 0 : 1);

        mTxtGraphicFilter.text = MyLocalizationManager.LoadKey(!isClassicMode ? 
                                                                 "_SETTINGS_FILTER_CLASSIC" : 
                                                                 "_SETTINGS_FILTER_SMOOTH");

        // The filter is applied at once only when a PhoenixManager exists; otherwise only the
        // saved preference changes.
        if (FindObjectOfType<PhoenixManager>())
        {
            FindObjectOfType<PhoenixManager>().SetClassicFilterMode(!isClassicMode);
        }

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }
    }
}
