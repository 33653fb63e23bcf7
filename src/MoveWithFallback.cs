/*
 * Moves an object by capsule casts using its CharacterController's shape, and switches to
 * CharacterController.Move after collisions. Move uses the custom path only once colThresh (10)
 * collision-free steps have passed in a row; any side hit, or any blocked horizontal cast, resets
 * that count to zero. The custom move casts the horizontal and vertical parts of the delta
 * separately, then snaps down to the ground with a short ray. Start builds a shared layer mask
 * once, optionally copies skin and step from the controller, and caches the capsule ends.
 */
using UnityEngine;

public class MoveWithFallback : MonoBehaviour
{

    public float skinWidth;
    public float stepHeight;
    public bool autoBuild;
    public LayerMask collisionMask;

    protected CharacterController myCC;

    public bool drawGizmo;

    public bool randomDirection;

    public bool manual;

    public float speed;

    public float grav;

    /// <summary>
    /// Consecutive collision-free steps; it starts at colThresh so the first Move takes the custom
    /// path.
    /// </summary>
    protected int noCol;

    protected Vector3 localCapsuleCenter;
    protected Vector3 localCapsuleTop;
    protected Vector3 localCapsuleBottom;

    /// <summary>
    /// Static scratch array shared by all instances; _move overwrites both entries before reading
    /// them.
    /// </summary>
    protected static Vector3[] MoveComponents = new Vector3[]
    {
        Vector3.zero,Vector3.zero
    };

    /// <summary>
    /// -1 means not built yet; the first Start builds it and every later instance reuses it.
    /// </summary>
    protected static int layermask = -1;

    protected int colThresh = 10;

    private void Start()
    {

        if (layermask == -1)
        {
            layermask = Strafe_Utils.OnlyTheseLayers(new int[]{ 
                LayerNumber.World,
                1,
                2,
                4,
                5,
                LayerNumber.MapUI,
                LayerNumber.LockedDoors,
                11,
                LayerNumber.Interactable,
                31,
                LayerNumber.Player,
                28,
                27,
                25,
                24,
                22,
                21,
                20,
                LayerNumber.Items,
                LayerNumber.IgnorePlayerWeapons,
                17,
                LayerNumber.Enemies});
        }

        myCC = GetComponent<CharacterController>();
        noCol = colThresh;

        if (autoBuild)
        {
            // Runs before buildLocalCache so the cached points use the controller's skin and step.
            autoBuildFromCC();
        }

        if (randomDirection)
        {
            transform.rotation = Quaternion.Euler(0, Random.value * 360f, 0);
        }


        buildLocalCache();

    }

    private void buildLocalCache()
    {
        // With height 2, radius 0.5, skin 0.08 and step 0.3, the top end is 0.42 above the centre
        // and the bottom end 0.12 below it. The raised bottom keeps obstacles lower than the step
        // out of the cast.
        localCapsuleCenter = myCC.center;
        localCapsuleTop = Vector3.up * (myCC.height / 2f - myCC.radius - skinWidth);
        localCapsuleBottom = Vector3.down * (myCC.height / 2f - stepHeight - myCC.radius - skinWidth);
    }

    public void autoBuildFromCC()
    {
        skinWidth = myCC.skinWidth;
        stepHeight = myCC.stepOffset;
    }

    public void Move(Vector3 delta)
    {
        if (noCol >= colThresh)
        {
            _move(delta);
        }
        else
        {
            fallbackMove(delta);
        }
    }

    protected void fallbackMove(Vector3 Delta)
    {
        CollisionFlags cf = myCC.Move(Delta);

        // Any side contact resets the count; a free step adds one toward colThresh.
        if ((cf & CollisionFlags.Sides) == CollisionFlags.Sides)
        {
            noCol = 0;
        }
        else
        {
            noCol++;
        }
    }

    protected void _move(Vector3 Delta)
    {

        // Horizontal part first, vertical second, so a horizontal block is detected before any
        // vertical move.
        MoveComponents[0] = new Vector3(Delta.x, 0, Delta.z);
        MoveComponents[1] = new Vector3(0, Delta.y, 0);

        Vector3 pos = transform.position;

        RaycastHit hit;
        Vector3 actualCenter = Vector3.zero;

        for (int i = 0; i < MoveComponents.Length; i++)
        {

            actualCenter = transform.position + localCapsuleCenter;
            Vector3 p1 = actualCenter + localCapsuleTop;
            Vector3 p2 = actualCenter + localCapsuleBottom;

            // The cast reaches the move length plus three skin widths, with a radius shrunk by one
            // skin.
            float castLength = MoveComponents[i].magnitude + skinWidth * 2f;
            float extra = skinWidth;

            if (Physics.CapsuleCast(p1, p2, myCC.radius - skinWidth, MoveComponents[i].normalized, out hit, castLength + extra, layermask, QueryTriggerInteraction.Ignore))
            {

                // A horizontal hit, or a vertical hit on an enemy, restores the starting position
                // and retries the whole delta through fallbackMove with the count at zero.
                if (hit.collider.gameObject.layer == LayerNumber.Enemies || i == 0)
                {
                    transform.position = pos;
                    noCol = 0;
                    fallbackMove(Delta);
                    return;
                }

                transform.position += MoveComponents[i].normalized * (hit.distance - skinWidth * 2);

            }
            else
            {
                transform.position += MoveComponents[i];
                if (i == 0)
                {
                    // Only clear horizontal casts count toward returning to the custom path.
                    noCol++;
                }
            }

        }



        //Do a downcast check to fix terrain bumps

        actualCenter = transform.position + localCapsuleCenter;

        Ray r = new Ray(actualCenter, Vector3.down);

        // The ray runs half the height plus the skin from the capsule centre; a hit sets the
        // transform one skin above the ground point.
        if (Physics.Raycast(r, out hit, myCC.height / 2f + skinWidth, layermask))
        {
            transform.position = hit.point + (Vector3.up * skinWidth);
        }
    }

}
