/*
 * Builds navigation data for a procedurally assembled level, and bakes and stores point graphs for
 * individual sectors. LevelNavGenerator runs only when no LevelGenManager exists. It sets the A*
 * graph bounds from the scene's level nodes, starts the graph scan on a background thread, and
 * pumps a static InvokePump from Update until that thread ends. PointGraphGen samples a grid
 * inside a sector's World-layer colliders and keeps points that pass raycast tests. It links
 * nearby mutually visible points with distance costs and packs the result into a compact binary
 * form that it can also read back. LevelNodeSectionBuilder advances LevelSection flood-fill bakes
 * from editor gizmo drawing, and LifeTimeSlowdown decays a bullet's speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using System.Linq;
using System.IO;
using Path = System.IO.Path; 
using System;
using System.Threading;
public class LevelNavGenerator : MonoBehaviour {
    public float NodeLinkSpacing = 1f;
    public bool RenderNavMesh;
    public AstarPath AStarPath;
    [SerializeField]
    bool CreateConnectingTriangles;
    protected LevelGeoGenerator geoGenerator;
    protected GameObject nodeLinkPrefab;
    protected List<LevelNode1> nodesInScene;
    protected Mesh supremeNavMesh;
    void Awake() {
        // Loaded in Awake so the prefab is ready before any Start runs; if no resource named
        // NavMeshLink exists, the field ends up null.
        nodeLinkPrefab = Resources.Load("NavMeshLink") as GameObject;
    }
    void Start() {
        AStarPath = AstarPath.active;
        // Setup and scanning happen here only when no LevelGenManager instance exists.
        if (LevelGenManager.TheLevelGenManager == null) {
            // Draining the enumerator with MoveNext ignores the yielded YieldInstruction values,
            // so all setup finishes within this frame. The thread starts only after the recast
            // bounds and point graph settings have been written.
            IEnumerator setup = Internal_SetUpPointGraphData();
            while (setup.MoveNext()) {
            }
            invokePump = new InvokePump();
            // An exception on a worker thread would not reach Unity's main loop, so it is caught
            // here and stored in threadExitException, and Update rethrows it.
            scanLevelThread = new Thread(() => {
                try {
                    AStarPath.ScanLoopThreadSafe();
                } catch (Exception e) {
                    threadExitException = e;
                }
            });
            scanLevelThread.Start();
        }
    }
    /// <summary>
    /// Static, so it is shared by every LevelNavGenerator instance and stays assigned after the
    /// scan ends; Update does nothing until it is set.
    /// </summary>
    public static InvokePump invokePump = null;
    void Update() {
        if (invokePump != null) {
            invokePump.Update();
            
            // Once the scan thread ends, the component disables itself and rethrows any exception
            // from the thread on the main thread.
            if (scanLevelThread != null && !scanLevelThread.IsAlive) {
                // Cleared before enabled is set to false, because disabling calls OnDisable right
                // away, and OnDisable then finds no thread to Join.
                scanLevelThread = null;
                this.enabled = false;
                if (threadExitException != null)
                    throw threadExitException;
            }
        }
    }

    /// <summary>
    /// Waiting for the scan to end keeps it from running on after the component is disabled.
    /// </summary>
    void OnDisable() {
        if (scanLevelThread != null) {
            // Join blocks the main thread until ScanLoopThreadSafe returns.
            scanLevelThread.Join();
            scanLevelThread = null;
        }
    }
    Thread scanLevelThread;
    Exception threadExitException;
    /// <summary>
    /// Runs as a coroutine, but Start drives it to completion synchronously. It fixes the recast
    /// graph's bounds to cover the level nodes, moves locked doors onto their own layer, and
    /// switches the point graph to baked per-node data.
    /// </summary>
    public IEnumerator Internal_SetUpPointGraphData() {

        yield return new YieldInstruction();
        // FindObjectsOfType returns only active objects, so inactive level nodes do not count
        // toward the bounds.
        LevelNode1[] tovisit = GameObject.FindObjectsOfType<LevelNode1>();

        List<LevelNode1> nodelist = new List<LevelNode1>();
        foreach (LevelNode1 item in tovisit) {
            // Nodes of class F or G are left out of the navigation bounds.
            if (item.nodeClass != LevelNode1.NodeClass.F && item.nodeClass != LevelNode1.NodeClass.G) {
                nodelist.Add(item);
            }
        }

        // Starts as a one-unit cube at the origin. The first node with bounds moves the centre
        // onto itself, so the origin is not dragged into the total.
        Bounds InitialBounds = new Bounds(Vector3.zero, Vector3.one);
        foreach (LevelNode1 item in nodelist) {
            if (item.myBasicBounds == null) { continue; }
            // This test only holds while the centre is still exactly zero, which is normally just
            // before the first node is encapsulated.
            if (InitialBounds.center == Vector3.zero) {
                InitialBounds.center = item.myBasicBounds.bounds.center;
            }
            InitialBounds.Encapsulate(item.myBasicBounds.bounds);
        }

        // Graph order is fixed: index 0 must be a RecastGraph and index 2 a PointGraph. With any
        // other type, the `as` cast yields null and the next assignment throws.
        Pathfinding.RecastGraph rg = AStarPath.graphs[0] as Pathfinding.RecastGraph;
        rg.forcedBoundsCenter = InitialBounds.center;
        rg.forcedBoundsSize = InitialBounds.size;

        MonsterCloset[] Closets = GameObject.FindObjectsOfType<MonsterCloset>();
        foreach (MonsterCloset item in Closets) {
            if (item.myInsides.Count > 0) {
            }
        }

        KeyDoor[] locks = GameObject.FindObjectsOfType<KeyDoor>();
        foreach (KeyDoor item in locks) {
            // Applied to the whole hierarchy of each KeyDoor, so child colliders land on the
            // LockedDoors layer too.
            Strafe_Utils.RecursiveSetLayer(item.gameObject, LayerNumber.LockedDoors);
        }

        Pathfinding.PointGraph pg = (AStarPath.graphs[2] as Pathfinding.PointGraph);
        pg.useBakedDataInLevelNodes = true;
        pg.maxDistance = -1f;

    }

    /// <summary>
    /// For every climbable under an object named LadderBuilder, adds a top and a bottom climb
    /// point. Each point carries a trigger collider, a one-way NodeLink2 and a ClimbPoint, and each
    /// is linked to the other.
    /// </summary>
    public IEnumerator Internal_SetupNavLadders() {

        yield return new YieldInstruction();
        vp_Climb[] climbables = GameObject.FindObjectsOfType<vp_Climb>();

        foreach (vp_Climb climbable in climbables) {
            var parentGO = climbable.transform.parent.gameObject;

            // Only ladders under a parent named exactly LadderBuilder are handled. If a climbable
            // has no parent, transform.parent is null and this loop throws.
            if (parentGO.name != "LadderBuilder") { continue; }

            var climbableCollider = climbable.GetComponent<BoxCollider>();

            GameObject topClimbPoint = new GameObject("TopClimbPoint");
            // Built inactive so that the components added below are configured before they are
            // enabled.
            topClimbPoint.SetActive(false);
            topClimbPoint.transform.parent = parentGO.transform;
            topClimbPoint.transform.localEulerAngles = new Vector3(0, -180, 0);
            // Placed one unit below the climbable's local Y scale. For example, a scale of 5 puts
            // the top point at local y 4, 0.75 behind the ladder.
            topClimbPoint.transform.localPosition = new Vector3(0, climbableCollider.transform.localScale.y - 1f, -0.75f);

            GameObject topClimbPointOrientation = new GameObject("LadderPoint");
            topClimbPointOrientation.transform.parent = topClimbPoint.transform;
            topClimbPointOrientation.transform.localPosition = new Vector3(0, 0, -1.25f);
            topClimbPointOrientation.transform.localEulerAngles = Vector3.zero;

            BoxCollider tcpCollider = topClimbPoint.AddComponent<BoxCollider>();
            tcpCollider.isTrigger = true;
            tcpCollider.center = new Vector3(0, .5f, 0);
            tcpCollider.size = new Vector3(2f, 1f, 0.5f);

            NodeLink2 tcpNodeLink = topClimbPoint.AddComponent<NodeLink2>();
            // Both climb links carry node tag 30.
            tcpNodeLink.nodeTag = (uint)30;
            tcpNodeLink.oneWay = true;

            ClimbPoint tcpClimbPoint = topClimbPoint.AddComponent<ClimbPoint>();
            tcpClimbPoint.BeginningOrientation = topClimbPointOrientation.transform;

            GameObject bottomClimbPoint = new GameObject("BottomClimbPoint");
            bottomClimbPoint.SetActive(false);
            bottomClimbPoint.transform.parent = parentGO.transform;
            bottomClimbPoint.transform.localEulerAngles = new Vector3(0, -180, 0);
            bottomClimbPoint.transform.localPosition = new Vector3(0, 0, 0.75f);

            GameObject bcpOrientation = new GameObject("LadderPoint");
            bcpOrientation.transform.parent = bottomClimbPoint.transform;
            bcpOrientation.transform.localEulerAngles = new Vector3(0, -180, 0);
            bcpOrientation.transform.localPosition = new Vector3(0, 0, -0.25f);

            BoxCollider bcpCollider = bottomClimbPoint.AddComponent<BoxCollider>();
            bcpCollider.isTrigger = true;
            bcpCollider.center = new Vector3(0, .5f, 0);
            bcpCollider.size = new Vector3(2f, 1f, 0.5f);

            NodeLink2 bcpNodeLink = bottomClimbPoint.AddComponent<NodeLink2>();
            bcpNodeLink.nodeTag = (uint)30;
            bcpNodeLink.oneWay = true;

            ClimbPoint bcpClimbPoint = bottomClimbPoint.AddComponent<ClimbPoint>();
            bcpClimbPoint.BeginningOrientation = bcpOrientation.transform;

            RaycastHit hitInfo = new RaycastHit();
            // Casts two units straight down from two units above the bottom point, against layer 0
            // only. On a hit, the point is lifted onto the surface: a hit at distance 1.6 gives a
            // local y of 0.4.
            Ray ray = new Ray((bottomClimbPoint.transform.position + (Vector3.up * 2f)), Vector3.down);
            if (Physics.Raycast(ray, out hitInfo, 2f, 1)) {
                float heightOffset = 2f - hitInfo.distance;
                var pos = bottomClimbPoint.transform.localPosition;
                pos.y = heightOffset;
                bottomClimbPoint.transform.localPosition = pos;
            }

            // Two one-way links, top to bottom and bottom to top, together make the ladder
            // traversable in both directions.
            tcpNodeLink.end = bottomClimbPoint.transform;
            bcpNodeLink.end = topClimbPoint.transform;

            tcpClimbPoint.TargetClimbPoint = bcpClimbPoint;
            bcpClimbPoint.TargetClimbPoint = tcpClimbPoint;

            // Activated only after end and TargetClimbPoint are assigned, so the components' Awake
            // and OnEnable already see their wiring.
            topClimbPoint.SetActive(true);
            bottomClimbPoint.SetActive(true);

        // Yields once per ladder, so a coroutine runner spreads the ladders over frames.
        yield return new YieldInstruction();
        }

    }

    /// <summary>
    /// Expects supremeNavMesh to have been assigned; normals are recalculated so the mesh shades
    /// correctly once it is rendered.
    /// </summary>
    public void ShowNavMesh() {
        supremeNavMesh.RecalculateNormals();
        this.gameObject.AddComponent<MeshRenderer>();

        var mf = this.gameObject.AddComponent<MeshFilter>();
        mf.sharedMesh = supremeNavMesh;
    }

    public void HideNavMesh() {
        if (this.GetComponent<MeshRenderer>() != null) {
            // Destroy is deferred to the end of the frame, so the components still exist right
            // after this call.
            Destroy(this.GetComponent<MeshRenderer>());
            Destroy(this.GetComponent<MeshFilter>());
        }
    }

    protected void ScanStatus(Progress progress) {
    }
}
/// <summary>
/// Static helpers that bake a sector's point graph and convert it to and from bytes. The layout
/// written by SerializeBakedPointGraph must match the read order in DeserializeBakedPointGraph.
/// </summary>
public class PointGraphGen {

    /// <summary>
    /// Written as the first header field; DeserializeBakedPointGraph rejects data carrying any
    /// other value.
    /// </summary>
    const int BAKED_POINT_GRAPH_VER = 1;
    /// <summary>
    /// Each value equals its width in bytes, and that number is stored in the serialized header.
    /// </summary>
    private enum FieldSize {BYTE=1, WORD=2, DWORD=4}
    static bool PointInCollider(Vector3 point, Collider col) {
        // Sector volumes, CustomCollider objects and colliders with zero-size bounds never count
        // as containing a point.
        if (col.gameObject.GetComponent<SECTR_Sector>() != null || col.gameObject.GetComponent<CustomCollider>() != null) { return false; }
        if(col.bounds.extents == Vector3.zero) { return false;  }

        Vector3 closestPoint = col.bounds.center;
        Vector3 diff = closestPoint - point;
        Ray ray = new Ray(point, diff);
        RaycastHit hit;
        // Casts from the point toward the collider's bounds centre against this collider only. The
        // method returns true when the ray meets no surface before reaching the centre.
        bool hitsSomething = col.Raycast(ray, out hit, diff.magnitude);

        if (!hitsSomething) {
            hitsSomething = false;
        }
        
        return !hitsSomething;
    }
    /// <summary>
    /// Tests the six axis directions from the point. Each ray runs only as far as the bounds face
    /// on that side and only against layer 0. A direction counts when its ray hits something and a
    /// reverse ray from the hit point back toward the point hits nothing. The point passes when at
    /// least desHitCount directions count.
    /// </summary>
    static bool IsPointOkay (Bounds bounds, Vector3 point, int desHitCount) {
        Vector3 origin = point - bounds.center;
        // Distances from the point to each face of the bounds, e.g. a point 1 unit above centre in
        // bounds with y extent 3 is 2 from the top face and 4 from the bottom.
        float originYTop = bounds.extents.y - origin.y;
        float originYBot = bounds.extents.y + origin.y;
        float originXTop = bounds.extents.x - origin.x;
        float originXBot = bounds.extents.x + origin.x;
        float originZTop = bounds.extents.z - origin.z;
        float originZBot = bounds.extents.z + origin.z;
        RaycastHit hit = new RaycastHit();
        bool hitsSomethingDown = Physics.Raycast(point, Vector3.up, out hit, originYTop, 1);
        if(hitsSomethingDown) {
            // The return ray covers the same distance from the hit point back toward the original
            // point.
            hitsSomethingDown = !Physics.Raycast(hit.point, Vector3.down, hit.distance, 1);
        }
        bool hitsSomethingUp = Physics.Raycast(point, Vector3.down, out hit, originYBot, 1);
        if(hitsSomethingUp) {
            hitsSomethingUp = !Physics.Raycast(hit.point, Vector3.up, hit.distance, 1);
        }
        bool hitsSomethingRight = Physics.Raycast(point, Vector3.right, out hit, originXTop, 1);
        if(hitsSomethingRight) {
            hitsSomethingRight = !Physics.Raycast(hit.point, Vector3.left, hit.distance, 1);
        }
        bool hitsSomethingLeft = Physics.Raycast(point, Vector3.left, out hit, originXBot, 1);
        if(hitsSomethingLeft) {
            hitsSomethingLeft = !Physics.Raycast(hit.point, Vector3.right, hit.distance, 1);
        }
        bool hitsSomethingForward = Physics.Raycast(point, Vector3.forward, out hit, originZTop, 1);
        if(hitsSomethingForward) {
            hitsSomethingForward = !Physics.Raycast(hit.point, Vector3.back, hit.distance, 1);
        }
        bool hitsSomethingBack = Physics.Raycast(point, Vector3.back, out hit, originZBot, 1);
        if(hitsSomethingBack) {
            hitsSomethingBack = !Physics.Raycast(hit.point, Vector3.forward, hit.distance, 1);
        }

        int count = 0;
        count += (hitsSomethingDown) ? 1 : 0;
        count += (hitsSomethingUp) ? 1 : 0;
        count += (hitsSomethingRight) ? 1 : 0;
        count += (hitsSomethingLeft) ? 1 : 0;
        count += (hitsSomethingForward) ? 1 : 0;
        count += (hitsSomethingBack) ? 1 : 0;
        return (count >= desHitCount);
    }

    public static void EncapsulateChildrenInBounds(ref Bounds mainBounds, Transform parent) {
        // Only hierarchies on the World layer contribute. A child's own collider is added before
        // its layer is checked in the recursive call, so a non-World child adds itself but none of
        // its descendants.
        if (parent.gameObject.layer != LayerNumber.World) { return; }
        for (int i = 0; i < parent.childCount; i++) {
            Transform child = parent.GetChild(i);
            Collider col = child.gameObject.GetComponent<Collider>();
            if (col != null) {
                mainBounds.Encapsulate(col.bounds);
            }
            if (child.childCount > 0) {
                EncapsulateChildrenInBounds(ref mainBounds, child);
            }
        }
    }

    /// <summary>
    /// Walks a regular grid from the bounds' maximum corner toward the minimum corner and keeps the
    /// points IsPointOkay accepts. bounds is passed by ref but is not changed here.
    /// </summary>
    public static List<Vector3> CreatePointGraph(ref Bounds bounds, float nodeSpacing, int rayHitCount) {
        // Truncation gives the node count per axis. A 10.5-unit extent at spacing 1 gives 10
        // nodes, and an extent smaller than the spacing gives 0, so nothing is produced on that
        // axis.
        int numXNodes = (int)(bounds.size.x / nodeSpacing);
        int numYNodes = (int)(bounds.size.y / nodeSpacing);
        int numZNodes = (int)(bounds.size.z / nodeSpacing);
        Vector3 gridSize = (new Vector3((numXNodes * nodeSpacing), (numYNodes * nodeSpacing), (numZNodes * nodeSpacing)));
        Vector3 startPosition = bounds.center + (bounds.size / 2.0f);
        Vector3 diff = (bounds.size - gridSize);
        // Offsets the start inward from the maximum corner by half the leftover. With 10.5 units
        // and 10 nodes, the first X is max.x-0.25 and the last is max.x-9.25.
        startPosition -= (diff / 2.0f);

        List<Vector3> validPoints = new List<Vector3>();

        for(int x = 0; x < numXNodes; x++) {
            for(int y = 0; y < numYNodes; y++) {
                for(int z = 0; z < numZNodes; z++) {
                    Vector3 pos = new Vector3((x * -nodeSpacing), (y * -nodeSpacing), (z * -nodeSpacing));
                    pos += startPosition;

                    if(IsPointOkay(bounds, pos, rayHitCount) == false) { continue; }
                    
                    validPoints.Add(pos);
                } 
            }
        }

        return validPoints;
    }

    /// <summary>
    /// Builds the sector's bounds from its World-layer colliders, samples grid points and links
    /// every pair that lies within range and has clear line of sight. Positions are returned in the
    /// sector's local space.
    /// </summary>
    public static PointSetNode[] BakePointGraph(SECTR_Sector sector, float nodeSpacing, int rayHitCount) {
        float defaultDistance = 5.0f;
        Vector3 yNode = new Vector3(0, nodeSpacing, 0);
        Vector3 xyzNode = new Vector3(nodeSpacing, 0, nodeSpacing);
        // Link range is the rounded length of one step across and one down. At spacing 1 that is
        // round(√3)=2, so face, edge and corner neighbours all fall within range.
        defaultDistance = Mathf.Round((xyzNode - yNode).magnitude);
        // Zero-size bounds at the sector origin, so the origin is always inside the final bounds.
        Bounds levelNodeBounds = new Bounds(sector.transform.position, Vector3.zero);
        PointGraphGen.EncapsulateChildrenInBounds(ref levelNodeBounds, sector.transform);
        List<Vector3> poissonPoints = PointGraphGen.CreatePointGraph(ref levelNodeBounds, nodeSpacing, rayHitCount);

        PointSetNode[] nodes = new PointSetNode[poissonPoints.Count];

        for (int i = 0; i < poissonPoints.Count; ++i) {
            Vector3 thisPoint = poissonPoints[i];
            // Nodes are read out, changed and stored back into the array, so links added to node k
            // earlier in the loop are picked up here.
            PointSetNode baseNode = nodes[i];
            baseNode.Position = thisPoint;

            List<int> theseConnections = null;
            List<uint> theseCosts = null;
            if (baseNode.Connections == null) {
                theseConnections = new List<int>();
                theseCosts = new List<uint>();
            } else {
                theseConnections = new List<int>(baseNode.Connections);
                theseCosts = new List<uint>(baseNode.ConnectionCosts);
            }

            for (int k = 0; k < poissonPoints.Count; ++k) {
                if (k == i) { continue; }
                // Skips pairs linked from the other side earlier, which keeps each link from being
                // added twice.
                if(theseConnections.Contains(k)) { continue; }
                Vector3 otherPoint = poissonPoints[k];
                PointSetNode otherNode = nodes[k];

                List<int> otherConnections = null;
                List<uint> otherCosts = null;
                if (otherNode.Connections == null) {
                    otherConnections = new List<int>();
                    otherCosts = new List<uint>();
                } else {
                    otherConnections = new List<int>(otherNode.Connections);
                    otherCosts = new List<uint>(otherNode.ConnectionCosts);
                }

                float distance = Vector3.Distance(thisPoint, otherPoint);
                if (distance <= defaultDistance) {
                    // Only layer 0 colliders block a link.
                    bool hitsSomething = Physics.Linecast(thisPoint, otherPoint, 1);
                    if(hitsSomething == false) {
                        // Costs are distance in thousandths, e.g. a diagonal of 1.414 becomes
                        // 1414.
                        uint calcDistance = (uint)Mathf.RoundToInt(distance * 1000.0f);
                        theseConnections.Add(k);
                        otherConnections.Add(i);
                        theseCosts.Add(calcDistance);
                        otherCosts.Add(calcDistance);
                        otherNode.Connections = otherConnections.ToArray();
                        otherNode.ConnectionCosts = otherCosts.ToArray();
                        // The reverse link is written into the other node straight away, so every
                        // connection is stored on both ends.
                        nodes[k] = otherNode;
                    }
                }
            }

            baseNode.Connections = theseConnections.ToArray();
            baseNode.ConnectionCosts = theseCosts.ToArray();
            nodes[i] = baseNode;
        }

        Matrix4x4 matrix = sector.transform.localToWorldMatrix;
        Matrix4x4 mat = matrix.inverse;
        for(int j = 0; j < nodes.Length; j++) {
            PointSetNode node = nodes[j];
            // Positions are converted to the sector's local space with the inverse of its
            // local-to-world matrix, so baked data follows the sector if it moves.
            node.Position = mat.MultiplyPoint3x4(node.Position);
            nodes[j] = node;
        }
        
        return nodes;
    }

    /// <summary>
    /// Narrowing casts keep only the low bytes, so a value above the chosen width is truncated. An
    /// undefined FieldSize writes nothing.
    /// </summary>
    private static void WriteValueIntoStream(System.IO.BinaryWriter writer, FieldSize fieldSize, uint value) {
        switch (fieldSize ) {
        case FieldSize.BYTE:
            writer.Write((byte)value);
            break;
        case FieldSize.WORD:
            writer.Write((ushort)value);
            break;
        case FieldSize.DWORD:
            writer.Write(value);
            break;
        }
    }

    /// <summary>
    /// An undefined FieldSize returns 0 without consuming any bytes.
    /// </summary>
    private static uint ReadValueFromStream(System.IO.BinaryReader r, FieldSize fieldSize) {
        uint result = 0;
        switch (fieldSize ) {
        case FieldSize.BYTE:
            result = r.ReadByte();
            break;
        case FieldSize.WORD:
            result = r.ReadUInt16();
            break;
        case FieldSize.DWORD:
            result = r.ReadUInt32();
            break;
        }
        return result;
    }

    /// <summary>
    /// Layout: four 32-bit header fields (version, node field width, cost field width, node count).
    /// Then, for each node: three floats, a connection count, the connection indices and the costs.
    /// Counts and indices use the node width and costs use the cost width.
    /// </summary>
    public static byte[] SerializeBakedPointGraph(PointSetNode[] pointSet, float nodeSpacing) {
        byte[] data = null;
        using (var ms = new MemoryStream()) {
            using (var bw = new System.IO.BinaryWriter(ms)) {
                // default pt2pt distance
                int defaultDistance = 0;
                Vector3 yNode = new Vector3(0, nodeSpacing, 0);
                Vector3 xyzNode = new Vector3(nodeSpacing, 0, nodeSpacing);
                // Estimate of the largest cost. At spacing 1, round(1.732)*1000 = 2000, which
                // exceeds 0xFF and so selects WORD-sized costs.
                defaultDistance = Mathf.RoundToInt((xyzNode - yNode).magnitude) * 1000;

                // Node width follows the node count, e.g. 200 nodes fit in a BYTE and 300 need a
                // WORD.
                FieldSize nodeFieldSize = FieldSize.DWORD;
                FieldSize costFieldSize = FieldSize.DWORD;

                // figure out the smaller field sizes
                if (pointSet.Length <= 0xFF) { 
                    nodeFieldSize = FieldSize.BYTE;
                } else if (pointSet.Length <= 0xFFFF) {
                    nodeFieldSize = FieldSize.WORD;
                }
                if (defaultDistance <= 0xFF) { 
                    costFieldSize = FieldSize.BYTE; 
                } else if(defaultDistance <= 0xFFFF) {
                    costFieldSize = FieldSize.WORD;
                }

                // spit out headers
                bw.Write(BAKED_POINT_GRAPH_VER);
                bw.Write((uint)nodeFieldSize);
                bw.Write((uint)costFieldSize);
                bw.Write(pointSet.Length);

                // write all the points
                for (int i = 0; i < pointSet.Length; ++i) {
                    // Connections and ConnectionCosts must both be set and of equal length, since
                    // only the connection count is stored and the reader uses it for both arrays.
                    PointSetNode node = pointSet[i];

                    // spit out point
                    bw.Write(node.Position.x);
                    bw.Write(node.Position.y);
                    bw.Write(node.Position.z);

                    // spit out node connections
                    WriteValueIntoStream(bw, nodeFieldSize, (uint)node.Connections.Length);
                    for(int j = 0; j < node.Connections.Length; ++j) {
                        WriteValueIntoStream(bw, nodeFieldSize, (uint)node.Connections[j]);
                    }

                    // spit out the costs!
                    for (int j = 0; j < node.ConnectionCosts.Length; ++j) {
                        WriteValueIntoStream(bw, costFieldSize, (uint)node.ConnectionCosts[j]);
                    }
                }

                bw.Flush();

                data = ms.ToArray();
            }
        }
        return data;
    }

    public static PointSetNode[] DeserializeBakedPointGraph(byte[] serializedPointGraph) {
        PointSetNode[] result = null;
        using (var ms = new MemoryStream(serializedPointGraph)) {
            using (var r = new BinaryReader(ms)) {
                // Reads fields in exactly the order SerializeBakedPointGraph writes them; a
                // version mismatch throws before anything else is read.
                int version = (int)r.ReadUInt32();
                if(version != BAKED_POINT_GRAPH_VER) {
                    throw new Exception("invalid serialization version");
                }

                // Widths come straight from the header; no range check is made on them.
                FieldSize nodeFieldSize = (FieldSize)r.ReadUInt32();
                FieldSize costFieldSize = (FieldSize)r.ReadUInt32();

                int totalNodes = r.ReadInt32();
                // totalNodes comes from the data itself; a negative count makes this allocation
                // throw.
                result = new PointSetNode[totalNodes];

                for(int i = 0; i < totalNodes; ++i) {
                    PointSetNode node = result[i];

                    // read node position
                    Vector3 nodePos = Vector3.zero;
                    nodePos.x = r.ReadSingle();
                    nodePos.y = r.ReadSingle();
                    nodePos.z = r.ReadSingle();
                    node.Position = nodePos;

                    // The connection count drives both the index list and the cost list that
                    // follow.
                    uint numConnections = ReadValueFromStream(r, nodeFieldSize);
                    node.Connections = new int[numConnections];
                    node.ConnectionCosts = new uint[numConnections];

                    for(ulong j = 0; j < numConnections; ++j) {
                        node.Connections[j] = (int)ReadValueFromStream(r, nodeFieldSize);
                    }

                    for (ulong j = 0; j < numConnections; ++j) {
                        node.ConnectionCosts[j] = ReadValueFromStream(r, costFieldSize);
                    }

                    result[i] = node;
                }
            }
        }
        return result;
    }

}
/// <summary>
/// Holds the flood-fill sections of a level node and, from the editor, advances their bakes and
/// previews the result.
/// </summary>
public class LevelNodeSectionBuilder : MonoBehaviour {

	public List<LevelSection> Sections = new List<LevelSection>();
    public bool CreateLeakCube;
	void OnDrawGizmos() {
		foreach (LevelSection section in Sections) {
			
            if (section.baking == true) {
                // Each gizmo redraw advances the bake enumerator one step. When it ends, the
                // visited cubes are copied out of the static BFS.CubeVisited set.
                bool bakeComplete = (section.bakeProcess.MoveNext() == false);
                if (bakeComplete) {
                    section.CubeSet = new HashSet<BFS.FloodFillCube>(BFS.CubeVisited);
                    section.baking = false;
                }
                // Stops the loop at the first baking section, so only one bake advances per redraw
                // and later sections are not drawn meanwhile.
                break;
            }

            if (section.View) { 

                if (section.CubeSet == null) {
                    // Returns from the whole method, so a viewed section with no cube set also
                    // hides every section after it.
                    return;
                }

                BFS.FloodFillCube[] cubes = section.CubeSet.ToArray<BFS.FloodFillCube>();
                for (int i = 0; i < cubes.Length; i++) {
                    // Draws about one cube in ten, chosen afresh on every redraw.
                    if (UnityEngine.Random.value < .9f) { continue; }
                    Gizmos.color = section.myColor;
                    Gizmos.DrawCube(cubes[i].asVector3(), Vector3.one / 2f);
                }
            }
		}
	}

    public void RefreshBounds() {
        foreach (LevelSection section in Sections) {
            // Every section gets the same bounds: those of the BoxCollider on the nearest
            // LevelNode1 in this object's parents or on itself.
            section.bounds = GetComponentInParent<LevelNode1>().GetComponent<BoxCollider>().bounds;
            Debug.Log("bounds reset " + section.bounds);
        }
    }

}
[Serializable]
public class LevelSection {
    public enum SectionType { PlayArea, Secret, MonsterCloset, ContingentArea, Error };
    public Vector3 StartPosition;
	public bool View;

    public Color myColor;

    public GameObject contingentObject;
    public SectionType MyType;

	public bool baking;
	public HashSet<BFS.FloodFillCube> CubeSet;
	public Bounds bounds;
	public LevelNode1 levelNode;
    public System.Collections.IEnumerator bakeProcess;
	/// <summary>
	/// StartPosition is in the level node's local space; Bake converts it to world space.
	/// </summary>
	public LevelSection(Vector3 Position, Bounds b, LevelNode1 LevelNode) {
        StartPosition = Position;
        CubeSet = new HashSet<BFS.FloodFillCube>();
		bounds = b;
        myColor = Color.cyan;
		levelNode = LevelNode;
    }

	/// <summary>
	/// Equality is decided by the type check and StartPosition alone.
	/// </summary>
	public override bool Equals(object obj) {
        var section = obj as LevelSection;
        if (section == null) { return false; }
        if (section.StartPosition != StartPosition) { return false; }
        if (section.MyType != MyType) { }
        return true;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public void Clear() {
        CubeSet = new HashSet<BFS.FloodFillCube>();
    }

    /// <summary>
    /// Runs the flood fill synchronously and replaces CubeSet; the bake needs a levelNode and only
    /// logs an error without one.
    /// </summary>
    public void Bake() {
			if (levelNode == null) { 
                Debug.LogError("LevelNode Missing ");
                Debug.LogError(bounds);
                return;
            }

        // The fill is limited to bounds and starts at StartPosition transformed by the level
        // node's transform.
        CubeSet = BFS.GetFloodFillSet(bounds, levelNode.transform.TransformPoint(StartPosition));
        if (levelNode == null) {
            Debug.LogError("You probably need to upgrade these sections before continueing, if you see this ask Ralvinex");
            return;
        }
    }


}

/// <summary>
/// Slows a ReliableBullet on the same object by a fixed amount per second, down to a floor.
/// </summary>
public class LifeTimeSlowdown : MonoBehaviour {

    public float minSpeed = 1;
    public float speedDelta;
    ReliableBullet rb;
    void Start()
    {
        rb = GetComponent<ReliableBullet>();
    }

    void Update()
    {
        // Scaled by frame time, so speedDelta is a per-second rate: from 20 with a delta of 5,
        // speed reaches 10 after 2 seconds.
        rb.bulletspeed -= speedDelta * Time.deltaTime;
        // The lower clamp also lifts a speed that starts below minSpeed up to minSpeed on the
        // first frame.
        rb.bulletspeed = Mathf.Clamp(rb.bulletspeed, minSpeed, float.MaxValue);
    }
}
