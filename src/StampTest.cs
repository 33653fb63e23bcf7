/*
 * Paints a splat onto a mesh's blood maps where a ray along this object's forward axis hits,
 * either by passing a matrix to an image-draw routine or by building a patch and painting it per
 * texel. The patch path spreads from the hit triangle across linked neighbours that the patch
 * straddles, projects the patch into each reached triangle's UVs, clips the pieces against their
 * triangles' UV edges, and sets texels where the pooled splat bitmask is set. Four pooled lists,
 * made in Start and cleared per call, carry pieces between stages. A second builder clips only in
 * UV space and draws debug lines.
 */
using System.Collections.Generic;
using UnityEngine;

public class StampTest : MonoBehaviour {

    /// <summary>
    /// A polygon of the splat patch as it moves through spreading, projection and clipping. A TRI
    /// uses slots 0 to 2 and a QUAD slots 0 to 3, and slot 3 also serves as a swap temporary for
    /// triangles. uvSpace positions lie in the mesh UV layout, texCoord values place each corner on
    /// the unit square of the splat stamp, and worldVec positions are in the mesh's own vertex
    /// space because they are built from sharedMesh vertices without the transform. Being a struct,
    /// list entries are copies.
    /// </summary>
    struct PatchPoly
    {
        public PatchPolyType type;
        public Vector2 uvSpaceVec0;
        public Vector2 uvSpaceVec1;
        public Vector2 uvSpaceVec2;
        public Vector2 uvSpaceVec3;

        public Vector3 worldVec0;
        public Vector3 worldVec1;
        public Vector3 worldVec2;
        public Vector3 worldVec3;

        public Vector2 texCoord0;
        public Vector2 texCoord1;
        public Vector2 texCoord2;
        public Vector2 texCoord3;

        /// <summary>
        /// Set only on final clipped triangles: the absolute Orient2D value, twice the triangle's
        /// UV area, which the rasterizer divides by to turn edge functions into weights.
        /// </summary>
        public float uvSpaceArea;

        /// <summary>
        /// Index of the mesh triangle this piece belongs to and is clipped against; it selects the
        /// UVs, links, normal and blood map used for the piece.
        /// </summary>
        public int triToClipAgainst;
        /// <summary>
        /// Edge (0, 1 or 2) whose clip produced this piece, or -1 for pieces not made by a clip;
        /// the UV diagram in CreatePatchMesh marks this edge.
        /// </summary>
        public int edgeClippedAgainst;

        /// <summary>
        /// A set flag means that edge of triToClipAgainst is already dealt with, because the piece
        /// was clipped against it or entered through it, so edge loops skip it. Edge k runs from
        /// corner k to corner k+1, wrapping to 0. Three set flags end clipping, so any piece is
        /// re-clipped at most three times.
        /// </summary>
        public bool clippedFromEdge0;
        public bool clippedFromEdge1;
        public bool clippedFromEdge2;

    };

    enum PatchPolyType
    {
        TRI,
        QUAD
    };

    /// <summary>
    /// When set, button-2 clicks neither raycast nor overwrite the stored hit, and each button-2
    /// press replays DrawStamp with HitPoint, HitVector and BloodMapBlock; button 3 still raycasts
    /// but leaves the stored hit alone.
    /// </summary>
    public bool Lock;
    /// <summary>
    /// Last hit recorded while unlocked; HitVector is the transform's forward direction at that
    /// moment, not a surface normal.
    /// </summary>
    public Vector3 HitPoint;
    public Vector3 HitVector;
    public BloodMapUVHelper  BloodMapBlock;
    /// <summary>
    /// Stack of pieces still to process: during spreading it holds quads awaiting edge tests,
    /// during clipping it holds triangles awaiting edge clips, and it is empty between the two
    /// stages.
    /// </summary>
    private List<PatchPoly> triClippingList;
    /// <summary>
    /// Finished triangles, ready for painting or drawing.
    /// </summary>
    private List<PatchPoly> clippedTris;
    /// <summary>
    /// Triangle indices reached by the patch; the linear searches before each Add keep every index
    /// in it at most once. In the projected builder entry 0 is the hit triangle.
    /// </summary>
    private List<int> bloodMapTris;
    /// <summary>
    /// Every piece popped during clipping, in pop order, kept for debug drawing.
    /// </summary>
    private List<PatchPoly> clippingSteps;
    [Tilde.ConsoleVariable(null)]
    public static bool bm_showClippingSteps = false;
    /// <summary>
    /// Tolerance on barycentric weights in the rasterizer: a sample is painted when all three
    /// weights are at least -bm_wEpsilon, so with 0.2 texels a little outside a clipped triangle
    /// still receive stamp coverage.
    /// </summary>
    [Tilde.ConsoleVariable(null)]
    public static float bm_wEpsilon = 0.2f;

    // Use this for initialization
    void Start () {
        // Pools are set up before any stamp is taken from _SplatStampPool. The capacities only
        // presize storage; the lists grow if a patch needs more pieces.
        BloodMapUtil.InitializeSplatStampPools();
        triClippingList = new List<PatchPoly>(64);
        clippedTris = new List<PatchPoly>(64);
        bloodMapTris = new List<int>(16);
        clippingSteps = new List<PatchPoly>(128);
	}
	
