// Stand-in for Seeker (A* Pathfinding Project 3.x, global namespace): starts paths and returns them to the caller on the next frame.
using System.Collections.Generic;
using UnityEngine;

using Pathfinding;

/// <summary>
/// Paths started here are queued and calculated in one batch by PathProcessor.Pump from a frame
/// hook on the main thread, then handed back through the seeker's delegates. The calculation reads
/// neither the graph mask nor the tags set in StartPath, and tagPenalties is never used.
/// </summary>
public class Seeker : MonoBehaviour
{
    public bool drawGizmos = true;
    public bool detailedGizmos;
    public int[] graphMaskDefault = null;
    public OnPathDelegate pathCallback;
    public OnPathDelegate preProcessPath;
    public OnPathDelegate postProcessPath;
    public int traversableTags = -1;
    public int[] tagPenalties = new int[32];

    protected Path path;
    private Path prevPath;
    private OnPathDelegate tmpPathCallback;
    public List<Vector3> lastCompletedVectorPath;
    public List<GraphNode> lastCompletedNodePath;

    public Path GetCurrentPath() { return path; }
    public bool IsDone() { return path == null || path.IsDone(); }

    public ABPath GetNewPath(Vector3 start, Vector3 end) { return ABPath.Construct(start, end, null); }

    public Path StartPath(Vector3 start, Vector3 end) { return StartPath(start, end, null, -1); }
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) { return StartPath(start, end, callback, -1); }
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, int graphMask) { return StartPath(GetNewPath(start, end), callback, graphMask); }
    public Path StartPath(Path p, OnPathDelegate callback = null, int graphMask = -1)
    {
        if (path != null && !path.IsDone())
        {
            path.Log("Canceled path because a new one was requested.");
            path.Error();
        }
        prevPath = path;
        path = p;
        tmpPathCallback = callback;
        p.enabledTags = traversableTags;
        p.nnConstraint.graphMask = graphMask;
        p.SetState(PathState.PathQueue);
        PathProcessor.Enqueue(p, this);
        return p;
    }

    public void CancelCurrentPathRequest()
    {
        if (!IsDone()) { path.Error(); path.SetState(PathState.Returned); }
    }

    internal void OnPathComplete(Path p)
    {
        if (this == null || p != path) return;
        if (!p.error)
        {
            if (preProcessPath != null) preProcessPath(p);
            if (postProcessPath != null) postProcessPath(p);
        }
        lastCompletedVectorPath = p.vectorPath;
        lastCompletedNodePath = p.path;
        var cb = tmpPathCallback;
        tmpPathCallback = null;
        if (cb != null) cb(p);
        if (pathCallback != null) pathCallback(p);
    }

    void OnDestroy() { if (path != null && !path.IsDone()) path.Error(); pathCallback = null; }
}

namespace Pathfinding
{
    // The pathfinding "thread": paths started this frame are calculated and returned once the frame's Updates have run.
    internal static class PathProcessor
    {
        static readonly List<KeyValuePair<Path, Seeker>> queue = new List<KeyValuePair<Path, Seeker>>();
        static bool hooked;

        internal static void Enqueue(Path p, Seeker s)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameHooks += Pump;
                Engine.ResetHooks += () => queue.Clear();
            }
            queue.Add(new KeyValuePair<Path, Seeker>(p, s));
        }

        internal static void Clear() { queue.Clear(); }

        internal static void Pump()
        {
            if (queue.Count == 0) return;
            var batch = queue.ToArray();
            queue.Clear();
            foreach (var kv in batch)
            {
                Path p = kv.Key;
                if (p.GetState() >= PathState.Returned) continue;
                p.SetState(PathState.Processing);
                if (!p.error)
                {
                    float t0 = Time.realtimeSinceStartup;
                    p.Calculate();
                    p.duration = (Time.realtimeSinceStartup - t0) * 1000f;
                }
                p.SetState(PathState.ReturnQueue);
                p.ReturnPath();
                if (kv.Value != null) kv.Value.OnPathComplete(p);
                p.SetState(PathState.Returned);
            }
        }
    }
}
