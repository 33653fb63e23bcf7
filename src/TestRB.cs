using UnityEngine;

/// <summary>
/// Rigidbody mover that copies a CharacterController's shape, moves kinematically and lifts itself
/// over steps each frame.
/// </summary>
public class TestRB : MonoBehaviour
{

    public float skinWidth = 0.08f;
    public float speed;

    protected Rigidbody myRb;
    public float grav;
    public float stepHeight;
    protected CapsuleCollider myCapsule;

    public bool autoBuildFromCC;

    public bool manual;

    public bool randomTurning;

    protected static int layermask = -1;

    private void Start()
    {

        // Static mask, built once by the first instance.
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

        if (autoBuildFromCC)
        {
            autoBuildComponents();
        }

        // autoBuildComponents may already have set these, so look them up only if they are still
        // missing.
        if (myRb == null)
        {
            myRb = GetComponent<Rigidbody>();
        }
        if (myCapsule == null)
        {
            myCapsule = GetComponent<CapsuleCollider>();
        }
    }

    protected void autoBuildComponents()
    {
        //Rigidbody
        myRb = gameObject.AddComponent<Rigidbody>();
        // No gravity and frozen rotation; downward motion comes only from grav in FixedUpdate.
        myRb.freezeRotation = true;
        myRb.interpolation = RigidbodyInterpolation.Extrapolate;
        myRb.useGravity = false;
        myRb.mass = 500f;

        //Capsule collider 
        myCapsule = gameObject.AddComponent<CapsuleCollider>();
        //Copy the charactercontroller over

        CharacterController cc = gameObject.GetComponent<CharacterController>();
        float h = cc.stepOffset;

        myCapsule.height = cc.height;
        myCapsule.center = cc.center;
        myCapsule.radius = cc.radius;
        // The collider is shrunk by the step height and raised by half of it so its bottom sits a
        // step above the feet. Example: height 2 with step 0.4 gives a capsule of height 1.6 with
        // its center 0.2 higher.
        myCapsule.center += Vector3.up * h / 2f;
        myCapsule.height -= h;

        // The CharacterController is disabled so its collider doesn't clash with the new capsule.
        cc.enabled = false;

        skinWidth = cc.skinWidth;
        stepHeight = h;
    }

    private void Update()
    {
        if (manual) { return; }
        StepOffsetLift();
    }

    protected void MoveStep(Vector3 pos)
    {
        myRb.MovePosition(pos);
        //The rotation we wish to move towards is our actual rotation
        myRb.rotation = transform.rotation;
    }

    protected bool StepOffsetLift()
    {
        //Cast downwards from the current capsule head position
        //until a limit (the capsule height + step)

        Vector3 actualCenter = transform.TransformPoint(myCapsule.center);

        Vector3 displacedCapsule = transform.position - actualCenter;

        //Check for a ground hit, from the center of the capsule
        //downwards at its height (halved) plus the step height
        Ray r = new Ray(actualCenter, Vector3.down);

        Debug.DrawLine(r.origin, r.origin + (r.direction * (stepHeight + myCapsule.height / 2f - myCapsule.center.y)), Color.green, 1);

        RaycastHit hit;
        bool ret = false;

        if (Physics.Raycast(r,out hit, stepHeight + (myCapsule.height / 2f), layermask))
        {
            ret = true;
            //Lift the height of the object up to account for it
            //accuracy is within the skinwitdth
            //we also need to remember to account for the height that we moved the rigidbody capsule up, with regards to the characterControllers
            transform.position = displacedCapsule + hit.point + Vector3.up * (stepHeight + (myCapsule.height / 2f) - skinWidth);
        }

        // Velocity is cleared every call, so all movement comes from MovePosition.
        myRb.velocity = Vector3.zero;

        return ret;
    }

    public bool ManualMove(Vector3 pos)
    {
        MoveStep(pos);
        return StepOffsetLift();
    }

    private void FixedUpdate()
    {
        if (manual) { return; }
        if (randomTurning)
        {
            if (Random.value > 0.99f)
            {
                transform.rotation = Quaternion.Euler(0, Random.value * 360f, 0);
            }
        }

        // Moves speed and grav per physics step, not per second.
        MoveStep(transform.position + (transform.forward * speed) + (Vector3.down * grav));
    }
}
