// Stand-in for AstarPath and the graph types of the A* Pathfinding Project (NavGraph, RecastGraph, PointGraph, GraphNode, NNConstraint, graph updates, NodeLink2...); the scan members the game added are included.
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Pathfinding
{
    public struct Progress
    {
        public readonly float progress;
        public readonly string description;
        public Progress(float p, string d) { progress = p; description = d; }
        public override string ToString() { return progress.ToString("0.0") + " " + description; }
    }

    public abstract class GraphNode
    {
        public uint Tag;
        public uint Penalty;
        public bool Walkable = true;
        public NavGraph Graph;
        internal Vector3 worldPosition;
    }

    public class PointNode : GraphNode
    {
        public GameObject gameObject;
        public PointNode() { }
        public PointNode(Vector3 position) { worldPosition = position; }
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 position;
        public NNInfo(GraphNode node, Vector3 position) { this.node = node; this.position = position; }
    }

    public class NNConstraint
    {
        public int graphMask = -1;
        public bool constrainArea;
        public int area = -1;
        public bool constrainWalkability = true;
        public bool walkable = true;
        public bool distanceXZ;
        public bool constrainTags = true;
        public int tags = -1;
        public bool constrainDistance = true;

        public virtual bool SuitableGraph(int graphIndex, NavGraph graph) { return ((graphMask >> graphIndex) & 1) != 0; }
        /// <summary>
        /// Only walkability and tags are checked here: constrainArea and area are ignored, while
        /// the library also rejects nodes outside the given area.
        /// </summary>
        public virtual bool Suitable(GraphNode node)
        {
            if (constrainWalkability && node.Walkable != walkable) return false;
            if (constrainTags && ((tags >> (int)node.Tag) & 1) == 0) return false;
            return true;
        }

        public static NNConstraint Default { get { return new NNConstraint(); } }
        public static NNConstraint None
        {
            get { return new NNConstraint { constrainWalkability = false, constrainArea = false, constrainTags = false, constrainDistance = false, graphMask = -1 }; }
        }
    }

    public abstract class NavGraph
    {
        public AstarPath active;
        public string name;
        public bool drawGizmos = true;
        public bool infoScreenOpen;
        public uint graphIndex;

        public virtual IEnumerable<GraphNode> Nodes() { yield break; }

        // Thread-safe: touches no scene objects.
        public virtual void ScanInternal() { }

        public void Scan() { ScanInternal(); }

        /// <summary>
        /// A linear search over Nodes() by squared 3D distance with constrainDistance never
        /// consulted, unlike the library, which limits the search to its maximum nearest-node
        /// distance.
        /// </summary>
        public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint = null)
        {
            GraphNode best = null;
            float bestDist = float.PositiveInfinity;
            foreach (var n in Nodes())
            {
                if (constraint != null && !constraint.Suitable(n)) continue;
                float d = (n.worldPosition - position).sqrMagnitude;
                if (d < bestDist) { bestDist = d; best = n; }
            }
            return new NNInfo(best, best != null ? best.worldPosition : position);
        }
    }

    /// <summary>
    /// There is no ScanInternal override, so scanning a RecastGraph here builds no nodes and none
    /// of these settings are read; the library voxelizes the scene into a navmesh.
    /// </summary>
    public class RecastGraph : NavGraph
    {
        public float characterRadius = 1.5F;
        public float contourMaxError = 2F;
        public float cellSize = 0.5F;
        public float cellHeight = 0.4F;
        public float walkableHeight = 2F;
        public float walkableClimb = 0.5F;
        public float maxSlope = 30;
        public float maxEdgeLength = 20;
        public float minRegionSize = 3;
        public int editorTileSize = 128;
        public int tileSizeX = 128;
        public int tileSizeZ = 128;
        public bool nearestSearchOnlyXZ;
        public bool useTiles;
        public bool scanEmptyGraph;
        public LayerMask mask = -1;
        public List<string> tagMask = new List<string>();
        public bool rasterizeColliders;
        public bool rasterizeMeshes = true;
        public bool rasterizeTerrain = true;
        public bool rasterizeTrees = true;
        public float colliderRasterizeDetail = 10;
        public Vector3 forcedBoundsCenter;
        public Vector3 forcedBoundsSize = new Vector3(100, 40, 100);
        public int terrainSampleSize = 3;

        public Bounds forcedBounds { get { return new Bounds(forcedBoundsCenter, forcedBoundsSize); } }
    }

    public class PointGraph : NavGraph
    {
        public Transform root;
        public string searchTag;
        public float maxDistance;
        public Vector3 limits;
        public bool raycast = true;
        public bool use2DPhysics;
        public bool thickRaycast;
        public float thickRaycastRadius = 1;
        public bool recursive = true;
        public LayerMask mask;
        public bool optimizeForSparseGraph;
        // Added by the game: build the nodes from the point sets baked into the level nodes.
        public bool useBakedDataInLevelNodes;
        public PointNode[] nodes = new PointNode[0];
        public int nodeCount { get { return nodes.Length; } }

        public override IEnumerable<GraphNode> Nodes() { return nodes; }

        public PointNode AddNode(Vector3 position)
        {
            var node = new PointNode(position) { Graph = this };
            var list = new List<PointNode>(nodes) { node };
            nodes = list.ToArray();
            return node;
        }

        /// <summary>
        /// Scanning only stamps each existing node with this graph; it creates no nodes from root
        /// or searchTag and makes no connections, both of which the library's scan does.
        /// </summary>
        public override void ScanInternal()
        {
            foreach (var n in nodes) n.Graph = this;
        }
    }

    public class GraphUpdateShape
    {
        public Vector3[] points;
        public bool convex;

        /// <summary>
        /// The convex flag is not used: the points are tested as given with an even-odd crossing
        /// test, whereas the library tests against their convex hull when convex is set.
        /// </summary>
        public bool Contains(Vector3 p)
        {
            if (points == null || points.Length < 3) return true;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector3 a = points[i], b = points[j];
                if ((a.z > p.z) != (b.z > p.z) && p.x < (b.x - a.x) * (p.z - a.z) / (b.z - a.z) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool requiresFloodFill = true;
        public bool updatePhysics = true;
        public bool modifyWalkability;
        public bool setWalkability;
        public int addPenalty;
        public bool modifyTag;
        public int setTag;
        public GraphUpdateShape shape;
        public NNConstraint nnConstraint = NNConstraint.None;

        public GraphUpdateObject() { }
        public GraphUpdateObject(Bounds b) { bounds = b; }

        public virtual void Apply(GraphNode node)
        {
            if (shape != null && !shape.Contains(node.worldPosition)) return;
            if (!nnConstraint.Suitable(node)) return;
            node.Penalty = (uint)Math.Max(0, (int)node.Penalty + addPenalty);
            if (modifyWalkability) node.Walkable = setWalkability;
            if (modifyTag) node.Tag = (uint)setTag;
        }
    }

    public class GraphUpdateScene : MonoBehaviour
    {
        public Vector3[] points;
        public bool convex = true;
        public float minBoundsHeight = 1;
        public int penaltyDelta;
        public bool modifyWalkability;
        public bool setWalkability;
        public bool applyOnStart = true;
        public bool applyOnScan = true;
        public bool updatePhysics;
        public bool resetPenaltyOnPhysics = true;
        public bool updateErosion = true;
        public bool modifyTag;
        public int setTag;
        public bool useWorldSpace;

        public GraphUpdateObject GetGraphUpdate()
        {
            Vector3[] world = points == null ? new Vector3[0] : new Vector3[points.Length];
            for (int i = 0; i < world.Length; i++) world[i] = useWorldSpace ? points[i] : transform.TransformPoint(points[i]);
            Bounds b = world.Length > 0 ? new Bounds(world[0], Vector3.zero) : new Bounds(transform.position, Vector3.zero);
            foreach (var p in world) b.Encapsulate(p);
            if (b.size.y < minBoundsHeight) b.size = new Vector3(b.size.x, minBoundsHeight, b.size.z);
            return new GraphUpdateObject(b)
            {
                shape = new GraphUpdateShape { points = world, convex = convex },
                modifyWalkability = modifyWalkability, setWalkability = setWalkability,
                addPenalty = penaltyDelta, updatePhysics = updatePhysics, modifyTag = modifyTag, setTag = setTag
            };
        }

        public void Apply()
        {
            if (AstarPath.active == null) return;
            AstarPath.active.UpdateGraphs(GetGraphUpdate());
        }

        void Start() { if (applyOnStart) Apply(); }
    }

    // Off-mesh link between this object and end; StartNodeConnection/EndNodeConnection are the game's additions.
    public class NodeLink2 : MonoBehaviour
    {
        public Transform end;
        public float costFactor = 1.0f;
        public bool oneWay;
        public uint nodeTag;

        public Transform StartTransform { get { return transform; } }
        public Transform EndTransform { get { return end; } }
        public GraphNode StartNodeConnection { get; private set; }
        public GraphNode EndNodeConnection { get; private set; }

        void OnEnable() { Link(); }

        /// <summary>
        /// Both ends become new tagged PointNodes that belong to no graph and are joined to
        /// nothing, with costFactor and oneWay unused; the library links the nearest graph nodes
        /// through the new ones.
        /// </summary>
        public void Link()
        {
            StartNodeConnection = new PointNode(transform.position) { Tag = nodeTag };
            EndNodeConnection = end != null ? new PointNode(end.position) { Tag = nodeTag } : null;
        }
    }

    public class AlternativePath : MonoBehaviour
    {
        public int penalty = 1000;
        public int randomStep = 10;
    }

    public static class VectorMath
    {
        public static float ClosestPointOnLineFactor(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            Vector3 dir = lineEnd - lineStart;
            float sq = dir.sqrMagnitude;
            if (sq <= 1e-6f) return 0;
            return Vector3.Dot(point - lineStart, dir) / sq;
        }

        public static Vector3 ClosestPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            return lineStart + (lineEnd - lineStart) * ClosestPointOnLineFactor(lineStart, lineEnd, point);
        }

        public static Vector3 ClosestPointOnSegment(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            return lineStart + (lineEnd - lineStart) * Mathf.Clamp01(ClosestPointOnLineFactor(lineStart, lineEnd, point));
        }
    }

    public static class AstarMath
    {
        // A distinct, stable colour for each integer (debug drawing).
        public static Color IntToColor(int i, float a)
        {
            uint h = (uint)i * 2654435761u;
            float r = ((h >> 8) & 0xFF) / 255f, g = ((h >> 16) & 0xFF) / 255f, b = ((h >> 24) & 0xFF) / 255f;
            return new Color(0.3f + 0.7f * r, 0.3f + 0.7f * g, 0.3f + 0.7f * b, a);
        }
    }
}

