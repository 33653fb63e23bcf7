// Stand-in for DG.Tweening.DOTween and DOVirtual (DOTween): generic value tweens, killing tweens by id or target, and eased values.
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        internal static Color Lerp(Color a, Color b, float t) { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
        internal static Color Add(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(targetOrId, complete);
        }

        /// <summary>
        /// Only float, Vector3 and Color get To overloads here; DOTween also has them for types
        /// such as int, Vector2, Quaternion and string.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<float>(getter, setter, endValue, duration, Lerp, (a, b) => a + b));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, Lerp, (a, b) => a + b));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<Color>(getter, setter, endValue, duration, Lerp, Add));
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onVirtualUpdate(x); }, to, duration);
        }

        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
        {
            return from + (to - from) * EaseManager.Evaluate(easeType, lifetimePercentage);
        }
    }
}
