/*
 * Makes a launched rigidbody stick to whatever it first hits. OnEnable unparents the body and
 * fires it along its forward axis. On the first collision it picks the sticky point nearest the
 * contact, turns and moves itself so that point lies on the surface, freezes as kinematic, and
 * parents itself to the collider it hit. It then calls the OnStick and Calls hooks, in that order.
 */
using UnityEngine;

[DisallowMultipleComponent]
public abstract class StickyBody : MonoBehaviour
{
    [SerializeField]
    protected Transform[] StickyPoints;

    [SerializeField]
    protected float OffsetFromStickPoint;

    [SerializeField]
    public float Velocity = 3;

    [SerializeField]
    public Vector3 AngularVelocity = Vector3.zero;

    protected Transform chosenStickyPoint;
    protected Vector3 beforeCollisionVelocity;

    private Rigidbody _rigidbody;

    /// <summary>
    /// Looks up the Rigidbody once and caches it, so later reads reuse the cached component.
    /// </summary>
    protected Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            return _rigidbody;
        }
    }

    /// <summary>
    /// Unparenting first frees the body from any earlier sticky parent. Velocity and spin are set
    /// again on every enable.
    /// </summary>
    protected virtual void OnEnable()
    {
        transform.parent = null;
        rigidbody.velocity = transform.forward * Velocity;
        rigidbody.angularVelocity = AngularVelocity;
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnCollisionEnter(Collision col)
    {
        if (rigidbody == null && rigidbody == null)
        {
            Debug.LogWarning("For some reason we still not getting a rigidbody component?", this);
            return;
        }

        // A stuck body is kinematic: another body hitting it does not stick it again.
        if (rigidbody.isKinematic)
        {
            return;
        }

        //save the velocity, so we can calculate a new rotation
        beforeCollisionVelocity = rigidbody.velocity;

        //get collision point
        ContactPoint cntPoint = col.contacts[0];

        chosenStickyPoint = GetClosestStickyPointTransform(cntPoint.point);

        SnapToPositionUsingTransform(chosenStickyPoint, cntPoint.point, cntPoint.normal);

        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;

        // Keeps the world pose while parenting, so the body moves along with whatever it stuck to.
        transform.SetParent(col.collider.transform, true);

        OnStick(col);

        this.Calls();
    }

    protected virtual void Calls()
    {
    }

    /// <summary>
    /// The rotation turns the chosen point's forward to face into the surface. The signed distance
    /// from that point's plane to the contact then moves the body along that forward, so the point
    /// lands on the contact, shifted further by OffsetFromStickPoint.
    /// </summary>
    protected void SnapToPositionUsingTransform(Transform stickyPoint, Vector3 position, Vector3 normal)
    {
        //use normal for rotatio
        Quaternion fromToRot = Quaternion.FromToRotation(stickyPoint.forward, -normal);

        //step 3 //rotate
        transform.rotation = fromToRot * transform.rotation;

        //use contact position for position

        // Determine distane to contact
        Plane stickyplane = new Plane(stickyPoint.forward, stickyPoint.position);
        float dist = stickyplane.GetDistanceToPoint(position);

        // Translate straight up to contact point
        transform.position += dist * stickyPoint.forward + OffsetFromStickPoint * stickyPoint.forward;
    }

    /// <summary>
    /// Compares squared distances, which gives the same order without square roots. On a tie the
    /// earlier point is kept, and an empty array yields null.
    /// </summary>
    protected Transform GetClosestStickyPointTransform(Vector3 pos)
    {
        Transform chosenPoint = null;
        float closestDistSqr = float.MaxValue;

        for (int i = 0; i < StickyPoints.Length; i++)
        {
            Transform point = StickyPoints[i];
            float dist = Vector3.SqrMagnitude(point.position - pos);

            if (dist < closestDistSqr)
            {
                closestDistSqr = dist;
                chosenPoint = point;
            }
        }

        return chosenPoint;
    }

    protected virtual void OnStick(Collision col)
    {
    }
}
