// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode. Nothing is read from a device: Host.TapScreen,
// Host.Tap, Host.Drag, Host.Pinch and Host.PressKey queue input, one gesture after another; a tap's touch (finger 0,
// also the left mouse button) is Began in the next frame and Ended in the frame after; a drag's or a pinch's
// touches (a pinch's two) are Moved by their step in the frames between; a pressed key is down for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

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

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static Touch[] _touches = new Touch[0];
        internal static Vector3 _mouse;
        internal static bool _down, _held, _up;
        internal static HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _pending = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static int touchCount => _touches.Length;
        public static Touch GetTouch(int index) => _touches[index];
        public static Touch[] touches => (Touch[])_touches.Clone();
        public static Vector3 mousePosition => _mouse;
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
        public static bool GetKey(KeyCode key) => _keys.Contains(key);

        internal static void Clear()
        {
            _touches = new Touch[0];
            _mouse = Vector3.zero;
            _down = _held = _up = false;
            _keys.Clear();
            _pending.Clear();
        }
    }
}
