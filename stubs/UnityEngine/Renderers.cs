// Stand-in of the Unity engine: renderers (Renderer, SpriteRenderer, LineRenderer, TextMesh). Nothing is drawn; they hold their values. Plain replacement so the game's code runs here.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// Unity's material getter clones the shared material on first use, so changes stay on this
        /// renderer. In this stub it returns the shared material itself, so a change reaches every
        /// renderer that shares it.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        /// <summary>
        /// Unity reports whether any camera sees the renderer; in this stub only being enabled and
        /// active in the hierarchy counts.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal MaterialPropertyBlock propertyBlock;
        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
    }

    public class MaterialPropertyBlock
    {
        readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite spr;
        Vector2 sz;
        public Sprite sprite { get { return spr; } set { spr = value; if (value != null) sz = new Vector2(value.rect.width / value.pixelsPerUnit, value.rect.height / value.pixelsPerUnit); } }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get { return sz; } set { sz = value; } }
        public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(sz.x * s.x, sz.y * s.y, 0f)); } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, Math.Max(0, value)); } }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
