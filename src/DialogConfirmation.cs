/*
 * A confirmation dialog whose title, content and callbacks GameManager fills in after opening it.
 * Each button handler plays the select sound when sound is on, asks for the close with "NO_SFX",
 * and then calls its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogConfirmation : BaseGameDialog
{
    public Text txtTitle;
    public Text txtContent;
    public Text txtPositiveButton;

    public GameObject header;
    public GameObject btnClose;

    /// <summary>
    /// Both callbacks are optional, and a null one is skipped.
    /// </summary>
    public Action<String> confirmAction;
    public Action<String> closeAction;

    /// <summary>
    /// Passed unchanged to confirmAction, and empty unless a caller sets it.
    /// </summary>
    public string confirmData = string.Empty;

    public override void OnLoaded(string data)
    {

    }

    public void ActiveCloseButton(bool isActive)
    {
        btnClose.SetActive(isActive);
    }

    #region === BUTTON CLICKED EVENT ===
    public void OnButtonClicked()
    {
        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.SELECT);

        OnCloseClicked("NO_SFX");
        if (confirmAction != null)
        {
            confirmAction.Invoke(confirmData);
        }
    }
    
    public void OnClose()
    {
        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.SELECT);

        OnCloseClicked("NO_SFX");
        if (closeAction != null)
        {
            closeAction.Invoke("closed");
        }
    }

    public void SetHeaderVisibility(bool shouldShow)
    {
        header.SetActive(shouldShow);
    }
    #endregion
}
