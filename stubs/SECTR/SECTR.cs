// Stand-in for SECTR (Make Code Now's sector/portal culling): members with bounds, sectors that answer which contain a point, portals with flags, occluders, the culling camera (with the game's additions).
using System.Collections.Generic;
using UnityEngine;

public class SECTR_Member : MonoBehaviour
{
    public enum BoundsUpdateModes { Start, Movement, Always, Static, SelfOnly }
    public enum ChildCullModes { Default, Group, Individual }

    protected static List<SECTR_Member> allMembers = new List<SECTR_Member>(128);
    public static List<SECTR_Member> All { get { return allMembers; } }

    public BoundsUpdateModes BoundsUpdateMode = BoundsUpdateModes.Movement;
    public ChildCullModes ChildCulling = ChildCullModes.Default;
    public bool OverrideBounds;
    public Bounds BoundsOverride;
    public bool Frozen;

    protected List<SECTR_Sector> sectors = new List<SECTR_Sector>(4);
    protected List<SECTR_Sector> newSectors = new List<SECTR_Sector>(4);
    protected List<SECTR_Sector> leftSectors = new List<SECTR_Sector>(4);
    protected Bounds totalBounds;
    protected bool hasBounds;
    Vector3 lastPosition;

    public delegate void MembershipChanged(List<SECTR_Sector> left, List<SECTR_Sector> joined);
    public event MembershipChanged Changed;

    public List<SECTR_Sector> Sectors { get { return sectors; } }
    public Bounds TotalBounds { get { return totalBounds; } }
    public Bounds RenderBounds { get { return totalBounds; } }
    public Light DirShadowCaster;
    public bool IsSector { get { return this is SECTR_Sector; } }

    protected virtual void OnEnable()
    {
        if (!allMembers.Contains(this)) allMembers.Add(this);
        ForceUpdate(true);
    }

    protected virtual void OnDisable()
    {
        allMembers.Remove(this);
        leftSectors.Clear();
        leftSectors.AddRange(sectors);
        newSectors.Clear();
        InheritedChanged(leftSectors, newSectors);
    }

    protected virtual void Update()
    {
        if (BoundsUpdateMode == BoundsUpdateModes.Static || BoundsUpdateMode == BoundsUpdateModes.Start) return;
        if (BoundsUpdateMode == BoundsUpdateModes.Always || transform.position != lastPosition) ForceUpdate(false);
    }

    // Recomputes the bounds from the children's renderers (colliders when there are none) and the sectors it lies in.
    public void ForceUpdate(bool updateChildren)
    {
        // updateChildren is ignored in this stub, so bounds always come from every child renderer
        // or collider, whereas SECTR uses it to decide whether to rebuild its list of children.
        lastPosition = transform.position;
        ComputeBounds();
        if (!(this is SECTR_Sector)) _UpdateSectorMembership();
    }

    protected void ComputeBounds()
    {
        if (OverrideBounds) { totalBounds = BoundsOverride; hasBounds = true; return; }
        hasBounds = false;
        foreach (var r in GetComponentsInChildren<Renderer>())
        {
            if (!hasBounds) { totalBounds = r.bounds; hasBounds = true; }
            else totalBounds.Encapsulate(r.bounds);
        }
        if (!hasBounds)
        {
            foreach (var c in GetComponentsInChildren<Collider>())
            {
                if (!hasBounds) { totalBounds = c.bounds; hasBounds = true; }
                else totalBounds.Encapsulate(c.bounds);
            }
        }
        if (!hasBounds) totalBounds = new Bounds(transform.position, Vector3.zero);
    }

    protected virtual void _UpdateSectorMembership()
    {
        newSectors.Clear();
        leftSectors.Clear();
        var now = new List<SECTR_Sector>();
        SECTR_Sector.GetContaining(ref now, totalBounds);
        foreach (var s in now) if (!sectors.Contains(s)) newSectors.Add(s);
        foreach (var s in sectors) if (!now.Contains(s)) leftSectors.Add(s);
        InheritedChanged(leftSectors, newSectors);
    }

