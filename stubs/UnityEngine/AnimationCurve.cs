// Stand-in of the Unity engine: AnimationCurve (the ease-in-out curve the game makes). Plain replacement so the game's code runs here.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        float t0, v0, t1 = 1f, v1 = 1f;

        // From (timeStart, valueStart) to (timeEnd, valueEnd) with flat ends: the smooth step between them.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
        }

        public float Evaluate(float time)
        {
            float u = t1 == t0 ? 1f : Mathf.Clamp01((time - t0) / (t1 - t0));
            return v0 + (v1 - v0) * u * u * (3f - 2f * u);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
