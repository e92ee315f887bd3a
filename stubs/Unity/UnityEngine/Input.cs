// Stand-in for the engine's Input. The host presses and releases keys and mouse buttons and places
// the mouse; Down and Up are true only in the frame that follows the change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        public static Vector3 mousePosition;

        // Host API: key names as the scripts write them ("w", "space", "escape"), buttons ("Jer"),
        // and "mouse 0" for the mouse buttons.
        public static void Press(string key) { if (held.Add(key)) down.Add(key); }
        public static void Release(string key) { if (held.Remove(key)) up.Add(key); }
        public static void PressMouse(int button) { Press("mouse " + button); }
        public static void ReleaseMouse(int button) { Release("mouse " + button); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }

        static string Name(KeyCode k) { return k.ToString().ToLowerInvariant(); }
        public static bool GetKey(string name) { return held.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(Name(key)); }
        public static bool GetKeyUp(string name) { return up.Contains(name); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetMouseButton(int button) { return held.Contains("mouse " + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("mouse " + button); }
        public static bool anyKeyDown { get { return down.Count > 0; } }
    }
}
