// Stand-in of the Unity engine: 2D physics parts (colliders, Rigidbody2D, joints, effectors, Collision2D, LayerMask).
// No physics is solved: they hold their values; the host delivers trigger and collision messages where needed. Plain replacement so the game's code runs here.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        // Bounds from the transform: the collider's shape placed at the transform's position and scale.
        public Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(offset), Vector3.Scale(Size, new Vector3(s.x, s.y, 0f))); } }
        internal virtual Vector3 Size { get { return Vector3.zero; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector3 Size { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Size { get { return new Vector3(radius * 2f, radius * 2f, 0f); } }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;
        public Vector2 velocity { get; set; }

        // The velocity change one physics step of this force gives a body of mass 1.
        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic && simulated) velocity += force * Time.fixedDeltaTime;
        }
    }

    public class SpringJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AreaEffector2D : Behaviour
    {
        public float forceMagnitude { get; set; }
        public float forceAngle { get; set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; other names get the next free layer from 8 on, the first time they are asked.
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value { get; set; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
    }
}
