// Stand-in for DG.Tweening.Tween / Tweener (DOTween): a tween's timeline (delay, ease, loops, direction, callbacks), advanced each frame by the [DOTween] runner.
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public bool isBackwards;
        public object id;
        public object target;

        internal float duration, delay, delayLeft, fullPosition;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true, isRelative, isFrom, independentUpdate;
        internal bool active = true, playing = true, complete, started, startupDone;
        internal TweenCallback onComplete, onStart, onUpdate, onKill, onRewind;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }

        internal abstract void Startup();
        internal abstract void Apply(float easedFraction);

        internal void EnsureStartup()
        {
            if (startupDone) return;
            startupDone = true;
            Startup();
        }

        internal void Render()
        {
            if (!startupDone) return;
            float f;
            int loop = 0;
            if (duration <= 0f) f = fullPosition > 0f || complete ? 1f : 0f;
            else
            {
                loop = (int)(fullPosition / duration);
                float inLoop = fullPosition - loop * duration;
                if (loops >= 0 && loop >= Math.Max(loops, 1)) { loop = Math.Max(loops, 1) - 1; inLoop = duration; }
                else if (inLoop <= 0f && loop > 0 && fullPosition >= FullDuration) { loop--; inLoop = duration; }
                f = inLoop / duration;
            }
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) f = 1f - f;
            float eased = EaseManager.Evaluate(easeType, f);
            if (loopType == LoopType.Incremental) eased += loop;
            Apply(eased);
        }

        internal void Update(float dt)
        {
            if (!active || !playing) return;
            if (target is UnityEngine.Object uo && uo == null) { DoKill(); return; }
            dt *= timeScale;
            if (!isBackwards)
            {
                if (complete) { playing = false; return; }
                if (delayLeft > 0f)
                {
                    delayLeft -= dt;
                    if (delayLeft > 0f) return;
                    dt = -delayLeft;
                    delayLeft = 0f;
                }
                EnsureStartup();
                if (!started) { started = true; if (onStart != null) onStart(); }
                fullPosition += dt;
                bool end = loops >= 0 && fullPosition >= FullDuration;
                if (end) fullPosition = FullDuration;
                Render();
                if (onUpdate != null) onUpdate();
                if (end) CompleteNow();
            }
            else
            {
                if (!startupDone) { playing = false; return; }
                fullPosition -= dt;
                bool atStart = fullPosition <= 0f;
                if (atStart) fullPosition = 0f;
                Render();
                if (onUpdate != null) onUpdate();
                if (atStart) { playing = false; if (onRewind != null) onRewind(); }
            }
        }

        internal void CompleteNow()
        {
            complete = true;
            playing = false;
            if (onComplete != null) onComplete();
            if (autoKill && complete && !playing) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            playing = false;
            if (onKill != null) onKill();
        }

        internal void Restart(bool includeDelay)
        {
            if (!active) return;
            isBackwards = false;
            complete = false;
            fullPosition = 0f;
            Render();
            delayLeft = includeDelay ? delay : 0f;
            playing = true;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        internal Func<T, T, T> adjustEnd;
        internal Func<T, T> snap;
        readonly T endValue;
        T from, to;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            T current = getter();
            T end = isRelative ? add(current, endValue) : endValue;
            if (adjustEnd != null && !isRelative) end = adjustEnd(current, end);
            if (isFrom) { from = end; to = current; }
            else { from = current; to = end; }
        }

        internal override void Apply(float f)
        {
            T v = lerp(from, to, f);
            setter(snap != null ? snap(v) : v);
        }
    }

    // DOShakePosition: a run of random offsets around the start position, fading out and ending back at it.
    internal sealed class ShakeTweener : Tweener
    {
        readonly Transform tr;
        readonly Vector3 strength;
        readonly int vibrato;
        readonly float randomness;
        readonly bool snapping, fadeOut;
        Vector3 start;
        Vector3[] points;

        internal ShakeTweener(Transform tr, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            this.tr = tr; this.duration = duration; this.strength = strength; this.vibrato = vibrato;
            this.randomness = randomness; this.snapping = snapping; this.fadeOut = fadeOut;
            target = tr;
        }

        internal override void Startup()
        {
            start = tr.localPosition;
            int n = Math.Max(2, (int)(vibrato * duration));
            points = new Vector3[n + 1];
            Vector3 dir = Vector3.zero;
            for (int i = 1; i < n; i++)
            {
                Vector3 r = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                // DOTween turns the reversed previous direction by a random angle of up to
                // randomness degrees. This stub instead adds a fresh random vector weighted by
                // randomness, clamped to 0–180 and divided by 180, so its shakes take a different
                // path than the real library's.
                dir = i == 1 ? r : (dir * -1f) + r * (Mathf.Clamp(randomness, 0f, 180f) / 180f);
                if (dir.magnitude < 1e-4f) dir = r.magnitude < 1e-4f ? Vector3.up : r;
                dir = dir.normalized;
                float k = fadeOut ? 1f - (float)i / n : 1f;
                points[i] = new Vector3(dir.x * strength.x, dir.y * strength.y, dir.z * strength.z) * k;
            }
        }

        internal override void Apply(float f)
        {
            int n = points.Length - 1;
            float p = Mathf.Clamp01(f) * n;
            int i = Math.Min((int)p, n - 1);
            Vector3 o = points[i] + (points[i + 1] - points[i]) * (p - i);
            Vector3 v = start + o;
            if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            tr.localPosition = v;
        }
    }

    // Moves a transform along a path through its waypoints at constant speed.
    internal sealed class PathTweener : Tweener
    {
        readonly Transform tr;
        readonly Vector3[] wps;
        readonly PathType pathType;
        readonly bool local, closed;
        readonly int resolution;
        internal TweenPath path;

        internal PathTweener(Transform tr, Vector3[] wps, float duration, PathType pathType, bool local, bool closed, int resolution)
        {
            this.tr = tr; this.wps = wps; this.duration = duration; this.pathType = pathType;
            this.local = local; this.closed = closed; this.resolution = resolution;
            target = tr;
        }

        internal override void Startup()
        {
            path = new TweenPath(local ? tr.localPosition : tr.position, wps, pathType, closed, resolution);
        }

        internal override void Apply(float f)
        {
            Vector3 p = path.Evaluate(f);
            if (local) tr.localPosition = p; else tr.position = p;
        }
    }

    internal sealed class TweenPath
    {
        internal readonly Vector3[] drawPoints;
        readonly float[] lengths;

        internal TweenPath(Vector3 start, System.Collections.Generic.IList<Vector3> wps, PathType type, bool closed, int resolution)
        {
            var pts = new System.Collections.Generic.List<Vector3> { start };
            if (wps != null) pts.AddRange(wps);
            if (closed && pts.Count > 1) pts.Add(start);
            if (type == PathType.CatmullRom && pts.Count > 2)
            {
                int res = Math.Max(1, resolution);
                var draw = new System.Collections.Generic.List<Vector3>();
                int segs = pts.Count - 1;
                for (int s = 0; s < segs; s++)
                {
                    Vector3 p0 = s > 0 ? pts[s - 1] : (closed ? pts[segs - 1] : pts[0] * 2f - pts[1]);
                    Vector3 p1 = pts[s], p2 = pts[s + 1];
                    Vector3 p3 = s + 2 < pts.Count ? pts[s + 2] : (closed ? pts[1] : pts[s + 1] * 2f - pts[s]);
                    for (int k = 0; k < res; k++) draw.Add(CatmullRom(p0, p1, p2, p3, (float)k / res));
                }
                draw.Add(pts[pts.Count - 1]);
                drawPoints = draw.ToArray();
            }
            else drawPoints = pts.ToArray();
            lengths = new float[drawPoints.Length];
            for (int i = 1; i < drawPoints.Length; i++) lengths[i] = lengths[i - 1] + (drawPoints[i] - drawPoints[i - 1]).magnitude;
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return ((p1 * 2f) + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
        }

        internal Vector3 Evaluate(float f)
        {
            int n = drawPoints.Length;
            if (n == 1) return drawPoints[0];
            float total = lengths[n - 1];
            if (total <= 0f) return drawPoints[n - 1];
            float d = Mathf.Clamp01(f) * total;
            int i = 1;
            while (i < n - 1 && lengths[i] < d) i++;
            float seg = lengths[i] - lengths[i - 1];
            float k = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
            return drawPoints[i - 1] + (drawPoints[i] - drawPoints[i - 1]) * k;
        }
    }

    internal static class TweenManager
    {
        static readonly System.Collections.Generic.List<Tween> tweens = new System.Collections.Generic.List<Tween>();
        static DOTweenComponent runner;
        static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; Engine.ResetHooks += () => { tweens.Clear(); runner = null; }; }
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
            return t;
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }

        internal static void Update(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
                if (t.active) t.Update(t.independentUpdate ? unscaledDt : dt);
            tweens.RemoveAll(t => !t.active);
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            // DOTween's runner also steps tweens in LateUpdate and FixedUpdate for those update
            // types. This stub advances every tween here in Update and chooses only between scaled
            // and unscaled time.
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
