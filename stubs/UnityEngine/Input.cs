// Stand-in for UnityEngine.Input (Unity engine): fed by the host's key, mouse, axis and finger
// commands; a key pressed with Press is down for one frame; an axis holds its value until set
// again, and a gamepad is connected once an axis has been set; a finger put down is a touch until
// the frame after it is lifted.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();

        /// <summary>A finger on the screen: where it is, where it was at the last frame's end.</summary>
        class Finger
        {
            public Vector2 position;
            public Vector2 last;
            public bool began;
            public bool lifted;
        }

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return fingers.Count; } }

        public static Touch[] touches
        {
            get
            {
                return fingers.Select(f => new Touch
                {
                    fingerId = f.Key,
                    position = f.Value.position,
                    phase = f.Value.began ? TouchPhase.Began : f.Value.lifted ? TouchPhase.Ended
                        : f.Value.position != f.Value.last ? TouchPhase.Moved : TouchPhase.Stationary
                }).ToArray();
            }
        }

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

        /// <summary>The finger down at x, y (a new touch), or moved there while it is down.</summary>
        public static void TouchDown(int finger, float x, float y)
        {
            Finger f;
            if (!fingers.TryGetValue(finger, out f) || f.lifted)
                fingers[finger] = f = new Finger { began = true };
            f.position = new Vector2(x, y);
        }

        /// <summary>The finger lifted: Ended on the next frame after its first, then gone.</summary>
        public static void TouchUp(int finger)
        {
            Finger f;
            if (fingers.TryGetValue(finger, out f))
                f.lifted = true;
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
            foreach (var f in fingers.Where(f => f.Value.lifted && !f.Value.began).ToList())
                fingers.Remove(f.Key);
            foreach (var f in fingers.Values)
            {
                f.began = false;
                f.last = f.position;
            }
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            releaseAfterFrame.Clear();
            axes.Clear();
            fingers.Clear();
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
