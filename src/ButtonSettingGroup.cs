/*
 * Lets the player swap two input bindings by turning on two ButtonSetting toggles in turn. The
 * first one turned on is remembered. A different second one makes GameInputController swap the two
 * control types. Start and each swap call InitDefault, which clears the toggles, relabels them
 * from the controller and subscribes the handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonSettingGroup : MonoBehaviour
{
    private ButtonSetting _LastSelectedButton;

    [SerializeField]
    private List<ButtonSetting> _ButtonSettingList = new List<ButtonSetting>();

    // Use this for initialization
    private void Awake()
    {
    }

    private void Start()
    {
        InitDefault();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void OnBtnSettingGrpChangeValue(ButtonSetting btnSetting)
    {
        PhoenixDebug.Log(string.Format("[OnBtnSettingGrpChangeValue]{0}-{1}", btnSetting.name, btnSetting.IsOn));
        if (GameInputController.Instance == null)
        {
            return;
        }
        if (btnSetting.IsOn)
        {
            // This is the second pick, so the two controls are swapped, the labels are refreshed
            // and the selection is cleared. Turning the remembered button on again only keeps it
            // remembered.
            if (_LastSelectedButton != null && _LastSelectedButton != btnSetting)
            {
                GameInputController.Instance.SwapButton(_LastSelectedButton.ControlType, btnSetting.ControlType);
                InitDefault();
                _LastSelectedButton = null;
            }
            else
            {
                _LastSelectedButton = btnSetting;
            }
        }
        else
        {
            _LastSelectedButton = null;
        }
    }

    private void InitDefault()
    {
        for (int cnt = 0; cnt < _ButtonSettingList.Count; cnt++)
        {
            ButtonSetting btnSetting = _ButtonSettingList[cnt];
            btnSetting.IsOn = false;
            btnSetting.ButtonName = GameInputController.Instance.GetNameBtnByCtrlType(btnSetting.ControlType);
            // InitDefault runs again after every swap, and this null check stops it from
            // subscribing the handler twice.
            if (btnSetting.OnChangeValueEvent == null)
            {
                btnSetting.OnChangeValueEvent += OnBtnSettingGrpChangeValue;
            }
        }
    }
}
