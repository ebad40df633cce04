
/// <summary>
/// Takes a saved-game load through checks, an optional interstitial ad and the load itself, one
/// step per UpdateFlow call. OnStartFlow records the slot and sets START_LOAD. Each UpdateFlow
/// reads the pending state, resets it and runs one handler. That handler either sets the next state
/// or waits for a dialog, sign-in or ad callback to set it. Validate leads to LOAD or SHOW_ADS.
/// SHOW_ADS asks before showing the interstitial, and its dismissal sets LOAD, which starts the
/// game from the chosen slot.
/// </summary>
public class LoadDataGameFlow : DataGameFlow
{
    private LoadGameFlow loadGameFlow;

    public LoadDataGameFlow()
    {
        loadGameFlow = LoadGameFlow.NONE;
    }

    public override void UpdateFlow()
    {
        LoadGameFlow currentFlow = loadGameFlow;
        // The state is cleared before the switch. A handler that sets a new state keeps it for the
        // next call, and one that waits on a dialog leaves the flow idle instead of running again
        // on every call.
        loadGameFlow = LoadGameFlow.NONE;
        switch (currentFlow)
        {
            case LoadGameFlow.START_LOAD:
            case LoadGameFlow.CHECKING_SIGNIN:
                Validate();
                break;
            case LoadGameFlow.SHOW_ADS:
                AskForAdWatchConfirmation();
                break;
            case LoadGameFlow.LOAD:
                ContinueSavedGame();
                break;

        }
    }

    public override void OnStartFlow(int index)
    {
        mCurSlotIndex = index;
        loadGameFlow = LoadGameFlow.START_LOAD;
    }


    private void OnLoadDataGameFlowComplete(UnityEngine.GameObject sender)
    {
        mDialogLoadingAd.OnCloseClicked(string.Empty);
        loadGameFlow = LoadGameFlow.LOAD;
    }

    /// <summary>
    /// The checks run in order, and the first one that fails stops here. Offline shows a dialog
    /// whose callback sets CHECKING_SIGNIN to retry. Missing authentication or an invalid token
    /// starts sign-in, and nothing in this class moves the flow on afterwards.
    /// </summary>
    private void Validate(string data = null)
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetSignInRequiredDialog(
                (data2) => { loadGameFlow = LoadGameFlow.CHECKING_SIGNIN; }, 
                null,null, true);
        }
        else if (!AccountManager.Instance.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
        else if (!ServicesManager.Instance.isAccessTokenValid())
        {
            ServicesManager.Instance.SignIn(ServicesManager.Instance.SelfSignInCallBack,true);
        }
        else if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge)
        {
            loadGameFlow = LoadGameFlow.LOAD;
        }
        else
        {
            loadGameFlow = LoadGameFlow.SHOW_ADS;
        }
    }

    private void AskForAdWatchConfirmation(string data = null)
    {
        // The MainMenuScene flag blocks a second confirmation dialog. OnDeclineVewAds clears it,
        // so a user who declines can be asked again.
        if (!gameManager.MainMenuScene.hasAdWatchDialogShown)
        {
            gameManager.MainMenuScene.hasAdWatchDialogShown = true;
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SEE_ADS_TO_SAVE_LOAD");
            string yes = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
            string no = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");
            
            gameManager.CreateYesNoDialog(string.Empty, title, content, yes, no, ShowAdsBeforeContinuingSavedGame,
                OnDeclineVewAds,
                true, true,
                OnDeclineVewAds
                );
        }
        else
        {
            PhoenixDebug.LogError("#ADS - AskForAdWatchConfirmation was called twice, duplicate action prevented");
        }
    }

    private void OnDeclineVewAds(string data = null)
    {
        gameManager.MainMenuScene.hasAdWatchDialogShown = false;
    }

    private void ShowAdsBeforeContinuingSavedGame(string data = null)
    {
        if (!gameManager.MainMenuScene.hasAdWatchConfirmed)
        {
            gameManager.MainMenuScene.hasAdWatchConfirmed = true;
            // The handler is subscribed before the ad is shown or loaded, so the dismissal that
            // follows sets LOAD.
            adsManager.onActionInterstitialDismissedEvent += OnLoadGameInterstitialClosed;

            if (adsManager.IsInterstitialLoaded)
            {
                adsManager.ShowInterstitial();
                adsManager.sendAppsFlyerAdViewEvent("successful_view", "launch_game");
            }
            else
            {
                PhoenixDebug.Log("#ADS - LOAD - MainMenu INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
                adsManager.interstitialReloadAttempts = 3;
                adsManager.LoadInterstitialInForeground(true);
            }
        }
        else
        {
            PhoenixDebug.LogError("#ADS - ShowAdsBeforeContinuingSavedGame was called twice, duplicate action prevented");
        }
    }

    private void ContinueSavedGame(string data = null)
    {
        GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(mCurSlotIndex);
        gameManager.MainMenuScene.StartPhoenix(null);
    }

    /// <summary>
    /// It unsubscribes first, so later interstitial dismissals do not restart this load.
    /// </summary>
    public void OnLoadGameInterstitialClosed(string data = null)
    {
        adsManager.onActionInterstitialDismissedEvent -= OnLoadGameInterstitialClosed;
        loadGameFlow = LoadGameFlow.LOAD;
    }

}
