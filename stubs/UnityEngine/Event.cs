// Stand-in of the Unity engine: the immediate-mode GUI events (Event, EventType) and GUILayout. Each frame OnGUI runs
// once per key pressed or released that frame, then once for the repaint; nothing is drawn, so GUILayout buttons
// are never clicked. Plain replacement so the game's code runs here.
using System.Linq;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current { get; private set; }

        public EventType type { get; set; }
        public EventType rawType { get { return type; } }
        public KeyCode keyCode { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }

        internal static void RunGUI()
        {
            var events = Input.down.Where(k => k < KeyCode.Mouse0).Select(k => new Event { type = EventType.KeyDown, keyCode = k })
                .Concat(Input.up.Where(k => k < KeyCode.Mouse0).Select(k => new Event { type = EventType.KeyUp, keyCode = k }))
                .Append(new Event { type = EventType.Repaint }).ToList();
            foreach (var e in events)
            {
                current = e;
                Engine.Broadcast("OnGUI");
            }
            current = null;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text) { return false; }
    }
}
