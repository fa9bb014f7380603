// Stand-in of the Unity engine: Input. The state is set by the host (EngineHost.SetKey, SetMouseButton, mousePosition, mouseScrollWheel); a key's down/up edge and a wheel move last one frame. Plain replacement so the game's code runs here.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Vector3 mouse, lastMouse;
        internal static float wheel;
        internal static string typed = "";

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static string inputString { get { return typed; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        // Axes from the keys held (no smoothing); mouse axes from the pointer's move this frame, the wheel as the host set it.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (Held(KeyCode.D, KeyCode.RightArrow) ? 1f : 0f) - (Held(KeyCode.A, KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (Held(KeyCode.W, KeyCode.UpArrow) ? 1f : 0f) - (Held(KeyCode.S, KeyCode.DownArrow) ? 1f : 0f);
                case "Mouse X": return (mouse.x - lastMouse.x) * 0.1f;
                case "Mouse Y": return (mouse.y - lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel": return wheel;
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }
        static bool Held(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b); }

        public static void ResetInputAxes()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            lastMouse = mouse;
            wheel = 0f;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            lastMouse = mouse;
            wheel = 0f;
            typed = "";
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
}
