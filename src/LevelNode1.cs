/*
 * Represents one generated level room. It finds its doors, collision volumes and monster closets,
 * and it attaches other rooms to its doorways. To attach, it turns and moves the other room so the
 * two doorways meet, sometimes mirrors it first, checks the result for overlap, and records a
 * neighbour link on both sides or puts the room back. Links can later be removed again. After
 * placement, FinalizePlacement sets up the map outline and the octree that records spawned objects
 * and answers spacing queries. StaticBake adjusts mirrored rooms and adds extra colliders.
 * indexSelf must run before doors, colliders or giveOwner are used, and FinalizePlacement must run
 * before the octree exists.
 */
using DG.Tweening;
using ParticlePlayground;
using Pathfinding;
using Rewired;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class LevelNode1 : MonoBehaviour
{
    /// <summary>
    /// Both outline materials are loaded from Resources on the first FinalizePlacement that needs
    /// them and are then shared by every room.
    /// </summary>
    public static Material MapOutlineMaterial_MonsterCloset;
    public static Material MapOutlineMaterial = null;
    public bool testing = true;
    public LevelNode1 otherNode;
    public int Weight = 1;
    public LevelNodeSectionBuilder mySectionBuilder;
    /// <summary>
    /// Classes E, F and G are exempt from the random Copter roll in SnapToMyDoor, and class B rooms
    /// are not recorded by name in FinalizePlacement.
    /// </summary>
    public LevelNode1.NodeClass nodeClass;
    public Mesh NavMesh;
    [SerializeField]
    public Quaternion myInitialRot;
    public MonsterCloset[] MyClosets;

    /// <summary>
    /// Set only by RecordPositionAsNavMeshOffset; for example, a position of (10, 0, 5) with a
    /// ManualOffset of (1, 0, 0) gives (9, 0, 5).
    /// </summary>
    protected Vector3 navMeshOffset;
    public Vector3 NavMeshOffset
    {
        get
        {
            return navMeshOffset;
        }
    }
    public Vector3 ManualOffset;
    [SerializeField]
    public TriEdgePair[] NavMeshDoorConnectEdges;
    [SerializeField]
    public int[] NavMeshMonsterClosetConnectTris;
    [SerializeField]
    public int[] NavMeshAlternatePathsConnectTris;

    /// <summary>
    /// Stays null until FinalizePlacement builds it, so AddToOctree ignores objects until then and
    /// HasSufficientSpace reports no space.
    /// </summary>
    public PointOctree<GameObject> myOctree;
    /// <summary>
    /// Base64 text that OnDrawGizmos decodes into point graph nodes for drawing.
    /// </summary>
    public string SerializedBakedPointGraphDataString;
    public bool DrawBakePointGraphData;
    /// <summary>
    /// Each successful SnapToMyDoor adds one link here and one in the other room's list; each link
    /// names the neighbour's door and the neighbour room.
    /// </summary>
    public ReadOnlyCollection<LevelNodeLink> getNeighbors
    {
        get
        {
            return this.myNeighbors.AsReadOnly();
        }
    }

    public GameObject MapUIOutline;
    public int BloodMapCount;

    /// <summary>
    /// Set in indexSelf before the doors are indexed, because indexDoors hands it to each door
    /// portal as its BackSector.
    /// </summary>
    public SECTR_Sector mySector
    {
        get;
        protected set;
    }
    protected Mesh _NormalPlug;
    /// <summary>
    /// Loaded lazily from Resources; if the asset is missing or is not a Mesh, the field stays null
    /// and the load is tried again on the next access.
    /// </summary>
    protected Mesh NormalPlug
    {
        get
        {
            if (_NormalPlug == null)
            {
                _NormalPlug = Resources.Load("plugDoorNodeTempFix") as Mesh;
            }
            return _NormalPlug;

        }
    }

    protected Mesh _TilePlug;
    protected Mesh TilePlug
    {
        get
        {
            if (_TilePlug == null)
            {
                _TilePlug = Resources.Load("TilePlugNodeTempFix") as Mesh;
            }
            return _TilePlug;
        }
    }

    /// <summary>
    /// Fetched lazily, and fetched again by indexSelf; indexSelf makes it a trigger, and
    /// FinalizePlacement sizes and centres the octree from it.
    /// </summary>
    public BoxCollider myBasicBounds
    {
        get
        {
            if (this.basicBoundsInternal == null)
            {
                this.basicBoundsInternal = base.GetComponent<BoxCollider>();
            }
            return this.basicBoundsInternal;
        }
        protected set
        {
            this.basicBoundsInternal = value;
        }
    }

    protected BoxCollider basicBoundsInternal;

    protected LevelNodeManager myManager;
    protected bool m_indexed;

    protected List<LevelNodeLink> myNeighbors = new List<LevelNodeLink>();

    public Dictionary<GameObject, Tuple<Vector3, Quaternion>> StaticCheckPositions;
    /// <summary>
    /// Created anew by each indexSelf call, which drops earlier records; giveOwner fails with a
    /// null reference if indexSelf has not run.
    /// </summary>
    public Dictionary<Type, List<GameObject>> RuntimeSpawnables;

    /// <summary>
    /// Filled in hierarchy order by indexDoors; Randomize reorders every entry except index 0.
    /// </summary>
    protected List<DoorWay1> myDoors = new List<DoorWay1>();

    protected List<CustomCollider> myCustomColliders = new List<CustomCollider>();


    /// <summary>
    /// False for a room without doors; true as soon as any one door is attached.
    /// </summary>
    public bool isConnected
    {
        get
        {
            foreach (DoorWay1 d in myDoors)
            {
                if (d.attached)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool isKeyCardNode
    {
        get
        {
            return (myKeycard != null);
        }
    }

    public TestKeyCard myKeycard
    {
        get;
        protected set;
    }

    public void Start()
    {
    }

    public static bool ShowDebug;

    public void SetKeyCardNode(TestKeyCard keyCard)
    {
        myKeycard = keyCard;
    }

    public void EnableMapUIOutline()
    {
    }

    /// <summary>
    /// Records the room's current position minus ManualOffset as the nav mesh offset.
    /// </summary>
    public void RecordPositionAsNavMeshOffset()
    {
        navMeshOffset = transform.position - ManualOffset;
    }

    public LevelNodeManager getManager()
    {
        return myManager;
    }

    protected List<CustomCollider> getCustomColliders()
    {
        return myCustomColliders;
    }

    /// <summary>
    /// Shows doors in their current order, so the order changes after Randomize.
    /// </summary>
    public ReadOnlyCollection<DoorWay1> readonlyDoors
    {
        get
        {
            return myDoors.AsReadOnly();
        }
    }

    /// <summary>
    /// Set by indexSelf; Randomize checks it and indexes first when needed.
    /// </summary>
    public bool isIndexed
    {
        get
        {
            return m_indexed;
        }
        protected set
        {
            m_indexed = value;
        }
    }

    /// <summary>
    /// Returns null when every door is attached or the room has none.
    /// </summary>
    public virtual DoorWay1 getRandomUnattachedDoorAnyType()
    {
        List<DoorWay1> free = myDoors.Where(d => !d.attached).ToList();
        if (free.Count < 1)
        {
            return null;
        }
        // Any free door can be picked, the last one in the list included.
        return free[LevelGenManager.Random.Next(0, free.Count)];
    }

    /// <summary>
    /// Filters by door Dimension and free state, then picks from LevelGenManager.Random, so the
    /// pick follows the generator's shared random stream. Returns null when no door matches.
    /// </summary>
    public virtual DoorWay1 getRandomUnattachedDoorOfType(int x, int y)
    {
        List<DoorWay1> matching = myDoors.Where(d => d.Dimension.x == x && d.Dimension.y == y && !d.attached).ToList();
        if (matching != null && matching.Count > 0)
        {
            return matching[LevelGenManager.Random.Next(0, matching.Count)];
        }
        return null;
    }

    /// <summary>
    /// Same filter, but the pick comes from UnityEngine.Random and so does not advance
    /// LevelGenManager.Random.
    /// </summary>
    public virtual DoorWay1 getRandomUnattachedDoorOfTypeUnDeterministic(int x, int y)
    {
        List<DoorWay1> matching = myDoors.Where(d => d.Dimension.x == x && d.Dimension.y == y && !d.attached).ToList();
        if (matching != null && matching.Count > 0)
        {
            return matching[UnityEngine.Random.Range(0, matching.Count)];
        }
        return null;
    }

    /// <summary>
    /// The caller supplies the random value, and SeededRandom maps it onto the matching list.
    /// </summary>
    public virtual DoorWay1 getRandomUnattachedDoorOfTypeFromDouble(int x, int y, double rand)
    {
        List<DoorWay1> matching = myDoors.Where(d => d.Dimension.x == x && d.Dimension.y == y && !d.attached).ToList();
        if (matching != null && matching.Count > 0)
        {
            return SeededRandom.GetSeededRandom<DoorWay1>(matching, rand);
        }
        return null;
    }

    /// <summary>
    /// Tests every CustomCollider of this room against every CustomCollider of each other room in
    /// the group, skipping this room itself. The first intersecting pair gives false. A null group
    /// counts as no overlap.
    /// </summary>
    public bool CheckNoIntersectionAgainstGroup(LevelNode1[] nodes)
    {
        if (nodes == null)
        {
            if (ShowDebug)

                Debug.Log(" nodes = null");
            return true;
        }
        foreach (LevelNode1 l in nodes)
        {
            if (l != this)
            {
                List<CustomCollider> otherCC = l.getCustomColliders();
                foreach (CustomCollider myC in getCustomColliders())
                {

                    foreach (CustomCollider otherC in otherCC)
                    {

                        if (CustomCollider.Intersection(myC, otherC))
                        {
                            if (ShowDebug)

                                Debug.Log("Intersection" + myC.transform.root.name + "   " + otherC.transform.root.name);

                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Moves otherNode so that otherDoor meets myDoor: an optional mirror, then a rotation, a
    /// translation and Copter-only adjustments, then an overlap test and the attach. On success,
    /// neighbour links are added to both rooms. On any rejection after the transform is saved,
    /// position and rotation are restored and false is returned.
    /// </summary>
    public bool SnapToMyDoor(DoorWay1 myDoor, LevelNode1 otherNode, DoorWay1 otherDoor, LevelNode1[] relevantColliders = null, bool allowMirror = true)
    {


        // Mirroring is considered only when allowed, when otherNode is not the current end node,
        // and outside the SpeedZone and Pete zones.
        if (allowMirror && otherNode != LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode &&
            LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone &&
            LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Pete
            )
        {
            // This value is drawn whenever the outer condition holds, even if the name or NoFlip
            // checks below then refuse the mirror, so the seeded stream advances either way.
            double x = LevelGenManager.Random.NextDouble();
            int MirrorX = 1;
            int MirrorZ = 1;
            // The mirror happens in about half of the attempts, and only for rooms whose names
            // lack those substrings, that have no NoFlip component and that are not already
            // mirrored in x.
            if (x < .5 && !otherNode.gameObject.name.Contains("erchant") && !otherNode.gameObject.name.Contains("Track")
                && !otherNode.gameObject.name.Contains("Security")
                && otherNode.GetComponent<NoFlip>() == null && otherNode.transform.localScale.x > 0)
            {

                MirrorX = -1;
                MirrorZ = 1;
                // MirrorX and MirrorZ always differ here, so the scale is always set to (-1, 1,
                // 1), which replaces any other scale the room had.
                if (MirrorX != MirrorZ)
                {
                    otherNode.transform.localScale = new Vector3(MirrorX, 1f, MirrorZ);
                }

                // Every child BoxCollider, inactive ones included, gets its x size negated; for
                // example, (4, 3, 6) becomes (-4, 3, 6). This is why FinalizePlacement takes
                // absolute sizes.
                foreach (BoxCollider b in otherNode.GetComponentsInChildren<BoxCollider>(true))
                {
                    if (b != null)
                    {
                        b.size = Vector3.Scale(b.size, new Vector3(MirrorX, 1, 1));
                    }
                }

            }
        }
        if (myDoor == null || otherNode == null || otherDoor == null)
        {
            if (ShowDebug)
                Debug.Log("Door null");
            return false;
        }
        if (otherNode == this)
        {
            if (ShowDebug)
                Debug.Log("Trying To Connect to self?");
            return false;
        }

        // Only position and rotation are saved; a scale change from the mirror step above stays in
        // place even when the attach fails.
        Vector3 oldPosition = otherNode.transform.position;
        Quaternion oldRotation = otherNode.transform.rotation;

        // Because the doors are children of their rooms, applying rot to otherNode's rotation
        // gives otherDoor the same world rotation as myDoor.
        Quaternion rot = myDoor.transform.rotation * Quaternion.Inverse(otherDoor.transform.rotation);

        // For the Copter end room, the rotation is built from the doors' forward vectors with
        // world up, so the result depends only on their facing and not on their roll.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter && otherNode == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode)
        {
            rot = Quaternion.LookRotation(myDoor.transform.forward, Vector3.up) * Quaternion.Inverse(Quaternion.LookRotation(otherDoor.transform.forward, Vector3.up));
        }

        otherNode.transform.rotation = rot * otherNode.transform.rotation;

        // Built after the rotation above, so it turns 180 degrees about the now-aligned up axis
        // and makes the two doors face each other.
        Quaternion flip = Quaternion.AngleAxis(180, otherDoor.transform.up);

        // The flip is dropped when the z scales differ by more than 0.5; for example, 1 against -1
        // gives 2 and drops it, while 1 against 1 keeps it.
        if (Mathf.Abs(otherNode.transform.localScale.z - myDoor.transform.root.localScale.z) > .5)
        {
            flip = Quaternion.identity;
        }

        otherNode.transform.rotation = flip * otherNode.transform.rotation;
        // Measured after rotating, so moving the room by minus this offset puts otherDoor on
        // myDoor. For example, otherDoor at (12, 0, 3) and myDoor at (10, 0, 0) give an offset of
        // (2, 0, 3), and the room moves by (-2, 0, -3).
        var offset = otherDoor.transform.position - myDoor.transform.position;


        // In Copter mode, the centres of the two portal hull meshes are matched instead of the
        // door pivots, but only when both doors have a SECTR_Portal.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter)
        {
            var otherPortal = otherDoor.GetComponent<SECTR_Portal>();
            var myPortal = myDoor.GetComponent<SECTR_Portal>();

            if (otherPortal != null && myPortal != null)
            {
                Vector3 portal1Center = otherPortal.transform.TransformPoint(otherPortal.HullMesh.bounds.center);
                Vector3 portal2Center = myPortal.transform.TransformPoint(myPortal.HullMesh.bounds.center);

                offset = portal1Center - portal2Center;
            }
        }

        otherNode.transform.position = -offset + otherNode.transform.position;

        // Copter rooms other than the end room and classes E, F and G get a random roll about the
        // door axis from UnityEngine.Random, which does not use the seeded stream. This relies on
        // otherDoor having a SECTR_Portal for the pivot.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter && LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode != otherNode &&
            (otherNode.nodeClass != LevelNode1.NodeClass.E && otherNode.nodeClass != LevelNode1.NodeClass.F && otherNode.nodeClass != LevelNode1.NodeClass.G)
            )
        {
            int rotAmt = UnityEngine.Random.Range(0, 4);
            int angles = 90;
            // rotAmt is 0 to 3. Square doors roll 0, 90, 180 or 270 degrees; non-square doors use
            // 180-degree steps, so a 4 by 2 opening still lines up.
            if (otherDoor.Dimension.x != otherDoor.Dimension.y)
            {
                angles = 180;
            }

            Vector3 pivot = otherDoor.transform.TransformPoint(otherDoor.transform.GetComponent<SECTR_Portal>().HullMesh.bounds.center);
            otherNode.transform.RotateAround(pivot, otherDoor.transform.forward, angles * rotAmt);
        }
        // The Copter end room must stay level: pitch or roll beyond 1 degree rejects the attach.
        // DeltaAngle makes 359 degrees count as -1.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter && otherNode == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode)
        {
            var euler = otherNode.transform.eulerAngles;
            if (Mathf.Abs(Mathf.DeltaAngle(0f, euler.x)) > 1 || Mathf.Abs(Mathf.DeltaAngle(0f, euler.z)) > 1)
            {
                otherNode.transform.rotation = oldRotation;
                otherNode.transform.position = oldPosition;
                if (ShowDebug)
                    Debug.Log("Couldn't Attach");
                return false;
            }
        }

        // The overlap test runs first, so attachTo is called only when there is no overlap. Only
        // then are the two links added.
        if (otherNode.CheckNoIntersectionAgainstGroup(relevantColliders) && myDoor.attachTo(otherDoor))
        {
            LevelNodeLink otherLink = new LevelNodeLink(otherDoor, otherNode);
            LevelNodeLink myLink = new LevelNodeLink(myDoor, this);
            myNeighbors.Add(otherLink);
            otherNode.myNeighbors.Add(myLink);
            if (ShowDebug)
                Debug.Log("attaching");
            return true;
        }

        otherNode.transform.rotation = oldRotation;
        otherNode.transform.position = oldPosition;
        if (ShowDebug)
            Debug.Log("Couldn't Attach");
        return false;
    }

    public void removeConnection(DoorWay1 otherDoor)
    {
        removeConnection(otherDoor, Vector3.zero);
    }

    /// <summary>
    /// otherDoor is the neighbour's door, as stored in this room's link. The neighbour's link is
    /// found through otherDoor.attachedTo, which is this room's door. A missing link is only
    /// logged, and the removal still goes ahead. The neighbour room is then moved to
    /// WhereToMoveOtherNode, which is the origin in the one-argument overload.
    /// </summary>
    public void removeConnection(DoorWay1 otherDoor, Vector3 WhereToMoveOtherNode)
    {
        LevelNodeLink myLink = myNeighbors.Where(x => x.neighborDoor == otherDoor).FirstOrDefault();
        LevelNodeLink otherLink = otherDoor.myLevelNode.myNeighbors.Where(x => x.neighborDoor == otherDoor.attachedTo).FirstOrDefault();
        if (myLink == null || otherLink == null)
        {
            Debug.Log("What is going on?");
        }

        myNeighbors.Remove(myLink);
        otherDoor.myLevelNode.myNeighbors.Remove(otherLink);
        otherDoor.attachedTo.severeAttachement(otherDoor);

        otherDoor.myLevelNode.transform.position = WhereToMoveOtherNode;
    }

    public void removeConnection(LevelNode1 otherNode)
    {
        removeConnection(otherNode, Vector3.zero);
    }

    /// <summary>
    /// Logs an error and changes nothing when either room has no links, or when either room lacks a
    /// link to the other. Only the first matching link pair is removed, so rooms joined by two
    /// doors need two calls.
    /// </summary>
    public void removeConnection(LevelNode1 otherNode, Vector3 WhereToMoveOtherNode)
    {
        if (otherNode.myNeighbors.Count == 0 || myNeighbors.Count == 0)
        {
            Debug.LogError("One of these nodes is not connected to anything " + otherNode.name + " , " + name);
            return;
        }

        var myLinks = myNeighbors.Where(x => x.neighborNode == otherNode);
        var otherLinks = otherNode.myNeighbors.Where(x => x.neighborNode == this);

        if (myLinks.Count() < 1)
        {
            Debug.LogError(name + " does not have a connection to " + otherNode.name);
            return;
        }
        if (otherLinks.Count() < 1)
        {
            Debug.LogError(otherNode.name + " does not have a connection to " + name);
            return;
        }


        LevelNodeLink myLink = myLinks.First();
        LevelNodeLink otherLink = otherLinks.First();
        DoorWay1 otherDoor = otherLink.neighborDoor;


        myNeighbors.Remove(myLink);
        otherNode.myNeighbors.Remove(otherLink);
        // The neighbour's door is severed from this room's door before the neighbour room is
        // moved.
        otherDoor.severeAttachement(otherDoor.attachedTo);

        otherNode.transform.position = WhereToMoveOtherNode;
    }

    /// <summary>
    /// The sector has to be found before indexDoors, which assigns it to the portals; the colliders
    /// are initialized before any intersection test can use them.
    /// </summary>
    public virtual void indexSelf()
    {
        mySector = GetComponent<SECTR_Sector>();
        myBasicBounds = GetComponent<BoxCollider>();
        mySectionBuilder = GetComponentInChildren<LevelNodeSectionBuilder>();

        if (myBasicBounds != null)
        {
            myBasicBounds.isTrigger = true;
        }

        indexCustomColliders();
        indexDoors();

        isIndexed = true;
        RuntimeSpawnables = new Dictionary<Type, List<GameObject>>();

        indexMonsterClosets();
    }

    /// <summary>
    /// Records the spawnable's GameObject under the spawnable's runtime type and adds it to the
    /// octree, if the octree exists.
    /// </summary>
    public virtual void giveOwner(ISpawnable spawnable)
    {
        if (!RuntimeSpawnables.ContainsKey(spawnable.GetType()))
        {
            RuntimeSpawnables.Add(spawnable.GetType(), new List<GameObject>());
        }
        RuntimeSpawnables[spawnable.GetType()].Add(spawnable.SpawnableType);
        AddToOctree(spawnable.SpawnableType);
    }
    // Spawned objects go into the room's octree, so HasSufficientSpace sees its neighbours.
    protected void AddToOctree(GameObject go)
    {
        if (myOctree != null && go != null)
        {
            myOctree.Add(go, go.transform.position);
        }
    }
    /// <summary>
    /// Same as the other overload, but with the type given by the caller.
    /// </summary>
    public virtual void giveOwner(System.Type T, GameObject go)
    {
        if (!RuntimeSpawnables.ContainsKey(T))
        {
            RuntimeSpawnables.Add(T, new List<GameObject>());
        }
        RuntimeSpawnables[T].Add(go);
        AddToOctree(go);
    }

    /// <summary>
    /// Takes the first manager found, even when several exist. If none is found, indexing
    /// Managers[0] throws.
    /// </summary>
    public virtual void findManager()
    {
        LevelNodeManager[] Managers = FindObjectsOfType<LevelNodeManager>();
        if (Managers.Length > 1)
        {
            Debug.LogError("More than one manager in scene.  Use SetManager instead to avoid loading order issues");
        }
        myManager = Managers[0];
    }
    public virtual void setManager(LevelNodeManager manager)
    {
        myManager = manager;
    }

    /// <summary>
    /// Back-links every closet in the hierarchy to this room.
    /// </summary>
    protected void indexMonsterClosets()
    {
        MyClosets = this.gameObject.GetComponentsInChildren<MonsterCloset>();
        foreach (MonsterCloset m in MyClosets)
        {
            m.myLevelNode = this;
        }
    }

    /// <summary>
    /// Each collider is initialized here, before CustomCollider.Intersection or MyBoxCollider is
    /// used.
    /// </summary>
    protected void indexCustomColliders()
    {
        myCustomColliders = GetComponentsInChildren<CustomCollider>().ToList();
        foreach (CustomCollider c in myCustomColliders)
        {
            c.Initialize();
        }
    }

    /// <summary>
    /// Each door is initialized with this room as its owner. In the Icarus zone, or in the
    /// Murderzone with Icarus saved as its zone, each portal hull is replaced: width 4 doors get
    /// NormalPlug and all others get TilePlug. A door without a portal is only logged.
    /// </summary>
    protected void indexDoors()
    {
        myDoors = GetComponentsInChildren<DoorWay1>().ToList();
        for (int i = 0; i < myDoors.Count; i++)
        {
            myDoors[i].Initialize(this);
            var sectrPortal = myDoors[i].GetComponent<SECTR_Portal>();
            if (sectrPortal != null)
            {
                sectrPortal.BackSector = mySector;
                if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Icarus || (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone && MurderZoneMenuController.SavedCurrentZone == (int)LevelGenManager.eCurrentZone.Icarus))
                {
                    if (myDoors[i].Dimension.x == 4)
                    {
                        sectrPortal.HullMesh = NormalPlug;
                    }
                    else
                    {
                        sectrPortal.HullMesh = TilePlug;
                    }
                }
            }
            else
            {
                Debug.LogError("This door should have a sectr? its attached to this room " + this.gameObject.name);
            }
        }
    }

    /// <summary>
    /// A coarser test than CheckNoIntersectionAgainstGroup: it compares the world-space
    /// axis-aligned bounds of each MyBoxCollider. Either room having no colliders counts as no
    /// overlap.
    /// </summary>
    public static bool CheckNoIntersection(LevelNode1 node1, LevelNode1 node2)
    {
        List<CustomCollider> colliders1 = node1.getCustomColliders();
        List<CustomCollider> colliders2 = node2.getCustomColliders();

        if (colliders1.Count < 1 || colliders2.Count < 1)
        {
            return true;
        }


        for (int i = 0; i < colliders1.Count; i++)
        {
            var boxCollider1 = colliders1[i].MyBoxCollider;
            for (int x = 0; x < colliders2.Count; x++)
            {
                var boxcollider2 = colliders2[x].MyBoxCollider;
                if (boxCollider1.bounds.Intersects(boxcollider2.bounds))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Gets nearby objects within the largest required distance, then checks the types in order. An
    /// object with a component of type i that is closer than requiredDistance[i] fails the check.
    /// Matched objects are removed before the next type, so an object with two listed components is
    /// judged only by the first. For example, with types [A, B] and distances [5, 2], an object
    /// with both at distance 3 fails on A, while one at 6 passes A and B never sees it.
    /// </summary>
    public bool HasSufficientSpace(Vector3 MyPosition, Type[] types, float[] requiredDistance)
    {
        float maxDistance = Mathf.Max(requiredDistance);
        if (types.Length != requiredDistance.Length)
        {
            Debug.LogError("types and distances need to be the same");
            return false;
        }
        if (myOctree == null)
        {
            return false;
        }
        List<GameObject> localList = myOctree.GetNearby(MyPosition, maxDistance).ToList();

        for (int i = 0; i < types.Length; i++)
        {
            Type t = types[i];
            List<GameObject> typedList = new List<GameObject>();
            for (int n = 0; n < localList.Count; n++)
            {
                GameObject obj = localList[n];
                if (obj == null)
                {
                    continue;
                }
                var comp = obj.GetComponent(t);
                if (comp != null)
                {
                    var distance = Vector3.Distance(MyPosition, obj.transform.position);
                    if (distance < requiredDistance[i])
                    {
                        return false;
                    }
                    typedList.Add(obj);
                }
            }
            foreach (var go in typedList)
            {
                localList.Remove(go);
            }
        }
        return true;
    }

    /// <summary>
    /// Asks each attached neighbour to remove its link through this room's door. That call moves
    /// this room, not the neighbour, to the origin. Exceptions are swallowed so that one bad link
    /// does not stop the loop.
    /// </summary>
    public void DetachFromAll()
    {
        if (myDoors != null)
        {
            foreach (DoorWay1 door in myDoors)
            {
                if (door != null && door.attached)
                {
                    try
                    {
                        door.attachedTo.myLevelNode.removeConnection(door);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Prepares the room for play. It finds the map outline, removes BloodMapUVHelper components
    /// from it and records the level name. It builds the octree, lets the outline sync its state
    /// and sets up the door meshes and their contents. It then checks ContingentPrefabs and paints
    /// the outline materials.
    /// </summary>
    public virtual void FinalizePlacement()
    {
        if (MapUIOutline == null)
        {
            MapRoomController theQuiet = GetComponentInChildren<MapRoomController>(true);
            if (theQuiet != null)
            {
                MapUIOutline = theQuiet.gameObject;
                MapUIOutline.SetLayerRecursively(LayerNumber.MapUI);
                var burnImages = theQuiet.GetComponentsInChildren<BloodMapUVHelper>();
                for (int x = 0; x < burnImages.Length; x++)
                {
                    Destroy(burnImages[x]);
                }
            }
            else
            {
                Debug.Log("Can't find my map " + this.gameObject);
            }
        }
        else
        {
            MapUIOutline.SetLayerRecursively(LayerNumber.MapUI);
        }
        if (LevelGenManager.TheLevelGenManager != null && nodeClass != LevelNode1.NodeClass.B)
        {
            LevelGenManager.TheLevelGenManager.RecordLevelUsedByName(this.name);
        }
        // Absolute sizes are needed because mirrored colliders can have a negative size; for
        // example, (-12, 4, 20) gives 20. The octree is centred on the bounds centre in world
        // space.
        myOctree = new PointOctree<GameObject>(Mathf.Max(
            new float[] { Mathf.Abs(myBasicBounds.size.x), Mathf.Abs(myBasicBounds.size.y), Math.Abs(myBasicBounds.size.z) }),
             transform.TransformPoint(myBasicBounds.center), .5f);

        // The outline is turned on only for MatchRoomState to run, then hidden again.
        if (MapUIOutline != null)
        {
            MapUIOutline.SetActive(true);
            var drc = MapUIOutline.GetComponent<MapRoomController>();
            if (drc != null)
            {
                drc.MatchRoomState();
            }
            MapUIOutline.SetActive(false);
        }

        // Build the new door ways which correspond to our real doortype
        for (int i = 0; i < myDoors.Count; i++)
        {
            // Only attached doors get a map door mesh and have their children moved.
            if (!myDoors[i].attached)
            {
                continue;
            }
            MapRoomController.BuildDoorMesh(myDoors[i]);
            Transform door = myDoors[i].transform;
            for (int a = 0; a < door.childCount; a++)
            {
                door.GetChild(a).gameObject.SetActive(true);
            }
            // The children are copied to a list first, because changing a parent takes the child
            // out of door and shifts the GetChild indices.
            List<Transform> notchildren = new List<Transform>();
            for (int b = 0; b < door.childCount; b++)
            {
                notchildren.Add(door.GetChild(b));
            }
            foreach (var not in notchildren)
            {
                var light = not.GetComponent<BrokenLight>();
                if (light != null)
                {
                    light.Doorlight = true;
                }
                // Reparented to the room root, so these objects stay in the room without the door.
                not.parent = door.root;
            }
        }


        ContingentPrefabs[] allPrefabs = this.GetComponentsInChildren<ContingentPrefabs>();
        for (int i = 0; i < allPrefabs.Length; i++)
        {
            allPrefabs[i].checkContingency();
        }

        // Each child is set active, every pb_Object face gets the outline material, and so does
        // each MeshRenderer except those tagged MapDoorWay. The outline is then hidden again.
        if (MapUIOutline != null)
        {
            if (MapOutlineMaterial == null)
            {
                MapOutlineMaterial = Resources.Load<Material>("Materials/MapOutline");
            }
            if (MapOutlineMaterial_MonsterCloset == null)
            {
                MapOutlineMaterial_MonsterCloset = Resources.Load<Material>("Materials/MapOutline_MonsterCloset");
            }
            MapUIOutline.SetActive(true);
            Transform[] pbOuts = MapUIOutline.GetComponentsInChildren<Transform>();


            foreach (Transform t in pbOuts)
            {
                t.gameObject.SetActive(true);
                if (t.GetComponent<pb_Object>() != null)
                {
                    t.GetComponent<pb_Object>().SetFaceMaterial(t.GetComponent<pb_Object>().faces, MapOutlineMaterial);
                }
            }

            MeshRenderer[] renders = MapUIOutline.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer n in renders)
            {
                if (n.tag == "MapDoorWay")
                {
                    continue;
                }
                n.sharedMaterial = MapOutlineMaterial;
            }

            MapUIOutline.SetActive(false);
        }
    }
    /// <summary>
    /// True only when neither the object nor any of its parents has one of the listed moving,
    /// animated, physical or interactive components.
    /// </summary>
    protected bool isSTRAFEStatic(GameObject go)
    {
        if (go.GetComponentInParent<HealthHandler>() != null ||
            go.GetComponentInParent<ScriptedMovement>() != null ||
            go.GetComponentInParent<textureAnimator>() != null || go.GetComponentInParent<DOTweenAnimation>() != null ||
            go.GetComponentInParent<Animation>() != null || go.GetComponentInParent<Animator>() != null ||
            go.GetComponentInParent<Rigidbody>() != null || go.GetComponentInParent<FloatAndSpin>() != null ||
            go.GetComponentInParent<spin>() != null || go.GetComponentInParent<Rotator>() != null ||
            go.GetComponentInParent<gunPickUp>() != null || go.GetComponentInParent<Bench>() != null ||
            go.GetComponentInParent<StrafeButton>() != null || go.GetComponentInParent<UpgradeSpawnable>() != null ||
            go.GetComponentInParent<MonoRailRider>() != null || go.GetComponentInParent<LocalMover>() != null ||
            go.GetComponentInParent<BossSlide>() != null || go.GetComponentInParent<MonsterClosetCanyon>() != null)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Bakes room-specific collision and mirror fixes in three passes. PainTouch surfaces that have
    /// a MeshCollider and a textureAnimator get a convex child collider on the Static layer with a
    /// LiquidColorChanger. Mirrored rooms get particle, decal and light corrections. Static meshes
    /// get two DebrisBouncer copies of their collider.
    /// </summary>
    public void StaticBake()
    {
        var ps = GetComponentsInChildren<PlaygroundParticlesC>();
        var painTouch = GetComponentsInChildren<PainTouch>();
        foreach (var PT in painTouch)
        {
            MeshCollider tempC = PT.GetComponent<MeshCollider>();
            if (tempC == null)
            {
                continue;
            }
            if (PT.gameObject.GetComponent<textureAnimator>() != null)
            {
                var go = new GameObject();
                go.transform.parent = PT.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;
                var newMC = go.AddComponent<MeshCollider>();
                newMC.convex = true;
                newMC.sharedMesh = tempC.sharedMesh;
                go.layer = LayerNumber.Static;
                var liqLerp = go.AddComponent<LiquidColorChanger>();
                liqLerp.FinalColor = new Color(.83f, .18f, .18f);
                liqLerp.FinalLightColor = new Color(.68f, 0f, 0f);
                liqLerp.SingleXZMeterTickRate = .2f;
            }

        }

        // Runs when the room is mirrored in x or in z.
        if (this.transform.localScale.z < 0 || this.transform.localScale.x < 0)
        {
            foreach (var p in ps)
            {
                // Particle systems that use a Spline or WorldObject source are disabled; the
                // continue has no effect, since it is the last statement in the loop.
                if (p.source == SOURCEC.Spline || p.source == SOURCEC.WorldObject)
                {

                    p.enabled = false; // No splines for you! they are STRAFE Statics
                    continue;
                }
            }

            var decals = GetComponentsInChildren<qd_Decal>(true);
            foreach (var d in decals)
            {
                if (d.texture == null)
                {
                    continue;
                }
                if (LevelGenManager.textDecals.Contains(d.texture.name))
                {
                    // Subtracting 2 from the x scale turns 1 into -1.
                    d.transform.localScale += Vector3.left * 2; // Take the nudge decals and flip them
                }
                else
                {
                    // Decals whose texture name is in textWithArrows are hidden instead.
                    int index = Array.IndexOf(LevelGenManager.textWithArrows, d.texture.name);
                    if (index != -1)
                    {
                        d.gameObject.SetActive(false);
                    }
                }
            }

            var lights = GetComponentsInChildren<Light>(true);

            foreach (var l in lights)
            {
                // Point lights are skipped, and the others are turned only when the z scale is
                // negative.
                if (l.type != LightType.Point)
                {
                    if (this.transform.localScale.z < 0)
                    {
                        l.transform.rotation *= Quaternion.AngleAxis(180, Vector3.right); // flip the light iff the node is backwards
                    }
                }
            }

        }
        var meshes = GetComponentsInChildren<MeshFilter>(true);
        foreach (var m in meshes)
        {

            if (m.gameObject.activeInHierarchy)
            {
                var mr = m.GetComponent<Renderer>();
                var mc = m.GetComponent<MeshCollider>();
                // Only active meshes with an enabled, non-trigger MeshCollider and no disabled
                // renderer go on.
                if (mc == null || !mc.enabled || mc.isTrigger)
                {
                    continue;
                }
                if (mr != null && !mr.enabled)
                {
                    continue;
                }
                if (isSTRAFEStatic(m.gameObject))
                {
                    if (m.gameObject.layer == LayerNumber.Static || m.gameObject.layer == LayerNumber.DebrisBouncer)
                    {
                        // if its already on layer static(29) is should already be right?
                        continue;
                    }
                    // Each copy is a sibling with the same local transform and a MeshCollider that
                    // shares the mesh and the convex setting.
                    for (int x = 0; x < 2; x++)
                    {
                        GameObject go = new GameObject();
                        go.transform.parent = m.transform.parent;
                        go.transform.localPosition = m.transform.localPosition;
                        go.transform.localRotation = m.transform.localRotation;
                        go.transform.localScale = m.transform.localScale;
                        var mcNew = go.AddComponent<MeshCollider>();
                        mcNew.convex = mc.convex;
                        mcNew.sharedMesh = mc.sharedMesh;
                        go.layer = LayerNumber.DebrisBouncer;
                        go.name = "Duplicate " + m.gameObject.name;
                    }
                }
            }
        }
    }
    public enum NodeType
    {
        Start,
        Room,
        End
    }

    // Start and End are the current generator's start and end rooms; every other room is a Room.
    public NodeType Type
    {
        get
        {
            LevelGeoGenerator gen = LevelGenManager.TheLevelGenManager != null ? LevelGenManager.TheLevelGenManager.CurrentGeoGenerator : null;
            if (gen != null && gen.StartNode == this) return NodeType.Start;
            if (gen != null && gen.EndNode == this) return NodeType.End;
            return NodeType.Room;
        }
    }

    // The object that holds the room's geometry and blood-map meshes: the room itself.
    public GameObject FolderObject
    {
        get { return gameObject; }
    }

    // A doorway that another room may still be built onto: free, enabled and not locked.
    public bool HasAnyUnAttachedandEnabledDoorWays()
    {
        return myDoors.Any(d => d != null && !d.attached && d.enabled && !d.Locked);
    }

    // A doorway that leads nowhere yet, locked or not.
    public bool HasAnyUnConnectedandEnabledDoorWays()
    {
        return myDoors.Any(d => d != null && d.attachedTo == null && d.enabled);
    }

    // Shuffles the order in which the doorways are offered, from the generator's seeded random,
    // so the same seed tries the same doorways first. Door 0 stays first: the generators tell a
    // start or end room by it (its readonlyDoors[0] being a start or end doorway).
    public void Randomize(SharpNeat.Utility.FastRandom random)
    {
        if (!isIndexed) indexSelf();
        for (int i = myDoors.Count - 1; i > 1; i--)
        {
            int j = random.Next(1, i + 1);
            DoorWay1 d = myDoors[i];
            myDoors[i] = myDoors[j];
            myDoors[j] = d;
        }
    }

    public enum NodeClass
    {
        A,
        B,
        C,
        D,
        E,
        F,
        G
    };

    /// <summary>
    /// Gives each door of every room in the scene an ID of the form room name, '$', door index; for
    /// example, "Lab$2". It then tries each door against every same-dimension door of every room
    /// and records each success in the door's lists and count. After a success, the link is removed
    /// and the room's position and rotation are restored.
    /// </summary>
    public static void SaveCollisionTest()
    {
        LevelNode1[] everyRoom = FindObjectsOfType<LevelNode1>();
        foreach (var room in everyRoom)
        {
            room.indexSelf();
            int numOfDoor = 0;
            foreach (var door in room.myDoors)
            {
                door.DoorID = room.name + '$' + numOfDoor;
                numOfDoor++;
                if (ShowDebug)
                    Debug.Log(door.DoorID);
            }
        }
        Debug.Log("Succesffully gave door Id's");
        foreach (var room in everyRoom)
        {
            foreach (var door in room.myDoors)
            {
                door.NumOfVaildConnections = 0;
                door.RoomsWeCanConnectWith.Clear();
                door.DoorsConnect_List.Clear();
                door.RoomConnect_List.Clear();
                foreach (var otherRoom in everyRoom)
                {
                    foreach (var otherDoor in otherRoom.myDoors)
                    {
                        if (otherDoor.Dimension != door.Dimension)
                        {
                            continue;
                        }
                        Vector3 oldPosition = otherRoom.transform.position;
                        Quaternion oldRotation = otherRoom.transform.rotation;
                        // Each room, the door's own room included, is tested against door, and
                        // only that pair's colliders are checked. Mirroring is turned off, so no
                        // test changes otherRoom's scale.
                        if (room.SnapToMyDoor(door, otherRoom, otherDoor, new LevelNode1[] { otherRoom, room }, false))
                        {
                            door.DoorsWeCanConnectWith.Add(otherDoor.DoorID);
                            door.DoorsConnect_List.Add(otherDoor.DoorID);
                            if (!door.RoomsWeCanConnectWith.Contains(otherRoom.name))
                            {
                                door.RoomsWeCanConnectWith.Add(otherRoom.name);
                                door.RoomConnect_List.Add(otherRoom.name);
                            }
                            door.NumOfVaildConnections++;
                            // This moves otherRoom to the origin; the next two lines put it back.
                            room.removeConnection(otherDoor);
                            otherRoom.transform.position = oldPosition;
                            otherRoom.transform.rotation = oldRotation;
                        }
                    }
                }
            }
        }
        Debug.Log("Successfully SavedCollisionTest");
    }

    /// <summary>
    /// Decoded on the first gizmo draw and kept for later draws.
    /// </summary>
    private PointSetNode[] cachedPointGraphData;

    private void OnDrawGizmos()
    {

        // Draw a point in the world for each point graph node for this level area
        // Red dots are not cachable, and we don't really care about those

        if (this.DrawBakePointGraphData)
        {
            if (this.cachedPointGraphData == null)
            {
                this.cachedPointGraphData = PointGraphGen.DeserializeBakedPointGraph(System.Convert.FromBase64String(this.SerializedBakedPointGraphDataString));
            }
            Matrix4x4 m = this.transform.localToWorldMatrix;
            for (int i = 0; i < this.cachedPointGraphData.Length; i++)
            {
                PointSetNode n = this.cachedPointGraphData[i];
                // Node positions are in the room's local space and are moved to world space with
                // the room's matrix.
                Vector3 p = m.MultiplyPoint3x4(n.Position);
                Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.5f);
                Gizmos.DrawCube(p, new Vector3(0.1f, 0.1f, 0.1f));
                // draw connections as lines
                Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 0.65f);
                for (int j = 0; j < n.Connections.Length; j++)
                {
                    // Connections are indices into the same decoded array.
                    PointSetNode n2 = this.cachedPointGraphData[n.Connections[j]];
                    Vector3 p2 = m.MultiplyPoint3x4(n2.Position);
                    Gizmos.DrawLine(p, p2);
                }
            }
        }
    }
}
