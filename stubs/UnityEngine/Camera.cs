// Stand-in of the Unity engine: Camera, an orthographic view centred on its position whose height is
// 2 * orthographicSize world units spread over Screen.height pixels. Nothing is rendered. Plain replacement so the game's code runs here.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var o in Engine.FindObjects(typeof(Camera), false))
                    if (o is Camera c && c.isEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * k, c.y + (position.y - Screen.height / 2f) * k, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((position.x - c.x) / k + Screen.width / 2f, (position.y - c.y) / k + Screen.height / 2f, position.z - c.z);
        }

        // Draws nothing; the camera's OnPostRender receivers still run.
        public void Render()
        {
            foreach (var c in gameObject.components.ToArray())
                if (c is MonoBehaviour mb && mb.isEnabled && !mb.destroyed) Engine.Call(mb, "OnPostRender");
        }
    }
}
