// Stand-in for UnityEngine.Input (Unity engine): fed by the host's key, mouse and axis commands; a
// key pressed with Press is down for one frame; an axis holds its value until set again, and a
// gamepad is connected once an axis has been set.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static string[] GetJoystickNames()
        {
            return axes.Count > 0 ? new[] { "Gamepad" } : new string[0];
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            // The keyboard's arrows and WASD drive Horizontal and Vertical, as a pad's stick may.
            float keys = 0f;
            if (axisName == "Horizontal")
                keys = (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (axisName == "Vertical")
                keys = (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
            float value;
            return keys == 0f && axes.TryGetValue(axisName, out value) ? value : keys;
        }

        // ---- fed by the host ----

        public static void SetMousePosition(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
        }

        /// <summary>Holds the axis at value (clamped to -1..1) until set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }

        public static void KeyDown(KeyCode key)
        {
            if (held.Add(key))
                down.Add(key);
        }

        public static void KeyUp(KeyCode key)
        {
            if (held.Remove(key))
                up.Add(key);
        }

        /// <summary>Down for the next frame, released after it.</summary>
        public static void Press(KeyCode key)
        {
            KeyDown(key);
            releaseAfterFrame.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var key in releaseAfterFrame)
                KeyUp(key);
            releaseAfterFrame.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            releaseAfterFrame.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadMinus = 269,
        KeypadPlus = 270,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        LeftShift = 304,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
