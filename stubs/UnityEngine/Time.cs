// Stand-in for Unity's Time and Input: game time from the player loop's real steps, and the keys,
// mouse and touches the player's commands press. Not Unity itself.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; private set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Advance(float step)
        {
            step = Mathf.Clamp(step, 0f, 1f / 3f);
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, P = 112, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), pressNext = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        /// <summary>
        /// Settable here so commands can place the mouse, whereas Unity's mousePosition is
        /// read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Fixed at false in this stub, whereas Unity reports true on devices that measure touch
        /// pressure.
        /// </summary>
        public static bool touchPressureSupported => false;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        /// <summary>The player's key press: down on the next frame, released the frame after.</summary>
        public static void Press(KeyCode key) { pressNext.Add(key); }

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressNext);
            pressNext.Clear();
        }
    }
}
