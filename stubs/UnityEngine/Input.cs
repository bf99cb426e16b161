// Stand-in for Unity's Input (keys, mouse, touches), fed by the host or tests through PressKey/SetMouse/SetTouches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        H = 104,
        R = 114
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];

        // The key is down for the coming frame and up in the frame after it.
        public static void PressKey(KeyCode key) { down.Add(key); }

        public static void SetMouse(Vector3 position, bool down)
        {
            mousePosition = position;
            mouseDown |= down && !mouseHeld;
            mouseUp |= !down && mouseHeld;
            mouseHeld = down;
        }

        // The touches are seen in the coming frame only.
        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// This is true only in the frame after PressKey, exactly like GetKeyDown. Unity's GetKey
        /// stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Only button 0 is tracked here. Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static Touch GetTouch(int index) => touches[index];

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            mouseDown = mouseUp = false;
            touches = new Touch[0];
        }

        internal static void Reset()
        {
            NextFrame();
            up.Clear();
            mouseHeld = false;
            mousePosition = Vector3.zero;
        }
    }
}
