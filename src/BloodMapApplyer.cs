/*
 * Paints splats onto mesh blood maps where particles hit, and holds the per-mesh data that
 * painting reads. BloodMapApplyer receives Unity's particle collision callback and gathers the
 * collision events for the hit object. For each collider carrying a BloodMapUVHelper, it randomly
 * decides whether to pass a transform matrix and a random splat to BloodMapUtil.Draw_Image.
 * BloodMapUVHelper keeps a mesh's UVs, triangle indices, per-triangle normals and UV islands, and
 * answers which blood map or island owns a triangle. UVIsland groups triangle indices under one
 * renderer and blood map, and TriLink packs three per-edge triangle links into three 16-bit
 * fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BloodMapApplyer : MonoBehaviour
{
    /// <summary>
    /// When set, Update forces looping and plays the system only while the left mouse button is
    /// held, stopping it otherwise.
    /// </summary>
    public bool DebugWithMouse;

    /// <summary>
    /// Reused buffer that GetCollisionEvents fills on every collision callback, so no new list is
    /// allocated per hit.
    /// </summary>
    private List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();

    private ParticleSystem particleSystem;

    public bool skipCeilingCheck;

    /// <summary>
    /// Probability per collision event of drawing a splat; a Random.value above it skips the event,
    /// so 1 draws every event.
    /// </summary>
    public float chanceToDraw = 0.5f;
    public float rayDesnity = 1.0f;
    public BloodMapUtil.SplatSize SplatSize = BloodMapUtil.SplatSize.All;
    public BloodMapPixel MapType = BloodMapPixel.Blood;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
        var col = particleSystem.collision;
        // The mask from Strafe_Utils.AllLayersExcept decides which colliders the particles hit,
        // and so which objects ever reach OnParticleCollision.
        col.collidesWith = (LayerMask)Strafe_Utils.AllLayersExcept(LayerNumber.DebrisBouncer, 17);//no sketchy and no specials
    }

    void Update()
    {
        if (DebugWithMouse)
        {
            // Setting loop every frame keeps the system emitting for as long as the button stays
            // down.
            GetComponent<ParticleSystem>().loop = true;
            if (Input.GetMouseButton(0))
            {
                GetComponent<ParticleSystem>().Play();
            }
            else
            {
                GetComponent<ParticleSystem>().Stop();
            }
        }
    }

    /// <summary>
    /// Unity calls this once per collided GameObject; each event for that object is filtered down
    /// to colliders carrying a BloodMapUVHelper before a splat is drawn.
    /// </summary>
    void OnParticleCollision(GameObject go)
    {
        // Re-fetches the system when the cached reference is unset; with no ParticleSystem on this
        // object, a warning is logged and nothing is drawn.
        if (particleSystem == null)
        {
            particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem == null)
            {
                Debug.LogWarning("OnParticleCollision with a null particleSystem; please investigate");
                return;
            }
        }

        int safeLength = particleSystem.GetSafeCollisionEventSize();

        // Fills events with the collisions against go and returns how many entries are valid; only
        // that count is read below.
        int numCollisionEvents = particleSystem.GetCollisionEvents(go, events);

        for (int i = 0; i < numCollisionEvents; i++)
        {
            ParticleCollisionEvent ev = events[i];

            // An event without a collider component can't be traced to a mesh, so it is skipped.
            if (ev.colliderComponent == null) continue;

            // Check and invoke particle event response if required
            if (ev.colliderComponent.gameObject.layer == LayerNumber.Static) //18 projectile 29 bouncy particle :D
            {
                // Only colliders on the Static layer are asked for a RecieveParticleCollisions
                // response. It runs once per event, before the blood-map checks, so it runs even
                // when no splat is drawn.
                RecieveParticleCollisions rpc = ev.colliderComponent.GetComponent<RecieveParticleCollisions>();
                if (rpc != null)
                    rpc.ParticleHit();
            }

            BloodMapUVHelper hlpr = ev.colliderComponent.GetComponent<BloodMapUVHelper>();

            // Objects without the helper have no UV data to paint on, so only the response above
            // applies to them.
            if (hlpr == null) continue;

            // Random.value lies in [0,1]: with chanceToDraw 0.5, a roll of 0.7 skips the event and
            // a roll of 0.3 draws it.
            if (UnityEngine.Random.value > this.chanceToDraw) continue;

            // The matrix is derived from the event alone. Draw_Image then receives it by ref, with
            // a random splat of the configured size, the hit object's helper, MapType and
            // skipCeilingCheck.
            Matrix4x4 matrix = BloodMapUtil.CreateTransformMatrixFromParticleCollision(ev);
            // Pick which size you want to draw.

            byte[,] splat = BloodMapUtil.GetRandomSplat(this.SplatSize);

            BloodMapUtil.Draw_Image(ref matrix, splat, hlpr, this.MapType, skipCeilingCheck);
        }
    }
}

/// <summary>
/// DisallowMultipleComponent keeps one helper per GameObject, so GetComponent in the applier finds
/// a single set of UV data for the mesh.
/// </summary>
[DisallowMultipleComponent]
public class BloodMapUVHelper : MonoBehaviour
{
    /* This component is for helping determine which part of a bloodmap should be drawn on
     * in the case of an animation over a set of triangles. In a "UV Island" (see: http://en.wikipedia.org/wiki/UV_mapping#Finding_UV_Islands)
     * Since most terrain we work with will have a few UV seams, the best way to
     * cover all of the bases was to allow these islands to be isolated and
     * separately drawn to.
     * 
     * A secondary use of this component is storing triangle link info for our
     * bullet hole decals. See: TriLink class below. */

    [SerializeField]
    public UVIsland[] Islands;

    /// <summary>
    /// UV coordinates indexed by vertex, as taken from Mesh.uv in the mesh constructor.
    /// </summary>
    [SerializeField]
    public Vector2[] UVs;

    /// <summary>
    /// One unit normal per triangle: entry i belongs to the triangle whose vertex indices are
    /// Triangles[3i], Triangles[3i+1] and Triangles[3i+2].
    /// </summary>
    [SerializeField]
    public Vector3[] NormalsPerTriangle;

    /// <summary>
    /// Vertex indices in groups of three, as in Mesh.triangles, so triangle i spans entries 3i to
    /// 3i+2.
    /// </summary>
    [SerializeField]
    public int[] Triangles;

    /// <summary>
    /// Not serialized; when assigned, it overrides the per-island maps, and GetBloodMapForTriangle
    /// returns it for every triangle.
    /// </summary>
    [NonSerialized]
    public BloodMapTexture BloodMap;

    [SerializeField]
    public TriLink[] TriLinks;

    [SerializeField]
    public BloodMapUtil.BloodMapFlags[] FlagsPerTri;

    [SerializeField]
    public int LocalBloodMapIndex = -1; // Only used when presets fail.

    /// <summary>
    /// Cached vertex positions, filled by the mesh constructor or lazily from the MeshFilter by
    /// Vertices and InitializeVertices.
    /// </summary>
    private Vector3[] _vertices;

    public BloodMapUVHelper()
    {
    }

    // Reads a mesh that is not on a helper component: its UVs, triangles, vertices and the
    // normal of each triangle.
    public BloodMapUVHelper(Mesh mesh)
    {
        UVs = mesh.uv;
        Triangles = mesh.triangles;
        _vertices = mesh.vertices;
        // Integer division drops any indices beyond the last full triangle. Each normal follows
        // the winding a, b, c, so a=(0,0,0), b=(1,0,0), c=(0,1,0) gives (0,0,1).
        NormalsPerTriangle = new Vector3[Triangles.Length / 3];
        for (int i = 0; i < NormalsPerTriangle.Length; i++)
        {
            Vector3 a = _vertices[Triangles[i * 3]], b = _vertices[Triangles[i * 3 + 1]], c = _vertices[Triangles[i * 3 + 2]];
            NormalsPerTriangle[i] = Vector3.Cross(b - a, c - a).normalized;
        }
    }

    /// <summary>
    /// Lazily loads positions from the MeshFilter's shared mesh on first read; while no filter or
    /// mesh exists, it returns null and tries again on the next read.
    /// </summary>
    public Vector3[] Vertices
    {
        get
        {
            if (_vertices == null)
            {
                // Initialize our vertices because they couldn't be derived from our preset.

                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null)
                {
                    Mesh mesh = mf.sharedMesh;
                    if (mesh != null)
                    {
                        _vertices = mesh.vertices;
                    }
                }
            }

            return _vertices;
        }
    }

    /// <summary>
    /// An assigned BloodMap wins. Otherwise islands are scanned in order and the first one listing
    /// tri supplies the map, so a triangle listed in two islands resolves to the earlier one.
    /// Returns null when no island lists it, and expects Islands to be set whenever BloodMap is
    /// null.
    /// </summary>
    public BloodMapTexture GetBloodMapForTriangle(int tri)
    {
        if (BloodMap != null)
            return BloodMap;

        for (int i = 0; i < Islands.Length; i++)
        {
            int[] island = Islands[i].Triangles;
            for (int j = 0; j < island.Length; j++)
            {
                if (tri == island[j])
                    return Islands[i].BloodMap;
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as GetBloodMapForTriangle, but it ignores the BloodMap override and returns the
    /// island itself, or null when none lists tri.
    /// </summary>
    public UVIsland GetUVIslandForTriangle(int tri)
    {
        for (int i = 0; i < Islands.Length; i++)
        {
            UVIsland uvison = Islands[i];
            for (int j = 0; j < uvison.Triangles.Length; j++)
            {
                if (uvison.Triangles[j] == tri)
                    return uvison;
            }
        }
        return null;
    }

    /// <summary>
    /// Eager counterpart of the Vertices getter with the same lookup; it does nothing once
    /// _vertices is set, including by the mesh constructor.
    /// </summary>
    public void InitializeVertices()
    {
        if (_vertices != null)  // Do nothing if we've already been initialized.
            return;

        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf != null)
        {
            Mesh mesh = mf.sharedMesh;
            if (mesh != null)
            {
                _vertices = mesh.vertices;
            }
        }
    }
}

/// <summary>
/// One UV island: triangle indices that share one renderer, one blood map and one submesh index. It
/// is Serializable so arrays of it are saved on the helper.
/// </summary>
[System.Serializable]
public class UVIsland
{
    [SerializeField]
    public BloodMapUVHelper Parent;

    [SerializeField]
    public MeshRenderer Renderer;

    [SerializeField]
    public BloodMapTexture BloodMap;

    [SerializeField]
    public int[] Triangles;

    [SerializeField]
    public int[] SplitMeshTriangles;

    /// <summary>
    /// Kept in a private serialized field so Unity saves it, while the public property gives plain
    /// read and write access.
    /// </summary>
    [SerializeField]
    private Bounds _UVBounds;
    public Bounds UVBounds
    {
        get { return _UVBounds; }
        set { _UVBounds = value; }
    }

    [SerializeField]
    public int SubMeshIndex;

    [SerializeField]
    public int LocalBloodMapIndex = -1; // Only used when presets fail.

    /* --- */

    public bool ContainsTriangle(int tri)
    {
        // Linear scan of Triangles that returns true on the first match.
        for (int i = 0; i < Triangles.Length; i++)
        {
            if (Triangles[i] == tri)
                return true;
        }

        return false;
    }
}

/// <summary>
/// Each ushort packs one link. The low 14 bits hold a triangle index, with 0x3FFF meaning none, and
/// the top 2 bits hold an edge number 0 to 2, with 3 meaning none. 0xFFFF is a fully null link.
/// </summary>
[System.Serializable]
public class TriLink
{
    [SerializeField]
    private ushort e0;

    [SerializeField]
    private ushort e1;

    [SerializeField]
    private ushort e2;

    static readonly int MAX_TRIANGLES = (1 << 14) - 1; // 2^14 - 1, i.e. 0x3FFF


    /// <summary>
    /// Starts all three fields at 0xFFFF, so every Edge and OtherEdgeLink getter returns -1.
    /// </summary>
    public TriLink(int tri)
    {
        e0 = ushort.MaxValue;	// -1
        e1 = ushort.MaxValue;
        e2 = ushort.MaxValue;
    }

    /// <summary>
    /// Reads the low 14 bits of e0, and 0x3FFF decodes to -1. After Edge0 = 5 on a fresh link, e0
    /// is 0xC005 and this returns 5.
    /// </summary>
    public int Edge0
    {
        get
        {
            int edge_triNdx = (e0 & MAX_TRIANGLES); 	// e0 & 0b00111111111111 //  Should be: 2^14 - 1 == MAX_TRIANGLES.
            //															// gives: value found in the lower 14 bits
            if (edge_triNdx == MAX_TRIANGLES /*0x3FFF*/)
            {
                return -1;   // Null. This edge triangle has not been initialized.
            }

            return edge_triNdx;
        }

        set
        {
            // Accepts -1 to 16382; 16383 is reserved for null, and anything larger would not fit
            // in 14 bits.
            if (value >= MAX_TRIANGLES || value < -1)
            {
                // We can only store 14 bits of data in our properties
                // and one of the values encoded is kept for null.
                throw new System.InvalidOperationException();
            }

            // Setting -1 resets the whole field to 0xFFFF, so the stored edge number is cleared
            // too. Any other value keeps the top two bits and replaces the low 14.
            if (value == -1)
                e0 = ushort.MaxValue;
            else
                e0 = (ushort)((e0 & 0xC000) | value);
        }
    }

    /// <summary>
    /// Same encoding and range rules as Edge0, applied to e1.
    /// </summary>
    public int Edge1
    {
        get
        {
            int edge_triNdx = (e1 & MAX_TRIANGLES);
            if (edge_triNdx == MAX_TRIANGLES /*0x3FFF*/)
            {
                return -1;  // Null.
            }

            return edge_triNdx;
        }

        set
        {
            if (value >= MAX_TRIANGLES || value < -1)
            {
                throw new System.InvalidOperationException();
            }

            if (value == -1)
                e1 = ushort.MaxValue;
            else
                e1 = (ushort)((e1 & 0xC000) | value);
        }
    }

    /// <summary>
    /// Same encoding and range rules as Edge0, applied to e2.
    /// </summary>
    public int Edge2
    {
        get
        {
            int edge_triNdx = (e2 & MAX_TRIANGLES);
            if (edge_triNdx == MAX_TRIANGLES /*0x3FFF*/)
            {
                return -1;  // Null.
            }

            return edge_triNdx;
        }

        set
        {
            if (value >= MAX_TRIANGLES || value < -1)
            {
                throw new System.InvalidOperationException();
            }

            if (value == -1)
                e2 = ushort.MaxValue;
            else
                e2 = (ushort)((e2 & 0xC000) | value);
        }
    }

    /// <summary>
    /// Top two bits of e0: 0, 1 or 2 as stored, with 3 read as -1. With e0 = 0x8005, e0 &gt;&gt; 14
    /// is 2.
    /// </summary>
    public int OtherEdgeLink0
    {
        get
        {
            int otherEdgeLink = (e0 >> 14);   // link[0|1|2]
            if (otherEdgeLink == 3)//i.e. -1 i.e.NONE
            {
                return -1;
            }

            return otherEdgeLink;
        }

        set
        {
            // An edge number can only be set once Edge0 holds a triangle; otherwise this throws.
            // The triangle bits are kept and the top two replaced, so Edge0 = 5 then
            // OtherEdgeLink0 = 2 gives (2 << 14) | 5 = 0x8005.
            int edge_triNdx = (e0 & MAX_TRIANGLES);
            if (edge_triNdx == MAX_TRIANGLES /*0x3FFF*/)
            {
                throw new System.InvalidOperationException();
            }

            if (value > 2 || value < -1)
            {
                throw new System.InvalidOperationException();
            }

            int otherEdgeLink = ((value == -1) ? (3) : (value)) << 14;  // Slotting value into the 15-16 bits

            e0 = (ushort)(otherEdgeLink | edge_triNdx);
        }
    }

    /// <summary>
    /// Same as OtherEdgeLink0, applied to e1 and requiring Edge1 to be set.
    /// </summary>
    public int OtherEdgeLink1
    {
        get
        {
            int otherEdgeLink = (e1 >> 14);
            if (otherEdgeLink == 3)//i.e. -1 i.e.NONE
            {
                return -1;
            }

            return otherEdgeLink;
        }

        set
        {
            int edge_triNdx = (e1 & MAX_TRIANGLES);
            if (edge_triNdx == MAX_TRIANGLES /*0x3FFF*/)
            {
                throw new System.InvalidOperationException();
            }

            if (value > 2 || value < -1)
            {
                throw new System.InvalidOperationException();
            }

            int otherEdgeLink = ((value == -1) ? (3) : (value)) << 14;

            e1 = (ushort)(otherEdgeLink | edge_triNdx);
        }
    }

    /// <summary>
    /// Same as OtherEdgeLink0, applied to e2 and requiring Edge2 to be set.
    /// </summary>
    public int OtherEdgeLink2
    {
        get
        {
            int otherEdgeLink = (e2 >> 14);
            if (otherEdgeLink == 3)//i.e. -1 i.e.NONE
            {
                return -1;
            }

            return otherEdgeLink;
        }

        set
        {
            int edge_triNdx = (e2 & MAX_TRIANGLES);
            if (edge_triNdx == MAX_TRIANGLES /*0x3FFF*/)
            {
                throw new System.InvalidOperationException();
            }

            if (value > 2 || value < -1)
            {
                throw new System.InvalidOperationException();
            }

            int otherEdgeLink = ((value == -1) ? (3) : (value)) << 14;

            e2 = (ushort)(otherEdgeLink | edge_triNdx);
        }
    }

    /// <summary>
    /// True when at least one of the three edges has no triangle.
    /// </summary>
    public bool AnyNullLinks
    {
        get
        {
            return (Edge0 == -1 || Edge1 == -1 || Edge2 == -1);
        }
    }
    public bool AllNullLinks
    {
        get
        {
            return (Edge0 == -1 && Edge1 == -1 && Edge2 == -1);
        }
    }

    /// <summary>
    /// Resets all three fields to 0xFFFF, clearing triangle indices and edge numbers together.
    /// </summary>
    public void NullLinks()
    {
        e0 = ushort.MaxValue;
        e1 = ushort.MaxValue;
        e2 = ushort.MaxValue;
    }

    /// <summary>
    /// Index-based setter for Edge0 to Edge2; indices outside 0 to 2 throw before the switch, and
    /// the property's own range check still applies.
    /// </summary>
    public void AssignToEdge(int edgeNdx, int value)
    {
        if (edgeNdx < 0 || edgeNdx > 2) throw new System.InvalidOperationException();

        switch (edgeNdx)
        {
            case 0: Edge0 = value; break;
            case 1: Edge1 = value; break;
            case 2: Edge2 = value; break;
        }
    }
    /// <summary>
    /// Index-based setter for the edge numbers; the chosen edge must already hold a triangle or the
    /// property throws.
    /// </summary>
    public void AssignToOtherEdgeLink(int edgeNdx, int value)
    {
        if (edgeNdx < 0 || edgeNdx > 2) throw new System.InvalidOperationException();


        switch (edgeNdx)
        {
            case 0: OtherEdgeLink0 = value; break;
            case 1: OtherEdgeLink1 = value; break;
            case 2: OtherEdgeLink2 = value; break;
        }
    }

    /// <summary>
    /// Index-based read of Edge0 to Edge2; indices outside 0 to 2 throw.
    /// </summary>
    public int GetEdge(int edgeNdx)
    {
        if (edgeNdx < 0 || edgeNdx > 2) throw new System.InvalidOperationException();

        switch (edgeNdx)
        {
            case 0: return Edge0;
            case 1: return Edge1;
            case 2: return Edge2;
        }

        return -1;
    }

    public int GetOtherEdgeLink(int edgeNdx)
    {
        if (edgeNdx < 0 || edgeNdx > 2) throw new System.InvalidOperationException();

        switch (edgeNdx)
        {
            case 0: return this.OtherEdgeLink0;
            case 1: return this.OtherEdgeLink1;
            case 2: return this.OtherEdgeLink2;
        }

        return -1;
    }
}
