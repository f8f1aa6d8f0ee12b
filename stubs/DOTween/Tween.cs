// Replacement for DOTween (Demigiant): Tween and Tweener, their playback, settings and controls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween's timeline: delay, then duration times loops. Start values are taken when the delay
    /// has run out; completion fires OnComplete and kills the tween unless auto-kill is off.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = DOTween.DefaultEase;
        internal bool autoKill = true;
        internal bool active = true;

        private bool _playing = true;
        private bool _started;
        private bool _complete;
        private float _delayElapsed;
        private float _elapsed;

        protected Tween(object target, float duration)
        {
            this.target = target;
            this.duration = Mathf.Max(0, duration);
            DOTween.Register(this);
        }

        internal bool IsPlaying
        {
            get { return active && _playing && !_complete; }
        }

        /// <summary>Reads the start values (called once, when the tween first plays).</summary>
        protected abstract void Startup();

        /// <summary>Sets the target to the value at eased position t (0 start, 1 end).</summary>
        protected abstract void Apply(float t);

        internal void Advance(float deltaTime)
        {
            if (!_playing || _complete)
            {
                return;
            }
            if (_delayElapsed < delay)
            {
                _delayElapsed += deltaTime;
                if (_delayElapsed < delay)
                {
                    return;
                }
                deltaTime = _delayElapsed - delay;
                _delayElapsed = delay;
            }
            _elapsed += deltaTime;
            Render();
            if (loops >= 0 && _elapsed >= duration * Mathf.Max(1, loops))
            {
                Finish();
            }
        }

        private void Render()
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }
            int loop;
            float p;
            int totalLoops = loops < 0 ? int.MaxValue : Mathf.Max(1, loops);
            if (duration <= 0 || _elapsed >= duration * totalLoops)
            {
                loop = totalLoops - 1;
                p = 1;
            }
            else
            {
                loop = (int)(_elapsed / duration);
                p = (_elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1 - p;
            }
            Apply(DOTween.Evaluate(easeType, p));
        }

        private void Finish()
        {
            _complete = true;
            onComplete?.Invoke();
            if (autoKill && active)
            {
                Kill(false);
            }
        }

        /// <summary>Jumps to the end and completes; no effect with infinite loops.</summary>
        internal void Complete()
        {
            if (!active || _complete || loops < 0)
            {
                return;
            }
            _delayElapsed = delay;
            _elapsed = duration * Mathf.Max(1, loops);
            Render();
            Finish();
        }

        /// <summary>Removes the tween, completing it first if asked.</summary>
        internal void Kill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
            }
            active = false;
            DOTween.Unregister(this);
        }

        /// <summary>Goes back to the start values and plays again.</summary>
        internal void Restart(bool includeDelay, float changeDelayTo)
        {
            if (!active)
            {
                return;
            }
            if (changeDelayTo >= 0)
            {
                delay = changeDelayTo;
            }
            Rewind(includeDelay);
            _playing = true;
        }

        /// <summary>Goes back to the start values and pauses.</summary>
        internal void Rewind(bool includeDelay)
        {
            _complete = false;
            _elapsed = 0;
            _delayElapsed = includeDelay ? 0 : delay;
            _playing = false;
            if (_started)
            {
                Render();
            }
        }

        internal void SetPlaying(bool playing)
        {
            _playing = playing;
        }
    }

    /// <summary>A tween that animates one value of a target.</summary>
    public abstract class Tweener : Tween
    {
        protected Tweener(object target, float duration) : base(target, duration)
        {
        }
    }

    /// <summary>Controls on a tween.</summary>
    public static class TweenExtensions
    {
        /// <summary>Plays the tween again from its start, optionally skipping or changing its delay.</summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            t.Restart(includeDelay, changeDelayTo);
        }
    }

    /// <summary>Chained settings of a tween; set them in the frame the tween is made.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            return t.SetAutoKill(true);
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>True runs the tween on unscaled time, so Time.timeScale does not slow it.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tweener over a value read and written through a getter and setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _endValue;
        private T _startValue;
        /// <summary>Rounds float and vector values to whole numbers.</summary>
        internal bool snapping;

        public TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            : base(target, duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
        }

        protected override void Startup()
        {
            _startValue = _getter();
        }

        protected override void Apply(float t)
        {
            T value = _lerp(_startValue, _endValue, t);
            if (snapping && value is float f)
            {
                value = (T)(object)Mathf.Round(f);
            }
            else if (snapping && value is Vector3 v)
            {
                value = (T)(object)new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            }
            _setter(value);
        }
    }
}
