// Stand-in for InControl's touch controls (TouchManager, TouchButtonControl, TouchStickControl, TouchSprite) and
// its SingletonMonoBehavior: layout data the game sets, over the one touch device. Not InControl itself.
using System;
using UnityEngine;

namespace InControl
{
    /// <summary>Instance: the live component, else one added to the InControl manager object (DontDestroyOnLoad).</summary>
    public abstract class SingletonMonoBehavior<TComponent, TRootComponent> : MonoBehaviour
        where TComponent : MonoBehaviour where TRootComponent : MonoBehaviour
    {
        static TComponent instance;
        public static TComponent Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<TComponent>() ?? InputManager.Setup().AddComponent<TComponent>();
                return instance;
            }
        }
    }

    public class TouchManager : SingletonMonoBehavior<TouchManager, MonoBehaviour>
    {
        public bool enableControlsOnTouch;
        public static bool ControlsEnabled { get; set; } = true;
        /// <summary>The touch device: also InputManager.ActiveDevice.</summary>
        public static InputDevice Device { get; } = new InputDevice("TouchDevice");
        /// <summary>The enabled on-screen stick, if any.</summary>
        public static TouchStickControl StickControl { get; internal set; }
    }

    public enum TouchControlAnchor { BottomLeft, BottomRight }
    public enum TouchUnitType { Pixels, Percent }

    public abstract class TouchControl : MonoBehaviour
    {
        public enum SnapAngles { None, Eight }
        public TouchControlAnchor Anchor;
        public TouchUnitType OffsetUnitType;
        public Vector2 Offset;
    }

    public class TouchButtonControl : TouchControl
    {
        public TouchSprite button = new TouchSprite();
    }

    /// <summary>Pressed while a d-pad or left-stick direction of the touch device is held; Direction is the device's.</summary>
    public class TouchStickControl : TouchControl
    {
        public SnapAngles snapAngles;
        public TouchSprite knob = new TouchSprite();
        public TouchSprite ring = new TouchSprite();

        public bool IsPressed
        {
            get { var d = TouchManager.Device.Direction; return d.X != 0 || d.Y != 0; }
        }
        public Vector2 Direction
        {
            get { var d = TouchManager.Device.Direction; return new Vector2(d.X, d.Y); }
        }

        void OnEnable() => TouchManager.StickControl = this;
        void OnDisable() { if (TouchManager.StickControl == this) TouchManager.StickControl = null; }
    }

    [Serializable]
    public class TouchSprite
    {
        public Sprite IdleSprite;
        public Sprite BusySprite;
        /// <summary>The d-pad ring's eight direction sprites.</summary>
        public Sprite[] BusySprites = new Sprite[8];
        public Color IdleColor;
        public Color BusyColor;
    }
}
