/*
 * Lift volume that pushes whatever stays in its trigger upward. The player and enemies get their
 * fall speed raised by force per fixed step until it reaches maxUpForce, and grounded ones also
 * get a motor Y throttle of 0.01. Other rigidbodies get rigidForce added to their vertical
 * velocity, clamped at maxUpForceRigid. When PlayInside is set, the player entering and leaving
 * also switches the lift sound and mixer snapshots.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class PowerLift : MonoBehaviour
{
    public float force = 1;
    public float maxUpForce = 0.2f;
    public float maxUpForceRigid = 1;
    public float rigidForce = 1;

    public AudioClip[] lift;
    public AudioSource PlayInside;
    private bool playerInside;
    public AudioMixerSnapshot outside;
    public AudioMixerSnapshot normal;
    public AudioMixerGroup group;

    public void OnTriggerStay(Collider col)
    {
        if(col.gameObject.GetComponent<vp_FPController>()!=null)
        {
            vp_FPController pController = col.gameObject.GetComponent<vp_FPController>();
            if(pController.Grounded)
            {
                pController.setMotorThrottleY(0.01f);
            }

            if(pController.getFallSpeed()<maxUpForce)
            {
                // Each call adds force times fixedDeltaTime; for example, force 1 with a 0.02 s
                // step adds 0.02. The cap is checked before adding, so the result can exceed
                // maxUpForce by at most one increment.
                pController.setFallSpeed(pController.getFallSpeed()+(force * Time.fixedDeltaTime));
            }
            playerInside = true;
        } else if(col.gameObject.GetComponent<Enemy_Controller>()!=null)
        {
            Enemy_Controller pController = col.gameObject.GetComponent<Enemy_Controller>();
            if (pController.Grounded)
            {
                pController.setMotorThrottleY(0.01f);
            }

            if (pController.getFallSpeed() < maxUpForce)
            {
                pController.setFallSpeed(pController.getFallSpeed() + (force * Time.fixedDeltaTime));
            }
        } else if(col.gameObject.GetComponent<Rigidbody>()!=null)
        {
            Rigidbody rb = col.gameObject.GetComponent<Rigidbody>();
            // Horizontal velocity is kept. For example, a y velocity of 0.5 with rigidForce 1 and
            // maxUpForceRigid 1 gives 1.5, which is clamped to 1.
            if(rb.velocity.y < maxUpForceRigid)
            {
                Vector3 ov = rb.velocity;
                float vel = ov.y;
                vel += rigidForce;
                if(vel>maxUpForceRigid)
                {
                    vel = maxUpForceRigid;
                }
                rb.velocity = new Vector3(ov.x,vel,ov.z);
            }
        }
    }
    public void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.GetComponent<vp_FPController>() != null)
        {
            vp_FPController pController = col.gameObject.GetComponent<vp_FPController>();
            pController.setMotorThrottleY(0.01f);
            // The sound changes only if PlayInside is already set. The old source is stopped and
            // replaced by a new non-spatial source playing a random lift clip.
            if (this.PlayInside != null)
            {
                this.PlayInside.Stop();
                this.normal.TransitionTo(0.05f);
                this.PlayInside = Strafe_Utils.PlayAudioAt(this.lift[UnityEngine.Random.Range(0, this.lift.Length)], base.transform.position, 1f, 20f, 0f, this.group, false, 1f, 1.01f, 0uL);
                this.PlayInside.spatialBlend = 0f;
            }
        }
    }
    public void OnTriggerExit(Collider col)
    {
        if (col.gameObject.GetComponent<vp_FPController>() != null)
        {

            if (this.PlayInside != null)
            {
                // Fades to the outside snapshot over 2 s, but the lift source itself is not
                // stopped here.
                this.outside.TransitionTo(2f);
            }
            vp_FPController pController = col.gameObject.GetComponent<vp_FPController>();
            pController.setMotorThrottleY(0.01f);
        }
    }
}
