// Stand-in for the InControl input library's devices and controls (InputManager, InputDevice, InputControl,
// InputControlType): one touch device, or the pad named by the setting GAME_PAD, whose controls the player's
// `hold` command drives. Not InControl itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    /// <summary>The members the game uses, with InControl's numbers (saved configs store them as ints).</summary>
    public enum InputControlType
    {
        None = 0,
        LeftStickUp = 1, LeftStickDown = 2, LeftStickLeft = 3, LeftStickRight = 4,
        DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14,
        LeftTrigger = 15, LeftBumper = 17, RightBumper = 18,
        Action1 = 19, Action2 = 20, Action3 = 21, Action4 = 22,
        Command = 300,
        Button0 = 500, Button1 = 501, Button2 = 502, Button13 = 513,
    }

    public static class Utility
    {
        /// <summary>Alias controls (Command) mirror other controls; only Command is declared here.</summary>
        public static bool TargetIsAlias(InputControlType target) => target == InputControlType.Command;
    }

    public static class InputManager
    {
        /// <summary>control → (frame it started, unscaled time it ends); pending ones start on the next frame.</summary>
        static readonly Dictionary<InputControlType, (int from, float until)> holds = new Dictionary<InputControlType, (int, float)>();
        static readonly Dictionary<InputControlType, float> pending = new Dictionary<InputControlType, float>();
        static int updatedFrame = -1;
        static GameObject root;
        /// <summary>The attached pad (GAME_PAD=its device name), else none.</summary>
        static InputDevice pad;

        public static InputDevice ActiveDevice { get { Setup(); return pad ?? TouchManager.Device; } }

        /// <summary>The player's `hold control seconds`: pressed from the next frame for that long (one frame at least), then released.</summary>
        public static void Hold(InputControlType control, float seconds)
        {
            Setup();
            UpdateIfNeeded();
            pending[control] = seconds;
        }

        /// <summary>The manager object (DontDestroyOnLoad) that updates the controls each frame and carries the singletons.</summary>
        internal static GameObject Setup()
        {
            if (root != null) return root;
            holds.Clear(); pending.Clear();
            foreach (var c in TouchManager.Device.Controls) c.state = c.lastState = false;
            var padName = Environment.GetEnvironmentVariable("GAME_PAD");
            pad = string.IsNullOrEmpty(padName) ? null : new InputDevice(padName);
            root = new GameObject("InControl");
            UnityEngine.Object.DontDestroyOnLoad(root);
            root.AddComponent<InControlManager>();
            return root;
        }

        /// <summary>Steps the control states once per frame, whoever asks first (the manager's Update or a read).</summary>
        internal static void UpdateIfNeeded()
        {
            if (updatedFrame == Time.frameCount) return;
            updatedFrame = Time.frameCount;
            var now = Time.unscaledTime;
            foreach (var kv in holds.ToList())
                if (kv.Value.from < updatedFrame && now >= kv.Value.until) holds.Remove(kv.Key);
            foreach (var kv in pending) holds[kv.Key] = (updatedFrame, now + kv.Value);
            pending.Clear();
            foreach (var c in (pad ?? TouchManager.Device).Controls)
            {
                c.lastState = c.state;
                c.state = holds.ContainsKey(c.Target);
            }
        }
    }

    /// <summary>Updates the controls once per frame, so a frame that reads nothing still counts.</summary>
    internal sealed class InControlManager : MonoBehaviour
    {
        void Update() => InputManager.UpdateIfNeeded();
    }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");
        readonly Dictionary<InputControlType, InputControl> byType = new Dictionary<InputControlType, InputControl>();
        /// <summary>A control outside the device: never pressed.</summary>
        static readonly InputControl none = new InputControl(InputControlType.None);

        internal InputDevice(string name)
        {
            Name = name;
            foreach (InputControlType t in Enum.GetValues(typeof(InputControlType)))
                if (t != InputControlType.None) byType[t] = new InputControl(t);
            Controls = byType.Values.ToArray();
        }

        public string Name { get; }
        public bool IsUnknown => false;
        public bool IsIos10 => false;
        public InputControl[] Controls { get; }
        public InputControl GetControl(InputControlType control) => byType.TryGetValue(control, out var c) ? c : none;
        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        public InputControl Action3 => GetControl(InputControlType.Action3);
        public InputControl Action4 => GetControl(InputControlType.Action4);
        public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);
        public InputControl RightBumper => GetControl(InputControlType.RightBumper);
        public InputControl LeftTrigger => GetControl(InputControlType.LeftTrigger);

        /// <summary>The d-pad or left stick, each axis -1, 0 or 1.</summary>
        public TwoAxisInputControl Direction => new TwoAxisInputControl(
            Axis(InputControlType.DPadLeft, InputControlType.LeftStickLeft, InputControlType.DPadRight, InputControlType.LeftStickRight),
            Axis(InputControlType.DPadDown, InputControlType.LeftStickDown, InputControlType.DPadUp, InputControlType.LeftStickUp));
        float Axis(InputControlType neg, InputControlType negStick, InputControlType pos, InputControlType posStick) =>
            (GetControl(pos).IsPressed || GetControl(posStick).IsPressed ? 1f : 0f) - (GetControl(neg).IsPressed || GetControl(negStick).IsPressed ? 1f : 0f);
    }

    public class InputControl
    {
        internal bool state, lastState;
        internal InputControl(InputControlType target) { Target = target; Handle = target.ToString(); }

        public InputControlType Target { get; }
        public string Handle { get; }
        public bool IsPressed { get { InputManager.UpdateIfNeeded(); return state; } }
        public bool State => IsPressed;
        public bool WasPressed { get { InputManager.UpdateIfNeeded(); return state && !lastState; } }
        public float Value => IsPressed ? 1f : 0f;
    }

    public class TwoAxisInputControl
    {
        internal TwoAxisInputControl(float x, float y) { X = x; Y = y; }
        public float X { get; }
        public float Y { get; }
    }
}
