/*
 * Login dialog that always shows the Google sign-in button and hides the Game Center button when
 * opened. Its close button closes all dialogs through the current scene.
 */
using UnityEngine;
using MyClasses;

public class DialogLogin : BaseGameDialog
{
    public GameObject mBtnGooglePlus;
    public GameObject mBtnGameCenter;

    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        mBtnGooglePlus.SetActive(true);
        mBtnGameCenter.SetActive(false);
    }

    public void OnButtonCloseClicked()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this, string.Empty);
    }

    public override void OnCloseClicked(string data)
    {
        base.OnCloseClicked(data);
    }
}