	// Update is called once per frame
	void Update () {
        // Bails out every frame until the blood map manager exists, so none of the painting below
        // runs without it.
        if (LevelBloodMapGenerator.Instance == null)
        {
            Debug.LogWarning("BloodMap Manager not instantiated!");
            return;
        }

        // Raycasts every frame button 3 is held, or on the frame button 2 goes down while
        // unlocked. Reaching the else branch with button 2 down therefore implies Lock is set.
        if (Input.GetMouseButton(3) || (Input.GetMouseButtonDown(2) && !Lock))
        {
            {
                // The ray starts at this object and runs along its forward axis out to 9999 units,
                // so aiming is done by moving the object, not the cursor.
                Ray ray = new Ray(this.transform.position, this.transform.forward);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit, 9999, BloodMapUtil._BloodCollisionMask))
                {
                    // Check if hit object has a BloodMapUVHelper
                    BloodMapUVHelper bloodMapBlock = hit.collider.GetComponent<BloodMapUVHelper>();
                    // A collider without a UV helper has no blood map layout, so the click is
                    // ignored.
                    if (bloodMapBlock == null)
                    {
                        return;
                    }
                    // Get blood map image for this part of the mesh
                    BloodMapTexture map = bloodMapBlock.GetBloodMapForTriangle(hit.triangleIndex);
                    // A missing map only logs a warning; execution continues and this map is not
                    // used further in Update.
                    if (map == null)
                    {
                        Debug.LogWarning("Couldn't get BloodMap!");
                    }

                    // The hit is stored only while unlocked, so once Lock is set the stored hit
                    // stays fixed for later replays.
                    if (!Lock)
                    {
                        HitPoint = hit.point;
                        HitVector = this.transform.forward;
                        BloodMapBlock = bloodMapBlock;
                    }
                    
                    // Button 3 repaints through the matrix path every frame it is held; otherwise
                    // this was a button-2 click and the patch path runs once.
                    if (Input.GetMouseButton(3))
                    {
                        DrawStamp(hit.point, this.transform.forward, bloodMapBlock);
                    }
                    else
                    {
                        CreateProjectedPatchMesh(hit.point, this.transform.forward, bloodMapBlock, hit);
                    }

                }
            }
        }
        // Use middle mouse button to draw stamp after using middle + left click
        else if (Input.GetMouseButtonDown(2))
        {
            // Replays the hit last stored while unlocked.
            DrawStamp(HitPoint, HitVector, BloodMapBlock);
        }
	}

    /// <summary>
    /// Builds a matrix whose third row holds the unit direction and whose fourth row holds the
    /// point hitNormal behind the hit, each with 1 in the w column, and passes it by reference to
    /// Draw_Image with the first pooled stamp. Rows one and two stay zero because new Matrix4x4()
    /// starts all zero. Example: hitPoint (2,0,0) and hitNormal (0,0,1) give fakePos (2,0,-1) and
    /// direction (0,0,1).
    /// </summary>
    private void DrawStamp(Vector3 hitPoint, Vector3 hitNormal, BloodMapUVHelper bloodMapBlock)
    {
        // create matrix to scale up image
        Matrix4x4 scaleMat = new Matrix4x4();
        Vector3 fakePos = hitPoint - hitNormal;
        Vector3 direction = (hitPoint - fakePos).normalized;
        // Row 3 of an orthgraphic anti-aliased matrix is the "look" vector of the cameara
        scaleMat.SetRow(2, new Vector4(direction.x, direction.y, direction.z, 1));
        // Row 4 of an anti-aliased matrix is the "position" vector of the camera
        scaleMat.SetRow(3, new Vector4(fakePos.x, fakePos.y, fakePos.z, 1));

        BloodMapUtil.Draw_Image(ref scaleMat, BloodMapUtil._SplatStampPool[0], bloodMapBlock, BloodMapPixel.Blood, false);
    }

    /// <summary>
    /// Builds the splat patch around the hit and paints it in four stages sharing the pooled lists:
    /// spreading from the hit triangle across linked neighbours, projecting the patch into every
    /// reached triangle's UV layout, clipping the pieces against their triangles' UV edges, and
    /// painting texels where the splat bitmask is set. The BloodMapUVHelper's Triangles, UVs,
    /// NormalsPerTriangle and TriLinks must be indexed consistently with the MeshFilter's shared
    /// mesh.
    /// </summary>
    private void CreateProjectedPatchMesh(Vector3 hitPoint, Vector3 hitNormal, BloodMapUVHelper bloodMapBlock, RaycastHit hit)
    {
        // The splat stamp is sampled as a bitmask while rasterizing the patch
        byte[,] bitmask = BloodMapUtil._SplatStampPool[0];
        int bounds = bitmask.GetLength(1);

        // The patch size follows the stamp size in the bitmask's second dimension. Example: bounds
        // 48 gives resolution 2 and texelWidth 2 * 0.01171875 = 0.0234375, so a larger bitmask
        // makes a proportionally larger patch.
        float resolution = bounds / 24.0f;
        float texelSize = 0.01171875f;
        // Width and height of the patch in UV space
        float texelWidth = resolution * texelSize;

        // These positions are mesh-space, so every worldVec built below stays in the mesh's own
        // vertex space rather than world space.
        Vector3[] verts = bloodMapBlock.GetComponent<MeshFilter>().sharedMesh.vertices;
        // Triangle t uses index entries 3t, 3t+1 and 3t+2, and UVs share vertex indices with
        // positions.
        Vector3 hitTriVec0 = verts[bloodMapBlock.Triangles[hit.triangleIndex * 3]];
        Vector3 hitTriVec1 = verts[bloodMapBlock.Triangles[hit.triangleIndex * 3 + 1]];
        Vector3 hitTriVec2 = verts[bloodMapBlock.Triangles[hit.triangleIndex * 3 + 2]];
        Vector2 hitTriUV0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[hit.triangleIndex * 3]];
        Vector2 hitTriUV1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[hit.triangleIndex * 3 + 1]];
        Vector2 hitTriUV2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[hit.triangleIndex * 3 + 2]];

        // All four pooled lists are cleared so nothing carries over from a previous call.
        bloodMapTris.Clear();
        triClippingList.Clear();
        clippedTris.Clear();
        clippingSteps.Clear();

        // Square patch around the hit point, defined in the UV space of the hit triangle
        // and carried over to the mesh's space through barycentric coordinates
        PatchPoly patchQuad = new PatchPoly();
        patchQuad.type = PatchPolyType.QUAD;
        // Corners go clockwise in UV from the top-left: 0 at (-w/2, +w/2) from the hit UV, 1 to
        // its right, 2 below 1, 3 left of 2. Stamp coordinates run (0,0), (1,0), (1,1), (0,1), so
        // stamp y grows as UV y falls. Example: hit UV (0.5,0.5) and w 0.02 put corner 0 at
        // (0.49,0.51) and corner 2 at (0.51,0.49).
        patchQuad.uvSpaceVec0 = hit.textureCoord2 + Vector2.left * texelWidth * 0.5f + Vector2.up * texelWidth * 0.5f;
        patchQuad.texCoord0 = Vector2.zero;
        // Weights from the hit triangle's UVs map each corner into mesh space; corners outside the
        // hit triangle get a negative weight and are extrapolated, and since the weights sum to 1
        // all four corners lie on the hit triangle's plane.
        Vector3 bary = GetBarycentricFromUV(hitTriUV0, hitTriUV1, hitTriUV2, patchQuad.uvSpaceVec0);
        patchQuad.worldVec0 = new Vector3(bary.x * hitTriVec0.x + bary.y * hitTriVec1.x + bary.z * hitTriVec2.x,
            bary.x * hitTriVec0.y + bary.y * hitTriVec1.y + bary.z * hitTriVec2.y,
            bary.x * hitTriVec0.z + bary.y * hitTriVec1.z + bary.z * hitTriVec2.z);

        patchQuad.uvSpaceVec1 = patchQuad.uvSpaceVec0 + Vector2.right * texelWidth;
        patchQuad.texCoord1 = new Vector2(1, 0);
        bary = GetBarycentricFromUV(hitTriUV0, hitTriUV1, hitTriUV2, patchQuad.uvSpaceVec1);
        patchQuad.worldVec1 = new Vector3(bary.x * hitTriVec0.x + bary.y * hitTriVec1.x + bary.z * hitTriVec2.x,
            bary.x * hitTriVec0.y + bary.y * hitTriVec1.y + bary.z * hitTriVec2.y,
            bary.x * hitTriVec0.z + bary.y * hitTriVec1.z + bary.z * hitTriVec2.z);

        patchQuad.uvSpaceVec2 = patchQuad.uvSpaceVec1 + Vector2.down * texelWidth;
        patchQuad.texCoord2 = new Vector2(1, 1);
        bary = GetBarycentricFromUV(hitTriUV0, hitTriUV1, hitTriUV2, patchQuad.uvSpaceVec2);
        patchQuad.worldVec2 = new Vector3(bary.x * hitTriVec0.x + bary.y * hitTriVec1.x + bary.z * hitTriVec2.x,
            bary.x * hitTriVec0.y + bary.y * hitTriVec1.y + bary.z * hitTriVec2.y,
            bary.x * hitTriVec0.z + bary.y * hitTriVec1.z + bary.z * hitTriVec2.z);

        patchQuad.uvSpaceVec3 = patchQuad.uvSpaceVec2 + Vector2.left * texelWidth;
        patchQuad.texCoord3 = new Vector2(0, 1);
        bary = GetBarycentricFromUV(hitTriUV0, hitTriUV1, hitTriUV2, patchQuad.uvSpaceVec3);
        patchQuad.worldVec3 = new Vector3(bary.x * hitTriVec0.x + bary.y * hitTriVec1.x + bary.z * hitTriVec2.x,
            bary.x * hitTriVec0.y + bary.y * hitTriVec1.y + bary.z * hitTriVec2.y,
            bary.x * hitTriVec0.z + bary.y * hitTriVec1.z + bary.z * hitTriVec2.z);

        // The quad starts on the hit triangle with no entry edge, and the hit triangle is marked
        // reached so spreading never re-enters it.
        patchQuad.triToClipAgainst = hit.triangleIndex;
        patchQuad.edgeClippedAgainst = -1;

        triClippingList.Add(patchQuad);
        bloodMapTris.Add(hit.triangleIndex);

        // Walk across linked triangles and collect every triangle the patch reaches
        while (triClippingList.Count > 0)
        {
            // Pop patch to test against the next triangle
            PatchPoly patch = triClippingList[triClippingList.Count - 1];
            triClippingList.RemoveAt(triClippingList.Count - 1);

            // Every queued quad carries the same four corners; only the triangle it is tested
            // against changes, so reachability is always judged from the corners on the hit
            // triangle's plane.
            Vector3 triVec0 = verts[bloodMapBlock.Triangles[patch.triToClipAgainst * 3]];
            Vector3 triVec1 = verts[bloodMapBlock.Triangles[patch.triToClipAgainst * 3 + 1]];
            Vector3 triVec2 = verts[bloodMapBlock.Triangles[patch.triToClipAgainst * 3 + 2]];
            Vector3 triNormal = bloodMapBlock.NormalsPerTriangle[patch.triToClipAgainst];
            // TriLinks gives, per edge, the neighbouring triangle index or -1 where the edge is
            // open; the result of GetOtherEdgeLink below is used as the neighbour's index for the
            // shared edge.
            TriLink links = bloodMapBlock.TriLinks[patch.triToClipAgainst];

            for (int edgeIndex = 0; edgeIndex <= 2; edgeIndex++)
            {
                int edgeLinkTriangleIndex = links.GetEdge(edgeIndex);
                // An open edge has no neighbour to spread into.
                if (edgeLinkTriangleIndex == -1)
                {
                    continue;
                }

                // Skip triangles that were already visited
                bool isInList = false;
                // Linear search, so each check costs the number of triangles reached so far; since
                // a triangle is reached at most once, the spreading loop is bounded by the
                // triangle count.
                for (int nn = 0; nn < bloodMapTris.Count; nn++)
                {
                    if (bloodMapTris[nn] == edgeLinkTriangleIndex)
                    {
                        isInList = true;
                        break;
                    }
                }
                if (isInList)
                {
                    continue;
                }

                // Don't check an edge we came in from
                if ((edgeIndex == 0 && patch.clippedFromEdge0) ||
                   (edgeIndex == 1 && patch.clippedFromEdge1) ||
                   (edgeIndex == 2 && patch.clippedFromEdge2))
                {
                    continue;
                }

                // Get triangle edge
                Vector3 edgeVec0 = Vector3.zero;
                Vector3 edgeVec1 = Vector3.zero;
                switch (edgeIndex)
                {
                    case 0:
                        edgeVec0 = triVec0;
                        edgeVec1 = triVec1;
                        break;
                    case 1:
                        edgeVec0 = triVec1;
                        edgeVec1 = triVec2;
                        break;
                    case 2:
                        edgeVec0 = triVec2;
                        edgeVec1 = triVec0;
                        break;
                }

                Vector3 triCenter = (triVec0 + triVec1 + triVec2) / 3;
                Vector3 edgeCenter = (edgeVec0 + edgeVec1) * 0.5f;
                Vector3 edgeToCenter = triCenter - edgeCenter;
                // Crossing the edge with the face normal gives a direction perpendicular to the
                // edge within the triangle's plane; after the sign fix, a negative distance along
                // it means beyond the edge.
                Vector3 edgeNormal = Vector3.Cross(edgeVec1 - edgeVec0, triNormal).normalized;
                // The edge normal's sign is picked so that it points toward the triangle's centre.
                edgeNormal *= Mathf.Sign(Vector3.Dot(edgeNormal, edgeToCenter));

                Vector3 linkedNormal = bloodMapBlock.NormalsPerTriangle[edgeLinkTriangleIndex];
                // Offsets are measured from the edge start, a point shared with the linked
                // triangle, so the same offsets serve both distance tests below.
                Vector3 offset0 = patch.worldVec0 - edgeVec0;
                Vector3 offset1 = patch.worldVec1 - edgeVec0;
                Vector3 offset2 = patch.worldVec2 - edgeVec0;
                Vector3 offset3 = patch.worldVec3 - edgeVec0;

                // Patch corners close enough to the plane of the linked triangle
                float dist0 = Vector3.Dot(offset0, linkedNormal);
                float dist1 = Vector3.Dot(offset1, linkedNormal);
                float dist2 = Vector3.Dot(offset2, linkedNormal);
                float dist3 = Vector3.Dot(offset3, linkedNormal);
                // A corner counts as near the neighbour's plane when within 0.5 units of it along
                // the neighbour's normal, a true distance only for a unit normal. A neighbour bent
                // far enough from the hit plane that a corner beyond the edge sits 0.5 or more
                // from it is not entered.
                float planeTolerance = 0.5f;
                bool isNearPlane0 = Mathf.Abs(dist0) < planeTolerance;
                bool isNearPlane1 = Mathf.Abs(dist1) < planeTolerance;
                bool isNearPlane2 = Mathf.Abs(dist2) < planeTolerance;
                bool isNearPlane3 = Mathf.Abs(dist3) < planeTolerance;

                // Patch corners that lie beyond the edge
                dist0 = Vector3.Dot(offset0, edgeNormal);
                dist1 = Vector3.Dot(offset1, edgeNormal);
                dist2 = Vector3.Dot(offset2, edgeNormal);
                dist3 = Vector3.Dot(offset3, edgeNormal);
                // Corners on the edge, or up to 1e-5 beyond it, still count as inside, so a patch
                // that merely touches an edge does not spread across it.
                float edgeTolerance = -1e-05f;
                bool isOutside0 = dist0 < edgeTolerance;
                bool isOutside1 = dist1 < edgeTolerance;
                bool isOutside2 = dist2 < edgeTolerance;
                bool isOutside3 = dist3 < edgeTolerance;

                bool isAnyOutside = isOutside0 || isOutside1 || isOutside2 || isOutside3;
                bool isAllOutside = isOutside0 && isOutside1 && isOutside2 && isOutside3;
                // True when every corner beyond the edge is also near the neighbour's plane;
                // corners inside the edge do not affect it.
                bool isOutsideNearPlane = (!isOutside0 || isNearPlane0) &&
                                          (!isOutside1 || isNearPlane1) &&
                                          (!isOutside2 || isNearPlane2) &&
                                          (!isOutside3 || isNearPlane3);

                // A neighbour is entered only when the patch straddles the edge: some but not all
                // corners beyond it, all of those within reach of the neighbour's plane. Example:
                // corners 1 and 2 beyond the edge and both within 0.5 of the linked plane enter
                // it; all four beyond, or none beyond, do not.
                if (!isAllOutside && isAnyOutside && isOutsideNearPlane)
                {
                    // Marking the neighbour before pushing stops any other edge from queuing it a
                    // second time.
                    bloodMapTris.Add(edgeLinkTriangleIndex);

                    PatchPoly linkedPatch = new PatchPoly();
                    linkedPatch.type = PatchPolyType.QUAD;
                    linkedPatch.uvSpaceVec0 = patch.uvSpaceVec0;
                    linkedPatch.uvSpaceVec1 = patch.uvSpaceVec1;
                    linkedPatch.uvSpaceVec2 = patch.uvSpaceVec2;
                    linkedPatch.uvSpaceVec3 = patch.uvSpaceVec3;
                    linkedPatch.worldVec0 = patch.worldVec0;
                    linkedPatch.worldVec1 = patch.worldVec1;
                    linkedPatch.worldVec2 = patch.worldVec2;
                    linkedPatch.worldVec3 = patch.worldVec3;
                    linkedPatch.triToClipAgainst = edgeLinkTriangleIndex;

                    // The neighbour's shared edge is flagged on the new quad so its own edge loop
                    // does not test back toward the triangle it came from.
                    int edgeChain = links.GetOtherEdgeLink(edgeIndex);
                    switch (edgeChain)
                    {
                        case 0:
                            linkedPatch.clippedFromEdge0 = true;
                            break;
                        case 1:
                            linkedPatch.clippedFromEdge1 = true;
                            break;
                        case 2:
                            linkedPatch.clippedFromEdge2 = true;
                            break;
                    }
                    triClippingList.Add(linkedPatch);
                }
            }
        }

        // Project the patch onto the plane of every other reached triangle and split it in two
        for (int i = 1; i < bloodMapTris.Count; i++)
        {
            // Index 0 is the hit triangle, whose UV layout already holds the patch, so projection
            // starts at 1. Every other reached triangle gets the whole patch re-expressed in its
            // own UVs, and clipping later cuts each copy down to that triangle.
            int bloodTri = bloodMapTris[i];

            // Get pos info
            Vector3 turnedTriVec0 = verts[bloodMapBlock.Triangles[bloodTri * 3]];
            Vector3 turnedTriVec1 = verts[bloodMapBlock.Triangles[bloodTri * 3 + 1]];
            Vector3 turnedTriVec2 = verts[bloodMapBlock.Triangles[bloodTri * 3 + 2]];

            // Get UV info
            Vector2 turnedTriUV0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[bloodTri * 3]];
            Vector2 turnedTriUV1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[bloodTri * 3 + 1]];
            Vector2 turnedTriUV2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[bloodTri * 3 + 2]];

            // p - dot(p - q, n) n removes the component of p along n, the perpendicular drop onto
            // the plane when NormalsPerTriangle holds unit normals. Example: n (0,1,0), q at the
            // origin and p (1,0.3,2) give (1,0,2).
            Vector3 planePoint = turnedTriVec0;
            Vector3 planeNormal = bloodMapBlock.NormalsPerTriangle[bloodTri];

            Vector3 vert0Project = patchQuad.worldVec0 - Vector3.Dot(patchQuad.worldVec0 - planePoint, planeNormal) * planeNormal;
            Vector3 vert1Project = patchQuad.worldVec1 - Vector3.Dot(patchQuad.worldVec1 - planePoint, planeNormal) * planeNormal;
            Vector3 vert2Project = patchQuad.worldVec2 - Vector3.Dot(patchQuad.worldVec2 - planePoint, planeNormal) * planeNormal;
            Vector3 vert3Project = patchQuad.worldVec3 - Vector3.Dot(patchQuad.worldVec3 - planePoint, planeNormal) * planeNormal;

            // Weights of the dropped corner in mesh space, applied to this triangle's UVs, give
            // the corner's UV in its layout; corners outside the triangle get negative weights and
            // land outside its UV triangle, which clipping trims.
            bary = GetBarycentricCoord(turnedTriVec0, turnedTriVec1, turnedTriVec2, vert0Project);
            Vector2 newUV0 = new Vector2(bary.x * turnedTriUV0.x + bary.y * turnedTriUV1.x + bary.z * turnedTriUV2.x,
                bary.x * turnedTriUV0.y + bary.y * turnedTriUV1.y + bary.z * turnedTriUV2.y);

            bary = GetBarycentricCoord(turnedTriVec0, turnedTriVec1, turnedTriVec2, vert1Project);
            Vector2 newUV1 = new Vector2(bary.x * turnedTriUV0.x + bary.y * turnedTriUV1.x + bary.z * turnedTriUV2.x,
                bary.x * turnedTriUV0.y + bary.y * turnedTriUV1.y + bary.z * turnedTriUV2.y);

            bary = GetBarycentricCoord(turnedTriVec0, turnedTriVec1, turnedTriVec2, vert2Project);
            Vector2 newUV2 = new Vector2(bary.x * turnedTriUV0.x + bary.y * turnedTriUV1.x + bary.z * turnedTriUV2.x,
                bary.x * turnedTriUV0.y + bary.y * turnedTriUV1.y + bary.z * turnedTriUV2.y);

            bary = GetBarycentricCoord(turnedTriVec0, turnedTriVec1, turnedTriVec2, vert3Project);
            Vector2 newUV3 = new Vector2(bary.x * turnedTriUV0.x + bary.y * turnedTriUV1.x + bary.z * turnedTriUV2.x,
                bary.x * turnedTriUV0.y + bary.y * turnedTriUV1.y + bary.z * turnedTriUV2.y);

            // The quad is split along its 0-2 diagonal into (0,1,2) and (0,2,3), each keeping its
            // corners' stamp coordinates so the stamp image is continuous across the split. Edge
            // flags start clear, so clipping tests all three edges.
            PatchPoly projectedTriX = new PatchPoly();
            projectedTriX.type = PatchPolyType.TRI;
            projectedTriX.uvSpaceVec0 = newUV0;
            projectedTriX.texCoord0 = patchQuad.texCoord0;
            projectedTriX.uvSpaceVec1 = newUV1;
            projectedTriX.texCoord1 = patchQuad.texCoord1;
            projectedTriX.uvSpaceVec2 = newUV2;
            projectedTriX.texCoord2 = patchQuad.texCoord2;
            projectedTriX.triToClipAgainst = bloodTri;

            PatchPoly projectedTriY = new PatchPoly();
            projectedTriY.type = PatchPolyType.TRI;
            projectedTriY.uvSpaceVec0 = newUV0;
            projectedTriY.texCoord0 = patchQuad.texCoord0;
            projectedTriY.uvSpaceVec1 = newUV2;
            projectedTriY.texCoord1 = patchQuad.texCoord2;
            projectedTriY.uvSpaceVec2 = newUV3;
            projectedTriY.texCoord2 = patchQuad.texCoord3;
            projectedTriY.triToClipAgainst = bloodTri;

            triClippingList.Add(projectedTriX);
            triClippingList.Add(projectedTriY);
        }

        // The hit triangle gets the patch split in two as it is
        PatchPoly hitTriX = new PatchPoly();
        hitTriX.type = PatchPolyType.TRI;
        hitTriX.uvSpaceVec0 = patchQuad.uvSpaceVec0;
        hitTriX.texCoord0 = patchQuad.texCoord0;
        hitTriX.uvSpaceVec1 = patchQuad.uvSpaceVec1;
        hitTriX.texCoord1 = patchQuad.texCoord1;
        hitTriX.uvSpaceVec2 = patchQuad.uvSpaceVec2;
        hitTriX.texCoord2 = patchQuad.texCoord2;
        hitTriX.triToClipAgainst = patchQuad.triToClipAgainst;

        PatchPoly hitTriY = new PatchPoly();
        hitTriY.type = PatchPolyType.TRI;
        hitTriY.uvSpaceVec0 = patchQuad.uvSpaceVec0;
        hitTriY.texCoord0 = patchQuad.texCoord0;
        hitTriY.uvSpaceVec1 = patchQuad.uvSpaceVec2;
        hitTriY.texCoord1 = patchQuad.texCoord2;
        hitTriY.uvSpaceVec2 = patchQuad.uvSpaceVec3;
        hitTriY.texCoord2 = patchQuad.texCoord3;
        hitTriY.triToClipAgainst = patchQuad.triToClipAgainst;

        triClippingList.Add(hitTriX);
        triClippingList.Add(hitTriY);

        // Clip every patch triangle against the edges of the triangle it belongs to
        while (triClippingList.Count > 0)
        {
            // Pop triangle to clip against next triangle
            PatchPoly clipPoly = triClippingList[triClippingList.Count - 1];
            // Pieces come off the end, so pieces pushed during clipping are handled before older
            // ones; the loop ends because every re-push sets one more edge flag.
            triClippingList.RemoveAt(triClippingList.Count - 1);
            // Each popped piece is logged, including pieces that are later clipped again or
            // dropped.
            clippingSteps.Add(clipPoly);

            // Get triangle vertex information
            Vector2 clipUv0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[clipPoly.triToClipAgainst * 3]];
            Vector2 clipUv1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[clipPoly.triToClipAgainst * 3 + 1]];
            Vector2 clipUv2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[clipPoly.triToClipAgainst * 3 + 2]];

            // The centroid lies inside the triangle, so orienting each edge normal toward it gives
            // an inward normal whichever way the UVs wind.
            Vector2 clippedPlaneCenter = (clipUv0 + clipUv1 + clipUv2) / 3;
            float area = 0;
            bool patchPointWasClippedAgainstMap = false;
            bool isOutsideTriangle = false;
            for (int edgeIndex = 0; edgeIndex <= 2; edgeIndex++)
            {
                // Don't check an edge where we've previously clipped
                if ((edgeIndex == 0 && clipPoly.clippedFromEdge0) ||
                   (edgeIndex == 1 && clipPoly.clippedFromEdge1) ||
                   (edgeIndex == 2 && clipPoly.clippedFromEdge2))
                {
                    continue;
                }

                // Get triangle edge
                Vector2 edgeVec0 = new Vector2();
                Vector2 edgeVec1 = new Vector2();
                switch (edgeIndex)
                {
                    case 0:
                        edgeVec0 = clipUv0;
                        edgeVec1 = clipUv1;
                        break;
                    case 1:
                        edgeVec0 = clipUv1;
                        edgeVec1 = clipUv2;
                        break;
                    case 2:
                        edgeVec0 = clipUv2;
                        edgeVec1 = clipUv0;
                        break;
                }

                Vector2 edgeCenter = (edgeVec0 + edgeVec1) * 0.5f;

                Vector2 clipCenterToEdge = clippedPlaneCenter - edgeCenter;
                // Builds the 2D perpendicular (dy, -dx) in place with area as a temporary, flips
                // it toward the centroid and normalizes it, so a positive distance means the
                // inside of the edge. Example: edge (0,0) to (1,0) with the centroid above gives
                // (0,-1), flipped to (0,1).
                Vector2 edgeNormal = (edgeVec1 - edgeVec0);
                area = edgeNormal.x;
                edgeNormal.x = edgeNormal.y;
                edgeNormal.y = -area;
                edgeNormal *= Mathf.Sign(Vector2.Dot(edgeNormal, clipCenterToEdge));
                edgeNormal.Normalize();

                // Clip against triangle, get new triangle that is clipped
                Vector2 newUV0 = clipPoly.uvSpaceVec0;
                Vector2 newUV1 = clipPoly.uvSpaceVec1;
                Vector2 newUV2 = clipPoly.uvSpaceVec2;
                Vector2 newUV3 = clipPoly.uvSpaceVec0;
                Vector2 newtexUV0 = clipPoly.texCoord0;
                Vector2 newtexUV1 = clipPoly.texCoord1;
                Vector2 newtexUV2 = clipPoly.texCoord2;
                Vector2 newtexUV3 = clipPoly.texCoord0;
                int vertexChange = 0;

                // Result 0 means the piece lies wholly outside this edge, 1 wholly inside with the
                // copies unchanged, 3 a trimmed triangle in corners 0 to 2, and 4 a trimmed quad
                // in corners 0 to 3; on 1 the loop goes on to the next edge.
                int clipColor = ClipTriangleAgainst2DPlaneWithUVs(edgeCenter, edgeNormal, ref newUV0, ref newUV1, ref newUV2, out newUV3,
                    ref newtexUV0, ref newtexUV1, ref newtexUV2, out newtexUV3, out vertexChange);

                // Triangle is outside the clipping plane
                if (clipColor == 0)
                {
                    // A piece wholly outside one edge of its triangle cannot cover that triangle,
                    // so it is dropped without output.
                    isOutsideTriangle = true;
                    break;
                }

                // A single triangle was formed meaning we don't need to sub-triangulate
                if (clipColor == 3)
                {
                    // The trimmed triangle goes back on the stack with this edge flagged and the
                    // edge loop stops; its remaining edges are tested when it is popped again.
                    patchPointWasClippedAgainstMap = true;
                    PatchPoly clippedTri = new PatchPoly();
                    clippedTri.uvSpaceVec0 = newUV0;
                    clippedTri.texCoord0 = newtexUV0;
                    clippedTri.uvSpaceVec1 = newUV1;
                    clippedTri.texCoord1 = newtexUV1;
                    clippedTri.uvSpaceVec2 = newUV2;
                    clippedTri.texCoord2 = newtexUV2;
                    clippedTri.triToClipAgainst = clipPoly.triToClipAgainst;
                    clippedTri.edgeClippedAgainst = edgeIndex;
                    clippedTri.clippedFromEdge0 = clipPoly.clippedFromEdge0;
                    clippedTri.clippedFromEdge1 = clipPoly.clippedFromEdge1;
                    clippedTri.clippedFromEdge2 = clipPoly.clippedFromEdge2;
                    switch (edgeIndex)
                    {
                        case 0:
                            clippedTri.clippedFromEdge0 = true;
                            break;
                        case 1:
                            clippedTri.clippedFromEdge1 = true;
                            break;
                        case 2:
                            clippedTri.clippedFromEdge2 = true;
                            break;
                    }
                    triClippingList.Add(clippedTri);
                    break;
                }
                else if (clipColor == 4)
                {
                    // A quad was formed, split it in two triangles
                    patchPointWasClippedAgainstMap = true;
                    // Both halves share corners 0 and 2 of the quad, inherit the parent's flags
                    // plus this edge, and go back on the stack for their remaining edges.
                    PatchPoly clippedTriX = new PatchPoly();
                    clippedTriX.uvSpaceVec0 = newUV0;
                    clippedTriX.texCoord0 = newtexUV0;
                    clippedTriX.uvSpaceVec1 = newUV1;
                    clippedTriX.texCoord1 = newtexUV1;
                    clippedTriX.uvSpaceVec2 = newUV2;
                    clippedTriX.texCoord2 = newtexUV2;
                    clippedTriX.triToClipAgainst = clipPoly.triToClipAgainst;
                    clippedTriX.edgeClippedAgainst = edgeIndex;
                    clippedTriX.clippedFromEdge0 = clipPoly.clippedFromEdge0;
                    clippedTriX.clippedFromEdge1 = clipPoly.clippedFromEdge1;
                    clippedTriX.clippedFromEdge2 = clipPoly.clippedFromEdge2;
                    PatchPoly clippedTriY = new PatchPoly();
                    clippedTriY.uvSpaceVec0 = newUV0;
                    clippedTriY.texCoord0 = newtexUV0;
                    clippedTriY.uvSpaceVec1 = newUV2;
                    clippedTriY.texCoord1 = newtexUV2;
                    clippedTriY.uvSpaceVec2 = newUV3;
                    clippedTriY.texCoord2 = newtexUV3;
                    clippedTriY.triToClipAgainst = clipPoly.triToClipAgainst;
                    clippedTriY.edgeClippedAgainst = edgeIndex;
                    clippedTriY.clippedFromEdge0 = clipPoly.clippedFromEdge0;
                    clippedTriY.clippedFromEdge1 = clipPoly.clippedFromEdge1;
                    clippedTriY.clippedFromEdge2 = clipPoly.clippedFromEdge2;

                    switch (edgeIndex)
                    {
                        case 0:
                            clippedTriX.clippedFromEdge0 = true;
                            clippedTriY.clippedFromEdge0 = true;
                            break;
                        case 1:
                            clippedTriX.clippedFromEdge1 = true;
                            clippedTriY.clippedFromEdge1 = true;
                            break;
                        case 2:
                            clippedTriX.clippedFromEdge2 = true;
                            clippedTriY.clippedFromEdge2 = true;
                            break;
                    }
                    triClippingList.Add(clippedTriX);
                    triClippingList.Add(clippedTriY);
                    break;
                }
            }

            // A piece arrives here untouched only if it lay inside every unflagged edge, so it is
            // final.
            if (!patchPointWasClippedAgainstMap && !isOutsideTriangle)
            {
                // Orient2D is positive for counter-clockwise corners. Clockwise pieces swap
                // corners 1 and 2, with slot 3 as a temporary, so the stored area and the
                // rasterizer's weights come out positive. Example: (0,0),(0,1),(1,0) gives -1 and
                // becomes (0,0),(1,0),(0,1) with area 1.
                float order = Orient2D(clipPoly.uvSpaceVec0, clipPoly.uvSpaceVec1, clipPoly.uvSpaceVec2);
                clipPoly.uvSpaceArea = order;
                if (order < 0)
                {
                    clipPoly.texCoord3 = clipPoly.texCoord1;
                    clipPoly.texCoord1 = clipPoly.texCoord2;
                    clipPoly.texCoord2 = clipPoly.texCoord3;
                    clipPoly.uvSpaceVec3 = clipPoly.uvSpaceVec1;
                    clipPoly.uvSpaceVec1 = clipPoly.uvSpaceVec2;
                    clipPoly.uvSpaceVec2 = clipPoly.uvSpaceVec3;
                    clipPoly.uvSpaceArea = -order;
                }
                clippedTris.Add(clipPoly);
            }
        }

        // Rasterize the clipped triangles into the blood maps, sampling the splat bitmask
        for (int i = 0; i < clippedTris.Count; i++)
        {
            // Each final piece paints into the blood map of its own mesh triangle, so pieces of
            // one patch can land in different maps.
            PatchPoly tri = clippedTris[i];
            BloodMapTexture map = bloodMapBlock.GetBloodMapForTriangle(tri.triToClipAgainst);
            float minX = Mathf.Min(Mathf.Min(tri.uvSpaceVec0.x, tri.uvSpaceVec1.x), tri.uvSpaceVec2.x);
            float minY = Mathf.Min(Mathf.Min(tri.uvSpaceVec0.y, tri.uvSpaceVec1.y), tri.uvSpaceVec2.y);
            float maxX = Mathf.Max(Mathf.Max(tri.uvSpaceVec0.x, tri.uvSpaceVec1.x), tri.uvSpaceVec2.x);
            float maxY = Mathf.Max(Mathf.Max(tri.uvSpaceVec0.y, tri.uvSpaceVec1.y), tri.uvSpaceVec2.y);
            // invArea scales the edge functions below into weights; a zero-area piece makes it
            // infinite.
            float invArea = 1.0f / tri.uvSpaceArea;
            // Sampling walks the piece's UV bounding box in steps of 1 / map.Resolution on both
            // axes, starting at the box's minimum corner. Example: Resolution 256 gives a step of
            // 0.00390625, so a box 0.02 wide yields six columns.
            float pixelStep = 1.0f / map.Resolution;

            Vector2 samplePoint = Vector2.zero;
            samplePoint.y = minY;
            while (samplePoint.y <= maxY)
            {
                samplePoint.x = minX;
                while (samplePoint.x <= maxX)
                {
                    // w1 weights corner 1 and w2 corner 2, each the sub-area opposite that corner
                    // over the whole area; w0 is the remainder. Example: corners
                    // (0,0),(1,0),(0,1), area 1, and sample (0.25,0.5) give w1 0.25, w2 0.5 and w0
                    // 0.25.
                    float w1 = Orient2D(tri.uvSpaceVec2, tri.uvSpaceVec0, samplePoint) * invArea;
                    float w2 = Orient2D(tri.uvSpaceVec0, tri.uvSpaceVec1, samplePoint) * invArea;
                    float w0 = 1.0f - w1 - w2;
                    // The -bm_wEpsilon bound admits samples slightly outside the piece, so texels
                    // along edges shared by pieces can be reached from either side.
                    if (w0 >= -bm_wEpsilon && w1 >= -bm_wEpsilon && w2 >= -bm_wEpsilon)
                    {
                        // The same weights applied to the corners' texCoords give the stamp
                        // coordinate, which therefore varies linearly across the piece.
                        Vector2 stampCoord = new Vector2(w0 * tri.texCoord0.x + w1 * tri.texCoord1.x + w2 * tri.texCoord2.x,
                            w0 * tri.texCoord0.y + w1 * tri.texCoord1.y + w2 * tri.texCoord2.y);
                        // Extrapolated weights can push stamp coordinates past 0 or 1, so only
                        // points inside the unit square are looked up. Both indices scale by
                        // bounds - 1 and truncate; example: bounds 64 and (0.5, 0.25) read bit
                        // (31, 15).
                        if (stampCoord.x >= 0 && stampCoord.y >= 0 && stampCoord.x <= 1 && stampCoord.y <= 1 &&
                            BloodMapUtil.IsBitSet(bitmask, (int)(stampCoord.x * (bounds - 1)), (int)(stampCoord.y * (bounds - 1))))
                        {
                            map.SetPixel(samplePoint, BloodMapPixel.Blood);
                        }
                    }
                    samplePoint.x += pixelStep;
                }
                samplePoint.y += pixelStep;
            }
        }
    }

    /// <summary>
    /// Barycentric weights of p for the 2D triangle v1, v2, v3 as ratios of signed areas; x, y and
    /// z weight v1, v2 and v3, sum to 1, and go negative for points outside. Example: v1 (0,0), v2
    /// (1,0), v3 (0,1) and p (0.25,0.25) give (0.5, 0.25, 0.25). Both denominators equal twice the
    /// signed UV area, so a zero-area triangle makes them zero.
    /// </summary>
    Vector3 GetBarycentricFromUV(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 p)
    {
        Vector3 bary = new Vector3();
        bary.x = ((v2.y - v3.y) * (p.x - v3.x) + (v3.x - v2.x) * (p.y - v3.y)) / ((v2.y - v3.y) * (v1.x - v3.x) + (v3.x - v2.x) * (v1.y - v3.y));
        bary.y = ((v3.y - v1.y) * (p.x - v3.x) + (v1.x - v3.x) * (p.y - v3.y)) / ((v3.y - v1.y) * (v2.x - v3.x) + (v1.x - v3.x) * (v2.y - v3.y));
        bary.z = 1.0f - bary.x - bary.y;
        return bary;
    }

    /// <summary>
    /// Barycentric weights of p against the 3D triangle a, b, c by solving a 2 by 2 system of edge
    /// dot products; y weights b, z weights c and x weights a. A point off the plane gets the
    /// weights of its perpendicular foot on it. Example: a at the origin, b (1,0,0), c (0,1,0) and
    /// p (0.2,0.3,5) give (0.5, 0.2, 0.3). denom is zero for a degenerate triangle.
    /// </summary>
    Vector3 GetBarycentricCoord(Vector3 a, Vector3 b, Vector3 c, Vector3 p)
    {
        Vector3 barycoord = Vector3.zero;
        Vector3 v0 = b - a;
        Vector3 v1 = c - a;
        Vector3 v2 = p - a;
        float d00 = Vector3.Dot(v0, v0);
        float d01 = Vector3.Dot(v0, v1);
        float d11 = Vector3.Dot(v1, v1);
        float d20 = Vector3.Dot(v2, v0);
        float d21 = Vector3.Dot(v2, v1);
        float denom = d00 * d11 - d01 * d01;
        barycoord.y = (d11 * d20 - d01 * d21) / denom;
        barycoord.z = (d00 * d21 - d01 * d20) / denom;
        barycoord.x = 1.0f - barycoord.y - barycoord.z;

        return barycoord;
    }

    /// <summary>
    /// Keeps the part of triangle v0, v1, v2 on the side of a 2D line that planeNormal points
    /// toward, writing it back through the refs. The line passes through planePoint, and distances
    /// are dot products with planeNormal, true distances only for a unit normal. Corners are first
    /// rotated so corner 0 is kept and corner 2 is cut, with vertShift recording the rotation; one
    /// cut then leaves a triangle (return 3) and two cuts a quad (return 4). Returns 0 and 1 leave
    /// the refs unchanged.
    /// </summary>
    int ClipTriangleAgainst2DPlane(Vector2 planePoint, Vector2 planeNormal, ref Vector2 v0, ref Vector2 v1, ref Vector2 v2, out Vector2 v3, out int vertShift)
    {
        v3 = Vector2.zero;
        vertShift = 0;
        Vector2 v0p = v0 - planePoint;
        Vector2 v1p = v1 - planePoint;
        Vector2 v2p = v2 - planePoint;
        float dist0 = Vector2.Dot(v0p, planeNormal);
        float dist1 = Vector2.Dot(v1p, planeNormal);
        float dist2 = Vector2.Dot(v2p, planeNormal);

        // A corner less than 1e-6 onto the kept side still counts here, so a sliver that barely
        // reaches across the line is treated as nothing kept.
        if (dist0 < 0.000001f && dist1 < 0.000001f && dist2 < 0.000001f)
        {
            // Triangle all behind plane with normal facing out
            return 0;
        }

        // For degenerate cases of hitting exactly
        if (dist0 >= - 0.0000001f && dist1 >= -0.0000001f && dist2 >= -0.0000001f)
        {
            // Every corner is on the kept side or within 1e-7 of the line, so nothing is cut; v3
            // mirrors v0.
            v3 = v0;
            return 1;
        }

        // From here at least one corner is strictly positive and at least one lies below -1e-7.
        // The Outside flags mean a positive distance, the kept side.
        bool isDist0Outside = dist0 > 0;
        bool isDist1Outside = dist1 > 0;
        bool isDist2Outside = dist2 > 0;
        bool isDistadrupleOutside = false;

        // The rotation leaves corner 0 positive and corner 2 not positive in all six mixed sign
        // patterns; corner 1's sign, held in isDistadrupleOutside, picks quad or triangle.
        // Example: signs (-,+,+) rotate to (+,+,-), a quad; (-,-,+) rotate to (+,-,-), a triangle.
        if (isDist1Outside && !isDist0Outside)
        {
            isDistadrupleOutside = isDist2Outside;
            v3 = v0p;
            v0 = v1p;
            v1 = v2p;
            v2 = v3;
            float tmpD = dist0;
            dist0 = dist1;
            dist1 = dist2;
            dist2 = tmpD;
            vertShift = 1;
        }
        else if (isDist2Outside && !isDist1Outside)
        {
            isDistadrupleOutside = isDist0Outside;
            v3 = v2p;
            v2 = v1p;
            v1 = v0p;
            v0 = v3;
            float tmpD = dist2;
            dist2 = dist1;
            dist1 = dist0;
            dist0 = tmpD;
            vertShift = -1;
        }
        else
        {
            v0 = v0p;
            v1 = v1p;
            v2 = v2p;
            isDistadrupleOutside = isDist1Outside;
            vertShift = 0;
        }

        // t = dist0 / (dist0 - dist2) is where the distance reaches zero between corners 0 and 2,
        // and the divisor is never zero because dist0 is positive and dist2 is not. Example: dist0
        // 2 and dist2 -1 give t 2/3, and 2 + (2/3)(-3) = 0.
        v3 = Vector2.Lerp(v0, v2, dist0 / (dist0 - dist2));
        int returnVal = 0;
        // Quad: corners 0 and 1 stay, corner 2 moves to the crossing on edge 1-2 and corner 3 is
        // the crossing on edge 0-2, keeping the input's winding.
        if (isDistadrupleOutside)
        {
            v2 = Vector2.Lerp(v1, v2, dist1 / (dist1 - dist2));
            returnVal = 4;
        }
        else
        {
            // Triangle: corner 0 stays, joined by the crossings on edges 0-1 and 0-2; v3 repeats
            // v0.
            v1 = Vector2.Lerp(v0, v1, dist0 / (dist0 - dist1));
            v2 = v3;
            v3 = v0;
            returnVal = 3;
        }

        // Corners were made relative to planePoint for the distance math, so they are moved back
        // before returning.
        v0 = v0 + planePoint;
        v1 = v1 + planePoint;
        v2 = v2 + planePoint;
        v3 = v3 + planePoint;

        return returnVal;
    }

    /// <summary>
    /// Same clip as ClipTriangleAgainst2DPlane, with the stamp coordinates uv0 to uv2 rotated
    /// alongside the corners and interpolated with the same t values, so every new corner carries
    /// the stamp coordinate of its spot on the original edge. Stamp coordinates are never offset by
    /// planePoint because they are not positions on the line. On return 0 or 1 the refs are
    /// unchanged and uv3 stays zero.
    /// </summary>
    int ClipTriangleAgainst2DPlaneWithUVs(Vector2 planePoint, Vector2 planeNormal,
        ref Vector2 v0, ref Vector2 v1, ref Vector2 v2, out Vector2 v3, ref Vector2 uv0, ref Vector2 uv1, ref Vector2 uv2, out Vector2 uv3, out int vertShift)
    {
        v3 = Vector2.zero;
        uv3 = Vector2.zero;
        vertShift = 0;
        Vector2 v0p = v0 - planePoint;
        Vector2 v1p = v1 - planePoint;
        Vector2 v2p = v2 - planePoint;
        float dist0 = Vector2.Dot(v0p, planeNormal);
        float dist1 = Vector2.Dot(v1p, planeNormal);
        float dist2 = Vector2.Dot(v2p, planeNormal);

        if (dist0 < 0.000001f && dist1 < 0.000001f && dist2 < 0.000001f)
        {
            // Triangle all behind plane with normal facing out
            return 0;
        }

        // For degenerate cases of hitting exactly
        if (dist0 >= -0.0000001f && dist1 >= -0.0000001f && dist2 >= -0.0000001f)
        {
            v3 = v0;
            return 1;
        }

        bool isDist0Outside = dist0 > 0;
        bool isDist1Outside = dist1 > 0;
        bool isDist2Outside = dist2 > 0;
        bool isDistadrupleOutside = false;

        if (isDist1Outside && !isDist0Outside)
        {
            isDistadrupleOutside = isDist2Outside;
            v3 = v0p;
            v0 = v1p;
            v1 = v2p;
            v2 = v3;
            uv3 = uv0;
            uv0 = uv1;
            uv1 = uv2;
            uv2 = uv3;
            float tmpD = dist0;
            dist0 = dist1;
            dist1 = dist2;
            dist2 = tmpD;
            vertShift = 1;
        }
        else if (isDist2Outside && !isDist1Outside)
        {
            isDistadrupleOutside = isDist0Outside;
            v3 = v2p;
            v2 = v1p;
            v1 = v0p;
            v0 = v3;
            uv3 = uv2;
            uv2 = uv1;
            uv1 = uv0;
            uv0 = uv3;
            float tmpD = dist2;
            dist2 = dist1;
            dist1 = dist0;
            dist0 = tmpD;
            vertShift = -1;
        }
        else
        {
            v0 = v0p;
            v1 = v1p;
            v2 = v2p;
            isDistadrupleOutside = isDist1Outside;
            vertShift = 0;
        }

        float scalarT = dist0 / (dist0 - dist2);
        v3 = Vector2.Lerp(v0, v2, scalarT);
        // Example: uv0 (0,0) and uv2 (1,1) with t 0.25 give uv3 (0.25,0.25), the same fraction
        // along as v3.
        uv3 = Vector2.Lerp(uv0, uv2, scalarT);
        int returnVal = 0;
        if (isDistadrupleOutside)
        {
            scalarT = dist1 / (dist1 - dist2);
            v2 = Vector2.Lerp(v1, v2, scalarT);
            uv2 = Vector2.Lerp(uv1, uv2, scalarT);
            returnVal = 4;
        }
        else
        {
            scalarT = dist0 / (dist0 - dist1);
            v1 = Vector2.Lerp(v0, v1, scalarT);
            uv1 = Vector2.Lerp(uv0, uv1, scalarT);
            v2 = v3;
            uv2 = uv3;
            v3 = v0;
            uv3 = uv0;
            returnVal = 3;
        }

        v0 = v0 + planePoint;
        v1 = v1 + planePoint;
        v2 = v2 + planePoint;
        v3 = v3 + planePoint;

        return returnVal;
    }

    
    /// <summary>
    /// Cross product of b - a and c - a: twice the signed area of triangle a, b, c, positive when c
    /// lies left of the direction a to b. Example: (0,0), (1,0), (0,1) gives 1, and swapping the
    /// last two gives -1. The rasterizer uses it as an edge function.
    /// </summary>
    float Orient2D(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    /// <summary>
    /// Patch builder that stays in UV space: it clips a two-triangle square around the hit UV
    /// against the hit triangle's edges, and each cut-off part is carried into the neighbour across
    /// that edge by a rotation and translation of its UVs. It counts clip operations, times the
    /// run, checks that every reached triangle shares one UV island, and draws each clip step on
    /// the mesh plus an enlarged UV diagram with debug lines. No blood map is written.
    /// </summary>
    void CreatePatchMesh(Vector3 hitPoint, Vector3 hitNormal, BloodMapUVHelper bloodMapBlock, RaycastHit hit)
    {
        // Collect data for sutherland hodgman to take as input
        // 1) Triangle to clip - assume this is in UV space
        // 2) Polygonal Region to clip - also will be defined in UV space
        // 3) Other triangles to clip to - as well as surface normal

        // For now we will use vectors to define our polygon region.

        Vector2 diagVec = new Vector2(-1, 1);
        // diagVec becomes the unit up-left diagonal, about (-0.7071, 0.7071).
        diagVec.Normalize();

        float resolution = 32.0f / 24.0f;
        // Distance between blood pixel vertices along the diagonal
        float diagScale = Mathf.Sqrt(resolution * resolution * 2.0f);
        float texelSize = 0.01171875f;
        // texelSize * 1.33333 is the width and height of a blood pixel in UV space
        float texelWidth = resolution * texelSize;
        float diagWidth = diagScale * texelSize;

        triClippingList.Clear();
        clippedTris.Clear();
        bloodMapTris.Clear();
        clippingSteps.Clear();
        // The stopwatch covers clipping and the island check only; it stops before the logging and
        // drawing.
        System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
        s.Start();

        PatchPoly clippingPoint0 = new PatchPoly();
        // Non transform origin in the middle
        clippingPoint0.uvSpaceVec0 = hit.textureCoord2 + diagVec * diagWidth * 0.5f;
        // The square is split along its top-left to bottom-right diagonal: triangle 0 is top-left,
        // bottom-left, bottom-right, and triangle 1 is top-left, top-right, bottom-right.
        clippingPoint0.uvSpaceVec1 = clippingPoint0.uvSpaceVec0 + Vector2.down * texelWidth;
        clippingPoint0.uvSpaceVec2 = clippingPoint0.uvSpaceVec1 + Vector2.right * texelWidth;
        clippingPoint0.triToClipAgainst = hit.triangleIndex;
        clippingPoint0.edgeClippedAgainst = -1;
        PatchPoly clippingPoint1 = new PatchPoly();
        clippingPoint1.uvSpaceVec0 = clippingPoint0.uvSpaceVec0;
        clippingPoint1.uvSpaceVec1 = clippingPoint0.uvSpaceVec0 + Vector2.right * texelWidth;
        clippingPoint1.uvSpaceVec2 = clippingPoint0.uvSpaceVec2;
        clippingPoint1.triToClipAgainst = hit.triangleIndex;
        clippingPoint1.edgeClippedAgainst = -1;

        triClippingList.Add(clippingPoint0);
        triClippingList.Add(clippingPoint1);

        bool hasSeamCutout = false;

        int ops = 0;
        while (triClippingList.Count > 0)
        {
            // Pop triangle to clip against next triangle
            PatchPoly clipPoly = triClippingList[triClippingList.Count - 1];
            triClippingList.RemoveAt(triClippingList.Count - 1);
            ops++;
            clippingSteps.Add(clipPoly);

            // Don't clip if we came from the other way
            if (clipPoly.clippedFromEdge0 && clipPoly.clippedFromEdge1 && clipPoly.clippedFromEdge2)
            {
                clippedTris.Add(clipPoly);
                bool isInList = false;
                for (int nn = 0; nn < bloodMapTris.Count; nn++)
                {
                    if (bloodMapTris[nn] == clipPoly.triToClipAgainst)
                    {
                        isInList = true;
                        break;
                    }
                }
                if (!isInList)
                {
                    bloodMapTris.Add(clipPoly.triToClipAgainst);
                }
                continue;
            }
            // Get triangle vertex information
            Vector2 clipUv0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[clipPoly.triToClipAgainst * 3]];
            Vector2 clipUv1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[clipPoly.triToClipAgainst * 3 + 1]];
            Vector2 clipUv2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[clipPoly.triToClipAgainst * 3 + 2]];

            Vector2 clippedPlaneCenter = (clipUv0 + clipUv1 + clipUv2) / 3;
            float area = 0;
            bool patchPointWasClippedAgainstMap = false;
            for (int edgeIndex = 0; edgeIndex <= 2; edgeIndex++)
            {
                // Don't check an edge where we've previously clipped
                if ((edgeIndex == 0 && clipPoly.clippedFromEdge0) ||
                   (edgeIndex == 1 && clipPoly.clippedFromEdge1) ||
                   (edgeIndex == 2 && clipPoly.clippedFromEdge2))
                {
                    continue;
                }

                // Get triangle edge
                Vector2 edgeVec0 = new Vector2();
                Vector2 edgeVec1 = new Vector2();
                switch (edgeIndex)
                {
                    case 0:
                        edgeVec0 = clipUv0;
                        edgeVec1 = clipUv1;
                        break;
                    case 1:
                        edgeVec0 = clipUv1;
                        edgeVec1 = clipUv2;
                        break;
                    case 2:
                        edgeVec0 = clipUv2;
                        edgeVec1 = clipUv0;
                        break;
                }

                Vector2 edgeCenter = (edgeVec0 + edgeVec1) * 0.5f;

                Vector2 clipCenterToEdge = clippedPlaneCenter - edgeCenter;
                Vector2 edgeNormal = (edgeVec1 - edgeVec0);
                area = edgeNormal.x;
                edgeNormal.x = edgeNormal.y;
                edgeNormal.y = -area;
                edgeNormal *= Mathf.Sign(Vector2.Dot(edgeNormal, clipCenterToEdge));
                edgeNormal.Normalize();

                // Clip against triangle, get new triangle that is clipped
                Vector2 newUV0 = clipPoly.uvSpaceVec0;
                Vector2 newUV1 = clipPoly.uvSpaceVec1;
                Vector2 newUV2 = clipPoly.uvSpaceVec2;
                Vector2 newUV3 = clipPoly.uvSpaceVec0;
                int vertexChange = 0;

                int clipColor = ClipTriangleAgainst2DPlane(edgeCenter, edgeNormal, ref newUV0, ref newUV1, ref newUV2, out newUV3, out vertexChange);

                // Triangle is outside the clipping plane
                if (clipColor == 0)
                {
                    // At this point, we have an entirely invalid triangle we need to start over with input as the
                    // new patch geometry... something changed in our definition of valid triangle, although we should
                    // still fulfill our promise that all triangles will be "on" an edge, only the information we had
                    // saying that width is valid has changed

                    Debug.LogError("Attempting to clip triangle outside of the 2D plane!");
                    patchPointWasClippedAgainstMap = false;
                    break;
                }

                // The neighbour across the edge being clipped receives the part cut off; -1 means
                // an open edge, where that part is dropped and hasSeamCutout is set.
                TriLink links = bloodMapBlock.TriLinks[clipPoly.triToClipAgainst];
                int edgeLinkTriangleIndex = links.GetEdge(edgeIndex);

                // A single triangle was formed meaning we don't need to sub-triangulate
                // note - this front vertex should technically be a back vertex
                if (clipColor == 3)
                {
                    // Create single triangle to push onto the clipping list
                    patchPointWasClippedAgainstMap = true;
                    PatchPoly clippedTri = new PatchPoly();
                    clippedTri.uvSpaceVec0 = newUV0;
                    clippedTri.uvSpaceVec1 = newUV1;
                    clippedTri.uvSpaceVec2 = newUV2;
                    clippedTri.triToClipAgainst = clipPoly.triToClipAgainst;
                    clippedTri.edgeClippedAgainst = edgeIndex;
                    clippedTri.clippedFromEdge0 = clipPoly.clippedFromEdge0;
                    clippedTri.clippedFromEdge1 = clipPoly.clippedFromEdge1;
                    clippedTri.clippedFromEdge2 = clipPoly.clippedFromEdge2;
                    switch (edgeIndex)
                    {
                        case 0:
                            clippedTri.clippedFromEdge0 = true;
                            break;
                        case 1:
                            clippedTri.clippedFromEdge1 = true;
                            break;
                        case 2:
                            clippedTri.clippedFromEdge2 = true;
                            break;
                    }

                    // We need to also create another poly
                    if (edgeLinkTriangleIndex != -1)
                    {
                        int edgeChain = links.GetOtherEdgeLink(edgeIndex);

                        // First thing is to clip the edge we're creating.
                        // A shift in vertices means that when the output geometry is re-defined
                        // the new front vertex isn't where we need the split to be.

                        // Only two cases need to be handled.

                        Vector2 spareVertex = clipPoly.uvSpaceVec1;
                        // spareVertex and leftOver are the two original corners cut off, matched
                        // to the clipper's rotation: corners 1 and 2 for vertShift 0, corners 0
                        // and 1 for -1, corners 2 and 0 for 1. With the two crossings they bound
                        // the cut-off quad.
                        Vector2 leftOver = clipPoly.uvSpaceVec2;
                        if (vertexChange == -1)
                        {
                            spareVertex = clipPoly.uvSpaceVec0;
                            leftOver = clipPoly.uvSpaceVec1;
                        }
                        else if (vertexChange == 1)
                        {
                            spareVertex = clipPoly.uvSpaceVec2;
                            leftOver = clipPoly.uvSpaceVec0;
                        }

                        // float.Epsilon is the smallest positive float, so these distance tests
                        // fire only on exactly equal points.
                        if (Vector2.Distance(newUV2, newUV3) < float.Epsilon &&
                            Vector2.Distance(newUV0, newUV1) < float.Epsilon)
                        {
                            Debug.LogError("Colinear points as a result of clip!");
                        }

                        // Create triangles for both sides of the edge
                        PatchPoly clipTriX = new PatchPoly();
                        // The cut-off quad (crossing 0-1, spare, leftover, crossing 0-2) is split
                        // into two triangles, with positions made relative to the clipped edge's
                        // midpoint so they can be turned about it.
                        clipTriX.uvSpaceVec0 = newUV2 - edgeCenter;
                        clipTriX.uvSpaceVec1 = newUV1 - edgeCenter;
                        clipTriX.uvSpaceVec2 = leftOver - edgeCenter;
                        clipTriX.triToClipAgainst = edgeLinkTriangleIndex;
                        // edgeChain is used as the neighbour's index for the shared edge; flagging
                        // it stops the carried pieces from being clipped straight back across it.
                        clipTriX.edgeClippedAgainst = edgeChain;
                        PatchPoly clipTriY = new PatchPoly();
                        clipTriY.uvSpaceVec0 = newUV1 - edgeCenter;
                        clipTriY.uvSpaceVec1 = spareVertex - edgeCenter;
                        clipTriY.uvSpaceVec2 = leftOver - edgeCenter;
                        clipTriY.triToClipAgainst = edgeLinkTriangleIndex;
                        clipTriY.edgeClippedAgainst = edgeChain;
                        switch (edgeChain)
                        {
                            case 0:
                                clipTriX.clippedFromEdge0 = true;
                                clipTriY.clippedFromEdge0 = true;
                                break;
                            case 1:
                                clipTriX.clippedFromEdge1 = true;
                                clipTriY.clippedFromEdge1 = true;
                                break;
                            case 2:
                                clipTriX.clippedFromEdge2 = true;
                                clipTriY.clippedFromEdge2 = true;
                                break;
                        }

                        Vector2 clipUVX0 = new Vector2();
                        Vector2 clipUVX1 = new Vector2();
                        Vector2 clipUVX2 = new Vector2();
                        // The neighbour's UVs are reordered so its shared edge always runs from
                        // clipUVX0 to clipUVX1, whichever index edgeChain names.
                        switch (edgeChain)
                        {
                            case 0:
                                clipUVX0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3]];
                                clipUVX1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 1]];
                                clipUVX2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 2]];
                                break;
                            case 1:
                                clipUVX0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 1]];
                                clipUVX1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 2]];
                                clipUVX2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3]];
                                break;
                            case 2:
                                clipUVX0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 2]];
                                clipUVX1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3]];
                                clipUVX2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 1]];
                                break;
                        }


                        // The neighbour's inward edge normal is built the same way as for the
                        // clipped edge; its negation points out of the neighbour.
                        Vector2 clipXCenter = (clipUVX0 + clipUVX1 + clipUVX2) / 3;
                        Vector2 clipXEdgeCenter = (clipUVX0 + clipUVX1) * 0.5f;

                        Vector2 clipXCenterToEdge = clipXCenter - clipXEdgeCenter;
                        Vector2 clipEdgeNormal = (clipUVX1 - clipUVX0);
                        area = clipEdgeNormal.x;
                        clipEdgeNormal.x = clipEdgeNormal.y;
                        clipEdgeNormal.y = -area;
                        clipEdgeNormal *= Mathf.Sign(Vector2.Dot(clipEdgeNormal, clipXCenterToEdge));
                        clipEdgeNormal.Normalize();

                        // Rotate based on error in direction
                        Quaternion rotation = Quaternion.FromToRotation(new Vector3(edgeNormal.x, edgeNormal.y), new Vector3(-clipEdgeNormal.x, -clipEdgeNormal.y));
                        // Turning this triangle's inward normal onto the neighbour's outward
                        // normal sends the cut-off side, outward here, inward there, and the
                        // pieces are then placed at the neighbour's edge midpoint. Only rotation
                        // and translation are applied, so pieces keep the source triangle's UV
                        // size. Example: inward (0,1) here and neighbour inward (1,0) give a turn
                        // from (0,1) to (-1,0).
                        Vector3 newErrorCorrectionX = rotation * new Vector3(clipTriX.uvSpaceVec0.x, clipTriX.uvSpaceVec0.y);
                        clipTriX.uvSpaceVec0 = new Vector2(newErrorCorrectionX.x, newErrorCorrectionX.y) + clipXEdgeCenter;
                        newErrorCorrectionX = rotation * new Vector3(clipTriX.uvSpaceVec1.x, clipTriX.uvSpaceVec1.y);
                        clipTriX.uvSpaceVec1 = new Vector2(newErrorCorrectionX.x, newErrorCorrectionX.y) + clipXEdgeCenter;
                        newErrorCorrectionX = rotation * new Vector3(clipTriX.uvSpaceVec2.x, clipTriX.uvSpaceVec2.y);
                        clipTriX.uvSpaceVec2 = new Vector2(newErrorCorrectionX.x, newErrorCorrectionX.y) + clipXEdgeCenter;

                        newErrorCorrectionX = rotation * new Vector3(clipTriY.uvSpaceVec0.x, clipTriY.uvSpaceVec0.y);
                        clipTriY.uvSpaceVec0 = new Vector2(newErrorCorrectionX.x, newErrorCorrectionX.y) + clipXEdgeCenter;
                        newErrorCorrectionX = rotation * new Vector3(clipTriY.uvSpaceVec1.x, clipTriY.uvSpaceVec1.y);
                        clipTriY.uvSpaceVec1 = new Vector2(newErrorCorrectionX.x, newErrorCorrectionX.y) + clipXEdgeCenter;
                        newErrorCorrectionX = rotation * new Vector3(clipTriY.uvSpaceVec2.x, clipTriY.uvSpaceVec2.y);
                        clipTriY.uvSpaceVec2 = new Vector2(newErrorCorrectionX.x, newErrorCorrectionX.y) + clipXEdgeCenter;

                        // Carried pieces are pushed before the kept piece, so the kept piece is
                        // popped and finished first.
                        triClippingList.Add(clipTriX);
                        triClippingList.Add(clipTriY);
                    }
                    else
                    {
                        // No neighbour across this edge, so the cut-off part has nowhere to go and
                        // the patch has a gap.
                        hasSeamCutout = true;
                    }
                    triClippingList.Add(clippedTri);
                    break;
                }
                else if (clipColor == 4)
                {
                    // Quad case: the kept part is split into two triangles and only the cut-off
                    // corner, a single triangle, crosses to the neighbour.
                    patchPointWasClippedAgainstMap = true;
                    PatchPoly clippedTriX = new PatchPoly();
                    clippedTriX.uvSpaceVec0 = newUV0;
                    clippedTriX.uvSpaceVec1 = newUV1;
                    clippedTriX.uvSpaceVec2 = newUV2;
                    clippedTriX.triToClipAgainst = clipPoly.triToClipAgainst;
                    clippedTriX.edgeClippedAgainst = edgeIndex;
                    clippedTriX.clippedFromEdge0 = clipPoly.clippedFromEdge0;
                    clippedTriX.clippedFromEdge1 = clipPoly.clippedFromEdge1;
                    clippedTriX.clippedFromEdge2 = clipPoly.clippedFromEdge2;
                    PatchPoly clippedTriY = new PatchPoly();
                    clippedTriY.uvSpaceVec0 = newUV0;
                    clippedTriY.uvSpaceVec1 = newUV2;
                    clippedTriY.uvSpaceVec2 = newUV3;
                    clippedTriY.triToClipAgainst = clipPoly.triToClipAgainst;
                    clippedTriY.edgeClippedAgainst = edgeIndex;
                    clippedTriY.clippedFromEdge0 = clipPoly.clippedFromEdge0;
                    clippedTriY.clippedFromEdge1 = clipPoly.clippedFromEdge1;
                    clippedTriY.clippedFromEdge2 = clipPoly.clippedFromEdge2;
                    switch (edgeIndex)
                    {
                        case 0:
                            clippedTriX.clippedFromEdge0 = true;
                            clippedTriY.clippedFromEdge0 = true;
                            break;
                        case 1:
                            clippedTriX.clippedFromEdge1 = true;
                            clippedTriY.clippedFromEdge1 = true;
                            break;
                        case 2:
                            clippedTriX.clippedFromEdge2 = true;
                            clippedTriY.clippedFromEdge2 = true;
                            break;
                    }
                    if (edgeLinkTriangleIndex != -1)
                    {
                        int edgeChain = links.GetOtherEdgeLink(edgeIndex);

                        // First thing is to clip the edge we're creating.
                        // A shift in vertices means that when the output geometry is re-defined
                        // the new front vertex isn't where we need the split to be.

                        // Only two cases need to be handled.

                        Vector2 leftOver = clipPoly.uvSpaceVec2;
                        // leftOver is the single original corner cut off: corner 2 for vertShift
                        // 0, corner 1 for -1, corner 0 for 1. With the crossings in newUV3 and
                        // newUV2 it forms the cut-off triangle.
                        if (vertexChange == -1)
                        {
                            leftOver = clipPoly.uvSpaceVec1;
                        }
                        else if (vertexChange == 1)
                        {
                            leftOver = clipPoly.uvSpaceVec0;
                        }

                        if (Vector2.Distance(newUV2, leftOver) < float.Epsilon ||
                            Vector2.Distance(newUV3, leftOver) < float.Epsilon ||
                            Vector2.Distance(newUV2, newUV3) < float.Epsilon)
                        {
                            Debug.LogError("Colinear points as a result of clip!");
                        }

                        // Create triangle for the other side of the edge
                        PatchPoly clipTri = new PatchPoly();
                        // Positions are made relative to the edge midpoint, then turned and placed
                        // at the neighbour's edge midpoint as in the triangle case.
                        clipTri.uvSpaceVec0 = leftOver - edgeCenter;
                        clipTri.uvSpaceVec1 = newUV3 - edgeCenter;
                        clipTri.uvSpaceVec2 = newUV2 - edgeCenter;
                        clipTri.triToClipAgainst = edgeLinkTriangleIndex;
                        clipTri.edgeClippedAgainst = edgeChain;
                        switch (edgeChain)
                        {
                            case 0:
                                clipTri.clippedFromEdge0 = true;
                                break;
                            case 1:
                                clipTri.clippedFromEdge1 = true;
                                break;
                            case 2:
                                clipTri.clippedFromEdge2 = true;
                                break;
                        }

                        Vector2 clipUV0 = new Vector2();
                        Vector2 clipUV1 = new Vector2();
                        Vector2 clipUV2 = new Vector2();
                        switch (edgeChain)
                        {
                            case 0:
                                clipUV0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3]];
                                clipUV1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 1]];
                                clipUV2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 2]];
                                break;
                            case 1:
                                clipUV0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 1]];
                                clipUV1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 2]];
                                clipUV2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3]];
                                break;
                            case 2:
                                clipUV0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 2]];
                                clipUV1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3]];
                                clipUV2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[edgeLinkTriangleIndex * 3 + 1]];
                                break;
                        }


                        Vector2 clipCenter = (clipUV0 + clipUV1 + clipUV2) / 3;
                        Vector2 clipEdgeCenter = (clipUV0 + clipUV1) * 0.5f;

                        Vector2 clipCenterToClipEdge = clipCenter - clipEdgeCenter;
                        Vector2 clipEdgeNormal = (clipUV1 - clipUV0);
                        area = clipEdgeNormal.x;
                        clipEdgeNormal.x = clipEdgeNormal.y;
                        clipEdgeNormal.y = -area;
                        clipEdgeNormal *= Mathf.Sign(Vector2.Dot(clipEdgeNormal, clipCenterToClipEdge));
                        clipEdgeNormal.Normalize();

                        // Rotate based on error in direction
                        Quaternion rotation = Quaternion.FromToRotation(new Vector3(edgeNormal.x, edgeNormal.y), new Vector3(-clipEdgeNormal.x, -clipEdgeNormal.y));
                        Vector3 newErrorCorrection = rotation * new Vector3(clipTri.uvSpaceVec0.x, clipTri.uvSpaceVec0.y);
                        clipTri.uvSpaceVec0 = new Vector2(newErrorCorrection.x, newErrorCorrection.y) + clipEdgeCenter;
                        newErrorCorrection = rotation * new Vector3(clipTri.uvSpaceVec1.x, clipTri.uvSpaceVec1.y);
                        clipTri.uvSpaceVec1 = new Vector2(newErrorCorrection.x, newErrorCorrection.y) + clipEdgeCenter;
                        newErrorCorrection = rotation * new Vector3(clipTri.uvSpaceVec2.x, clipTri.uvSpaceVec2.y);
                        clipTri.uvSpaceVec2 = new Vector2(newErrorCorrection.x, newErrorCorrection.y) + clipEdgeCenter;

                        triClippingList.Add(clipTri);
                    }
                    else
                    {
                        hasSeamCutout = true;
                    }
                    triClippingList.Add(clippedTriX);
                    triClippingList.Add(clippedTriY);
                    break;
                }
            }

            // Pieces that passed every unflagged edge are final; the linear search keeps
            // bloodMapTris free of duplicates, which the debug dictionary below relies on.
            if (!patchPointWasClippedAgainstMap)
            {
                clippedTris.Add(clipPoly);
                bool isInList = false;
                for (int nn = 0; nn < bloodMapTris.Count; nn++)
                {
                    if (bloodMapTris[nn] == clipPoly.triToClipAgainst)
                    {
                        isInList = true;
                        break;
                    }
                }
                if (!isInList)
                {
                    bloodMapTris.Add(clipPoly.triToClipAgainst);
                }
            }
        }

        // Are there any gaps in our patch when we created it? If there are holes it's for two reasons:
        // 1) We are projecting onto uvs on either side of a UV seam, because we are handling all the worldUV->localUVs in one giant iteration and not per triangle basis
        //      We can fill this in by making sure to visit triangles that connect across the UV seam
        // 2) We are projecting onto a triangle a second time due to polygonal clipping, but out of necessity we should inflate the connection tests with our clipping tolerances
        //      so as to overlap as little as possible to not double draw. Currently we draw up to 3 splats on a pixel given how much overlap there is
        if (!hasSeamCutout)
        {
            // Island membership is checked against the first recorded triangle, which is whichever
            // finished first. Only when no edge was open does a triangle on another island count
            // as a failure; the first one is logged with its UVs and the island's UV bounds, and
            // the check stops.
            UVIsland island = bloodMapBlock.GetUVIslandForTriangle(bloodMapTris[0]);
            for (int i = 1; i < bloodMapTris.Count; i++)
            {
                int currentBTri = bloodMapTris[i];
                if (!island.ContainsTriangle(currentBTri))
                {
                    Debug.LogError("Blood Map Triangle " + currentBTri + " is not part of the same UV Island which means the clipping didn't go as smoothly as we hoped.");
                    Debug.LogWarning("\tPossilbe cases:\n\n\t\tA UV Seam was touched but we didn't visit across toward it\n\t\ta Clip glitched out!");
                    Debug.LogError("Colliding with triangles UV coordinates: (" + bloodMapBlock.UVs[bloodMapBlock.Triangles[currentBTri * 3]]
                        + "), (" + bloodMapBlock.UVs[bloodMapBlock.Triangles[currentBTri * 3 + 1]] + "), (" + bloodMapBlock.UVs[bloodMapBlock.Triangles[currentBTri * 3 + 2]]
                        + "); Island Min UV: " + island.UVBounds.min + "; Max UV: " + island.UVBounds.max);
                    hasSeamCutout = true;
                    break;
                }
            }
        }
        s.Stop();
        // With no open edge and a single island, the log reports that a plain quad draw would do.
        if (!hasSeamCutout)
        {
            Debug.Log("This patch would be a straight quad draw rather than go through triangle rasterization.");
        }
        Debug.Log("Number of Clipping Operations Performed: " + ops);
        Debug.Log("Time taken for patch mesh: " + s.ElapsedTicks + " ticks " + s.ElapsedMilliseconds + " " + System.Diagnostics.Stopwatch.Frequency);
        Debug.Log("Num Tris Clipped: " + clippedTris.Count);
        
        //===============================================
        // Debug draw clipped triangles
        //===============================================

        string log = "Clipped Tris on: ";
        // Counts draw passes per triangle so repeated clip steps on one triangle are lifted
        // further off the surface; bloodMapTris holds each triangle once, so Add meets no
        // duplicate key.
        Dictionary<int, int> stacking = new Dictionary<int, int>();
        foreach(int val in bloodMapTris)
        {
            stacking.Add(val, 0);
        }
        Vector3[] verts = bloodMapBlock.GetComponent<MeshFilter>().sharedMesh.vertices;
        Vector3[] normals = bloodMapBlock.GetComponent<MeshFilter>().sharedMesh.normals;
        List<PatchPoly> clipSteps = clippingSteps;
        for (int i = 0; i < clipSteps.Count; i++)
        {
            PatchPoly tri = clipSteps[i];
            Vector2 triUV0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[tri.triToClipAgainst * 3]];
            Vector2 triUV1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[tri.triToClipAgainst * 3 + 1]];
            Vector2 triUV2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[tri.triToClipAgainst * 3 + 2]];

            // Vertices go through TransformPoint and normals through TransformDirection, so this
            // drawing is in world space, unlike the mesh-space corners of the projected builder.
            Vector3 triVert0 = bloodMapBlock.transform.TransformPoint(verts[bloodMapBlock.Triangles[tri.triToClipAgainst * 3]]);
            Vector3 triVert1 = bloodMapBlock.transform.TransformPoint(verts[bloodMapBlock.Triangles[tri.triToClipAgainst * 3 + 1]]);
            Vector3 triVert2 = bloodMapBlock.transform.TransformPoint(verts[bloodMapBlock.Triangles[tri.triToClipAgainst * 3 + 2]]);

            Vector3 norm = bloodMapBlock.transform.TransformDirection(normals[bloodMapBlock.Triangles[tri.triToClipAgainst * 3]]);
            norm += bloodMapBlock.transform.TransformDirection(normals[bloodMapBlock.Triangles[tri.triToClipAgainst * 3 + 1]]);
            norm += bloodMapBlock.transform.TransformDirection(normals[bloodMapBlock.Triangles[tri.triToClipAgainst * 3 + 2]]);
            norm /= 3.0f;
            // The averaged normal is scaled by 0.025 times the number of this triangle's earlier
            // steps plus one. Example: the first step on a triangle is lifted by 0.025 of the
            // averaged normal, the third by 0.075.
            int order = stacking[tri.triToClipAgainst];
            norm *= 0.025f * (order++ + 1);
            stacking[tri.triToClipAgainst] = order;

            // Each UV corner is mapped to world space through its weights in the triangle's UV
            // layout.
            Vector3 bary0 = GetBarycentricFromUV(triUV0, triUV1, triUV2, tri.uvSpaceVec0);
            bary0 = new Vector3(bary0.x * triVert0.x + bary0.y * triVert1.x + bary0.z * triVert2.x,
                        bary0.x * triVert0.y + bary0.y * triVert1.y + bary0.z * triVert2.y,
                        bary0.x * triVert0.z + bary0.y * triVert1.z + bary0.z * triVert2.z);
            
            Vector3 bary1 = GetBarycentricFromUV(triUV0, triUV1, triUV2, tri.uvSpaceVec1);
            bary1 = new Vector3(bary1.x * triVert0.x + bary1.y * triVert1.x + bary1.z * triVert2.x,
                        bary1.x * triVert0.y + bary1.y * triVert1.y + bary1.z * triVert2.y,
                        bary1.x * triVert0.z + bary1.y * triVert1.z + bary1.z * triVert2.z);
            
            Vector3 bary2 = GetBarycentricFromUV(triUV0, triUV1, triUV2, tri.uvSpaceVec2);
            bary2 = new Vector3(bary2.x * triVert0.x + bary2.y * triVert1.x + bary2.z * triVert2.x,
                        bary2.x * triVert0.y + bary2.y * triVert1.y + bary2.z * triVert2.y,
                        bary2.x * triVert0.z + bary2.y * triVert1.z + bary2.z * triVert2.z);

            // Colour follows the step index so consecutive clip steps can be told apart; the lines
            // last 60 seconds.
            Color col = Pathfinding.AstarMath.IntToColor(i + 1, 1);
            col.a = 1;
            Debug.DrawLine(bary0 + norm, bary1 + norm, col, 60.0f);
            Debug.DrawLine(bary1 + norm, bary2 + norm, col, 60.0f);
            Debug.DrawLine(bary2 + norm, bary0 + norm, col, 60.0f);

            log += tri.triToClipAgainst + " ";
        }

        // Distinct triangles holding final pieces, in first-seen order.
        List<int> coloredTris = new List<int>();
        foreach(PatchPoly ppoly in clippedTris)
        {
            if (coloredTris.Contains(ppoly.triToClipAgainst))
            {

            }
            else
            {
                coloredTris.Add(ppoly.triToClipAgainst);
            }
        }

        // min starts at float.MaxValue and max at its negation, so the first UV sets both.
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = -min;
        foreach (int btsraight in coloredTris)
        {
            // Get triangle vertex information
            Vector2 clipUv0 = bloodMapBlock.UVs[bloodMapBlock.Triangles[btsraight * 3]];
            Vector2 clipUv1 = bloodMapBlock.UVs[bloodMapBlock.Triangles[btsraight * 3 + 1]];
            Vector2 clipUv2 = bloodMapBlock.UVs[bloodMapBlock.Triangles[btsraight * 3 + 2]];
            min = Vector2.Min(min, clipUv0);
            min = Vector2.Min(min, clipUv1);
            min = Vector2.Min(min, clipUv2);
            max = Vector2.Max(max, clipUv0);
            max = Vector2.Max(max, clipUv1);
            max = Vector2.Max(max, clipUv2);
        }

        // The UV box is scaled evenly so its longer side spans 3 units. Example: UVSize (0.1,
        // 0.05) gives scale (30, 60), conScale 30 and a 3 by 1.5 box.
        Vector2 UVSize = max - min;
        float ndsConversion = 3.0f;
        Vector2 scale = new Vector2(ndsConversion / UVSize.x, ndsConversion / UVSize.y);
        float conScale = Mathf.Min(scale.x, scale.y);
        // The diagram sits 2 units up and 5 units back along world z from the root object's
        // position; its lines ignore depth and last 120 seconds.
        Vector3 drawPosition = this.gameObject.transform.root.position + Vector3.up * 2 + Vector3.forward * -5;
        Debug.DrawLine(drawPosition, drawPosition + new Vector3(UVSize.x * conScale, 0, 0), Color.black, 120, false);
        Debug.DrawLine(drawPosition + new Vector3(UVSize.x * conScale, 0, 0), drawPosition + new Vector3(UVSize.x * conScale, UVSize.y * conScale, 0), Color.black, 120, false);
        Debug.DrawLine(drawPosition + new Vector3(UVSize.x * conScale, UVSize.y * conScale, 0), drawPosition + new Vector3(0, UVSize.y * conScale, 0), Color.black, 120, false);
        Debug.DrawLine(drawPosition + new Vector3(0, UVSize.y * conScale, 0), drawPosition, Color.black, 120, false);

        for (int i = 0; i < coloredTris.Count; i++)
        {
            int triOriginal = coloredTris[i];
            // Triangles and their pieces share the same offset and scale, so pieces sit inside
            // their triangle's outline.
            Vector2 clipUv0 = (bloodMapBlock.UVs[bloodMapBlock.Triangles[triOriginal * 3]] - min) * conScale;
            Vector2 clipUv1 = (bloodMapBlock.UVs[bloodMapBlock.Triangles[triOriginal * 3 + 1]] - min) * conScale;
            Vector2 clipUv2 = (bloodMapBlock.UVs[bloodMapBlock.Triangles[triOriginal * 3 + 2]] - min) * conScale;

            Color col = Pathfinding.AstarMath.IntToColor(i + 1, 1);
            Debug.DrawLine(drawPosition + new Vector3(clipUv0.x, clipUv0.y), drawPosition + new Vector3(clipUv1.x, clipUv1.y), col, 120, false);
            Debug.DrawLine(drawPosition + new Vector3(clipUv1.x, clipUv1.y), drawPosition + new Vector3(clipUv2.x, clipUv2.y), col, 120, false);
            Debug.DrawLine(drawPosition + new Vector3(clipUv2.x, clipUv2.y), drawPosition + new Vector3(clipUv0.x, clipUv0.y), col, 120, false);

            int numSubPolys = 0;
            foreach (PatchPoly ppoly in clippedTris)
            {
                if (ppoly.triToClipAgainst != triOriginal)
                {
                    continue;
                }
                Vector2 subClipUv0 = (ppoly.uvSpaceVec0 - min) * conScale;
                Vector2 subClipUv1 = (ppoly.uvSpaceVec1 - min) * conScale;
                Vector2 subClipUv2 = (ppoly.uvSpaceVec2 - min) * conScale;
                
                Color subColor = Pathfinding.AstarMath.IntToColor(numSubPolys + 1, 1);
                Debug.DrawLine(drawPosition + new Vector3(subClipUv0.x, subClipUv0.y), drawPosition + new Vector3(subClipUv1.x, subClipUv1.y), subColor, 120, false);
                Debug.DrawLine(drawPosition + new Vector3(subClipUv1.x, subClipUv1.y), drawPosition + new Vector3(subClipUv2.x, subClipUv2.y), subColor, 120, false);
                Debug.DrawLine(drawPosition + new Vector3(subClipUv2.x, subClipUv2.y), drawPosition + new Vector3(subClipUv0.x, subClipUv0.y), subColor, 120, false);

                // Pieces made by a clip get a red tick from the clipped edge's midpoint along its
                // inward normal; the tick length, texelSize * 4 = 0.046875, is not scaled with the
                // diagram.
                if (ppoly.edgeClippedAgainst != -1)
                {
                    Vector2 pt1 = new Vector2();
                    Vector2 pt2 = new Vector2();
                    switch (ppoly.edgeClippedAgainst)
                    {
                        case 0:
                            pt1 = clipUv0;
                            pt2 = clipUv1;
                            break;
                        case 1:
                            pt1 = clipUv1;
                            pt2 = clipUv2;
                            break;
                        case 2:
                            pt1 = clipUv2;
                            pt2 = clipUv0;
                            break;
                    }
                    Vector2 clvl = (clipUv0 + clipUv1 + clipUv2) / 3;
                    Vector2 plvl = (pt1 + pt2) * 0.5f;
                    Vector2 cttp = clvl - plvl;
                    Vector2 eln = pt2 - pt1;
                    float area = eln.x;
                    eln.x = eln.y;
                    eln.y = -area;
                    eln *= Mathf.Sign(Vector2.Dot(eln, cttp));
                    eln.Normalize();
                    Debug.DrawLine(drawPosition + new Vector3(plvl.x, plvl.y), drawPosition + new Vector3(plvl.x, plvl.y) + new Vector3(eln.x, eln.y) * texelSize * 4, Color.red, 120, false);
                }

                numSubPolys++;
            }
            // Logs the triangle's outline colour and how many final pieces it holds.
            Debug.Log("Triangle " + i + " is " + col + " and has " + numSubPolys + " clipped tris");
        }

        Debug.Log(log);
    }
}