namespace Pathfinding.Util
{
    public static class ListPool<T>
    {
        static readonly Stack<List<T>> pool = new Stack<List<T>>();
        public static List<T> Claim() { lock (pool) return pool.Count > 0 ? pool.Pop() : new List<T>(); }
        public static List<T> Claim(int capacity) { var l = Claim(); if (l.Capacity < capacity) l.Capacity = capacity; return l; }
        public static void Release(List<T> list) { list.Clear(); lock (pool) pool.Push(list); }
    }
}

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public static readonly string Version = "3.8";
    public NavGraph[] graphs = new NavGraph[0];
    public bool scanOnStartup = true;
    public bool showNavGraphs = true;
    public bool isScanning { get; private set; }
    public static Action<Progress> OnScanStatus;
    public static event Action<AstarPath> OnGraphsUpdated;

    void Awake()
    {
        active = this;
    }

    void Start()
    {
        if (scanOnStartup) Scan();
    }

    void OnDestroy() { if (active == this) active = null; }

    void PrepareGraphs()
    {
        for (int i = 0; i < graphs.Length; i++)
        {
            if (graphs[i] == null) continue;
            graphs[i].active = this;
            graphs[i].graphIndex = (uint)i;
        }
    }

    public void Scan()
    {
        var it = ScanLoopForGenerator();
        while (it.MoveNext()) { }
    }

    // Added by the game: a scan that may run on a worker thread (touches no scene objects).
    public void ScanLoopThreadSafe()
    {
        isScanning = true;
        PrepareGraphs();
        for (int i = 0; i < graphs.Length; i++) if (graphs[i] != null) graphs[i].ScanInternal();
        isScanning = false;
    }

    // Added by the game: the scan spread over frames for the level generator, one graph a step.
    public IEnumerator ScanLoopForGenerator()
    {
        isScanning = true;
        PrepareGraphs();
        for (int i = 0; i < graphs.Length; i++)
        {
            if (graphs[i] == null) continue;
            if (OnScanStatus != null) OnScanStatus(new Progress((float)i / graphs.Length, "Scanning graph " + (i + 1) + " of " + graphs.Length));
            graphs[i].ScanInternal();
            yield return null;
        }
        isScanning = false;
        if (OnGraphsUpdated != null) OnGraphsUpdated(this);
    }

    // Added by the game: drops every queued path and the graphs' nodes, ready for a new level.
    public void DangerouslyResetAllPathing()
    {
        PathProcessor.Clear();
        foreach (var g in graphs)
        {
            var pg = g as PointGraph;
            if (pg != null) pg.nodes = new PointNode[0];
        }
    }

    /// <summary>
    /// Applied at once to every node inside the bounds, then OnGraphsUpdated fires before
    /// returning; the library queues updates and applies them later, and updatePhysics and
    /// requiresFloodFill have no effect here.
    /// </summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        foreach (var g in graphs)
        {
            if (g == null) continue;
            foreach (var n in g.Nodes())
            {
                Vector3 p = n.worldPosition;
                if (ob.bounds.Contains(p)) ob.Apply(n);
            }
        }
        if (OnGraphsUpdated != null) OnGraphsUpdated(this);
    }

    public void UpdateGraphs(Bounds bounds) { UpdateGraphs(new GraphUpdateObject(bounds)); }

    public NNInfo GetNearest(Vector3 position) { return GetNearest(position, NNConstraint.None); }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        NNInfo best = new NNInfo(null, position);
        float bestDist = float.PositiveInfinity;
        for (int i = 0; i < graphs.Length; i++)
        {
            if (graphs[i] == null || (constraint != null && !constraint.SuitableGraph(i, graphs[i]))) continue;
            var info = graphs[i].GetNearest(position, constraint);
            if (info.node == null) continue;
            float d = (info.position - position).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = info; }
        }
        return best;
    }
}
