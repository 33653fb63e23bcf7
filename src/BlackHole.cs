/*
 * Pulls rigidbodies, enemies and the player toward its centre on every trigger-stay step, harder
 * the closer they are, and kills enemies within 2 units of the centre. After LifeTime it blasts
 * and damages enemies in its radius once if ConnectedToWall, then shrinks and destroys itself 0.1
 * s later. CurrentStrafeMan, P and Ignore are shared between OnTriggerStay and OnTriggerExit to
 * track one player's pass through the hole. Radius is set in Start and read by both the pull and
 * the final blast.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class BlackHole :MonoBehaviour {
    public float LifeTime = 2.5f;

    public float MaxPullPlayer;
    public float MaxPullEnemy;
    public float MaxPullGeneric;

    public AudioClip explosion;
    public AudioMixerGroup group;
    AudioSource Myaudio;

    public bool ConnectedToWall;
    protected HashSet<Collider> RBs;
    protected HashSet<vp_FPController> Controllers;
    protected HashSet<GameObject> noRB;

    protected float Life;
    protected float Radius;

    StrafeMan_Controller CurrentStrafeMan;
    Plane P;
    bool Ignore;
    public bool isDead;

    public void Start() {
        RBs = new HashSet<Collider>();
        Controllers = new HashSet<vp_FPController>();
        noRB = new HashSet<GameObject>();
        // The world radius takes only the x scale, so a collider radius of 0.5 at scale 8 gives 4.
        Radius = gameObject.GetComponent<SphereCollider>().radius * transform.localScale.x;

        Myaudio = Strafe_Utils.PlayAudioAt(explosion, transform.position, 1f, 6f, 0f, group, false, 1f, 1.01f, 0ul);
    }

    public void LateUpdate() {
		// Once Life passes LifeTime this block runs every frame; isDead limits the blast and the
		// timer to the first such frame.
		Life += Time.deltaTime;
		if (Life > LifeTime) {
            if (ConnectedToWall && !isDead)
            {
                Collider[] Colliding = Physics.OverlapSphere(transform.position, Radius);
                foreach (Collider Coll in Colliding)
                {
                    Enemy_Controller ECon = Coll.gameObject.GetComponent<Enemy_Controller>();
                    if (ECon !=null) {
                        HealthHandler[] handlers = ECon.GetComponentsInChildren<HealthHandler>();
                        Rigidbody[] rigs = ECon.GetComponentsInChildren<Rigidbody>();
                        // Points from one unit above the enemy's origin toward the centre.
                        Vector3 push = (transform.position - (ECon.transform.position + Vector3.up)).normalized;

                        foreach (Rigidbody rig in rigs) {
                            if (rig == null) { continue; }
                            // VelocityChange ignores mass, adding 20 units per second directly.
                            rig.AddForce(push * 20f, ForceMode.VelocityChange);
                        }

                        foreach (HealthHandler hand in handlers) {
                            if (hand == null) { continue; }
                            hand.sendDamage(gameObject, hand, "BlackHole", 1000f, false);
                        }
                    }
                }
            }

            if (transform.localScale.x > 0f)
            {
                // Shrinks every axis by 10 units per second, about 0.17 per frame at 60 fps, until
                // x is no longer positive.
                transform.localScale -= Vector3.one * 10f * Time.deltaTime;
            }
            if (!isDead) {
                // isDead is still false only on the first frame past LifeTime, so only one destroy
                // timer is started.
                vp_Timer.In(.1f, DestroyMe);
            }

            isDead = true;
		}
	}

    protected void DestroyMe() {
        Destroy(gameObject);
    }

    public void OnTriggerStay(Collider C) {
        Rigidbody RB = C.gameObject.GetComponent<Rigidbody>();
        Enemy_Controller ECon = C.gameObject.GetComponent<Enemy_Controller>();
        StrafeMan_Controller SCon = C.gameObject.GetComponent<StrafeMan_Controller>();
        // Falloff is 1 at the centre and 0 at or beyond Radius; with Radius 4 and distance 1 it is
        // 0.75.
        float Falloff = Mathf.Clamp01(1f-(Vector3.Distance(C.transform.position,transform.position)/Radius));
        // The pull vector's length goes from 0.1 at the edge to 1 at the centre; at falloff 0.75
        // it is 0.775, so MaxPull values are scaled by that.
        Vector3 direction = Vector3.Lerp((transform.position - C.transform.position).normalized * .1f, (transform.position - C.transform.position).normalized, Falloff);

        if (RB != null) {
            RB.AddForce(direction * MaxPullGeneric, ForceMode.Acceleration);
            // Random torque of up to 25 about a random axis makes pulled debris tumble.
            RB.AddTorque(Random.value * 25f * Random.onUnitSphere);
        }

        if(ECon != null) {

            Vector3 push = (transform.position - (ECon.transform.position + Vector3.up)).normalized;
            if (ECon.Grounded) {
                // A grounded enemy's FallSpeed restarts at .01 before push.y is added below.
                ECon.FallSpeed = .01f;
            }
            ECon.AddForce(direction * MaxPullEnemy);
            ECon.FallSpeed += push.y / 10f;

            // Inside 2 units the enemy gets the same push and 1000 damage as the final blast, on
            // every trigger-stay step while it stays there.
            if (Vector3.Distance(ECon.transform.position, transform.position) < 2f)
            {
                HealthHandler[] handlers = ECon.GetComponentsInChildren<HealthHandler>();
                Rigidbody[] rigs = ECon.GetComponentsInChildren<Rigidbody>();



                foreach (Rigidbody rig in rigs)
                {
                    if (rig != null)
                    {
                        rig.AddForce(push * 20f, ForceMode.VelocityChange);
                    }
                }

                foreach (HealthHandler hand in handlers)
                {
                    if (hand != null)
                    {
                        hand.sendDamage(gameObject, hand, "BlackHole", 1000f, false);
                    }
                }
            }
        }

        if(SCon != null) {
            if(CurrentStrafeMan == null) {
                CurrentStrafeMan = SCon;
                // The plane, set on first contact, passes through the centre with its normal
                // pointing from one unit out from the centre toward the player's chest 1.2 above
                // the feet, so GetSide is true while the chest stays on the side it entered from.
                P = new Plane((SCon.transform.position + Vector3.up * 1.2f - (transform.position +(SCon.transform.position + Vector3.up * 1.2f - transform.position).normalized)).normalized, (transform.position));
            }

            if (SCon.Grounded) {
                // This runs even while Ignore is set.
                SCon.FallSpeed = .01f;
            }
            if (Ignore) { return; }

            if (P.GetSide(SCon.transform.position + Vector3.up * 1.2f))  {
                SCon.AddForce(direction * MaxPullPlayer);
                SCon.FallSpeed += direction.y / 10f;
            }
            else {
                // After the player crosses through the centre the pull stops until they leave the
                // trigger.
                Ignore = true;
            }
        }
	}

    public void OnTriggerExit(Collider C) {
        StrafeMan_Controller SCon = C.gameObject.GetComponent<StrafeMan_Controller>();

        if (SCon != null) {
            Ignore = false;
            // Clearing this makes the next entry build a new plane from the new approach.
            CurrentStrafeMan = null;
        }
    }
}
