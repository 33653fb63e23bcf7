// Stand-in for the A* Pathfinding Project's paths (Pathfinding.Path, ABPath, RandomPath, FleePath, OnPathDelegate): plain paths without a navmesh search.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Paths are filled in without any graph search. An ABPath becomes the two-point line between
    /// its ends, and a RandomPath or FleePath becomes one straight segment in a random or aimed
    /// direction. Each point is wrapped in a PointNode, whereas the library searches its graphs and
    /// returns the nodes it traversed.
    /// </summary>
    public delegate void OnPathDelegate(Path p);

    public enum PathState { Created, PathQueue, Processing, ReturnQueue, Returned }
    public enum PathCompleteState { NotCalculated, Error, Complete, Partial }

    public abstract class Path
    {
        public OnPathDelegate callback;
        public List<GraphNode> path;
        public List<Vector3> vectorPath;
        public NNConstraint nnConstraint = NNConstraint.Default;
        public int enabledTags = -1;
        public float duration;
        public int searchedNodes;
        public string errorLog = "";
        PathState state;
        readonly List<object> claimed = new List<object>();

        public PathCompleteState CompleteState { get; protected set; }
        public bool error { get { return CompleteState == PathCompleteState.Error; } }
        public PathState GetState() { return state; }
        public bool IsDone() { return state >= PathState.ReturnQueue; }
        internal void SetState(PathState s) { state = s; }

        public void Error() { CompleteState = PathCompleteState.Error; }
        public void LogError(string msg) { errorLog += msg; Error(); }
        public void Log(string msg) { errorLog += msg; }

        public float GetTotalLength()
        {
            if (vectorPath == null) return float.PositiveInfinity;
            float total = 0;
            for (int i = 0; i < vectorPath.Count - 1; i++) total += Vector3.Distance(vectorPath[i], vectorPath[i + 1]);
            return total;
        }

        public virtual void Reset()
        {
            path = new List<GraphNode>();
            vectorPath = new List<Vector3>();
            CompleteState = PathCompleteState.NotCalculated;
            state = PathState.Created;
            errorLog = "";
            claimed.Clear();
        }

        public void Claim(object o)
        {
            if (o == null) throw new ArgumentNullException("o");
            if (claimed.Contains(o)) throw new ArgumentException("You have already claimed the path with that object (" + o + ").");
            claimed.Add(o);
        }

        public void Release(object o) { claimed.Remove(o); }
        public void Release(object o, bool silent) { claimed.Remove(o); }

        // Fills path and vectorPath; the stand-in has no navmesh, so a path is the straight line between its end points.
        internal abstract void Calculate();

        protected void SetLine(params Vector3[] points)
        {
            vectorPath = new List<Vector3>(points);
            path = new List<GraphNode>();
            foreach (var p in points) path.Add(new PointNode(p));
            CompleteState = PathCompleteState.Complete;
        }

        internal void ReturnPath()
        {
            if (callback != null) callback(this);
        }
    }

    public class ABPath : Path
    {
        public Vector3 originalStartPoint, originalEndPoint, startPoint, endPoint;
        public GraphNode startNode, endNode;
        public bool calculatePartial;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var p = new ABPath();
            p.Setup(start, end, callback);
            return p;
        }

        protected void Setup(Vector3 start, Vector3 end, OnPathDelegate callbackDelegate)
        {
            Reset();
            callback = callbackDelegate;
            originalStartPoint = startPoint = start;
            originalEndPoint = endPoint = end;
        }

        internal override void Calculate()
        {
            // Only the x components are checked for NaN. With no graph there is no nearest-node
            // lookup that could fail, so this is the only way an ABPath ends in an error here,
            // unlike the library, which errors when no start or end node is found.
            if (float.IsNaN(startPoint.x) || float.IsNaN(endPoint.x)) { LogError("Invalid start or end point"); return; }
            SetLine(startPoint, endPoint);
            startNode = path[0];
            endNode = path[path.Count - 1];
        }
    }

    // A path of about searchLength/1000 world units leading away from the start; aim and aimStrength bend it towards a point.
    public class RandomPath : ABPath
    {
        public int searchLength;
        public int spread = 5000;
        public float aimStrength;
        public Vector3 aim;

        public static RandomPath Construct(Vector3 start, int length, OnPathDelegate callback = null)
        {
            var p = new RandomPath();
            p.Setup(start, start, callback);
            p.searchLength = length;
            return p;
        }

        internal override void Calculate()
        {
            float len = Mathf.Max(0, searchLength + UnityEngine.Random.Range(0, spread + 1)) / 1000f;
            Vector3 dir = UnityEngine.Random.insideUnitSphere;
            dir.y = 0;
            if (dir.sqrMagnitude < 1e-6f) dir = Vector3.forward;
            dir.Normalize();
            Vector3 toAim = aim - startPoint;
            toAim.y = 0;
            if (aimStrength > 0 && toAim.sqrMagnitude > 1e-6f)
            {
                Vector3 blended = Vector3.Lerp(dir, toAim.normalized, Mathf.Clamp01(aimStrength));
                if (blended.sqrMagnitude > 1e-6f) dir = blended.normalized;
            }
            endPoint = originalEndPoint = startPoint + dir * len;
            base.Calculate();
        }
    }

    // A random path aimed away from the point to avoid.
    public class FleePath : RandomPath
    {
        public static FleePath Construct(Vector3 start, Vector3 avoid, int searchLength, OnPathDelegate callback = null)
        {
            var p = new FleePath();
            p.Setup(start, start, callback);
            p.searchLength = searchLength;
            p.spread = 0;
            p.aim = start - (avoid - start) * 10f;
            p.aimStrength = 1.4f;
            return p;
        }
    }
}
