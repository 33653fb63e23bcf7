// Stand-in for DG.Tweening.DOTweenAnimation and DG.Tweening.Core.ABSAnimationComponent (DOTween Pro): a component that builds its tween from its inspector fields.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public bool hasOnComplete;
        /// <summary>
        /// Only the complete event exists in this stub; DOTween Pro's component also offers start,
        /// play, update, step-complete and rewind events.
        /// </summary>
        public UnityEvent onComplete = new UnityEvent();
        public Tween tween;

        public abstract void DOPlay();
        public abstract void DOPlayBackwards();
        public abstract void DOPlayForward();
        public abstract void DORestart(bool fromHere = false);

        internal void FireOnComplete()
        {
            if (hasOnComplete && onComplete != null) onComplete.Invoke();
        }
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public LoopType loopType = LoopType.Restart;
        public int loops = 1;
        public string id = "";
        public bool isRelative;
        public bool isFrom;
        public bool isIndependentUpdate;
        public bool autoKill = true;
        public bool isActive = true;
        public bool autoPlay = true;
        public Component target;
        public DOTweenAnimationType animationType;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);
        public bool optionalBool0;
        public float optionalFloat0;
        public int optionalInt0;
        public RotateMode optionalRotationMode = RotateMode.Fast;

        bool created;

        void Awake()
        {
            if (isActive) CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
            tween = null;
        }

        T Find<T>() where T : Component
        {
            return target as T ?? (target != null ? target.GetComponent<T>() : GetComponent<T>());
        }

        public void CreateTween()
        {
            created = true;
            if (tween != null) tween.Kill();
            tween = null;
            Transform tr = target != null ? target.transform : transform;
            // An animationType with no case below leaves tween null and CreateTween returns early;
            // DOTween Pro builds tweens for further types, such as punches and rotation or scale
            // shakes.
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    tween = tr.DOMove(endValueV3, duration, optionalBool0); break;
                case DOTweenAnimationType.LocalMove:
                    tween = tr.DOLocalMove(endValueV3, duration, optionalBool0); break;
                case DOTweenAnimationType.Rotate:
                    tween = ShortcutExtensions.Rotate(tr, false, endValueV3, duration, optionalRotationMode); break;
                case DOTweenAnimationType.LocalRotate:
                    tween = ShortcutExtensions.Rotate(tr, true, endValueV3, duration, optionalRotationMode); break;
                case DOTweenAnimationType.Scale:
                    tween = ShortcutExtensions.DOScale(tr, optionalBool0 ? new Vector3(endValueFloat, endValueFloat, endValueFloat) : endValueV3, duration); break;
                case DOTweenAnimationType.ShakePosition:
                    tween = tr.DOShakePosition(duration, endValueV3, optionalInt0, optionalFloat0, optionalBool0); break;
                case DOTweenAnimationType.Color:
                case DOTweenAnimationType.Fade:
                    tween = ColorTween(animationType == DOTweenAnimationType.Fade); break;
                case DOTweenAnimationType.CameraFieldOfView:
                    Camera cam = Find<Camera>();
                    if (cam != null) tween = cam.DOFieldOfView(endValueFloat, duration);
                    break;
            }
            if (tween == null) return;
            tween.delay = tween.delayLeft = delay;
            tween.easeType = easeType;
            tween.loops = loops;
            tween.loopType = loopType;
            tween.id = id;
            tween.isRelative = isRelative;
            tween.isFrom = isFrom;
            tween.independentUpdate = isIndependentUpdate;
            tween.autoKill = autoKill;
            tween.onComplete = FireOnComplete;
            if (isFrom) { tween.EnsureStartup(); tween.Render(); }
            if (!autoPlay) tween.Pause();
        }

        Tween ColorTween(bool fade)
        {
            System.Func<Color, Color> pick = c => fade ? new Color(c.r, c.g, c.b, endValueFloat) : endValueColor;
            SpriteRenderer sr = Find<SpriteRenderer>();
            if (sr != null) return ShortcutExtensions.Col(sr, () => sr.color, c => sr.color = c, pick(sr.color), duration);
            Renderer r = Find<Renderer>();
            if (r != null) return ShortcutExtensions.Col(r, () => r.material.color, c => r.material.color = c, pick(r.material.color), duration);
            Light l = Find<Light>();
            if (l != null) return ShortcutExtensions.Col(l, () => l.color, c => l.color = c, pick(l.color), duration);
            Graphic g = Find<Graphic>();
            if (g != null) return ShortcutExtensions.Col(g, () => g.color, c => g.color = c, pick(g.color), duration);
            CanvasGroup cg = Find<CanvasGroup>();
            if (cg != null && fade) return ShortcutExtensions.DOFloat(cg, () => cg.alpha, a => cg.alpha = a, endValueFloat, duration);
            return null;
        }

        void Ensure()
        {
            if (!created) CreateTween();
        }

        public override void DOPlay()
        {
            Ensure();
            tween.Play();
        }

        public override void DOPlayBackwards()
        {
            Ensure();
            tween.PlayBackwards();
        }

        public override void DOPlayForward()
        {
            Ensure();
            tween.PlayForward();
        }

        public override void DORestart(bool fromHere = false)
        {
            if (!created || tween == null || !tween.IsActive() || fromHere)
            {
                CreateTween();
                if (tween == null) return;
            }
            tween.Restart(true);
        }
    }
}
