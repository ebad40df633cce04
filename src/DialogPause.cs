/*
 * Runs the in-game pause menu. It reports opening and closing to analytics, keeps a native ad
 * banner refreshed while open, shrinks the button grid on short screens, and forwards button taps
 * to public delegates. For the banner, RefreshNativeBanner requests a load and hooks a one-shot
 * handler on the ads manager, which shows the banner once it has loaded; the lifecycle methods and
 * AllowShowAds also show or hide it. Saving first waits behind a loading dialog for any running
 * cloud save sync, and isLock ignores repeat Save or Resume taps for one second.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenject;

public class DialogPause : BaseGameDialog
{
    [Inject]
    private AnalyticsManager _analyticsManager;
    public AdsManager _adManager;

    public delegate void OnShareButtonClicked(GameObject sender);

    public delegate void OnNativeAdButtonClicked(GameObject sender);

    public delegate void OnResumeButtonClicked(GameObject sender);

    public delegate void OnMainButtonClicked(GameObject sender);

    public delegate void OnOptionsButtonClicked(GameObject sender);

    public delegate void OnSaveButtonClicked(GameObject sender);

    public Action<string> onMainButtonClicked;
    public OnSaveButtonClicked onSaveButtonClicked;
    public OnResumeButtonClicked onResumeButtonClicked;
    public OnShareButtonClicked onShareButtonClicked;
    public OnNativeAdButtonClicked onNativeAdButtonClicked;
    public OnOptionsButtonClicked onOptionsButtonClicked;

    public DialogSaveLoad prefabDialogSave;

    public bool isShowingNativeBanner = false;

    private GameObject m_Buttons = null;

    private bool allowShowAds = true;

    /// <summary>
    /// Setting false hides the pause-menu native ad at once, and setting true starts a refresh.
    /// ShowNativeBanner also checks this flag, so a loaded banner stays hidden while it is false.
    /// </summary>
    public bool AllowShowAds
    {
        get { return allowShowAds; }
        set
        {
            allowShowAds = value;
            if (!allowShowAds)
            {
                _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX, false);
            }
            else
            {
                RefreshNativeBanner();
            }
        }
    }

    /// <summary>
    /// Takes the ads manager from the scene's PlayGameScene, so one must exist when the dialog
    /// wakes.
    /// </summary>
    private void Awake()
    {
        _adManager = FindObjectOfType<PlayGameScene>().GameSceneComponent.GetAdsManager();
    }

    private void Start()
    {
        // Falls back to the component on the GameCore clone when injection left the analytics
        // manager unset.
        if (_analyticsManager == null)
        {
            GameObject coreObj = GameObject.Find("GameCore(Clone)");
            _analyticsManager = coreObj.GetComponent<AnalyticsManager>();
        }

        _analyticsManager.PauseMenuOpen();

        // The ten-second refresh loop only runs for players who can be shown ads.
        if (!AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge)
        {
            StartCoroutine(CRRefreshNativeAds());
        }

        // The resize below requires a direct child named Buttons; if there are several, the last
        // one found wins.
        foreach (Transform child in this.transform)
        {
            if (child.gameObject.name == "Buttons")
            {
                m_Buttons = child.gameObject;
            }
        }
        // On screens under 700 pixels tall, cells shrink to 80 percent, so 200 by 100 becomes 160
        // by 80. The grid also moves down 25 units, and each button's Text children move up 20
        // units.
        if (Screen.currentResolution.height < 700)
        {
            Vector2 currentCellSize = (m_Buttons.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize);
            m_Buttons.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(currentCellSize.x * 0.8f, currentCellSize.y * 0.8f);
            Vector3 pos = m_Buttons.transform.localPosition;
            pos.y -= 25;
            pos.z = 0;
            m_Buttons.transform.localPosition = pos;

            // Labels are collected first and moved afterwards; only grandchildren of the grid that
            // carry a Text component are moved.
            System.Collections.Generic.List<GameObject> gos = new System.Collections.Generic.List<GameObject>();
            foreach (Transform child in m_Buttons.transform)
            {
                foreach (Transform c in child.transform)
                {
                    if (c.GetComponent<UnityEngine.UI.Text>() != null)
                    {
                        gos.Add(c.gameObject);
                    }
                }
            }
            for (int i = 0; i < gos.Count; i++)
            {
                GameObject g = gos[i];
                Vector3 temp = g.transform.localPosition;
                temp.y += 20;
                g.transform.localPosition = temp;
            }
        }
    }

    /// <summary>
    /// The first refresh comes ten seconds after Start, and the loop repeats until the dialog's
    /// coroutines stop.
    /// </summary>
    private IEnumerator CRRefreshNativeAds()
    {
        while (true)
        {
            yield return new WaitForSeconds(10);
            RefreshNativeBanner();
        }
    }

    /// <summary>
    /// The load handler is added only when the event has no handlers at all, which keeps this
    /// dialog from subscribing twice between loads. A banner already on screen is hidden and shown
    /// again before a new load is requested.
    /// </summary>
    private void RefreshNativeBanner()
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
    /// Unsubscribes itself first, so each load shows the banner once; the next RefreshNativeBanner
    /// subscribes it again.
    /// </summary>
    private void onActionBannerLoadedEvent(string arg)
    {
        _adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;
        ShowNativeBanner();
    }

    private void LoadNativeBanner()
    {
        _adManager.LoadNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
    }

    private void ShowNativeBanner()
    {
        // Requires a connection, a loaded ad and a player eligible for ads. isShowingNativeBanner
        // is set only when the ad is actually shown, so hide calls elsewhere are skipped
        // otherwise.
        if (NetworkManager.Instance.IsConnect && _adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX) &&
            !AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge)
        {
            PhoenixDebug.Log("ADX - SHOWING PAUSE MENU NATIVE BANNER");
            if (allowShowAds)
            {
                isShowingNativeBanner = true;
                _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX, true);
            }
        }
    }

    private void HideNativeBanner()
    {
        PhoenixDebug.Log("ADX - NATIVE BANNER HIDING");
        isShowingNativeBanner = false;
        _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX, false);
    }

    /// <summary>
    /// The banner appears 0.3 seconds after enabling. The share button is shown only where social
    /// networks are allowed.
    /// </summary>
    private void OnEnable()
    {
        Invoke("ShowNativeBanner", 0.3f);
        shareButton.SetActive(AgeGatePolicy.IsSocialNetworksAvailable);
    }

    private void OnDisable()
    {
        // Cancelling the pending Invoke keeps a quickly closed dialog from showing the banner
        // after it is disabled.
        CancelInvoke("ShowNativeBanner");
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }
    }

    void OnDestroy()
    {
        // If the GameCore clone is already gone, the method returns before hiding the banner or
        // loading the next one.
        if (_analyticsManager == null)
        {
            GameObject coreObj = GameObject.Find("GameCore(Clone)");
            if (coreObj == null)
            {
                return;
            }
            _analyticsManager = coreObj.GetComponent<AnalyticsManager>();
        }

        _analyticsManager.PauseMenuClose();

        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }
        LoadNativeBanner();
    }

    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        // The score is reported only when the player is signed in and the score is positive and
        // above the stored high score. For example, 120 against 100 is sent, but 100 against 100
        // is not.
        int score = gameManager.PlayGameScene.GetGenesisHighScore();
        if (ServicesManager.Instance.IsUserSignIn() && score > 0 && score > ServicesManager.MyHighScore)
        {
            ServicesManager.Instance.ReportScore(score, SubmitScoreCallback);
        }

    }

    private void SubmitScoreCallback(bool success)
    {
        PhoenixDebug.Log("SubmitScoreCallback " + success);
    }

    public void OnMainClicked()
    {
        if (onMainButtonClicked != null)
        {
            onMainButtonClicked.Invoke("MainMenu");
        }

        OnCloseClicked("NO_SFX");
    }

    private bool isLock = false;

    public void OnSaveClicked()
    {
        // isLock stays set for one second after a save starts, so extra taps during that time do
        // nothing.
        if (isLock)
        {
            return;
        }

        // While a cloud sync runs, any open loading dialogs are closed and success and failure
        // callbacks are registered with a 15 second limit. A syncing dialog without a button is
        // then shown. On success OnSaveClicked runs again; on failure the player can retry or
        // continue.
        if (AccountManager.Instance.IsSaveSyncing)
        {
            if (GameManager.mLoadingDialog != null)
            {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }

            if (dialogLoading != null)
            {
                dialogLoading.FinishedLoading(string.Empty);
            }

            AccountManager.Instance.RegisterSaveSyncingCallback(
                _OnSaveSyncSuccess,
                _OnSaveSyncFail,
                15f);

            dialogLoading = gameManager.CreateLoadingDialog(
                string.Empty,
                MyClasses.MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"),
                null);
            dialogLoading.SetActiveButton(false);
            return;
        }

        isLock = true;

        if (onSaveButtonClicked != null)
        {
            onSaveButtonClicked.Invoke(gameObject);
        }
        gameManager.PlayGameScene.SaveAndCloseWhenCompleted();

        gameManager.PlayGameScene.CallActionDelay(() =>
        {
            isLock = false;
        }, 1f);
    }

    public void OnResumeClicked()
    {
        // The banner is hidden before the lock check, so even a tap ignored by the lock still
        // hides it.
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }

        if (isLock)
        {
            return;
        }

        isLock = true;

        // Closes with "false" before the delegate fires, then unlocks after one second.
        OnCloseClicked("false");

        if (onResumeButtonClicked != null)
        {
            onResumeButtonClicked.Invoke(gameObject);
        }
        gameManager.PlayGameScene.CallActionDelay(() =>
        {
            isLock = false;
        }, 1f);
    }

    public void OnShareClicked(bool isConnected)
    {

        // When offline, this method is stored as the network retry callback, so a successful retry
        // runs it again, and a no-internet dialog is shown. The delegate fires only when
        // connected. The open sound plays in both cases when sound is enabled.
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnShareClicked;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, "SignInFB", true);
        }
        else
            if (onShareButtonClicked != null)
        {
            onShareButtonClicked.Invoke(gameObject);
        }
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
    }

    public void OnOptionsClicked()
    {
        if (onOptionsButtonClicked != null)
        {
            onOptionsButtonClicked.Invoke(gameObject);
        }
    }

    public GameObject shareButton;

    #region Cloud Saving

    /// <summary>
    /// Loading dialog shown while waiting for cloud save sync; the sync callbacks close it and set
    /// it back to null.
    /// </summary>
    private DialogLoading dialogLoading = null;

    private void _OnClickTryAgainSync(string data)
    {
        OnSaveClicked();
    }

    /// <summary>
    /// Clears the sync flag first, so the save dialog opens even though the sync did not finish.
    /// </summary>
    private void _ShowDialogSave(string data)
    {
        AccountManager.Instance.IsSaveSyncing = false;

        gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSave, "save");
    }

    private void _OnSaveSyncSuccess()
    {
        PhoenixDebug.Log("_OnSaveSyncSuccess " + dialogLoading);

        // Closes the syncing dialog, then tries the save again now that the sync has finished.
        dialogLoading.FinishedLoading(null);
        dialogLoading = null;

        OnSaveClicked();
    }

    private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
    {
        PhoenixDebug.Log("_OnSaveSyncFail " + dialogLoading);

        dialogLoading.FinishedLoading(null);
        dialogLoading = null;

        string tryAgainButtonText = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");
        string continueButtonText = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CONTINUE");

        // Timeout and other errors differ only in their title and content keys. Both offer Try
        // Again, which reruns OnSaveClicked, and Continue, which opens the save dialog regardless.
        if (error == AccountManager.ESaveSyncingError.TIMEOUT)
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");

            gameManager.CreateYesNoDialog(
                string.Empty,
                title,
                content,
                tryAgainButtonText,
                continueButtonText,
                _OnClickTryAgainSync,
                _ShowDialogSave,
                true,
                true,
                null);
        }
        else
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");

            gameManager.CreateYesNoDialog(
                string.Empty,
                title,
                content,
                tryAgainButtonText,
                continueButtonText,
                _OnClickTryAgainSync,
                _ShowDialogSave,
                true,
                true,
                null);
        }
    }

    #endregion
}
