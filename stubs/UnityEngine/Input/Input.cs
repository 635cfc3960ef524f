// Stand-in for Unity (UnityEngine): Input, keys, axes, mouse and touches as set by the player between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private const float AxisSensitivity = 3f;
        private const float AxisStep = 1f / 60f;

        private class AxisState
        {
            public float value;
            public int frame;
        }

        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly Dictionary<string, AxisState> smoothAxes = new Dictionary<string, AxisState>();
        private static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>();
        private static Touch[] currentTouches = new Touch[0];
        private static int frame;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Setting this false changes nothing here, where Unity then reports only one touch.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        /// <summary>
        /// Always zero here, where Unity reports the device accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }

        static Input()
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                string name = key.ToString();
                if (name.StartsWith("Alpha")) name = name.Substring(5);
                else if (name.StartsWith("Mouse")) name = "mouse " + name.Substring(5);
                else if (name.EndsWith("Arrow")) name = name.Substring(0, name.Length - 5);
                else if (name.StartsWith("Left") || name.StartsWith("Right") || name.StartsWith("Page"))
                {
                    int split = name.StartsWith("Right") ? 5 : 4;
                    name = name.Substring(0, split) + " " + name.Substring(split).Replace("Control", "ctrl");
                }
                keyNames[name.ToLowerInvariant()] = key;
            }
            keyNames.Remove("none");
        }

        /// <summary>
        /// Unlike Unity, there is no GetKeyUp, GetMouseButtonUp or GetButton family here.
        /// </summary>
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(string name) { return held.Contains(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return down.Contains(KeyFromName(name)); }

        private static KeyCode KeyFromName(string name)
        {
            KeyCode key;
            if (!keyNames.TryGetValue(name, out key)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            return key;
        }

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return KeyAxis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
            if (axisName == "Vertical") return KeyAxis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
            // Any other axis gives 0 here, where Unity reads the Input Manager axes and throws an
            // ArgumentException for a name not set up there.
            return 0f;
        }

        public static float GetAxis(string axisName)
        {
            float raw = GetAxisRaw(axisName);
            if (axisName != "Horizontal" && axisName != "Vertical") return raw;
            AxisState state;
            if (!smoothAxes.TryGetValue(axisName, out state))
            {
                state = new AxisState { frame = frame - 1 };
                smoothAxes[axisName] = state;
            }
            for (int i = Math.Min(frame - state.frame, 60); i > 0; i--)
            {
                if (raw != 0f && Math.Sign(raw) != Math.Sign(state.value)) state.value = 0f;
                state.value = Mathf.MoveTowards(state.value, raw, AxisSensitivity * AxisStep);
            }
            state.frame = frame;
            return state.value;
        }

        private static float KeyAxis(KeyCode positive, KeyCode positiveAlt, KeyCode negative, KeyCode negativeAlt)
        {
            float value = 0f;
            if (held.Contains(positive) || held.Contains(positiveAlt)) value += 1f;
            if (held.Contains(negative) || held.Contains(negativeAlt)) value -= 1f;
            return value;
        }

        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key))
            {
                down.Add(key);
            }
            else if (!isDown)
            {
                held.Remove(key);
            }
        }

        public static void SetMouse(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool isDown) { SetKey(KeyCode.Mouse0 + button, isDown); }

        public static void SetTouches(params Touch[] touches)
        {
            currentTouches = (Touch[])touches.Clone();
            if (!simulateMouseWithTouches || currentTouches.Length == 0) return;
            Touch first = currentTouches[0];
            mousePosition = first.position;
            if (first.phase == TouchPhase.Began) SetMouseButton(0, true);
            else if (first.phase == TouchPhase.Ended || first.phase == TouchPhase.Canceled) SetMouseButton(0, false);
        }

        internal static void EndFrame()
        {
            down.Clear();
            List<Touch> kept = new List<Touch>();
            foreach (Touch touch in currentTouches)
            {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) continue;
                Touch next = touch;
                next.phase = TouchPhase.Stationary;
                next.deltaPosition = Vector2.zero;
                kept.Add(next);
            }
            currentTouches = kept.ToArray();
            frame++;
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            smoothAxes.Clear();
            currentTouches = new Touch[0];
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
            simulateMouseWithTouches = true;
            frame = 0;
        }
    }
}
