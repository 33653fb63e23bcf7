/*
 * Sets a thrown grenade's launch force and upward angle from its distance to the player, then
 * detonates it early on touching certain layers before its fuse starts.
 */
using UnityEngine;

public class HazmatGrenade : ShotgunGrenade
{
    public float minDist;
    public float maxDist;
    public float minUpAngle;
    public float maxUpAngle;
    public float minForce;
    public float maxForce;
    public float BonusThrowUpwardsForce = 7;
    protected override void OnEnable()
    {
        float dist = Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position);
        dist = Mathf.Clamp(dist, minDist, maxDist);
        // The ratio divides by maxDist rather than the span: with 5 and 20, a distance of 10 gives
        // 0.5.
        float frat = dist / maxDist;
        FireForce = Mathf.Lerp(minForce, maxForce, frat);
        UpAngleModification = Mathf.Lerp(minUpAngle, maxUpAngle, frat);
        // Only upward aim adds force: a forward.y of 0.5 adds 3.5 with the default 7, while level
        // or downward aim adds nothing.
        FireForce += Mathf.Clamp(transform.forward.y * BonusThrowUpwardsForce, 0.0f, BonusThrowUpwardsForce);
        base.OnEnable();
    }
    protected override void FixedUpdate()
    {
        if(!(myExploder.isFuseStarted)&&Physics.CheckSphere(transform.position,0.2f, Strafe_Utils.OnlyTheseLayers(0x1E)))
        {
            myExploder.Explode();
        }
        base.FixedUpdate();
    }
}
