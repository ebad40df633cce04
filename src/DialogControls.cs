/*
 * Central controls dialog that opens the handheld and advanced settings dialogs, closes all
 * dialogs, and shows one of two button layouts. OnEnable always passes the three-button constant,
 * so each enable shows layout3 and hides layout6.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

public class DialogControls : BaseGameDialog
{
    public DialogButtonCustomizeGG prefabCtlCustomizeGG;
    public DialogControlsHandheld prefabHanheldDialog;
	public DialogAdvancedControlSettings prefabAdvancedControlSettings;

    public GameObject layout3;
    public GameObject layout6;

    private GameInputController mInputController;
    private AccountManager mAccountManager;

    Toggle mLockDPad;
    Text mMessage;

    private bool mIsCheckLogin = false;
    private bool mIsButtonChanged = false;
    private bool mIsUIReady = false;
    private string mCurrentButton = null;

    void Awake()
    {
        // Falls back to a scene search when no GameManager was assigned.
        if (gameManager == null)
            gameManager = GameObject.FindObjectOfType<GameManager>();
		// Both children are found by name, so renaming "LockDPad" or "Message_2" in the hierarchy
		// breaks these lookups.
		mLockDPad = MyClasses.MyUtilities.FindObject(gameObject, "LockDPad").GetComponent<Toggle>();
		mMessage = MyClasses.MyUtilities.FindObject(gameObject, "Message_2").GetComponent<Text>();
        mAccountManager = AccountManager.Instance;
        mInputController = GameInputController.Instance;
    }

    void OnEnable()
    {
        mIsUIReady = true;
        SetButtonLayout(PhoenixManager.Controller_ButtonLayout_3);
    }

    public void OnClickDPad()
    {

    }

    public void OnClickLockDPad()
    {
        if (mIsUIReady)
        {
        }
    }

    public void OnBtnHanheldClicked()
    {
		gameManager.DIALOG_OPENER.OpenDialog (prefabHanheldDialog);
    }

    public void OnButtonCloseClicked()
    {
        // Closes every dialog on the current scene, passing this dialog and an empty data string.
        sceneController.CurrentGameScene.CloseAllDialog(this, "");
    }

	public void OnButtonCustomizeClicked()
	{
		gameManager.DIALOG_OPENER.OpenDialog (prefabAdvancedControlSettings);
	}

    void SetButtonLayout(int layout)
    {
        // Any value other than the three-button constant shows layout6.
        if (layout == PhoenixManager.Controller_ButtonLayout_3)
        {
            layout3.SetActive(true);
            layout6.SetActive(false);
        }
        else
        {
            layout3.SetActive(false);
            layout6.SetActive(true);
        }
    }
}
