// Replacement for DOTween (Demigiant): shortcut tweens on Unity components, the UI module and the TMP text shortcuts.
using System;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Tweens on Transform and Camera, and controls of the tweens aimed at a component.</summary>
    public static class ShortcutExtensions
    {
        internal static TweenerCore<float> To(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        internal static TweenerCore<Vector3> To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        internal static TweenerCore<Color> To(object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, getter, setter, endValue, duration, Color.LerpUnclamped);
        }

        private static Tweener Snapping<T>(TweenerCore<T> tweener, bool snapping)
        {
            tweener.snapping = snapping;
            return tweener;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Snapping(To(target, () => target.position, v => target.position = v, endValue, duration), snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Snapping(To(target, () => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            }, endValue, duration), snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Snapping(To(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration), snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Snapping(To(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration), snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return To(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        /// <summary>
        /// Shakes the world position around where it starts: vibrato random points a second,
        /// strength in units (shrinking to nothing if fadeOut), ending back at the start.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int count = Mathf.Max(2, (int)(vibrato * duration));
            var points = new Vector3[count + 1];
            Vector3 direction = UnityEngine.Random.onUnitSphere;
            for (int k = 1; k < count; k++)
            {
                // Each shake turns from the last one by up to randomness degrees.
                direction = Quaternion.Euler(UnityEngine.Random.Range(-randomness, randomness), UnityEngine.Random.Range(-randomness, randomness), 0) * -direction;
                points[k] = direction * strength * (fadeOut ? 1 - (float)k / count : 1);
            }
            var tween = new TweenerCore<Vector3>(target, () => target.position, v => target.position = v, Vector3.zero, duration,
                (start, end, t) => start + FollowPoints(points, t, false));
            tween.easeType = Ease.Linear;
            tween.snapping = snapping;
            return tween;
        }

        /// <summary>Moves along the waypoints from the current position, at an even speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            var points = new Vector3[path.Length + 1];
            Array.Copy(path, 0, points, 1, path.Length);
            return new TweenerCore<Vector3>(target, () => points[0] = target.position, v => target.position = v, path[path.Length - 1], duration,
                (start, end, t) => FollowPoints(points, t, pathType == PathType.CatmullRom));
        }

        /// <summary>The point at t (0..1) along the polyline or Catmull-Rom curve, by length.</summary>
        private static Vector3 FollowPoints(Vector3[] points, float t, bool curved)
        {
            int last = points.Length - 1;
            float total = 0;
            for (int k = 0; k < last; k++)
            {
                total += Vector3.Distance(points[k], points[k + 1]);
            }
            float left = Mathf.Clamp01(t) * total;
            for (int k = 0; k < last; k++)
            {
                float length = Vector3.Distance(points[k], points[k + 1]);
                if (left <= length || k == last - 1)
                {
                    float u = length > 0 ? Mathf.Clamp01(left / length) : 1;
                    if (!curved)
                    {
                        return Vector3.LerpUnclamped(points[k], points[k + 1], u);
                    }
                    Vector3 p0 = points[Mathf.Max(k - 1, 0)], p1 = points[k], p2 = points[k + 1], p3 = points[Mathf.Min(k + 2, last)];
                    return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
                }
                left -= length;
            }
            return points[last];
        }

        /// <summary>Kills the tweens aimed at the target (completing them first if asked); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.ForEach(target, t => t.Kill(complete));
        }

        /// <summary>Restarts the tweens aimed at the target; returns how many.</summary>
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return DOTween.ForEach(target, t => t.Restart(includeDelay, -1));
        }

        /// <summary>Sends the tweens aimed at the target back to their start and pauses them; returns how many.</summary>
        public static int DORewind(this Component target, bool includeDelay = true)
        {
            return DOTween.ForEach(target, t => t.Rewind(includeDelay));
        }
    }

    /// <summary>Tweens on UI components.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration);
        }
    }

    /// <summary>Tweens on TextMesh Pro texts.</summary>
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
