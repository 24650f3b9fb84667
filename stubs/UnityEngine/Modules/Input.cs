// Stand-in for the Unity engine (UnityEngine.Input): key, mouse and axis state set by the player or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27, A = 97, C = 99, D = 100, H = 104, N = 110, T = 116, LeftBracket = 91, RightBracket = 93,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool hooked;
        public static Vector3 mousePosition { get; set; }
        public static bool touchSupported { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            StandIn.Engine.AfterUpdate += () => { prev.Clear(); prev.UnionWith(held); };
        }
        /// <summary>
        /// Key state comes only from this setter, which Unity lacks.
        /// </summary>
        public static void SetKey(KeyCode key, bool down) { Hook(); if (down) held.Add(key); else held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && prev.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// An axis never set gives 0, where Unity throws an ArgumentException for an axis not in
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    }
}
