/*
 * Takes a save to a chosen slot through connection and sign-in checks, an optional overwrite
 * prompt, an optional rewarded video and the save itself, one step per UpdateFlow call.
 * OnStartFlow records the slot and sets START_SAVE. Each UpdateFlow takes the pending state,
 * resets it to NONE and runs one handler. That handler either sets the next state or leaves it to
 * a dialog or ad callback. The reward event leads to Save, and when the save completes the loading
 * dialog closes and OnCompleteFlow reports the status.
 */
using System;
using UnityEngine;

public class SaveDataGameFlow : DataGameFlow
{
    private SaveGameFlow saveGameFlow;

    private bool isSaveCompleted;

    public SaveDataGameFlow()
    {
        saveGameFlow = SaveGameFlow.NONE;
    }

    public override void UpdateFlow()
    {
        SaveGameFlow currentFlow = saveGameFlow;
        // Because the state is reset first, a handler waiting on a dialog leaves the flow idle.
        // States set later by callbacks are picked up on the next call.
        saveGameFlow = SaveGameFlow.NONE;
        switch (currentFlow)
        {
            case SaveGameFlow.START_SAVE:
            // CHECKING_SIGNIN comes back from the no-internet dialog's callback and repeats all
            // the checks.
            case SaveGameFlow.CHECKING_SIGNIN:
                Validate();
                break;
            case SaveGameFlow.CHECKING_SHOW_ADS:
                AskForSaveConfirmation();
                break;
            case SaveGameFlow.SHOW_ADS:
                ShowAdBeforeSavingGame();
                break;
            // FORCE_SAVE passes the "forceSave" marker, so ShowAdBeforeSavingGame saves without
            // any video.
            case SaveGameFlow.FORCE_SAVE:
                ShowAdBeforeSavingGame("forceSave");
                break;
            case SaveGameFlow.SAVE:
                Save();
                break;
        }
    }

    public override void OnStartFlow(int index)
    {
        mCurSlotIndex = index;
        saveGameFlow = SaveGameFlow.START_SAVE;
    }


    public override void OnCompleteFlow(bool status)
    {
        base.OnCompleteFlow(status);
    }

    protected void OnSaveButtonClicked(int slotIndex)
    {
    }

