/*
 * Runs breadth-first searches over LevelNode1 graphs and a half-unit voxel flood fill bounded by
 * physics. The graph searches share static visited, queue and qnodes collections that each public
 * search clears first, so searches must not overlap. visitNeighbors enqueues unvisited neighbours
 * with their parent and stops as soon as the target is enqueued. BackTrace then follows parent
 * links through qnodes to count hops or collect the path. The flood fill probes six directions
 * from each cell, queues open cells and records blocked ones as visited. It stops everything once
 * any probe leaves the given bounds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BFS {
    
    /// <summary>
    /// Parent is null only for the search's start node; BackTrace stops there.
    /// </summary>
    public class QueueNode {
        public LevelNode1 node;
        public LevelNode1 parent;
    }

    protected static HashSet<LevelNode1> visited = new HashSet<LevelNode1>();
    protected static Queue<QueueNode> queue = new Queue<QueueNode>();
    protected static List<QueueNode> qnodes = new List<QueueNode>();

    /// <summary>
    /// An unreachable target gives -1 and so false; a target two hops away passes for distance 2 or
    /// more.
    /// </summary>
    public static bool withinDistance(LevelNode1 from, LevelNode1 to, int distance)
    {
        var clearDis = getNodeDistance(from, to);

        if (clearDis == -1) 
            return false;

        if (clearDis <= distance)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Returns the hop count: 0 for the same node, 1 for a direct neighbour, -1 when unreachable.
    /// The start is marked visited first, so it is never enqueued again.
    /// </summary>
    public static int getNodeDistance(LevelNode1 from, LevelNode1 to) {
        qnodes.Clear();
        visited.Clear();
        queue.Clear();

        visited.Add(from);
        var qnode = new QueueNode();
        qnode.node = from;
        qnodes.Add(qnode);

        if (from == to)
            return 0;
        
        var hit = visitNeighbors(from, to);

        if (hit) {
            return 1;
        }

        if (queue.Count < 1) {
            return -1;
        }
        List<LevelNode1> path = null;

        var nextNode = queue.Dequeue();
        // Recurses once per dequeued node, so stack depth grows with the number of nodes explored.
        return getNodeDistanceInternal(nextNode.node, to, ref path);
    }
    
    /// <summary>
    /// Unpassable nodes are pre-marked visited and never enqueued; if the target is among them the
    /// result is -1 unless from equals to, which gives 0.
    /// </summary>
    public static int getNodeDistanceWithoutPassingThrough(LevelNode1 from, LevelNode1 to, LevelNode1[] unpassableNodes) {
        return getNodeDistance(from, to, unpassableNodes);
    }
    
    public static List<LevelNode1> getPathTo(LevelNode1 from, LevelNode1 to) {
        var outPath = new List<LevelNode1>();

        qnodes.Clear();
        visited.Clear();
        queue.Clear();

        visited.Add(from);

        var qnode = new QueueNode();
        qnode.node = from;
        qnodes.Add(qnode);

        // The same-node case returns null, as an unreachable target does; getDoorPathTo turns both
        // into an empty list.
        if (from == to) {
            return null;
        }
        
        var hit = visitNeighbors(from, to);

        if (hit) {
            outPath.Add(from);
            // A direct neighbour gives the order start then target, matching the longer case, which
            // ends up start-first.
            outPath.Add(to);
            return outPath;
        }

        if (queue.Count < 1) {
            return null;
        }

        var nextNode = queue.Dequeue();
        // BackTrace collects parents target-side first; for A-B-C it yields [B,A], reversing gives
        // [A,B], and appending C gives [A,B,C].
        if (getNodeDistanceInternal(nextNode.node, to, ref outPath) == -1)
            return null;

        outPath.Reverse();
        outPath.Add(to);
        
        return outPath;
    }

    /// <summary>
    /// For each consecutive pair, takes the first door of the earlier node attached to the next
    /// node; if no door matches, that step adds nothing, so the list can be shorter than the path.
    /// </summary>
    public static List<DoorWay1> getDoorPathTo(LevelNode1 from, LevelNode1 to) {
        var path = getPathTo(from, to);

        var outPath = new List<DoorWay1>();

        if (path == null)
            return outPath;

        for (int i = 0; i < path.Count - 1; i++) {
            for (int j = 0; j < path[i].readonlyDoors.Count; j++) {
                if (path[i].readonlyDoors[j].attachedTo == null)
                    continue;
                if (path[i].readonlyDoors[j].attachedTo.myLevelNode == path[i+1]) {
                    outPath.Add(path[i].readonlyDoors[j]);
                    break;
                }
            }
        }

        return outPath;
    }
    
    protected static int getNodeDistanceInternal(LevelNode1 from, LevelNode1 to, ref List<LevelNode1> path) {
        var hit = visitNeighbors(from, to);

        if (hit) {
            // The target's QueueNode was just added by visitNeighbors, so First() finds it.
            var q = qnodes.Where(n => n.node == to).First();
            return BackTrace(q, ref path);
        }

        if (queue.Count < 1) {
            return -1;
        }
        
        var nextNode = queue.Dequeue();
        return getNodeDistanceInternal(nextNode.node, to, ref path);
    }

    protected static int getNodeDistance(LevelNode1 from, LevelNode1 to, LevelNode1[] unpassableNodes) {
        qnodes.Clear();
        visited.Clear();
        queue.Clear();

        visited.Add(from);
        var qnode = new QueueNode();
        qnode.node = from;
        qnodes.Add(qnode);

        foreach(var item in unpassableNodes) {
            visited.Add(item);
        }

        if (from == to)
            return 0;
        
        var hit = visitNeighbors(from, to);

        if (hit) {
            return 1;
        }

        if (queue.Count < 1) {
            return -1;
        }
        List<LevelNode1> path = null;

        var nextNode = queue.Dequeue();
        return getNodeDistanceInternal(nextNode.node, to, ref path);
    }
    
    protected static bool visitNeighbors(LevelNode1 node, LevelNode1 target) {
        foreach (var neighborLink in node.getNeighbors) {
            var neighbor = neighborLink.neighborNode;
            if (!visited.Contains(neighbor)) {
                visited.Add(neighbor);
                var qNode = new QueueNode();
                qNode.node = neighbor;
                qNode.parent = node;
                queue.Enqueue(qNode);
                qnodes.Add(qNode);
                if (neighbor == target) {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Each node sits in qnodes once, because it is added only when first visited, so looking up a
    /// parent by node is unambiguous. Each step back adds one to count; for A-B-C the target C
    /// counts 2.
    /// </summary>
    protected static int BackTrace(QueueNode qN, ref List<LevelNode1> path, int count = 0) {
        if (qN.parent == null)
            return count;

        var q = qnodes.Where(qq => qq.node == qN.parent).First();
        if (q != null) {
            if (path != null) path.Add(q.node);
            return BackTrace(q, ref path, count+1);
        }

        return -1;
    }

    /// <summary>
    /// Cells are half a unit: coordinates are doubled and rounded, so (1.3, 0, 0.74) becomes (3, 0,
    /// 1) and returns as (1.5, 0, 0.5).
    /// </summary>
    public struct FloodFillCube
    {
        public int x;
        public int y;
        public int z;

        public FloodFillCube(Vector3 pos)
        {
            x = Mathf.RoundToInt(pos.x * 2);
            y = Mathf.RoundToInt(pos.y * 2);
            z = Mathf.RoundToInt(pos.z * 2);
        }

        public Vector3 asVector3()
        {
            return new Vector3(x / 2f, y / 2f, z / 2f);
        }

        public override bool Equals(object obj)
        {
            try
            {
                // An object that is not a FloodFillCube, or null, throws on the cast and is caught
                // as false.
                FloodFillCube cube = (FloodFillCube)obj;
                if (x == cube.x && y == cube.y && z == cube.z) return true;
            }
            catch
            {
                return false;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Equal cubes build the same "x.y.z" string and so hash equally, as HashSet lookups
            // need.
            var s = string.Concat(x, ".", y, ".", z);
            return Animator.StringToHash(s);
        }

    }

    protected static Queue<FloodFillCube> CubeQueue;
    public static HashSet<FloodFillCube> CubeVisited;
    protected static List<Spawner1.SpawnProbe> CubeProbes;
    public static HashSet<FloodFillCube> collisionCubes;

    /// <summary>
    /// Returns every visited cell, including blocked neighbour cells, and only the partial set if
    /// HardFail stops the fill early.
    /// </summary>
    public static HashSet<FloodFillCube> GetFloodFillSet(Bounds b, Vector3 StartPos)
    {
        CubeQueue = new Queue<FloodFillCube>();
        CubeVisited = new HashSet<FloodFillCube>();
        CubeProbes = new List<Spawner1.SpawnProbe>();
        collisionCubes = new HashSet<FloodFillCube>();
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.up));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.down));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.left));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.right));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.forward));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.back));


        FloodFillCube StartCube = new FloodFillCube(StartPos);

        CubeVisited.Add(StartCube);
        CubeQueue.Enqueue(StartCube);
        HardFail = false;
        while (CubeQueue.Count > 0 && !HardFail)
        {
            VisitNeighbors(CubeQueue.Dequeue(), b);
        }

        return CubeVisited;
    }

    /// <summary>
    /// Coroutine form: it processes up to MaxInstructionsPerStep cubes, then yields, and leaves the
    /// result in CubeVisited instead of returning it. A limit of zero or less runs the whole fill
    /// without yielding inside the loop.
    /// </summary>
    public static IEnumerator GetFloodFillSetOverTime(Bounds b, Vector3 StartPos, int MaxInstructionsPerStep = 1000)
    {
        yield return new YieldInstruction();
        CubeQueue = new Queue<FloodFillCube>();
        CubeVisited = new HashSet<FloodFillCube>();
        CubeProbes = new List<Spawner1.SpawnProbe>();
        collisionCubes = new HashSet<FloodFillCube>();
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.up));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.down));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.left));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.right));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.forward));
        CubeProbes.Add(new Spawner1.SpawnProbe(Vector3.back));


        FloodFillCube StartCube = new FloodFillCube(StartPos);

        CubeVisited.Add(StartCube);
        CubeQueue.Enqueue(StartCube);
        HardFail = false;
        while (CubeQueue.Count > 0 && !HardFail)
        {
            if (MaxInstructionsPerStep > 0)
            {
                for (int i = 0; i < MaxInstructionsPerStep && !HardFail; i++)
                {
                    if (CubeQueue.Count > 0)
                    {
                        VisitNeighbors(CubeQueue.Dequeue(), b);

                    }
                }
                UnityEngine.Debug.Log("completed " + MaxInstructionsPerStep + " instructions");
                yield return new YieldInstruction();
            }
            else
            {
                VisitNeighbors(CubeQueue.Dequeue(), b);
            }
        }
    }
    /// <summary>
    /// Public and static; set when a probe point falls outside the bounds and reset at the start of
    /// each fill.
    /// </summary>
    public static bool HardFail = false;
    public static void VisitNeighbors(FloodFillCube cube, Bounds b, bool CheckBackFace = true)
    {
        foreach (Spawner1.SpawnProbe p in CubeProbes)
        {
            // Checks the point half a step from the cell centre; a cell at the bounds' edge
            // probing outward fails.
            if (!b.Contains(cube.asVector3() + (p.Dir * .5f)))
            {
                HardFail = true;
            }
            // Marks the failing cell under a reused or new "Failures" object, draws a ten-second
            // magenta ray there, and stops probing this cell.
            if (HardFail)
            {

                Debug.Log("failure");
                GameObject failure = GameObject.Find("Failures");
                if (failure == null)
                {
                    failure = new GameObject();
                    failure.name = "Failures";
                }
                GameObject pos = new GameObject();
                pos.transform.position = cube.asVector3();
                pos.name = "Failure pos";
                pos.transform.parent = failure.transform;


                Debug.Log(cube.asVector3());
                Debug.DrawRay(cube.asVector3(), Vector3.down, Color.magenta, 10f);

                break;
            }
            // The cast length of 0.51 reaches just past the 0.5 step to the neighbouring cell, so
            // geometry at the boundary counts as blocking.
            if (!Physics.Raycast(new Ray(cube.asVector3(), p.Dir), .51f) && !Physics.SphereCast(new Ray(cube.asVector3(), p.Dir), .51f, .51f))
            {
                FloodFillCube newCube = new FloodFillCube(cube.asVector3() + p.Dir*.5f);
                // A ray from the new cell back toward this one that hits means a surface lies
                // between them, so the new cell is marked visited but not queued.
                if (CheckBackFace)
                {
                    //if there is a face where this direction begins, then its not real.
                    if (Physics.Raycast(new Ray(newCube.asVector3(), -p.Dir), .51f))
                    {
                        FloodFillCube unreal = new FloodFillCube(cube.asVector3() + (p.Dir*.5f));
                        if (!CubeVisited.Contains(unreal))
                        {
                            CubeVisited.Add(unreal);
                        }
                        continue;
                    }
                }

                // Enqueue and visited are updated together, so each cell is queued at most once.
                if (!CubeVisited.Contains(newCube))
                {
                    CubeQueue.Enqueue(newCube);
                    CubeVisited.Add(newCube);
                }
            }
            else
            {
                //this is not a valid spot to grow
                FloodFillCube newCube = new FloodFillCube(cube.asVector3() + (p.Dir * .5f));
                if (!CubeVisited.Contains(newCube))
                {
                    CubeVisited.Add(newCube);
                }
            }
        }

    }
}
