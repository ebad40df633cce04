/*
 * Runs the advanced touch-control settings dialog around an AdvancedControlEditor object it
 * creates from a prefab. OnEnable instantiates the editor once, hidden, and links it to the
 * scene's ControlLayoutManager. It then shows the editor after 0.4 seconds, hides the scene
 * overlay in the play scene and selects the 3-button view. Confirm applies the editor's settings
 * and destroys it, while close destroys it without applying. Both reset actions hide the editor's
 * buttons behind a yes/no dialog whose callbacks make them visible and draggable again. The
 * opacity slider works on a 0 to 100 scale and is saved to PlayerPrefs as 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAdvancedControlSettings : BaseGameDialog
{
    public GameObject prefabAdvancedControlSettings;
    public Image bgImg;
    public Dropdown styleSelect;
    public Button confirmButton;
    public GameObject controlLayoutEditorUI;
    public GameObject opacityEditorUI;
    public Slider opacitySlider;
    public Image buttonLayout_6_bg;
    public Image buttonLayout_3_bg;
    public Transform opacityButtonPrimaryLocation;
    public Transform opacityButtonSecondaryLocation;
    public GameObject buttonLayoutToggle;
    public GameObject opacitySettingButton;

    #region Phoenix
    /// <summary>
    /// After Confirm or Close destroys the editor, Unity's == treats the destroyed object as null,
    /// so the next OnEnable creates a fresh one.
    /// </summary>
    private AdvancedControlEditor advancedControlEditor;
    /// <summary>
    /// Set at the end of Start; until then, SetButtonLayout and the dropdown handler play no sound,
    /// so the setup calls made in OnEnable and Start stay silent.
    /// </summary>
    private bool initialised;
    #endregion

    // Use this for initialization
    private void OnEnable()
    {
        // Fully opaque black in the main menu; 80% alpha elsewhere, so the game stays faintly
        // visible.
        if(FindObjectOfType<MainMenuScene>() != null)
            bgImg.color = new Color(0.00f, 0.00f, 0.00f, 1.00f);
        else
            bgImg.color = new Color(0.00f, 0.00f, 0.00f, 0.80f);
        
        if(advancedControlEditor == null)
        {
            // Created inactive at z = 100 and shown later by the delayed
            // ShowAdvancedControlSettings.
            GameObject advancedControlSettings = Instantiate(prefabAdvancedControlSettings, new Vector3(0, 0, 100), Quaternion.identity);
            advancedControlEditor = advancedControlSettings.GetComponent<AdvancedControlEditor>();
            advancedControlEditor.controlLayoutManager = FindObjectOfType<ControlLayoutManager>();
            advancedControlSettings.SetActive(false);
        }

        // Localisation
        styleSelect.options[0].text = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_MODERN");
        // The dropdown needs at least two options; its index is the style number that Start loads
        // from KEY_CONTROLLER_STYLE and passes to SetControllerStyle.
        styleSelect.options[1].text = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_ARCADE");

        // The editor is shown after a delay rather than immediately. Confirm and X cancel the
        // pending show, and OnDisable hides the editor again.
        Invoke("ShowAdvancedControlSettings", 0.40f);

        // Looked up by name on every enable; it is hidden only in the play scene and shown again
        // by OnClose and confirm.
        overlay = GameObject.Find("Overlay");
        if (overlay && FindObjectOfType<PlayGameScene>() != null)
        {
            overlay.SetActive(false);
        }

        // Each enable starts from the same state: layout toggle hidden, opacity button at its
        // primary slot, and the 3-button view whatever layout was saved.
        buttonLayoutToggle.SetActive(false);
        opacitySettingButton.transform.SetParent(opacityButtonPrimaryLocation);
        opacitySettingButton.transform.localPosition = Vector3.zero;
        SetButtonLayout(PhoenixManager.Controller_ButtonLayout_3);
    }

    // Use this for initialization
    private void Start()
    {
        // Start runs only once, after the first OnEnable, so later enables do not reset which
        // editor pane is open.
        controlLayoutEditorUI.SetActive(true);
        opacityEditorUI.SetActive(false);

        // Remember controller style
        styleSelect.value = PlayerPrefs.GetInt(GameConfigs.KEY_CONTROLLER_STYLE, 0);

        // Localisation
        styleSelect.options[0].text = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_MODERN");
        styleSelect.options[1].text = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_ARCADE");
        initialised = true;
    }

    // Update is called once per frame
    private void Update()
    {
        // Confirm is blocked for as long as the editor reports overlapping buttons. This reads
        // advancedControlEditor every frame, so it must exist while the dialog is enabled.
        confirmButton.interactable = !advancedControlEditor.hasButtonOverlap;
    }

    private void OnDisable()
    {
        // Only hides the editor; it is destroyed solely by the confirm and close buttons.
        if (advancedControlEditor != null)
        {
            HideAdvancedControlSettings();
        }
    }

    public override void OnClose(string data)
    {
        base.OnClose(data);
        // The overlay hidden on enable comes back however the dialog closes: confirm, X or back.
        if (overlay)
        {
            overlay.SetActive(true);
        }
    }

    /// <summary>
    /// Applies the selected control settings and destroys the advanced control editor.
    /// </summary>
    public void OnConfirmButtonPressed()
    {
        // Settings are applied before the editor is destroyed. The pending delayed show is
        // cancelled so it cannot run after the dialog closes.
        advancedControlEditor.ApplySettings();
        OnDoneClicked(string.Empty);
        CancelInvoke("ShowAdvancedControlSettings");
        Destroy(advancedControlEditor.gameObject);

        if (overlay)
        {
            overlay.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the all buttons' position and size to default.
    /// </summary>
    public void OnResetButtonPressed()
    {
        // The editor's buttons are hidden and dragging is disabled while the yes/no dialog is
        // open; both ResetAllButtonPositions and OnCancel restore them. The overlay is shown
        // behind the question and hidden again by either callback.
        advancedControlEditor.SetAllButtonsVisibility(false);
        advancedControlEditor.SetDraggableStatus(false);

        // Some string might need localisation.
        string title = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_CONFIRM_RESET_TITLE");
        string content = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_CONFIRM_RESET"); //CONTENT
        string yesString = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
        string noString = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");

        gameManager.CreateYesNoDialog("DoNotHideParent", title, content, yesString, noString, ResetAllButtonPositions, OnCancel);
        overlay.SetActive(true);
    }

    public void OnCloseButtonPressed()
    {
        OnDoneClicked(string.Empty);
        // No ApplySettings call is made, so changes made in the editor are dropped with it.
        CancelInvoke("ShowAdvancedControlSettings");
        Destroy(advancedControlEditor.gameObject);
    }

    private void ShowAdvancedControlSettings()
    {
        advancedControlEditor.gameObject.SetActive(true);
    }

    private void HideAdvancedControlSettings()
    {
        advancedControlEditor.gameObject.SetActive(false);
    }

    private void ResetAllButtonPositions(string data)
    {
        overlay.SetActive(false);
        advancedControlEditor.SetAllButtonsVisibility(true);
        advancedControlEditor.SetDraggableStatus(true);
        // Positions are reset only after visibility and dragging are restored.
        advancedControlEditor.ResetButtonPosition();
    }

    private void OnCancel(string data)
    {
        overlay.SetActive(false);
        advancedControlEditor.SetAllButtonsVisibility(true);
        advancedControlEditor.SetDraggableStatus(true);
    }

    /// <summary>
    /// Switches the side of all buttons between left and right
    /// </summary>
    public void OnSwitchSideButtonPressed()
    {
        advancedControlEditor.SwitchSide();
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }
    }

    /// <summary>
    /// Sets the controller style selected in the dropdown.
    /// </summary>
    public void OnControllerStyleSelected()
    {
        // Passes the dropdown index straight through as the style number.
        advancedControlEditor.SetControllerStyle(styleSelect.value);
    }

    /// <summary>
    /// Plays the audio on dropdown pressed.
    /// Called by "OnClick" event in dropdown trigger to play an audio.
    /// Can't call AudioController.PlaySfx directly as it would be called by "OnValueChanged" action in dropdown if executed this way.
    /// </summary>
    public void PlayAudioOnDropdownPressed()
    {
        // Gated by initialised so that setting the dropdown in Start makes no sound.
        if (gameManager.SOUND_ENABLE && initialised)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }
    }

    /// <summary>
    /// Opens the opacity editor UI.
    /// </summary>
    public void OpenOpacityEditorUI()
    {
        // In the play scene the dark background is hidden so the game shows behind the opacity
        // preview; OpenControlLayoutEditorUI turns it back on.
        if (FindObjectOfType<PlayGameScene>())
        {
            bgImg.gameObject.SetActive(false);
        }

        controlLayoutEditorUI.SetActive(false);
        opacityEditorUI.SetActive(true);
        // Saved opacity 0 to 1 is scaled to the slider's 0 to 100 range; for example 0.75 becomes
        // 75, and 100 is used when nothing is saved.
        opacitySlider.value = PlayerPrefs.GetFloat(GameConfigs.KEY_CONTROLLER_OPACITY, 1.00f) * 100;
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
    }

    /// <summary>
    /// Opens the control layout editor UI.
    /// </summary>
    public void OpenControlLayoutEditorUI()
    {
        bgImg.gameObject.SetActive(true);
        controlLayoutEditorUI.SetActive(true);
        opacityEditorUI.SetActive(false);
    }

    public void OnOpacityValueChanged()
    {
        // Live preview only: nothing is saved until OnConfirmOpacityPressed.
        advancedControlEditor.UpdateOpacity(opacitySlider.value / 100);
    }

    public void OnConfirmOpacityPressed()
    {
        // Stored as a fraction, e.g. slider 60 saves 0.6, which ControlLayoutManager reads as the
        // alpha of every control it tints.
        PlayerPrefs.SetFloat(GameConfigs.KEY_CONTROLLER_OPACITY, (opacitySlider.value / 100));
        OpenControlLayoutEditorUI();

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }
    }

    public void OnResetOpacityPressed()
    {
        advancedControlEditor.SetAllButtonsVisibility(false);
        advancedControlEditor.SetDraggableStatus(false);

        // Some string might need localisation.
        string title = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_CONFIRM_RESET_TITLE");
        string content = MyClasses.MyLocalizationManager.LoadKey("_ADVANCED_CONTROL_CONFIRM_RESET"); //CONTENT
        string yesString = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
        string noString = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");

        gameManager.CreateYesNoDialog("DoNotHideParent", title, content, yesString, noString, ResetOpacity, OnResetOpacityCancelled);
        overlay.SetActive(true);
    }

    public void ResetOpacity(string data)
    {
        advancedControlEditor.SetAllButtonsVisibility(true);
        advancedControlEditor.SetDraggableStatus(true);
        // The slider is reset to full opacity and the preview is pushed explicitly; the value is
        // not saved until confirm.
        opacitySlider.value = 100;
        OnOpacityValueChanged();

        overlay.SetActive(false);
    }

    public void OnResetOpacityCancelled(string data)
    {
        // Restores the editor's buttons and dragging and leaves the slider value unchanged.
        advancedControlEditor.SetAllButtonsVisibility(true);
        advancedControlEditor.SetDraggableStatus(true);
        overlay.SetActive(false);
    }

    public void SetButtonLayout(int layoutType)
    {
        // The background image of the layout being shown is hidden and the other one shown, so the
        // two are always in opposite states.
        if(layoutType == PhoenixManager.Controller_ButtonLayout_6)
        {
            advancedControlEditor.ShowLayout(PhoenixManager.Controller_ButtonLayout_6);
            buttonLayout_6_bg.gameObject.SetActive(false);
            buttonLayout_3_bg.gameObject.SetActive(true);
        }
        else
        {
            advancedControlEditor.ShowLayout(PhoenixManager.Controller_ButtonLayout_3);
            buttonLayout_6_bg.gameObject.SetActive(true);
            buttonLayout_3_bg.gameObject.SetActive(false);
        }

        // The gameManager null check and the initialised flag keep the call made from OnEnable
        // silent, since on first enable it runs before Start.
        if (gameManager != null && gameManager.SOUND_ENABLE && initialised)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }
    }
}
