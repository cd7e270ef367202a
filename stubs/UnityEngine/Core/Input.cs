// Stand-in of Unity's Input and KeyCode (part of the Unity engine stand-in): fed by the host console.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        RightShift = 303, LeftShift = 304,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        internal static bool mouseDown;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static Vector3 mousePosition { get; internal set; }

        internal static void Clear() { down.Clear(); held.Clear(); mouseDown = false; }
    }
}
