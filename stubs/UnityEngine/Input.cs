// Stand-in for the engine's Input and KeyCode (UnityEngine): engine-side reads, fed by the host (tests) per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>();

        // Host side. Buttons are kept as "b:name", keys as "k:name" (engine key names, e.g. "space", "a", "up").
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void PressButton(string name) { Press("b:" + name); }
        public static void ReleaseButton(string name) { Release("b:" + name); }
        public static void PressKey(KeyCode key) { Press("k:" + KeyName(key)); }
        public static void ReleaseKey(KeyCode key) { Release("k:" + KeyName(key)); }

        static void Press(string id) { if (held.Add(id)) pressed.Add(id); }
        static void Release(string id) { held.Remove(id); }

        internal static void NextFrame()
        {
            down = new HashSet<string>(pressed);
            pressed.Clear();
        }

        internal static void Reset()
        {
            axes.Clear(); held.Clear(); pressed.Clear(); down.Clear();
        }

        static string KeyName(KeyCode k)
        {
            string s = k.ToString();
            if (s.StartsWith("Alpha")) return s.Substring(5);
            if (s.EndsWith("Arrow")) return s.Substring(0, s.Length - 5).ToLowerInvariant();
            if (s.StartsWith("Mouse")) return "mouse " + s.Substring(5);
            foreach (var side in new[] { "Left", "Right" })
                if (s.StartsWith(side) && s.Length > side.Length) return side.ToLowerInvariant() + " " + s.Substring(side.Length).Replace("Control", "ctrl").ToLowerInvariant();
            if (k == KeyCode.PageUp || k == KeyCode.PageDown) return "page " + s.Substring(4).ToLowerInvariant();
            return s.ToLowerInvariant();
        }

        /// <summary>
        /// An axis that was never set reads 0 here, and the value comes back exactly as the host
        /// set it. Unity throws for an axis name not set up in its Input Manager, and its GetAxis
        /// smooths keyboard input over frames, which only GetAxisRaw skips.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static float GetAxisRaw(string name) => GetAxis(name);
        /// <summary>
        /// An unknown button or key name reads false here, whereas Unity throws an
        /// ArgumentException for it.
        /// </summary>
        public static bool GetButton(string name) => held.Contains("b:" + name);
        public static bool GetButtonDown(string name) => down.Contains("b:" + name);
        public static bool GetKeyDown(string name) => down.Contains("k:" + name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(KeyName(key));
    }
}
