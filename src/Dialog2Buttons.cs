/*
 * A two-button confirmation dialog that can read button colours from a JSON string and hands that
 * same string back to whichever callback the user triggers. OnLoaded keeps the raw data and
 * recolours the buttons. The yes, no and close handlers play a sound, close the dialog and then
 * call positiveAction, negativeAction or closeAction with the stored string. Colour names must
 * match BackgroundColor members, whose values index backgroundSprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MoPubInternal.ThirdParty.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class Dialog2Buttons : BaseGameDialog
{
    public enum BackgroundColor
    {
        Red = 0,
        Green = 1,
        Blue = 2
    }

    public Text txtTitle;

    public Text txtContent;

    public Text txtButtonNamePositive;

    public Text txtButtonNameNegative;

    public Image bgPositiveButton;

    public Image bgNegativeButton;

    public Sprite[] backgroundSprites;
    public Action<string> positiveAction;
    public Action<string> negativeAction;
    public Action<string> closeAction;
    public GameObject btnClose;

    public bool forceCloseAllDialogsWhenClose = true;

    private string dataString;

    /// <summary>
    /// Any parse error, wrong value type or unknown colour name is swallowed by the empty catch and
    /// leaves the buttons as they were. Both keys share one try, so a bad positiveColor also skips
    /// negativeColor.
    /// </summary>
    public override void OnLoaded(string data)
    {
        this.dataString = data;
        try
        {
            if (!string.IsNullOrEmpty(data))
            {
                IDictionary dict = (IDictionary)Json.Deserialize(data);
                if (dict != null)
                {
                    if (dict.Contains("positiveColor"))
                    {
                        // Enum.Parse here is case-sensitive, so "Green" gives index 1 while
                        // "green" throws and ends in the catch.
                        Dialog2Buttons.BackgroundColor positiveColor = (Dialog2Buttons.BackgroundColor)Enum.Parse(typeof(Dialog2Buttons.BackgroundColor), (string)dict["positiveColor"]);
                        this.UpdateBackground(this.bgPositiveButton, positiveColor);
                    }
                    if (dict.Contains("negativeColor"))
                    {
                        Dialog2Buttons.BackgroundColor negativeColor = (Dialog2Buttons.BackgroundColor)Enum.Parse(typeof(Dialog2Buttons.BackgroundColor), (string)dict["negativeColor"]);
                        this.UpdateBackground(this.bgNegativeButton, negativeColor);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void OnButtonYesClicked()
    {
        if (this.gameManager.SOUND_ENABLE)
        {
            this.AudioController.PlaySfx(SFX_ID.SELECT);
        }
        // Closing is requested before the callback is called, and "NO_SFX" is passed because this
        // method has already played its own sound.
        this.OnCloseClicked("NO_SFX");
        if (this.positiveAction != null)
        {
            this.positiveAction(this.dataString);
        }
    }

    public void OnButtonNoClicked()
    {
        if (this.gameManager.SOUND_ENABLE)
        {
            this.AudioController.PlaySfx(SFX_ID.CANCEL);
        }
        this.OnCloseClicked("NO_SFX");
        if (this.negativeAction != null)
        {
            this.negativeAction(this.dataString);
        }
    }

    public void ActiveCloseButton(bool isActive)
    {
        this.btnClose.SetActive(isActive);
    }

    /// <summary>
    /// With forceCloseAllDialogsWhenClose set, the scene closes every dialog and no sound plays
    /// here. Otherwise the cancel sound plays and the dialog goes through OnCloseClicked like the
    /// other buttons. closeAction runs in both cases.
    /// </summary>
    public void OnCloseAllDialog()
    {
        if (forceCloseAllDialogsWhenClose)
        {
            sceneController.CurrentGameScene.CloseAllDialog(this);
        }
        else
        {
            if (this.gameManager.SOUND_ENABLE)
            {
                this.AudioController.PlaySfx(SFX_ID.CANCEL);
            }
            this.OnCloseClicked("NO_SFX");
        }
        if (this.closeAction != null)
        {
            this.closeAction(this.dataString);
        }
    }

    private void UpdateBackground(Image image, Dialog2Buttons.BackgroundColor color)
    {
        if (this.backgroundSprites == null || this.backgroundSprites.Length == 0)
        {
            return;
        }
        // An index past the end of the sprite array falls back to the first sprite. For example,
        // with two sprites Blue (2) shows sprite 0.
        int index = (int)color;
        if (index >= this.backgroundSprites.Length)
        {
            index = 0;
        }
        image.sprite = this.backgroundSprites[index];
    }
}