    // Applies a membership change: leaves the left sectors, joins the new ones, tells listeners.
    protected void InheritedChanged(List<SECTR_Sector> left, List<SECTR_Sector> joined)
    {
        if (left.Count == 0 && joined.Count == 0) return;
        foreach (var s in left) { sectors.Remove(s); if (s != null) s.Deregister(this); }
        foreach (var s in joined) { if (s == null || sectors.Contains(s)) continue; sectors.Add(s); s.Register(this); }
        if (Changed != null) Changed(left, joined);
    }
}

public class SECTR_Sector : SECTR_Member
{
    static readonly List<SECTR_Sector> allSectors = new List<SECTR_Sector>(128);
    public static List<SECTR_Sector> All { get { return allSectors; } }

    readonly List<SECTR_Portal> portals = new List<SECTR_Portal>(8);
    readonly List<SECTR_Member> members = new List<SECTR_Member>(16);
    public List<SECTR_Portal> Portals { get { return portals; } }
    public List<SECTR_Member> Members { get { return members; } }

    protected override void OnEnable()
    {
        if (!allSectors.Contains(this)) allSectors.Add(this);
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        allSectors.Remove(this);
        foreach (var m in members.ToArray()) if (m != null) m.Sectors.Remove(this);
        members.Clear();
        base.OnDisable();
    }

    public bool IsPointInside(Vector3 point) { return totalBounds.Contains(point); }

    public static void GetContaining(ref List<SECTR_Sector> sectors, Vector3 position)
    {
        sectors.Clear();
        foreach (var s in allSectors) if (s != null && s.totalBounds.Contains(position)) sectors.Add(s);
    }

    public static void GetContaining(ref List<SECTR_Sector> sectors, Bounds bounds)
    {
        sectors.Clear();
        foreach (var s in allSectors) if (s != null && s.totalBounds.Intersects(bounds)) sectors.Add(s);
    }

    internal void Register(SECTR_Member m) { if (!members.Contains(m)) members.Add(m); }
    internal void Deregister(SECTR_Member m) { members.Remove(m); }
    internal void Register(SECTR_Portal p) { if (!portals.Contains(p)) portals.Add(p); }
    internal void Deregister(SECTR_Portal p) { portals.Remove(p); }
}

public class SECTR_Hull : MonoBehaviour
{
    public Mesh HullMesh;

