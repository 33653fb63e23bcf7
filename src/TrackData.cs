/*
 * Builds an ordered track path in the editor from the vertices of a pb_Object mesh. BuildData
 * groups nearby vertices and averages each group into one point. It then runs solveAttempts
 * randomized orderings, each sorted greedily by distance plus a penalty for segments that miss
 * this object's collider, and keeps the cheapest. Outside play mode, Update handles inspector
 * toggles that swap or reverse points, smooth them through a DOTweenPath, or close the loop.
 * Gizmos draw the path and the start point.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[ExecuteInEditMode]
public class TrackData : MonoBehaviour {

    public bool BuildTrackData;
    public Vector3 StartingPoint = Vector3.zero;

    public List<Vector3> TrackPoints;
    public bool SwapVal;
    public int toSwap1;
    public int toSwap2;

    public bool ReverseVals;
    public bool addLoop;

    public bool ConvertToDoTween;

    /// <summary>
    /// A vertex joins the first group whose first vertex is closer than this distance.
    /// </summary>
    public float VertGroupThreshold = 2.0f;

    public bool DebugOnBuildAsGameobjects; // Not recommended

    public Vector3 gizmosOffset = Vector3.zero;

    public float collisionCheckRadius = 1.0f;
    /// <summary>
    /// Cost added to a segment whose midpoint sphere misses this object's collider, which pushes
    /// the ordering toward segments that lie on the track.
    /// </summary>
    public float collisionlessPenalty = 10f;

    /// <summary>
    /// Must be at least 1; otherwise trackPointsArray is empty, min stays -1 and the final lookup
    /// fails.
    /// </summary>
    public int solveAttempts = 25;


	void Update () {

        if (!Application.isPlaying)
        {
            // Both branches clear the flag, so one click builds once.
            if(BuildTrackData)
            {
                BuildData();
                BuildTrackData = false;
            }
            else
            {
                BuildTrackData = false;
            }
            
            if(SwapVal)
            {
                // Both indices must be valid positions in TrackPoints.
                Swap(ref TrackPoints, toSwap1, toSwap2);
                SwapVal = false;
            }

            if(ReverseVals)
            {
                TrackPoints.Reverse();
                ReverseVals = false;
            }

            if(ConvertToDoTween)
            {
                ConvertToDoTween = false;

                // The first point is saved so it can be put back after the smoothed points replace
                // the list; TrackPoints must not be empty here.
                var start = TrackPoints[0];

                var path = gameObject.GetComponent<DOTweenPath>();
                if (path == null)
                    path = gameObject.AddComponent<DOTweenPath>();
                path.pathType = PathType.CatmullRom;
                path.wps = TrackPoints;
                var dPoints = path.GetDrawPoints().ToList();

                if (dPoints.Count < 21)
                    return;
                TrackPoints = path.GetDrawPoints().ToList();
                // The first 21 draw points are dropped, and the saved start is put back in front.
                TrackPoints.RemoveRange(0, 21);
                TrackPoints.Insert(0, start);
               
                DestroyImmediate(gameObject.GetComponent<DOTweenPath>());
            }

            if(addLoop)
            {
                addLoop = false;

                // Appending the first point again closes the path, so the gizmo line ends back at
                // the start.
                TrackPoints.Add(TrackPoints[0]);
            }
        }
	}

    void BuildData()
    {
        // Needs a pb_Object on the same object; its vertices are used as local positions, and
        // later code turns them into world space with TransformPoint.
        pb_Object pb = GetComponent<pb_Object>();
        var pbv = pb.vertices;

        var groups = new List<List<Vector3>>();

        // Pass 1, group verts
        foreach(var vert in pbv)
        {
            // createNewGroup turns true when the vertex joins an existing group, so a new group is
            // made only while it stays false.
            bool createNewGroup = false;
            foreach(var g in groups)
            {
                if (g.Count == 0)
                    continue; //error?.. shouldn'at happen
                
                // Distance is measured only to the group's first vertex, so groups don't grow by
                // chaining. Example: with a threshold of 2, vertices at x = 0, 1.5 and 3 give the
                // groups {0, 1.5} and {3}.
                if(Vector3.Distance(vert, g[0]) < VertGroupThreshold)
                {
                    g.Add(vert);
                    createNewGroup = true;
                    break;
                }
                else
                {
                    continue;
                }
            }

            if(!createNewGroup)
            {
                var newL = new List<Vector3>();
                newL.Add(vert);
                groups.Add(newL);
            }
        }

        // Pass 2, Find point of each grouped vertices
        TrackPoints = new List<Vector3>();
        int counter = 0;
        foreach(var grp in groups)
        {
            Vector3 averagePoint = Vector3.zero;
            foreach (var v in grp)
            {
                averagePoint += v;
            }
            // Each group holds at least the vertex that created it, so this never divides by zero.
            averagePoint /= grp.Count;

            TrackPoints.Add(averagePoint);

            if(DebugOnBuildAsGameobjects)
            {
                GameObject test = new GameObject();
                test.transform.position = averagePoint;
                test.name = counter.ToString();
            }

            counter++;
        }

        var trackPointsArray = new List<Vector3>[solveAttempts];
        for (int h = 0; h < solveAttempts; ++h)
        {
            vp_Utility.RandomizeList<Vector3>(TrackPoints);



            // Find clostest point
            Vector3 minPoint = Vector3.one * float.MaxValue;
            // The distance to the float.MaxValue sentinel overflows to infinity, so the first real
            // point always beats it; index stays -1 only for an empty list.
            int index = -1;
            for (int k = 0; k < TrackPoints.Count; ++k)
            {

                if (Vector3.Distance(StartingPoint, TrackPoints[k]) < Vector3.Distance(StartingPoint, minPoint))
                {
                    minPoint = TrackPoints[k];
                    index = k;
                }
            }

            // The point nearest StartingPoint becomes element 0, the start of the track.
            Swap(ref TrackPoints, 0, index);

            // For each i, the later pairs (j, j+1) are compared by their cost from point i and
            // swapped so the cheaper one comes first. Passes repeat until one makes no swap, which
            // leaves TrackPoints[i+1] as the cheapest next point.
            for (int i = 0; i < TrackPoints.Count; ++i)
            {
                var testPoint = TrackPoints[i]; // First Point

                bool reset = true;
                for (int j = 0; j < TrackPoints.Count; ++j) // Loop Thru
                {
                    // A pass that reaches the last index with no swaps ends the scan for this i.
                    if (j + 1 == TrackPoints.Count && reset)
                        break;
                    if (!reset && j + 1 == TrackPoints.Count)
                    {
                        // Setting j to 0 restarts the pass; the loop's ++j makes it 1, and the j
                        // <= i check skips ahead anyway.
                        j = 0; // reset to beginning
                        reset = true;
                    }
                    else
                    {

                        if (j <= i)
                            continue;

                        bool cd = CollisionBetweenPoints(testPoint, TrackPoints[j]);
                        float Poffset = 0.0f;
                        if (!cd)
                            Poffset = collisionlessPenalty;

                        // j + 1 stays in range because the checks above stop before j reaches the
                        // last index.
                        bool cd2 = CollisionBetweenPoints(testPoint, TrackPoints[j + 1]);
                        float cdP = 0f;
                        if (!cd2)
                            cdP = collisionlessPenalty;

                        // Example: j is 3 away and off the collider, costing 3 + 10 = 13, while
                        // j+1 is 5 away and on it, costing 5; they swap.
                        if (Vector3.Distance(testPoint, TrackPoints[j]) + Poffset > Vector3.Distance(testPoint, TrackPoints[j+1]) + cdP)
                        {
                            Swap(ref TrackPoints, j, j +1);

                            reset = false;
                        }
                    }
                }
            }

            trackPointsArray[h] = new List<Vector3>(TrackPoints);
        }

        // Each attempt costs the sum of its segment lengths plus collisionlessPenalty for each
        // segment that misses the collider. The lowest cost wins, and a tie keeps the earlier
        // attempt.
        float minD = float.MaxValue;
        int min = -1;
        for(int i = 0; i < trackPointsArray.Length; ++i)
        {
            float d = 0.0f;
            for(int j = 0; j < trackPointsArray[i].Count -1; ++j)
            {
                d += Vector3.Distance(trackPointsArray[i][j], trackPointsArray[i][j + 1]);
                if(!CollisionBetweenPoints(trackPointsArray[i][j], trackPointsArray[i][j+1]))
                {
                    d += collisionlessPenalty;
                }
            }

            if(d < minD)
            {
                minD = d;
                min = i;
            }
        }


        TrackPoints = trackPointsArray[min];

    }

    bool CollisionBetweenPoints(Vector3 localPos, Vector3 localPos2)
    {
        // Midpoint of the segment in local space; it is converted to world space for the overlap
        // query.
        var targ = new Vector3((localPos.x + localPos2.x) / 2, (localPos.y + localPos2.y) / 2, (localPos.z + localPos2.z) / 2);
        var cols = Physics.OverlapSphere(transform.TransformPoint(targ), collisionCheckRadius);

        bool useP = false;
        foreach (var col in cols)
        {

            // Only the first Collider on this object counts; other colliders inside the sphere are
            // ignored.
            if (col == GetComponent<Collider>())
            {
                useP = true;
            }
        }
        if (useP)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Exchanges two entries in place; both indices must be in range.
    /// </summary>
    void Swap(ref List<Vector3> points, int swap1, int swap2)
    {
        Vector3 tmp = points[swap1];
        points[swap1] = points[swap2];
        points[swap2] = tmp;
    }


    /// <summary>
    /// Draws the points as connected magenta lines and StartingPoint as a green sphere, all
    /// converted from local to world space and shifted by gizmosOffset.
    /// </summary>
    void OnDrawGizmos()
    {
        if (TrackPoints != null && TrackPoints.Count > 0)
        {
            // Debug Line Array
            for (int i = 1; i < TrackPoints.Count; ++i)
            {
                Gizmos.color = Color.magenta;

                var posA = transform.TransformPoint(TrackPoints[i - 1]) + gizmosOffset;
                var posB = transform.TransformPoint(TrackPoints[i]) + gizmosOffset;

                Gizmos.DrawLine(posA, posB);
            }
        }

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.TransformPoint(StartingPoint) + gizmosOffset, 1.0f);
    }

}
