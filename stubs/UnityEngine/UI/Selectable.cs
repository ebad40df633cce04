// Stand-in for Unity's UI controls (UnityEngine.UI: Button, Toggle, ToggleGroup, Slider, InputField,
// Dropdown, ScrollRect): data holders with their real events. Not Unity itself.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        /// <summary>Setting a new value raises onValueChanged; turning it on turns the rest of its group off,
        /// and a group that may not be all off keeps it on.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.Unregister(this);
                m_Group = value;
                if (value == null || !IsActive()) return;
                value.Register(this);
                if (m_IsOn) value.NotifyToggleOn(this);
            }
        }

        protected override void OnEnable() { base.OnEnable(); m_Group?.Register(this); }
        protected override void OnDisable() { m_Group?.Unregister(this); base.OnDisable(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        // A toggle counts while it is live, enabled and still names this group (a clone's list may hold others).
        IEnumerable<Toggle> Members() => toggles.FindAll(t => t != null && t.group == this && t.IsActive());
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        internal bool AnyTogglesOn() { foreach (var t in Members()) if (t.isOn) return true; return false; }
        internal void NotifyToggleOn(Toggle on) { foreach (var t in Members()) if (t != on) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_MinValue, m_MaxValue = 1f, m_Value;
        bool m_WholeNumbers;

        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; this.value = m_Value; } }
        /// <summary>Clamped to minValue..maxValue (rounded with wholeNumbers); a change raises onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Math.Clamp(value, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
                if (m_WholeNumbers) v = MathF.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>Raised by whoever ends the edit (the player's `type` command); setting text does not.</summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        string m_Text = "";

        /// <summary>A change raises onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
        public TouchScreenKeyboardType keyboardType { get; set; }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        /// <summary>Kept within the options (unchanged while there are none); a change raises onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (m_Options.Count == 0) return;
                value = Math.Clamp(value, 0, m_Options.Count - 1);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>(horizontal, vertical): starts at the top left; not clamped, as with elastic scrolling.</summary>
        public Vector2 normalizedPosition { get; set; } = new Vector2(0f, 1f);
        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set => normalizedPosition = new Vector2(normalizedPosition.x, value);
        }
    }
}
