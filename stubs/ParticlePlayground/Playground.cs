// Stand-in for Particle Playground (Polyfied): PlaygroundParticlesC (source setting), SOURCEC, BRUSHDETAILC, and PlaygroundSplines.PlaygroundSpline (cubic Bezier spline).
using System.Collections.Generic;
using UnityEngine;

namespace ParticlePlayground
{
    public enum SOURCEC { State, Transform, WorldObject, SkinnedWorldObject, Script, Paint, Projection, Spline }
    public enum BRUSHDETAILC { Perfect, High, Medium, Low }

    /// <summary>
    /// The component only keeps these settings and nothing emits, simulates or draws particles,
    /// unlike Particle Playground, whose component runs the particle system from its source.
    /// </summary>
    public class PlaygroundParticlesC : MonoBehaviour
    {
        public SOURCEC source = SOURCEC.Script;
        public int particleCount = 30;
        public bool emit = true;
        public float lifetime = 5f;
        public List<PlaygroundSplines.PlaygroundSpline> splines = new List<PlaygroundSplines.PlaygroundSpline>();
    }
}

namespace PlaygroundSplines
{
    public enum BezierControlPointMode { Free, Aligned, Mirrored }

    // Cubic Bezier segments through local-space points (3 per segment + 1); GetPoint(t) gives the world position at t in [0,1].
    public class PlaygroundSpline : MonoBehaviour
    {
        [SerializeField] List<Vector3> points = new List<Vector3> { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(4, 0, 0) };
        [SerializeField] bool loop;

        public bool Loop { get { return loop; } set { loop = value; } }
        public int ControlPointCount { get { return points.Count; } }
        public int CurveCount { get { return (points.Count - 1) / 3; } }

        public Vector3 GetControlPoint(int index) { return points[index]; }
        public void SetControlPoint(int index, Vector3 point) { points[index] = point; }
        public void SetPoints(params Vector3[] newPoints) { points = new List<Vector3>(newPoints); }

        public Vector3 GetPoint(float t)
        {
            int i;
            if (CurveCount <= 0) return transform.TransformPoint(points.Count > 0 ? points[0] : Vector3.zero);
            if (loop) t = Mathf.Repeat(t, 1f);
            if (t >= 1f) { t = 1f; i = points.Count - 4; }
            else
            {
                t = Mathf.Clamp01(t) * CurveCount;
                i = (int)t;
                t -= i;
                i *= 3;
            }
            return transform.TransformPoint(Bezier(points[i], points[i + 1], points[i + 2], points[i + 3], t));
        }

        public Vector3 GetVelocity(float t)
        {
            int i;
            if (CurveCount <= 0) return Vector3.zero;
            if (t >= 1f) { t = 1f; i = points.Count - 4; }
            else { t = Mathf.Clamp01(t) * CurveCount; i = (int)t; t -= i; i *= 3; }
            return transform.TransformPoint(BezierDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
        }

        public Vector3 GetDirection(float t) { return GetVelocity(t).normalized; }

        static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        static Vector3 BezierDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1f - t;
            return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
        }
    }
}
