/*
 * Graphics options stored in PlayerPrefs: the FPS cap (1 to 3, default 3), classic or smooth
 * filtering (default classic, stored as 1) and the FPS display (default off, 0). OnEnable writes
 * each stored value into its label. Each button handler changes one value and its label, and the
 * filter and FPS changes are also passed to PhoenixManager or PlayGameScene when one is in the
 * scene.
 */
using UnityEngine;
using MyClasses;
using UnityEngine.UI;

public class DialogGraphicsSettings : BaseGameDialog
{
    [Zenject.Inject]
    public Text mTxtGraphic;
    public Text mTxtGraphicFilter;
    public Text mTxtFPS;

    private const string KEY_FPS_CAP = "key_fps_cap";
    private const string KEY_CLASSIC_FILTER = "key_classic_filter";
    private const string KEY_SHOW_FPS = "key_show_fps";
    private PlayGameScene playGameScene;
    void OnEnable()
    {
        // Cached on each enable; it is null outside the play scene, which OnButtonShowFPSPressed
        // checks.
        playGameScene = FindObjectOfType<PlayGameScene>();
        // The default of 3 matches the one the cap button reads, so the label and the cycle agree
        // before anything is stored.
        mTxtGraphic.text = "FPS CAP: " + PlayerPrefs.GetInt(KEY_FPS_CAP, 3);

        var isShowFPS = PlayerPrefs.GetInt(KEY_SHOW_FPS, 0) == 1;
        mTxtFPS.text = isShowFPS ? "SHOW FPS: ON" : "SHOW FPS: OFF";

        var isUseClassicFilter = PlayerPrefs.GetInt(KEY_CLASSIC_FILTER, 1) == 1;
        mTxtGraphicFilter.text = MyLocalizationManager.LoadKey(isUseClassicFilter ? "_SETTINGS_FILTER_CLASSIC" : "_SETTINGS_FILTER_SMOOTH");
    }

    public override void OnOpen(string data)
    {
        base.OnOpen(data);

    }

    public void OnButtonCloseClicked()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this, "");
    }

    public void OnButtonFPSCapPressed()
    {
        // Cycles the cap 1, 2, 3, 1. When nothing is stored, it starts from the 3 the label shows.
        int fpsCap = PlayerPrefs.GetInt(KEY_FPS_CAP, 3);
        if (fpsCap == 3)
        {
            fpsCap = 1;
        }
        else
        {
            fpsCap++;
        }
        PlayerPrefs.SetInt(KEY_FPS_CAP, fpsCap);

        mTxtGraphic.text = "FPS CAP: " + fpsCap;
    }

    public void OnButtonGraphicFilterPressed()
    {
        // Any stored value other than 1 counts as smooth and switches to classic.
        int currentValue = PlayerPrefs.GetInt(KEY_CLASSIC_FILTER, 1);
        if (currentValue == 1)
        {
            currentValue = 0;
            PlayerPrefs.SetInt(KEY_CLASSIC_FILTER, currentValue);
            mTxtGraphicFilter.text = MyLocalizationManager.LoadKey("_SETTINGS_FILTER_SMOOTH");
        }
        else
        {
            currentValue = 1;
            PlayerPrefs.SetInt(KEY_CLASSIC_FILTER, currentValue);
            mTxtGraphicFilter.text = MyLocalizationManager.LoadKey("_SETTINGS_FILTER_CLASSIC");
        }

        // With no PhoenixManager in the scene, only the stored preference changes.
        if (FindObjectOfType<PhoenixManager>())
        {
            FindObjectOfType<PhoenixManager>().SetClassicFilterMode(currentValue == 1);
        }
    }

    public void OnButtonShowFPSPressed()
    {
        if (PlayerPrefs.GetInt(KEY_SHOW_FPS, 0) == 0)
        {
            PlayerPrefs.SetInt(KEY_SHOW_FPS, 1);
            mTxtFPS.text = "SHOW FPS: ON";
        }
        else
        {
            PlayerPrefs.SetInt(KEY_SHOW_FPS, 0);
            mTxtFPS.text = "SHOW FPS: OFF";
        }
        if (playGameScene != null)
        {
            // Reads the stored value back to pass on the state it has just set.
            playGameScene.SetFPSIndicatorStatus(PlayerPrefs.GetInt(KEY_SHOW_FPS, 0) == 1);
        }
    }
}
