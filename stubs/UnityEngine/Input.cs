// Stand-in for the engine's Input: keys and mouse come from the Player's typed commands; there are no touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Return, Escape, Space, Tab, LeftAlt, RightAlt, RightControl, Mouse0, Mouse1 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        /// <summary>Presses or releases a key (the Player's `key` command; Mouse0/Mouse1 are the mouse buttons).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == s_Held.Contains(key)) return;
            if (down) { s_Held.Add(key); s_Down.Add(key); } else { s_Held.Remove(key); s_Up.Add(key); }
            if (key == KeyCode.Mouse0) EventSystems.PointerInput.MouseButton(down);
        }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }

        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        /// <summary>
        /// Touches are never reported in this stub, unlike Unity on a touch device, so touches is
        /// always empty and GetTouch throws for every index.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool multiTouchEnabled { get; set; }
    }
}