    // World-space box around the hull mesh (or the transform's position when there is none).
    public Bounds BoundingBox
    {
        get
        {
            if (HullMesh == null) return new Bounds(transform.position, Vector3.zero);
            Bounds local = HullMesh.bounds;
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public Vector3 Center { get { return HullMesh != null ? transform.TransformPoint(HullMesh.bounds.center) : transform.position; } }
}

public class SECTR_Portal : SECTR_Hull
{
    [System.Flags]
    public enum PortalFlags { Closed = 1 << 0, Locked = 1 << 1, PassThrough = 1 << 2 }

    static readonly List<SECTR_Portal> allPortals = new List<SECTR_Portal>(128);
    public static List<SECTR_Portal> All { get { return allPortals; } }
    // The game's addition: rooms whose portals a controller has taken over.
    public static readonly List<SECTR_Sector> ControlledRooms = new List<SECTR_Sector>();

    [SerializeField] SECTR_Sector frontSector;
    [SerializeField] SECTR_Sector backSector;
    [SerializeField] PortalFlags flags;

    public PortalFlags Flags { get { return flags; } set { flags = value; } }

    public SECTR_Sector FrontSector
    {
        get { return frontSector != null && frontSector.enabled ? frontSector : null; }
        set { if (frontSector != null) frontSector.Deregister(this); frontSector = value; if (value != null && enabled) value.Register(this); }
    }

    public SECTR_Sector BackSector
    {
        get { return backSector != null && backSector.enabled ? backSector : null; }
        set { if (backSector != null) backSector.Deregister(this); backSector = value; if (value != null && enabled) value.Register(this); }
    }

    public void SetFlag(PortalFlags flag, bool on) { if (on) flags |= flag; else flags &= ~flag; }

    void OnEnable()
    {
        if (!allPortals.Contains(this)) allPortals.Add(this);
        if (frontSector != null) frontSector.Register(this);
        if (backSector != null) backSector.Register(this);
    }

    void OnDisable()
    {
        allPortals.Remove(this);
        if (frontSector != null) frontSector.Deregister(this);
        if (backSector != null) backSector.Deregister(this);
    }
}

[RequireComponent(typeof(SECTR_Member))]
public class SECTR_Occluder : SECTR_Hull
{
    static readonly List<SECTR_Occluder> allOccluders = new List<SECTR_Occluder>(32);
    public static List<SECTR_Occluder> All { get { return allOccluders; } }

    SECTR_Member cachedMember;
    public SECTR_Member Member { get { if (cachedMember == null) cachedMember = GetComponent<SECTR_Member>(); return cachedMember; } }

    // The game's addition: forgets every registered occluder (scene change).
    public static void Clear() { allOccluders.Clear(); }

    void OnEnable() { if (!allOccluders.Contains(this)) allOccluders.Add(this); }
    void OnDisable() { allOccluders.Remove(this); }
}

[RequireComponent(typeof(Camera))]
public class SECTR_CullingCamera : MonoBehaviour
{
    // The game's additions.
    public static readonly List<SECTR_Sector> LockedSectr = new List<SECTR_Sector>();
    // Values are the game's SectrSpawner components (a game type, so held here as MonoBehaviour).
    public static readonly Dictionary<Renderer, MonoBehaviour> RendererToSectrSpawner = new Dictionary<Renderer, MonoBehaviour>();
    /// <summary>
    /// Nothing in this stub culls: the set holds only what AddCulledLastFrame adds, until
    /// ClearPrev, whereas SECTR's culling camera hides each frame the members not seen through
    /// portals.
    /// </summary>
    readonly HashSet<SECTR_Member> culledLastFrame = new HashSet<SECTR_Member>();

    public void ClearPrev() { culledLastFrame.Clear(); }

    // The game's hack in the culling pass: a spawner's marker renderer that the camera comes to see (in a sector the
    // camera stands in, within its view) turns its spawner on, whose TurnOn releases the enemy it holds (the spawner is a
    // game type, so it is reached by message). Portals to further sectors are not followed.
    List<SECTR_Sector> cameraSectors = new List<SECTR_Sector>(4);
    List<SECTR_Sector> markerSectors = new List<SECTR_Sector>(4);
    void LateUpdate()
    {
        var cam = GetComponent<Camera>();
        if (cam == null || !cam.enabled || RendererToSectrSpawner.Count == 0) return;
        SECTR_Sector.GetContaining(ref cameraSectors, transform.position);
        var planes = GeometryUtility.CalculateFrustumPlanes(cam.projectionMatrix * cam.worldToCameraMatrix);
        foreach (var pair in new List<KeyValuePair<Renderer, MonoBehaviour>>(RendererToSectrSpawner))
        {
            if (pair.Key == null || pair.Value == null || !pair.Key.gameObject.activeInHierarchy || !GeometryUtility.TestPlanesAABB(planes, pair.Key.bounds)) continue;
            SECTR_Sector.GetContaining(ref markerSectors, pair.Key.bounds.center);
            if (markerSectors.Exists(cameraSectors.Contains)) pair.Value.SendMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
        }
    }
    public bool WasCulledLastFrame(SECTR_Member member) { return culledLastFrame.Contains(member); }
    public void AddCulledLastFrame(SECTR_Member member) { culledLastFrame.Add(member); }

    // Shows or hides the renderers under a member, as culling does.
    public static void SetChildrenEnabled(SECTR_Member member, bool enabled)
    {
        if (member == null) return;
        foreach (var r in member.GetComponentsInChildren<Renderer>(true)) r.enabled = enabled;
    }
}
