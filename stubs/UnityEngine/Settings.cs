// Stand-in for the engine's PlayerPrefs, QualitySettings, RenderSettings, Screen, Cursor, LayerMask and Debug
// (UnityEngine): in-memory state, written from the game's calls and the documented API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only, so nothing outlives the process, unlike Unity, which saves the
        /// values to disk.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        static T Get<T>(string key, T def) { object v; return prefs.TryGetValue(key, out v) && v is T t ? t : def; }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) { prefs[key] = value; }
        internal static void Reset() { prefs.Clear(); }
    }

    public static class QualitySettings
    {
        static int level;

        // The engine's default levels; Good and above sync to every vertical blank.
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() => level;

        /// <summary>
        /// The second argument is ignored in this stub; Unity uses it to decide whether expensive
        /// changes such as anti-aliasing are applied.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, 5);
            vSyncCount = level >= 3 ? 1 : 0;
        }

        internal static void Reset() { SetQualityLevel(5); }

        static QualitySettings() { Reset(); }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }

        internal static void Reset()
        {
            fogColor = new Color(0.5f, 0.5f, 0.5f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f);
        }

        static RenderSettings() { Reset(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, while Unity reports the current size of the window
        /// or screen.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static bool lockCursor { get; set; }


        internal static void Reset() { lockCursor = false; width = 1920; height = 1080; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        internal static void Reset() { visible = true; }
    }

    public struct LayerMask
    {
        static readonly string[] layers = new string[32];
        int mask;

        static LayerMask() { Reset(); }

        // The built-in layers only; user layers named by the host go with the world.
        internal static void Reset()
        {
            Array.Clear(layers, 0, layers.Length);
            layers[0] = "Default"; layers[1] = "TransparentFX"; layers[2] = "Ignore Raycast"; layers[4] = "Water"; layers[5] = "UI";
        }

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        // Host side: names a user layer (8..31), as the project's tag manager would.
        public static void DefineLayer(int layer, string name) { layers[layer] = name; }

        public static int NameToLayer(string name) => name == null ? -1 : Array.IndexOf(layers, name);
    }

    public static class Debug
    {
        public static Action<string> LogHook;

        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            Console.Out.WriteLine(line);
            LogHook?.Invoke(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }
}
