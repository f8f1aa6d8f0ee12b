// Replacement for DOTween Pro (Demigiant): the DOTweenAnimation and DOTweenVisualManager components.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    /// <summary>What a DOTweenAnimation animates.</summary>
    public enum DOTweenAnimationType
    {
        None,
        Move,
        LocalMove,
        Scale,
        Color,
        Fade
    }
}

namespace DG.Tweening
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        /// <summary>Sends the animation to its end.</summary>
        public abstract void DOComplete();
    }

    /// <summary>
    /// A tween set up in the inspector. It is built in Awake (or in Start, if its fields were only
    /// set after Awake), aimed at the animated component and carrying the id, so DOTween.Restart,
    /// TweensById and the component shortcuts reach it. It is killed when the component goes.
    /// </summary>
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public DOTweenAnimationType animationType;
        /// <summary>The animated component; empty means this object's Transform, CanvasGroup or Graphic.</summary>
        public Component target;
        public string id = "";
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isIndependentUpdate;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;

        [NonSerialized] private Tween _tween;

        internal Tween Tween
        {
            get { return _tween; }
        }

        private void Awake()
        {
            _tween = null;
            CreateTween();
        }

        private void Start()
        {
            if (_tween == null)
            {
                CreateTween();
            }
        }

        private void OnDestroy()
        {
            _tween?.Kill(false);
            _tween = null;
        }

        private void CreateTween()
        {
            Component animated = target != null ? target : null;
            Tweener tweener = null;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    tweener = ((Transform)(animated != null ? animated : transform)).DOMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalMove:
                    var local = (Transform)(animated != null ? animated : transform);
                    tweener = ShortcutExtensions.To(local, () => local.localPosition, v => local.localPosition = v, endValueV3, duration);
                    break;
                case DOTweenAnimationType.Scale:
                    tweener = ((Transform)(animated != null ? animated : transform)).DOScale(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Color:
                case DOTweenAnimationType.Fade:
                    if (animated == null)
                    {
                        animated = GetComponent<CanvasGroup>();
                    }
                    if (animated == null)
                    {
                        animated = GetComponent<Graphic>();
                    }
                    if (animated is CanvasGroup group)
                    {
                        tweener = group.DOFade(endValueFloat, duration);
                    }
                    else
                    {
                        var graphic = (Graphic)animated;
                        Color end = endValueColor;
                        if (animationType == DOTweenAnimationType.Fade)
                        {
                            end = graphic.color;
                            end.a = endValueFloat;
                        }
                        tweener = ShortcutExtensions.To(graphic, () => graphic.color, c => graphic.color = c, end, duration);
                    }
                    break;
            }
            if (tweener == null)
            {
                return;
            }
            tweener.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill).SetUpdate(isIndependentUpdate);
            if (!string.IsNullOrEmpty(id))
            {
                tweener.id = id;
            }
            tweener.SetPlaying(autoPlay);
            _tween = tweener;
        }

        public override void DOComplete()
        {
            _tween?.Complete();
        }
    }

    /// <summary>
    /// Plays the DOTweenAnimations of its GameObject while it is enabled and pauses them while it
    /// is disabled.
    /// </summary>
    public class DOTweenVisualManager : MonoBehaviour
    {
        private void OnEnable()
        {
            SetPlaying(true);
        }

        private void OnDisable()
        {
            SetPlaying(false);
        }

        private void SetPlaying(bool playing)
        {
            foreach (DOTweenAnimation animation in GetComponents<DOTweenAnimation>())
            {
                animation.Tween?.SetPlaying(playing);
            }
        }
    }
}
