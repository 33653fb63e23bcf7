/*
 * Path follower that moves in FixedUpdate with simple gravity and jumping. Vertical speed builds
 * in dy, resets on landing and is replaced by jumpHeight when a jump is requested. Horizontal
 * velocity comes from the path when grounded or when ground isn't required; otherwise the previous
 * step's velocity is reused. The result drives the first mover present: RVO controller,
 * CharacterController, Rigidbody force, or plain translation.
 */
using UnityEngine;
using Pathfinding;

public class basicAi : AIPath {
	public bool moving;

    /// <summary>
    /// One-shot request, consumed and cleared by the next FixedUpdate.
    /// </summary>
    protected bool jump;

    public float aggroRadius = 10f;

    /// <summary>
    /// Base for the jump speed: speed 4 with modifier 2 gives 8 during a jump.
    /// </summary>
    protected float originalSpeed;

    public float jumpSpeedModifier = 2f;

    public float jumpHeight = 2;

    public float gravScale = 1f;

    private Vector3 prevDir;

    /// <summary>
    /// When true, airborne steps reuse prevDir instead of a fresh path velocity.
    /// </summary>
    protected bool requireGround = true;

    protected int bitMask = ~0;

    protected float dy;

    protected override void Start()
    {
        base.Start();
        prevDir = new Vector3(0, 0, 0);
        originalSpeed = speed;
    }

    public virtual void FixedUpdate()
    {

        //Full canMove override
        if (!canMove) { return; }

        // Gravity builds up in dy while airborne; a jump replaces it.
        if (controller != null && controller.isGrounded && dy < 0) { dy = 0f; }
        // With gravity -9.81, scale 1 and a 0.02 step, dy drops by about 0.196 each step.
        dy += Physics.gravity.y * gravScale * Time.fixedDeltaTime;

        //Commands are: jump, walk, stop

        if (jump)
        {
            // Overwrites dy, so a jump ignores any fall speed built up so far.
            dy = jumpHeight;
            jump = false;
            speed = originalSpeed * jumpSpeedModifier;
        }

        Vector3 vecTo;

        //try to get a prev dir when not grounded

        if ((controller == null || controller.isGrounded) && requireGround)
        {
            vecTo = CalculateVelocity(GetFeetPosition());
        }
        else if (requireGround)
        {
            // Airborne with ground required: keeps last step's horizontal velocity.
            vecTo = prevDir;
        }
        else
        {
            vecTo = CalculateVelocity(GetFeetPosition());
        }

        //Get the direction as of now (if used in the air)
        prevDir = vecTo;

        // The velocity stored as prevDir excludes dy, so gravity is counted once per step.
        vecTo.y += dy;

        RotateTowards(targetDirection);

        if (rvoController != null)
        {
            rvoController.Move(vecTo);
        }
        else if (controller != null)
        {
            Vector3 a = controller.transform.position;

            controller.Move(vecTo * Time.fixedDeltaTime);

            Vector3 b = controller.transform.position;

            // Counts as moving only if the controller shifted more than 0.01 units this step.
            if (Vector3.Distance(a, b) > 0.01)
            {
                moving = true;
            }
            else
            {
                moving = false;
            }

        }
        else if (rigid != null)
        {
            // Uses the default ForceMode.Force with the velocity as the force.
            rigid.AddForce(vecTo);
        }
        else
        {
            // Time.deltaTime inside FixedUpdate returns the fixed step, so this matches the
            // controller branch.
            transform.Translate(vecTo * Time.deltaTime, Space.World);
        }
    }

    protected override void OnEnable()
    {
        // Replaces AIPath's OnEnable without calling it and only re-allows searching.
        canSearchAgain = true;

        //Set the last found position as the current position
        //otherwise velocity calculation fails
        lastFoundWaypointPosition = GetFeetPosition();
    }

    protected void setTargetToPlayer()
    {

        // Needs a vp_FPPlayerEventHandler in the scene, since player is dereferenced directly.
        vp_FPPlayerEventHandler player = FindObjectOfType(typeof(vp_FPPlayerEventHandler)) as vp_FPPlayerEventHandler;
        target = player.gameObject.transform;
    }

    protected virtual void newRandomPath(int gScore, OnPathDelegate del)
    {
        int randomScore = gScore;

        // del goes only to StartPath, and mask -1 sets every graph bit.
        path = RandomPath.Construct(transform.position, randomScore, null);

        Seeker seeker = GetComponent<Seeker>();

        seeker.StartPath(path, del, -1);

    }

    protected virtual bool checkAggro(Vector3 pos, float r)
    {

        if (Vector3.Distance(pos, gameObject.transform.position) <= r)
        {

            return true;
        }

        return false;
    }

    /// <summary>
    /// As in Enemy_Path, every hit along the sphere cast is checked, so obstacles in front of the
    /// target don't block a match.
    /// </summary>
    protected virtual bool checkAggroSphereCast(GameObject GOTarget, Vector3 direction, float length, float thickness)
    {
        Ray ray = new Ray(transform.position, direction);

        RaycastHit[] bulletHits = Physics.SphereCastAll(ray, thickness, length);

        foreach (RaycastHit bulletHit in bulletHits)
        {
            if (GOTarget == bulletHit.collider.gameObject)
            {
                // player is visible to enemy 
                return true;
            }

        }
        return false;
    }

}
