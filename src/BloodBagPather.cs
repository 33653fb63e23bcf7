/*
 * Drives a blood bag by setting its Rigidbody velocity every frame. Outside seek it rotates toward
 * the target and uses speed divided by 10000; in seek it uses speed2 without rotating. Reaching a
 * target while wandering asks BloodBag_Controller for a new wander.
 */
using UnityEngine;

public class BloodBagPather : RigidBody_Pather
{
    private BloodBag_Controller bbc;

    public float speed2 = 10f;

    protected override void Start()
    {
        base.Start();

        bbc = gameObject.GetComponent<BloodBag_Controller>();

        GetComponent<Rigidbody>().maxAngularVelocity = 100f;
    }

    public override void OnTargetReached()
    {
        if (m_EventHandler.Wander.Active)
        {
            bbc.NewWander();
        }
    }

    public override void Update()
    {
        if (!canMove) { return; }

        // Lowers the stored direction's y by 0.2 before it is used this frame.
        targetDirection.y = targetDirection.y - 0.2f;

        if (!m_EventHandler.Seek.Active)
        {
            RotateTowards(targetDirection);
            rigid.velocity = speed / 10000f * targetDirection;
        }
        else
        {
            rigid.velocity = targetDirection * speed2;
        }
    }
}
