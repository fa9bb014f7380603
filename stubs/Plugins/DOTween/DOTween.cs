// Stand-in of DOTween (DG.Tweening): tweens, their settings and DOTween.To, with the members the game calls.
// Own plain tween engine: tweens advance on the engine's frame (EngineHost.Frame), interpolate, reach their end values and fire their callbacks.
// Host-facing: DOTween.KillAll() drops every running tween (e.g. between scenes in a test).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        OutQuart,
        InQuint,
        InBack,
        OutBack,
        InOutBack,
        OutElastic,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public enum UpdateType
    {
        Normal,
        Fixed,
    }

    public enum RotateMode
    {
        Fast,
        WorldAxisAdd,
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool isIndependentUpdate;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool active = true;

        bool m_Started;
        float m_Elapsed;

        // Reads the start values; called once, when the tween starts after its delay.
        internal abstract void Startup();

        // Sets the target to the value at eased progress p (0 is the start value, 1 the end value).
        internal abstract void Apply(float p);

        internal void Advance(float deltaTime)
        {
            if (!m_Started)
            {
                delay -= deltaTime;
                if (delay > 0f)
                    return;
                deltaTime = -delay;
                m_Started = true;
                if (onStart != null)
                    onStart();
                if (!active)
                    return;
                Startup();
            }
            m_Elapsed += deltaTime;
            int loopCount = loops == 0 ? 1 : loops;
            if (duration <= 0f || loopCount > 0 && m_Elapsed >= duration * loopCount)
            {
                Complete();
                return;
            }
            int loop = (int)(m_Elapsed / duration);
            float position = (m_Elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                position = 1f - position;
            Apply(Easing.Evaluate(ease, position));
            if (onUpdate != null && active)
                onUpdate();
        }

        // Puts the target at its final value (the start value after an even number of yoyo loops) and fires the callbacks.
        internal void Complete()
        {
            if (!m_Started)
            {
                m_Started = true;
                if (onStart != null)
                    onStart();
                Startup();
            }
            int loopCount = loops <= 0 ? 1 : loops;
            Apply(loopType == LoopType.Yoyo && loopCount % 2 == 0 ? 0f : 1f);
            active = false;
            DOTween.Remove(this);
            if (onUpdate != null)
                onUpdate();
            if (onComplete != null)
                onComplete();
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Startup;
        readonly Action<float> m_Apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            m_Startup = startup;
            m_Apply = apply;
        }

        internal override void Startup()
        {
            m_Startup();
        }

        internal override void Apply(float p)
        {
            m_Apply(p);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static Tweener Add(object target, float duration, Action startup, Action<float> apply)
        {
            if (!s_Hooked)
            {
                EngineHost.Frame += Update;
                s_Hooked = true;
            }
            Tweener tweener = new Tweener(target, duration, startup, apply);
            s_Tweens.Add(tweener);
            return tweener;
        }

        internal static void Remove(Tween tween)
        {
            s_Tweens.Remove(tween);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.active && ReferenceEquals(tween.target, target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        public static void KillAll(bool complete = false)
        {
            // KillAll returns nothing in this stub, while DOTween's KillAll returns the number of
            // tweens it killed.
            foreach (Tween tween in s_Tweens.ToArray())
                tween.Kill(complete);
        }

        // Tweens made during this frame's callbacks start on the next frame; a tween whose target was destroyed is dropped.
        static void Update()
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (!tween.active)
                    continue;
                UnityEngine.Object owner = tween.target as UnityEngine.Object;
                if (tween.target is UnityEngine.Object && owner == null)
                {
                    tween.Kill(false);
                    continue;
                }
                tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Add(null, duration, () => start = getter(), p => setter(start + (endValue - start) * p));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Add(null, duration, () => start = getter(), p => setter((int)Math.Round(start + (endValue - start) * p)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = default(Vector3);
            return Add(null, duration, () => start = getter(), p => setter(Lerp(start, endValue, p)));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            Color start = default(Color);
            return Add(null, duration, () => start = getter(), p => setter(new Color(
                start.r + (endValue.r - start.r) * p, start.g + (endValue.g - start.g) * p,
                start.b + (endValue.b - start.b) * p, start.a + (endValue.a - start.a) * p)));
        }

        // Unclamped, so eases that overshoot (OutBack, OutElastic) go past the end value and come back.
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }
    }

    static class Easing
    {
        const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutQuart:
                    return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.InQuint:
                    return (float)Math.Pow(t, 5);
                case Ease.InBack:
                    return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((Back + 1f) * t + Back) + 1f;
                case Ease.InOutBack:
                    {
                        const float s = Back * 1.525f;
                        t *= 2f;
                        if (t < 1f)
                            return 0.5f * (t * t * ((s + 1f) * t - s));
                        t -= 2f;
                        return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                    }
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                        return t <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return t;
            }
        }
    }

    public static class TweenExtensions
    {
        // Safe on a null tween, as callers kill a tween they may never have made.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
            {
                t.Complete();
                return;
            }
            t.active = false;
            DOTween.Remove(t);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // -1 loops for ever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        // true runs the tween on unscaled time, so it moves while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // Every update type advances once per engine frame; a fixed-update tween by the frame's scaled delta time too.
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // A completed tween is always dropped here, since nothing in the game restarts one.
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
