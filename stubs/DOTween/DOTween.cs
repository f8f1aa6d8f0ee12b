// Replacement for DOTween (Demigiant): the tween manager, its frame updater, enums and easing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Easing curves, in DOTween's order: each family has In, Out and InOut.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Every second loop plays backwards.</summary>
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>
    /// Keeps the live tweens and advances them once a frame from a hidden DontDestroyOnLoad updater
    /// made on first use.
    /// </summary>
    public static class DOTween
    {
        internal const Ease DefaultEase = Ease.OutQuad;
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static Core.DOTweenComponent s_updater;

        internal static void Register(Tween tween)
        {
            if (s_updater == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_updater = go.AddComponent<Core.DOTweenComponent>();
            }
            s_tweens.Add(tween);
        }

        internal static void Unregister(Tween tween)
        {
            s_tweens.Remove(tween);
        }

        /// <summary>Advances every live tween; the updater calls this in its Update.</summary>
        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                // A tween whose target was destroyed is killed, as DOTween's safe mode does.
                if (tween.target is UnityEngine.Object unityTarget && unityTarget == null)
                {
                    tween.Kill(false);
                    continue;
                }
                tween.Advance(tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
        }

        /// <summary>Runs the action on every live tween whose id or target equals the key; returns how many.</summary>
        internal static int ForEach(object targetOrId, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (tween.active && (Equals(tween.target, targetOrId) || Equals(tween.id, targetOrId)))
                {
                    action(tween);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Restarts the tweens with this id or target; returns how many.</summary>
        public static int Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1)
        {
            return ForEach(targetOrId, t => t.Restart(includeDelay, changeDelayTo));
        }

        /// <summary>The live tweens with this id (only the playing ones if asked), or null if there are none.</summary>
        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            var result = new List<Tween>();
            foreach (Tween tween in s_tweens)
            {
                if (tween.active && Equals(tween.id, id) && (!playingOnly || tween.IsPlaying))
                {
                    result.Add(tween);
                }
            }
            return result.Count == 0 ? null : result;
        }

        /// <summary>Eases t (0..1) along the curve; Back and Elastic overshoot.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset)
            {
                ease = DefaultEase;
            }
            if (ease == Ease.Linear)
            {
                return t;
            }
            int family = ((int)ease - 2) / 3;
            switch (((int)ease - 2) % 3)
            {
                case 0:
                    return EaseIn(family, t);
                case 1:
                    return 1 - EaseIn(family, 1 - t);
                default:
                    return t < 0.5f ? EaseIn(family, t * 2) * 0.5f : 1 - EaseIn(family, 2 - t * 2) * 0.5f;
            }
        }

        private static float EaseIn(int family, float t)
        {
            switch (family)
            {
                case 0: return 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
                case 6: return 1 - Mathf.Sqrt(1 - t * t);
                case 7:
                    if (t <= 0 || t >= 1)
                    {
                        return t;
                    }
                    const float period = 0.3f;
                    return -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1 - period / 4) * (2 * Mathf.PI) / period);
                case 8:
                    const float overshoot = 1.70158f;
                    return t * t * ((overshoot + 1) * t - overshoot);
                default:
                    return 1 - OutBounce(1 - t);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1 / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2 / 2.75f)
            {
                return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            }
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The hidden updater that advances the tweens every frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
