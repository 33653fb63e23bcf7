// Stand-in for DG.Tweening.TweenSettingsExtensions, TweenExtensions and ShortcutExtensions (DOTween): tween settings, control, and the DO... shortcuts src calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null && t.active) t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.complete)
            {
                t.EnsureStartup();
                if (t.loops >= 0) t.fullPosition = t.FullDuration;
                t.isBackwards = false;
                t.Render();
                t.complete = true;
                if (t.onComplete != null) t.onComplete();
            }
            t.DoKill();
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.playing = false;
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active) return;
            t.isBackwards = true;
            t.complete = false;
            t.playing = true;
        }

        /// <summary>
        /// DOTween's TweenExtensions.PlayForward is public, but here it is internal, so code
        /// outside this assembly cannot call it on the stub.
        /// </summary>
        internal static void PlayForward(this Tween t)
        {
            if (t == null || !t.active) return;
            t.isBackwards = false;
            t.playing = true;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); }

        static Tweener Vec(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping)
        {
            var t = new ValueTweener<Vector3>(() => get(), v => set(v), end, duration, DOTween.Lerp, (a, b) => a + b);
            if (snapping) t.snap = Snap;
            t.target = target;
            return TweenManager.Add(t);
        }

        static Tweener Flt(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            var t = new ValueTweener<float>(() => get(), v => set(v), end, duration, DOTween.Lerp, (a, b) => a + b);
            t.target = target;
            return TweenManager.Add(t);
        }

        internal static Tweener Col(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            var t = new ValueTweener<Color>(() => get(), v => set(v), end, duration, DOTween.Lerp, DOTween.Add);
            t.target = target;
            return TweenManager.Add(t);
        }

        static float WrapAngle(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }

        internal static Tweener Rotate(Transform tr, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            var t = new ValueTweener<Vector3>(
                () => local ? tr.localEulerAngles : tr.eulerAngles,
                v => { if (local) tr.localRotation = Quaternion.Euler(v); else tr.rotation = Quaternion.Euler(v); },
                endValue, duration, DOTween.Lerp, (a, b) => a + b);
            // WorldAxisAdd and LocalAxisAdd both become the same relative Euler-angle tween here.
            // DOTween instead adds the rotation about world axes or local axes respectively.
            if (mode == RotateMode.Fast)
                t.adjustEnd = (s, e) => new Vector3(s.x + WrapAngle(e.x - s.x), s.y + WrapAngle(e.y - s.y), s.z + WrapAngle(e.z - s.z));
            else if (mode != RotateMode.FastBeyond360)
                t.isRelative = true;
            t.target = tr;
            return TweenManager.Add(t);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Flt(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, snapping ? Mathf.Round(y) : y, p.z);
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Flt(target, () => target.localPosition.z, z =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, p.y, snapping ? Mathf.Round(z) : z);
            }, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vec(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, false);
        }

        /// <summary>
        /// DOTween offers this Vector3 overload as a public extension method, called as
        /// transform.DOScale(vector, duration). Here it is internal and not an extension, so that
        /// call does not compile outside this assembly.
        /// </summary>
        internal static Tweener DOScale(Transform target, Vector3 endValue, float duration)
        {
            return Vec(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return TweenManager.Add(new ShakeTweener(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return TweenManager.Add(new ShakeTweener(target, duration, strength, vibrato, randomness, snapping, fadeOut));
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return Col(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return Col(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return Flt(target, () => target.intensity, v => target.intensity = v, endValue, duration);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Flt(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        internal static Tweener DOFloat(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return Flt(target, get, set, end, duration);
        }
    }
}
