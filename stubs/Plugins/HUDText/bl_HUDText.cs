// Stand-in of the bl_HUDText floating-text component and its bl_Guidance directions.
// Plain replacement: each NewText is kept in `texts`, drifts from its target in its direction, slows, fades and is dropped; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public enum bl_Guidance
{
    Up,
    Down,
    Left,
    Right,
}

public class bl_HUDText : MonoBehaviour
{
    public class HUDTextInfo
    {
        public string text;
        public Transform target;
        public Color color;
        public int size;
        public float speed;
        public float deceleration;
        public bl_Guidance movement;
        public Vector2 offset;  // screen pixels from the target's point on screen
        public float alpha = 1f;
        public float age;
    }

    // Seconds a text stays before it is gone.
    public float lifeTime = 2f;

    public readonly List<HUDTextInfo> texts = new List<HUDTextInfo>();

    // The text moves away at speed (pixels a second), losing acceleration * accelerationScale of speed each second.
    public void NewText(string text, Transform target, Color color, int size, float speed, float acceleration, float accelerationScale,
        bl_Guidance movement = bl_Guidance.Up)
    {
        HUDTextInfo info = new HUDTextInfo();
        info.text = text;
        info.target = target;
        info.color = color;
        info.size = size;
        info.speed = speed;
        info.deceleration = acceleration * accelerationScale;
        info.movement = movement;
        texts.Add(info);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        for (int i = texts.Count - 1; i >= 0; i--)
        {
            HUDTextInfo info = texts[i];
            info.age += dt;
            if (info.target == null || info.age >= lifeTime)
            {
                texts.RemoveAt(i);
                continue;
            }
            float step = info.speed * dt;
            float x = info.movement == bl_Guidance.Left ? -step : info.movement == bl_Guidance.Right ? step : 0f;
            float y = info.movement == bl_Guidance.Down ? -step : info.movement == bl_Guidance.Up ? step : 0f;
            info.offset = new Vector2(info.offset.x + x, info.offset.y + y);
            info.speed = Mathf.Max(0f, info.speed - info.deceleration * dt);
            info.alpha = 1f - info.age / lifeTime;
        }
    }
}
