// Stand-in for UnityEngine's Input (Unity engine): one pointer at a fixed screen point and keys, fed by the host (HostPointer, HostKeyDown).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static bool s_Pressed;
        private static bool s_Down;
        private static bool s_Up;
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 can read true here. In Unity, buttons 1 and 2 report the right and
            // middle buttons.
            return button == 0 && (s_Pressed || s_Down);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_Up;
        }

        public static int touchCount
        {
            // The host pointer counts as one touch here, whereas Unity on a desktop gives no
            // touches for mouse presses.
            get { return s_Pressed || s_Down || s_Up ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get { return touchCount == 0 ? new Touch[0] : new[] { CurrentTouch() }; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return CurrentTouch();
        }

        private static Touch CurrentTouch()
        {
            Touch touch = new Touch();
            touch.fingerId = 0;
            touch.position = mousePosition;
            touch.rawPosition = mousePosition;
            touch.deltaPosition = Vector2.zero;
            touch.deltaTime = Time.deltaTime;
            touch.tapCount = 1;
            touch.phase = s_Down ? TouchPhase.Began : (s_Up ? TouchPhase.Ended : TouchPhase.Stationary);
            return touch;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            // A key reads true only in the frame after HostKeyDown, so GetKey here ends with
            // GetKeyDown. Unity's GetKey stays true for as long as the key is held, and
            // GetKey(KeyCode.Mouse0) also follows the mouse buttons there.
            return s_KeysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            // This is always false here, whereas Unity gives true in the frame a key is released.
            return false;
        }

        public static bool anyKeyDown
        {
            get { return s_Down || s_KeysDown.Count > 0; }
        }

        // Host side: the player's finger goes down (true) or up (false) at the fixed screen point.
        public static void HostPointer(bool down)
        {
            if (down && !s_Pressed)
            {
                s_Pressed = true;
                s_Down = true;
            }
            else if (!down && s_Pressed)
            {
                s_Pressed = false;
                s_Up = true;
            }
        }

        // Host side: the key is down during the next frame only.
        public static void HostKeyDown(KeyCode key)
        {
            s_KeysDown.Add(key);
        }

        internal static void EndFrame()
        {
            s_Down = false;
            s_Up = false;
            s_KeysDown.Clear();
        }

        internal static void Reset()
        {
            s_Pressed = false;
            EndFrame();
            multiTouchEnabled = true;
        }
    }
}
