// Stand-in of DOTween's shortcut extensions (DOMove, DOScale, DOFade, DOKill...) on the engine's components.
// Each one makes a tween whose target is the component, so DOKill on that component stops it.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default(Vector3);
            return DOTween.Add(target, duration, () => start = target.position, p => target.position = DOTween.Lerp(start, endValue, p));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default(Vector3);
            return DOTween.Add(target, duration, () => start = target.localPosition, p => target.localPosition = DOTween.Lerp(start, endValue, p));
        }

        // The axis shortcuts move one coordinate and leave the others where they are.
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration, () => start = target.localPosition.x, p =>
            {
                Vector3 v = target.localPosition;
                target.localPosition = new Vector3(start + (endValue - start) * p, v.y, v.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration, () => start = target.localPosition.y, p =>
            {
                Vector3 v = target.localPosition;
                target.localPosition = new Vector3(v.x, start + (endValue - start) * p, v.z);
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration, () => start = target.anchoredPosition.x, p =>
            {
                Vector2 v = target.anchoredPosition;
                target.anchoredPosition = new Vector2(start + (endValue - start) * p, v.y);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default(Vector3);
            return DOTween.Add(target, duration, () => start = target.localScale, p => target.localScale = DOTween.Lerp(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast turns each axis the short way to the given angles; WorldAxisAdd turns by the given angles about the world axes,
        // so a full turn (-360 on z) is a whole revolution rather than no move at all.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion startRotation = default(Quaternion);
            Vector3 start = default(Vector3);
            Vector3 delta = endValue;
            return DOTween.Add(target, duration, () =>
            {
                startRotation = target.rotation;
                start = startRotation.eulerAngles;
                if (mode == RotateMode.Fast)
                    delta = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
            }, p =>
            {
                if (mode == RotateMode.WorldAxisAdd)
                    target.rotation = Quaternion.Euler(delta.x * p, delta.y * p, delta.z * p) * startRotation;
                else
                    target.rotation = Quaternion.Euler(start.x + delta.x * p, start.y + delta.y * p, start.z + delta.z * p);
            });
        }

        // Jumps about the start position in the x/y plane, vibrato times a second, each jump turned from the opposite of
        // the last by up to randomness degrees; with fadeOut the jumps shrink to nothing. Ends back at the start position.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default(Vector3);
            Vector3[] path = null;
            Tweener tweener = DOTween.Add(target, duration, () =>
            {
                start = target.localPosition;
                System.Random random = new System.Random();
                int count = Math.Max(1, (int)Math.Round(vibrato * duration));
                path = new Vector3[count + 2];
                double angle = random.NextDouble() * 2 * Math.PI;
                for (int i = 1; i <= count; i++)
                {
                    float size = fadeOut ? strength * (count - i + 1) / count : strength;
                    path[i] = new Vector3((float)Math.Cos(angle) * size, (float)Math.Sin(angle) * size, 0f);
                    angle += Math.PI + (random.NextDouble() * 2 - 1) * randomness * Math.PI / 180;
                }
            }, p =>
            {
                float at = Mathf.Clamp01(p) * (path.Length - 1);
                int i = Math.Min((int)at, path.Length - 2);
                Vector3 offset = DOTween.Lerp(path[i], path[i + 1], at - i);
                Vector3 v = new Vector3(start.x + offset.x, start.y + offset.y, start.z + offset.z);
                if (snapping)
                    v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
                target.localPosition = v;
            });
            return tweener.SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration, () => start = target.alpha, p => target.alpha = start + (endValue - start) * p);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration, () => start = target.volume, p => target.volume = start + (endValue - start) * p);
        }
    }
}
