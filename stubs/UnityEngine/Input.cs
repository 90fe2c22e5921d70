// Stand-in for Unity's API: Input, fed by the host once per frame (mouse and keys). Not the engine; lets the game's scripts run.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    public static class Input
    {
        internal static Vector3 hostMouse;
        internal static bool hostButton;
        internal static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
        static Vector3 mouse;
        static bool button, buttonBefore;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        internal static void Reset()
        {
            hostMouse = mouse = Vector3.zero;
            hostButton = button = buttonBefore = false;
            hostKeys.Clear();
            keysDown.Clear();
        }

        internal static void BeginFrame()
        {
            buttonBefore = button;
            button = hostButton;
            mouse = hostMouse;
            keysDown.Clear();
            keysDown.UnionWith(hostKeys);
            hostKeys.Clear();
        }

        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only button 0 is fed by the host, so buttons 1 and 2 always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Input.button; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Input.button && !buttonBefore; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>
        /// Names are matched to enum names, so "1" never matches Alpha1 and an unknown name gives
        /// false; Unity accepts "1" and throws for an unknown name.
        /// </summary>
        public static bool GetKeyDown(string name)
        {
            foreach (KeyCode key in keysDown)
                if (string.Equals(key.ToString(), name, System.StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
    }
}
