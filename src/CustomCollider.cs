/*
 * Tests whether two objects overlap, using the box and sphere colliders that Initialize caches on
 * each. Intersection reads only those cached fields, so Initialize must run on both objects first;
 * it then chooses a world-space sphere distance test or an axis-aligned bounds test.
 */
using UnityEngine;

public class CustomCollider : MonoBehaviour
{
    protected BoxCollider myCustomBoxCollider;
    protected SphereCollider myCustomSphereCollider;

    public BoxCollider MyBoxCollider
    {
        get
        {
            return myCustomBoxCollider;
        }
    }

    /// <summary>
    /// Caches whichever collider kinds sit on this object and turns them into triggers; a kind that
    /// is absent stays null and Intersection skips it.
    /// </summary>
    public void Initialize()
    {
        myCustomBoxCollider = GetComponent<BoxCollider>();
        if (myCustomBoxCollider != null)
        {
            myCustomBoxCollider.isTrigger = true;
        }

        myCustomSphereCollider = GetComponent<SphereCollider>();
        if (myCustomSphereCollider != null)
        {
            myCustomSphereCollider.isTrigger = true;
        }
    }

    public static bool Intersection(CustomCollider c1, CustomCollider c2)
    {
        // Sphere pairs are checked first, so an object holding both kinds uses the sphere test
        // whenever the other side has a sphere.
        if (c1.myCustomSphereCollider != null && c2.myCustomSphereCollider != null)
        {
            return IntersectionSpheres(c1.myCustomSphereCollider, c2.myCustomSphereCollider);
        }
        else if (c1.myCustomBoxCollider != null && c2.myCustomBoxCollider != null)
        {
            return IntersectionBounds(c1.myCustomBoxCollider, c2.myCustomBoxCollider);
        }
        else if (c1.myCustomSphereCollider != null && c2.myCustomBoxCollider != null)
        {
            // Mixed pairs compare the sphere's axis-aligned bounds box with the box's bounds, not
            // the true sphere shape.
            return IntersectionBounds(c1.myCustomSphereCollider, c2.myCustomBoxCollider);
        }
        else if (c1.myCustomBoxCollider != null && c2.myCustomSphereCollider != null)
        {
            return IntersectionBounds(c1.myCustomBoxCollider, c2.myCustomSphereCollider);
        }

        // Reached when either side has no cached collider, including when Initialize never ran on
        // it.
        return false;
    }

    protected static bool IntersectionSpheres(SphereCollider sc1, SphereCollider sc2)
    {
        // Compares world-space centers, with each radius scaled by its transform.
        float Distance = Vector3.Distance(sc1.transform.TransformPoint(sc1.center), sc2.transform.TransformPoint(sc2.center));
        // Strictly greater, so spheres that only touch report no overlap.
        if (WorldRadius(sc1) + WorldRadius(sc2) > Distance)
        {
            return true;
        }
        return false;
    }

    private static float WorldRadius(SphereCollider sc)
    {
        Vector3 scale = sc.transform.lossyScale;
        // Takes the largest absolute scale axis: radius 2 with lossyScale (1, 3, -0.5) gives 6.
        return sc.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        BoxCollider bc = GetComponent<BoxCollider>();
        Gizmos.DrawCube(bc.bounds.center, bc.bounds.size);
    }

    protected static bool IntersectionBounds(Collider c1, Collider c2)
    {
        return c1.bounds.Intersects(c2.bounds);
    }
}
