// Stand-in of the Unity engine: GL immediate drawing. Nothing is drawn here; the calls are accepted. Plain replacement so the game's code runs here.
namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