    /// <summary>
    /// The order matters. An offline paid user is offered to save anyway and goes to the overwrite
    /// prompt. Any other offline user gets the no-internet dialog. Online users still need
    /// authentication and a valid token, and those two branches start sign-in without setting a
    /// state.
    /// </summary>
    private void Validate(string data = null)
    {
        if (!NetworkManager.Instance.IsConnect && AccountManager.Instance.IsPaidUser)
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_WITHOUT_INTERNET");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_WITHOUT_INTERNET");
            string ok = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
            string cancel = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
            gameManager.CreateYesNoDialog(string.Empty, title, content, ok, cancel, 
                this.AskForSaveConfirmation, null, true, true, null);
        }
        else if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetSignInRequiredDialog(
                (data2) => { saveGameFlow = SaveGameFlow.CHECKING_SIGNIN; }, 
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
        else
        {
            saveGameFlow = SaveGameFlow.CHECKING_SHOW_ADS;
        }
    }

    private void AskForSaveConfirmation(string data = null)
    {
        // The overwrite prompt appears only when online and the slot already holds a save.
        // Example: slot index 2 builds userData {"slot":"2"} and shows slot number 3 in the
        // message.
        if (NetworkManager.Instance.IsConnect && GameSave.Instance.IsExist(mCurSlotIndex))
        {
            string userData = "{\"slot\":\"" + mCurSlotIndex.ToString() + "\"}";

            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_CONFIRMATION");  // title
            string content = string.Format(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_CONFIRMATION"), mCurSlotIndex + 1); // content
            string ok = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_SAVE");
            string cancel = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
            // No-ads and under-age accounts skip the ad question and go to SHOW_ADS. There, only
            // no-ads accounts and under-age users in an ad-blocked region save without a video.
            if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge)
            {
                var dialog = gameManager.CreateYesNoDialog(userData, title, content, ok, cancel, 
                    (data2) => { this.saveGameFlow = SaveGameFlow.SHOW_ADS; },
                    null, true, true, null);
                dialog.forceCloseAllDialogsWhenClose = false;
            }
            else
            {
                var dialog = gameManager.CreateYesNoDialog(userData, title, content, ok, cancel, AskForAdWatchConfirmation, 
                    null, true, true, null);
                dialog.forceCloseAllDialogsWhenClose = false;
            }
        }
        else
        {
            if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge)
                this.saveGameFlow = SaveGameFlow.SHOW_ADS;
            else
                AskForAdWatchConfirmation(null);
        }
        
    }

    /// <summary>
    /// Yes sets SHOW_ADS. No has no callback, so declining leaves the state at NONE and nothing is
    /// saved.
    /// </summary>
    private void AskForAdWatchConfirmation(string data)
    {

        string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD");
        string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SEE_ADS_TO_SAVE_LOAD");
        string yes = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
        string no = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");
            
        gameManager.CreateYesNoDialog(string.Empty, title, content, yes, no, 
            (data2) => {this.saveGameFlow = SaveGameFlow.SHOW_ADS;},
            null, true, true, null);
    }

    private void ShowAdBeforeSavingGame(string data = null)
    {
        PhoenixDebug.Log(String.Format("PHX - ACCOUNT: {0}",data));
        // Saves without a video for no-ads accounts, for under-age users in an ad-blocked region,
        // or when the "forceSave" marker from FORCE_SAVE is passed.
        if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion || (data != null && data == "forceSave"))
        {
            PhoenixDebug.Log(String.Format("#ADS/PHX - SAVE DIRECTLY + data = {0}",data));
            saveGameFlow = SaveGameFlow.SAVE;
        }
        else if (adsManager.IsFyberRewardVideoLoaded)
        {
            PhoenixDebug.Log("#ADS/PHX - REWARD VIDEO LOADED - SHOWING");
            // The handler is added before the video is shown, so the reward event cannot fire
            // before anyone is listening; one left by an earlier try is taken off first.
            adsManager.skipShowingAdOnResume = true;
            adsManager.onActionRewardedVideoFyberReceivedRewardEvent -= SaveGameAfterWatchingRewardVideo;
            adsManager.onActionRewardedVideoFyberReceivedRewardEvent += SaveGameAfterWatchingRewardVideo;
            adsManager.ShowFyberRewardVideo();
            adsManager.sendAppsFlyerAdViewEvent("successful_view", "save_game");
            // Event will autoFire and SaveGameAfterWatchingRewardVideo will be called
        }
        else
        {
            PhoenixDebug.Log("#ADS - SAVE - PlayGameScene REWARD VIDEO NOT LOADED, START CALLING IN FOREGROUND");
            adsManager.skipShowingAdOnResume = true;
            // Saving waits for the reward event. If the foreground load never produces a reward,
            // Save is never called, and the next try replaces this handler instead of adding one.
            adsManager.onActionRewardedVideoFyberReceivedRewardEvent -= SaveGameAfterWatchingRewardVideo;
            adsManager.onActionRewardedVideoFyberReceivedRewardEvent += SaveGameAfterWatchingRewardVideo;
            adsManager.LoadFyberRewardVideoInForeground();
        }
    }


    /// <summary>
    /// Stores the loading dialog in the static GameManager.mLoadingDialog so the completion
    /// callback can close it, then starts the save for the current slot.
    /// </summary>
    private void Save()
    {
        PhoenixDebug.Log("PHX - SAVING");
        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_SAVING"), null);
        GameManager.mLoadingDialog.SetActiveButton(false);
        AccountManager.Instance.SaveGame(mCurSlotIndex, _OnSaveCompleted);
    }

    /// <summary>
    /// Closes and clears the shared loading dialog if it is still set, then reports the save status
    /// through the base flow.
    /// </summary>
    private void _OnSaveCompleted(bool status)
    {
        isSaveCompleted = true;
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }
        OnCompleteFlow(status);
    }

    private void SaveGameAfterWatchingRewardVideo(string obj)
    {
        // It unsubscribes first, so a later reward event does not save this slot again.
        adsManager.onActionRewardedVideoFyberReceivedRewardEvent -= SaveGameAfterWatchingRewardVideo;
        Save();
    }

}
