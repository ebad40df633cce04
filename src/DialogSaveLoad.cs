/*
 * Lists the save slots as buttons and passes slot taps to one of three flow objects, picked by the
 * string given to OnLoaded ("uploadLocalSave", "save" or "load"). OnLoaded must run before any
 * slot is tapped, since each button's listener and Update both use that flow. While the account
 * manager reports a save sync, Update opens one non-dismissable loading dialog and registers
 * callbacks that close it and either rebuild the slots or offer a retry. While the dialog is
 * enabled, GameSave's time-change callback points at _RefreshTime so slot timestamps update in
 * place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogSaveLoad : BaseGameDialog
{
    public ButtonSaveSlot mPrefabButton;
    public BaseGameDialog mPrefabDialogLoadingAd;

    public Transform mGroupSave;

    public Text mTitle;
    public Text mMessage;
    public Image mCloudModeOn;
    
    /// <summary>
    /// Receives the save result as bool.ToString(), so "True" or "False".
    /// </summary>
    public Action<string> onSaveCompleted = null;
    public Action<string> onLoadingAdCanceled = null;

    /// <summary>
    /// Non-null means a sync dialog is already open, which stops Update from opening another;
    /// OnDisable resets it.
    /// </summary>
    private DialogLoading mDialogSyncing = null;

    private bool mIsSaveMode = false;
    private bool mIsUploadLocalSave = false;
    /// <summary>
    /// Set when the dialog is disabled so that re-enabling rebuilds the slots; _RefreshSlots clears
    /// it.
    /// </summary>
    private bool mIsOnDisable = false;

    private DataGameFlow dataGameFlow;

    System.Collections.Generic.List<ButtonSaveSlot> mListButton = new System.Collections.Generic.List<ButtonSaveSlot>();

    #region Mono Methods
    void OnAwake()
    {
        mIsOnDisable = false;
    }

    void OnEnable()
    {
        // The cloud icon shows only when the player is authenticated and cloud save is on.
        mCloudModeOn.enabled = AccountManager.Instance.IsAuthenticated && AccountManager.Instance.IsCloudSave;

        // This is a single assigned callback, not an event, so it replaces any earlier one;
        // OnDisable sets it back to null.
        GameSave.Instance.OnSaveUpdateTimeChanged = _RefreshTime;
        if (mIsOnDisable)
        {
            _RefreshSlots();
        }
    }

    void OnDisable()
    {
        GameSave.Instance.OnSaveUpdateTimeChanged = null;
        mDialogSyncing = null;
        mIsOnDisable = true;
    }

    void Update()
    {
        // A sync started elsewhere is picked up here on the next frame while the dialog is open.
        if (AccountManager.Instance.IsSaveSyncing && mDialogSyncing == null)
        {
            AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail);
            mDialogSyncing = this.gameManager.CreateLoadingDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"));
            mDialogSyncing.SetActiveButton(false);
        }

        if (dataGameFlow != null)
        {
            // The active flow is advanced once per frame.
            dataGameFlow.UpdateFlow();
            return;
        }
    }

    #endregion

    /// <summary>
    /// Upload mode rebuilds the slots when it finishes, save mode forwards its result to
    /// onSaveCompleted, and load mode takes no completion callback.
    /// </summary>
    public override void OnLoaded(string data)
    {
        if (data == "uploadLocalSave")
        {
            dataGameFlow = new UploadDataGameFlow();
            dataGameFlow.Init(_OnUploadCompleted);
            mIsSaveMode = true;
            mIsUploadLocalSave = true;
        }
        else if (data == "save")
        {
            dataGameFlow = new SaveDataGameFlow();
            dataGameFlow.Init(_OnSaveCompleted);
            mIsSaveMode = true;
            mIsUploadLocalSave = false;
        }
        else if (data == "load")
        {
            dataGameFlow = new LoadDataGameFlow();
            dataGameFlow.Init();
            mIsSaveMode = false;
            mIsUploadLocalSave = false;
        }
        // Every flow gets the loading-ad dialog prefab, whichever mode was chosen.
        dataGameFlow.SetDialogLoadingAd(mPrefabDialogLoadingAd);

        // Both save modes use the save title; only "load" uses the load title.
        mTitle.text = MyClasses.MyLocalizationManager.LoadKey(mIsSaveMode ? "_SAVE_LOAD_SAVE_TITLE" : "_SAVE_LOAD_LOAD_TITLE");
        _RefreshSlots();
    }

    #region Button Events
    public void OnButtonCloseClicked()
    {
        this.OnCloseClicked("true");
    }

    public void OnClickCloudMode()
    {
        if (AccountManager.Instance.IsAuthenticated)
        {
            AccountManager.Instance.IsCloudSave = !AccountManager.Instance.IsCloudSave;
            mCloudModeOn.enabled = AccountManager.Instance.IsCloudSave;
        }
        else
        {
            OnCloseClicked(string.Empty);
            ServicesManager.Instance.ShowRequiredSignIn();
        }
    }
    #endregion


    /// <summary>
    /// Destroys the old buttons and creates GameSave.MAX_SLOT new ones in slot order, so list index
    /// equals slot index, which _RefreshTime relies on.
    /// </summary>
    private void _RefreshSlots()
    {
        mIsOnDisable = false;
        for (int i = 0; i < mListButton.Count; ++i)
        {
            if (mListButton[i] != null && mListButton[i].gameObject != null)
            {
                Destroy(mListButton[i].gameObject);
            }
        }
        mListButton.Clear();

        for (int i = 0; i < GameSave.MAX_SLOT; ++i)
        {
            mListButton.Add(this._AddButton(i));
        }
    }

    /// <summary>
    /// Updates each button's timestamp in place without recreating the buttons.
    /// </summary>
    private void _RefreshTime()
    {
        for (int i = 0; i < mListButton.Count; ++i)
        {
            if (mListButton[i] != null)
            {
                mListButton[i].SetData(i, GameSave.Instance.GetSlotModifyTime(i));
            }
        }
    }

    private ButtonSaveSlot _AddButton(int slotIndex)
    {
        bool isExist = GameSave.Instance.IsExist(slotIndex);

        ButtonSaveSlot button = Instantiate(this.mPrefabButton).GetComponent<ButtonSaveSlot>();
        button.transform.SetParent(this.mGroupSave, false);
        button.SetData(slotIndex, GameSave.Instance.GetSlotModifyTime(slotIndex));
        // The listener captures slotIndex but reads dataGameFlow only at tap time, so it uses
        // whichever flow is current then.
        button.Button.onClick.AddListener(() =>
        {
            dataGameFlow.OnStartFlow(slotIndex);
            return;
        });

        if (mIsSaveMode)
        {
            if (mIsUploadLocalSave)
            {
                // In upload mode a slot counts as taken if a local save or a cloud save entry
                // exists at that index, e.g. with 2 cloud entries, slots 0 and 1 are never marked
                // new.
                button.SetNew(!isExist && !(AccountManager.Instance.ListCloudSaveInfo.Count > slotIndex));
            }
            else
            {
                button.SetNew(!isExist);
            }
        }
        else
        {
            // In load mode empty slots are disabled rather than marked.
            button.SetEnable(isExist);
        }

        return button;
    }

    void _OnSaveCompleted(bool status)
    {
        if (onSaveCompleted != null)
        {
            onSaveCompleted(status.ToString());
        }
    }

    /// <summary>
    /// After a successful sync the slots are rebuilt to show the synced saves.
    /// </summary>
    private void _OnSaveSyncSuccess()
    {
        if (mDialogSyncing != null)
        {
            mDialogSyncing.FinishedLoading(null);
        }

        _RefreshSlots();
    }

    /// <summary>
    /// Timeouts and other errors differ only in their texts: both offer "try again"
    /// (_OnClickSyncAgain) or "continue", which does nothing more.
    /// </summary>
    private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
    {
        if (mDialogSyncing != null)
        {
            mDialogSyncing.FinishedLoading(null);
        }

        string btnTryAgain = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");
        string btnContinue = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CONTINUE");

        if (error == AccountManager.ESaveSyncingError.TIMEOUT)
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");

            gameManager.CreateYesNoDialog(string.Empty, title, content, btnTryAgain, btnContinue, _OnClickSyncAgain);
        }
        else
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");

            gameManager.CreateYesNoDialog(string.Empty, title, content, btnTryAgain, btnContinue, _OnClickSyncAgain);
        }
    }

    /// <summary>
    /// Restarts the sync; only if it is running does this register the callbacks and swap the old
    /// loading dialog for a new non-dismissable one.
    /// </summary>
    private void _OnClickSyncAgain(string data)
    {
        AccountManager.Instance.SyncSave();
        if (AccountManager.Instance.IsSaveSyncing)
        {
            AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail);
            if (mDialogSyncing != null)
            {
                mDialogSyncing.FinishedLoading(string.Empty);
            }
            mDialogSyncing = this.gameManager.CreateLoadingDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"));
            mDialogSyncing.SetActiveButton(false);
        }
    }

    /// <summary>
    /// The slots are rebuilt whatever the upload result.
    /// </summary>
    void _OnUploadCompleted(bool status)
    {
        _RefreshSlots();
    }
}
