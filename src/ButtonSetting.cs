/*
 * Wraps one UI toggle that stands for an InControl control type and exposes that type, the label
 * text and the toggle state. Awake caches the Toggle on the same GameObject, so IsOn works only
 * after Awake has run.
 */
using InControl;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSetting : MonoBehaviour
{
    [SerializeField]
    private InputControlType _ControlType;

    [SerializeField]
    private Text _TxtButton;
    private Toggle _Toggle;

    public Action<ButtonSetting> OnChangeValueEvent;

    #region Prop
    public InputControlType ControlType
    {
        get
        {
            return _ControlType;
        }
        set
        {
            _ControlType= value;
        }
    }

    public string ButtonName
    {
        get
        {
            return _TxtButton.text;
        }
        set
        {
            _TxtButton.text = value;
        }
    }

    public bool IsOn
    {
        get
        {
            return _Toggle.isOn;
        }
        set
        {
            _Toggle.isOn = value;
        }
    }
    #endregion

    private void Awake()
    {
        _Toggle = GetComponent<Toggle>();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Passes itself along, so one group handler can tell which entry changed. With no subscriber
    /// the call does nothing.
    /// </summary>
    public void OnChangeValue()
    {
        if (OnChangeValueEvent != null)
        {
            OnChangeValueEvent(this);
        }
    }
}
