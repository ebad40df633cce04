/*
 * Start-game dialog. Single play either goes through the main menu's new-game interstitial or
 * starts the game directly, and the menu buttons stay locked while it runs. The load button checks
 * connection, sign-in and save syncing in that order before the save/load dialog opens. If a sync
 * is running, a loading dialog shows until the sync succeeds or fails. A failed sync offers to try
 * again or continue, and continuing opens the saves anyway.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class DialogStartGame : BaseGameDialog
{
    private GameObject mCanvas;
    
    public BaseGameDialog prefabDialogSaveLoad;
    public BaseGameDialog prefabLoadingAd;
    public BaseGameDialog prefabDialogMultiplayer;
    
    DialogLoadingAd dialogLoadingAd;

    AdsManager _adManager;
    
    public GameObject loadButton;
    public GameObject multiplayButton;

	private string filePath;
	DialogLoading dialogSyncing;

    void OnEnable()
    {
        gameManager = FindObjectOfType<GameManager>();
        _adManager = FindObjectOfType<AdsManager>();
    }

    void Start()
    {
        
    }

	private void onButtonDoneClicked(GameObject sender)
	{
        dialogLoadingAd.OnCloseClicked(string.Empty);

        gameManager.MainMenuScene.StartPhoenix(null);
        
	}
	
	public void OnSinglePlayClicked()
	{
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }
        gameManager.MainMenuScene.lockAllButtons = true;

        // The ad path is only used with a connection, no no-ads purchase, and no age or region ad
        // block; in every other case the game starts directly.
        if (NetworkManager.Instance.IsConnect && !AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
        {
            if (!gameManager.MainMenuScene.hasNewGameWatchAdConfirmed)
            {
                gameManager.MainMenuScene.ShowNewGameInterstitialAd();
            }
            else
            {
                PhoenixDebug.LogError("#ADS - OnSinglePlayClicked was called twice, prevented");
            }
            
        }
        else
        {
            gameManager.MainMenuScene.StartPhoenix(null);
        }

        // The menu lock is released after a delay of 1 through CallActionDelay, which blocks
        // repeated clicks in the meantime.
        gameManager.MainMenuScene.CallActionDelay(
            delegate ()
            {
                gameManager.MainMenuScene.lockAllButtons = false;
            }, 1);
        
	}

    public void OnMultiplayPlayClicked()
    {
        gameManager.DIALOG_OPENER.OpenDialog(prefabDialogMultiplayer);
        
    }

    public void OnLoadButtonClicked(string data = null)
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            // The method passes itself as the callback, so the same checks run again from the
            // start.
            GameManager.CreateNoInternetSignInRequiredDialog(OnLoadButtonClicked);
            return;
        }

        if (!AccountManager.Instance.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
            return;
        }

        if (AccountManager.Instance.IsSaveSyncing)
        {
            // While syncing, nothing happens if a global loading dialog already exists.
            if (GameManager.mLoadingDialog == null)
            {
                // The success and fail callbacks registered here both close dialogSyncing, and
                // success then opens the saves. The 15 is passed to the account manager as given.
                AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail, 15);
                if (GameManager.mLoadingDialog != null)
                {
                    GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                    GameManager.mLoadingDialog = null;
                }

                if (dialogSyncing != null)
                {
                    dialogSyncing.FinishedLoading(string.Empty);
                }
                // A loading dialog with no button, so the wait can't be dismissed until a sync
                // callback closes it.
                dialogSyncing = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"), null);
                dialogSyncing.SetActiveButton(false);
            }
        }
        else
        {
            _ShowDialogLoadSave(null);
        }
    }

    public void OnCloseButtonClicked()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this, string.Empty);
    }

    private void _ShowDialogLoadSave(string data)
    {
        // The syncing flag is cleared before opening, so a later load click skips the wait.
        AccountManager.Instance.IsSaveSyncing = false;

        gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSaveLoad, "load");
    }

    private void _OnSaveSyncSuccess()
    {
        dialogSyncing.FinishedLoading(null);
        dialogSyncing = null;
        _ShowDialogLoadSave(null);
    }

    private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
    {
        dialogSyncing.FinishedLoading(null);
        dialogSyncing = null;

        string tryAgainButtonText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");
        string continueButtonText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CONTINUE");

        // Both error kinds offer the same two choices and differ only in the title and text keys.
        if (error == AccountManager.ESaveSyncingError.TIMEOUT)
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");
            gameManager.CreateYesNoDialog(string.Empty, title, content, tryAgainButtonText, continueButtonText, _OnClickSyncAgain, _ShowDialogLoadSave, true);
        }else
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");
            gameManager.CreateYesNoDialog(string.Empty, title, content, tryAgainButtonText, continueButtonText, _OnClickSyncAgain, _ShowDialogLoadSave, true);
        }
    }

    /// <summary>
    /// Retries the sync; if it finishes at once the saves open as they do when no sync runs.
    /// </summary>
    private void _OnClickSyncAgain(string data)
    {
        AccountManager.Instance.SyncSave();
        if (AccountManager.Instance.IsSaveSyncing)
        {
            AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail, 15);
            if (GameManager.mLoadingDialog != null)
            {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }

            if (dialogSyncing != null)
            {
                dialogSyncing.FinishedLoading(string.Empty);
            }
            dialogSyncing = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"), null);
            dialogSyncing.SetActiveButton(false);
        }
        else
        {
            _ShowDialogLoadSave(null);
        }
    }
}
