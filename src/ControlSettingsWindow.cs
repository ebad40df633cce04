/*
 * Control-settings window. Closing it asks GameInputController to save the input settings and then
 * destroys the window's own GameObject together with its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsWindow : MonoBehaviour
{
    [SerializeField]
    private ButtonSettingGroup _BtnSettingGrp;
    [SerializeField]
    private Slider _SliderSensitivity;
    [SerializeField]
    private Button _BtnTellMeMore;

    public void OnClickClose()
    {
        GameInputController.Instance.SaveInputSettings();
        DestroyObject(gameObject);
    }

    public void OnClickTellMeMore()
    {
    }

    public void OnSliderSensitivyChange()
    {

    }

}
