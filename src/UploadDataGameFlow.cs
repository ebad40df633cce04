/*
 * Uploads a local save slot in two steps driven by UpdateFlow, which takes the pending state and
 * resets it to NONE. OnStartFlow records the slot and sets START_UPLOAD. Step one asks for
 * confirmation when the slot already holds a save and then sets UPLOAD. Step two shows a saving
 * dialog and starts the upload, whose callback clears the reconnect flag, closes the dialog and
 * reports the status.
 */
using UnityEngine;

public class UploadDataGameFlow : DataGameFlow
{
    private UploadGameFlow uploadGameFlow;
    public UploadDataGameFlow()
    {
        uploadGameFlow = UploadGameFlow.NONE;
    }
    public override void OnStartFlow(int index)
    {
        mCurSlotIndex = index;
        uploadGameFlow = UploadGameFlow.START_UPLOAD;
    }
    public override void UpdateFlow()
    {
        UploadGameFlow currentFlow = uploadGameFlow;
        uploadGameFlow = UploadGameFlow.NONE;
        switch (currentFlow)
        {
            case UploadGameFlow.START_UPLOAD:
            case UploadGameFlow.CHECKING_FILE_EXIST:
                _UploadStep1();
                break;
            case UploadGameFlow.UPLOAD:
                _UploadStep2();
                break;
        }
    }
    private void _UploadStep1(string data = null)
    {
        if (GameSave.Instance.IsExist(mCurSlotIndex))
        {
            string userData = "{\"slot\":\"" + mCurSlotIndex.ToString() + "\"}";
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_CONFIRMATION");  // title
            // Adding 1 shows the zero-based slot as a one-based number, so index 0 appears as slot
            // 1.
            string content = string.Format(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_CONFIRMATION"), mCurSlotIndex + 1); // content
            string ok = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_SAVE");
            string cancel = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
            // Cancel has no callback, so declining leaves the state at NONE and nothing is
            // uploaded.
            gameManager.CreateYesNoDialog(userData, title, content, ok, cancel, 
                (data2) => { uploadGameFlow = UploadGameFlow.UPLOAD;  },
                null, true, false, null);
        }
        else
        {
            uploadGameFlow = UploadGameFlow.UPLOAD;
        }
    }

    private void _UploadStep2(string data = null)
    {
        // Any loading dialog still held in the shared static field is closed first, so the new
        // dialog does not leave an old one open.
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }

        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_SAVING"), null);
        GameManager.mLoadingDialog.SetActiveButton(false);

        PhoenixDebug.Log("PHX - ACCOUNT MANAGER IS UPLOADING LOCAL SAVE", string.Empty);
        AccountManager.Instance.UploadLocalSave(mCurSlotIndex, _OnUploadCompleted);
    }

    private void _OnUploadCompleted(bool status)
    {
        PhoenixDebug.Log("PHX - UPLOAD COMPLETED", string.Empty);
        // Cleared whatever the status is, before the dialog closes.
        AccountManager.Instance.HasLocalSaveForReconnect = false;

        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }

        OnCompleteFlow(status);
    }
}
