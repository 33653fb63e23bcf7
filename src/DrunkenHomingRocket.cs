/*
 * Fires a homing rocket that picks a flying enemy near the player's view ray, launches from one of
 * four cycling muzzles, flies straight until a delay runs out, and then steers toward the target
 * or a fixed point while wobbling and rolling. Start uses the static fields so that one search
 * serves each volley of four rockets. LateUpdate ramps up the wobble over a warm-up period, turns
 * and moves the rocket, and sweeps a sphere ahead of it every frame. Explode runs on contact: it
 * applies area damage with falloff, pushes nearby bodies and the player, spawns effects and
 * destroys the rocket.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DrunkenHomingRocket : MonoBehaviour {
    /// <summary>
    /// Shared by all rockets of this class. It cycles 0, 1, 2, 3 and back to 0, selecting the
    /// muzzle and deciding which rocket searches for a target.
    /// </summary>
    public static int missleNum = 0;

	public float maxDamage = 20;
	public float explosionDamageRadius = 2;
	public float explosionForceRadius = 2;

    public float Speed;
    public float FinalSpeed;

    public float rocketRadius = 1;

    public float MaxDeltaRotate;
    public float drunkSpin = 10;
    public float DrunkDeviation = 1;
    
    public float Force;
    public AudioSource rocketTrail;
    public float RocketJumpModifier = 0.1f;

    public float drunkWarmUp;

    /// <summary>
    /// Holds the inspector value of DrunkDeviation, captured in Start, because LateUpdate
    /// overwrites DrunkDeviation while the wobble ramps up.
    /// </summary>
    protected float maxDiviation;
    protected float lifeTime;

    public float waverUpdateRate = 0.4f;

    public GameObject ExplosionDecal;

    protected float waverUpdate;
    protected float currentDeviation;

	private ParticleSystem ps;

	public GameObject ImpactPrefab;

    protected Transform PlayerCam;
    protected Enemy_Controller myTarget;

    /// <summary>
    /// Static, so the rocket fired while missleNum is 0 chooses the target and the next three
    /// rockets reuse it.
    /// </summary>
    public static Enemy_Controller target;

    /// <summary>
    /// Seconds of straight flight at the initial Speed, before homing begins and Speed switches to
    /// FinalSpeed.
    /// </summary>
    public float Delay = 2f;

    /// <summary>
    /// Point steered toward when there is no target: 100 units down the aim ray, or 100 units ahead
    /// of the rocket while it is homing.
    /// </summary>
    protected Vector3 FixedWiff;

    public AudioClip[] ProjectileLoops;

    void Start () {
        rocketTrail.clip = ProjectileLoops[UnityEngine.Random.Range(0, ProjectileLoops.Length)];
        rocketTrail.Play();

        Ray r = new Ray(StrafeMan_Controller.playerComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
        
        // Only the first rocket of each cycle of four searches. A sphere of radius 8 is swept 50
        // units along the camera ray, and the hit whose transform is nearest the player wins.
        if (missleNum == 0) {
            RaycastHit[] hits = Physics.SphereCastAll(r, 8, 50, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.EnemiesFlying }));
            int closestTarget = 0;
            float closestDist = 1000;

            for (int i = 0; i < hits.Length; i++) {
                float dist = Vector3.Distance(hits[i].transform.position, r.origin);
                if (dist < closestDist) {
                    closestDist = dist;
                    closestTarget = i;
                }
            }
            if (hits.Length > 0) {
                // Takes the Enemy_Controller from the root object, so a hit on any child collider
                // selects the whole enemy.
                target = hits[closestTarget].transform.root.GetComponent<Enemy_Controller>();
            } else {
                target = null;
            }
        }

        if (target == null) {
            FixedWiff = r.GetPoint(100);
        }

        maxDiviation = DrunkDeviation;
        myTarget = target;
        PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform;
        ps = GetComponentInChildren<ParticleSystem>();
        currentDeviation = 0;

        // Needs scene objects named muzzle0 to muzzle3. The random roll about the forward axis
        // starts each rocket's spin at a different angle.
        Transform rot = GameObject.Find("muzzle" + missleNum).transform;
        transform.position = rot.position;
        transform.rotation = Quaternion.LookRotation(rot.forward);
        transform.Rotate(transform.forward, 360 * UnityEngine.Random.value, Space.World);

        // Advances after the search, so the value 0 is seen by one rocket per cycle.
        if (missleNum < 3) {
            missleNum++;
        } else {
            missleNum = 0;
        }
    }
    
    void LateUpdate() {
        lifeTime += Time.deltaTime;

        // Ramps the wobble linearly: with drunkWarmUp 2 and maxDiviation 10, DrunkDeviation is 2.5
        // at lifeTime 0.5.
        if(lifeTime < drunkWarmUp) {
            DrunkDeviation = Mathf.Lerp(0, maxDiviation, lifeTime / drunkWarmUp);
            DrunkDeviation = Mathf.Clamp(DrunkDeviation, 0, maxDiviation);
        } else {
            DrunkDeviation = maxDiviation;
        }

        waverUpdate += Time.deltaTime;
        if(waverUpdate > waverUpdateRate) {
            // Picks a new yaw rate between -D/2 and D/2 every waverUpdateRate seconds. With D at
            // 10, the rocket yaws between -5 and 5 degrees per second until the next pick.
            currentDeviation = DrunkDeviation * UnityEngine.Random.value - (DrunkDeviation) / 2;
            waverUpdate = 0;
        }

        // The two homing branches exclude each other, and Delay only counts down in the else
        // branch. MaxDeltaRotate is passed as degrees per frame and is not multiplied by
        // Time.deltaTime.
        if(myTarget != null && Delay < 0) {
            Speed = FinalSpeed;
            // Aims one unit above the target's pivot. Because FixedWiff is refreshed every frame,
            // a rocket whose target later reads null keeps its current heading.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((myTarget.transform.position + Vector3.up - transform.position).normalized), MaxDeltaRotate);
            FixedWiff = transform.position + transform.forward * 100;
            transform.Rotate(new Vector3(0, 0, drunkSpin * Time.deltaTime));
            transform.Rotate(new Vector3(0, currentDeviation * Time.deltaTime, 0)); 
        } else {
            Delay -= Time.deltaTime;
        }

        if(myTarget == null && Delay < 0) {
            Speed = FinalSpeed;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((FixedWiff - transform.position).normalized), MaxDeltaRotate);
            transform.Rotate(new Vector3(0, 0, drunkSpin * Time.deltaTime));
            transform.Rotate(new Vector3(0, currentDeviation * Time.deltaTime, 0));
        }

        Vector3 dir = transform.forward * Speed * Time.deltaTime;
        
        Ray r = new Ray(transform.position, transform.forward);
        RaycastHit h;
        // The cast reaches twice this frame's step: at Speed 50 and 0.02 s the rocket moves 1 unit
        // but checks 2, so contact is caught before it passes a surface. The player's own layers
        // are excluded.
        if (Physics.SphereCast(r, rocketRadius, out h, Speed * 2 * Time.deltaTime, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Bullets, LayerNumber.IgnorePlayerWeapons, LayerNumber.Player }))) {
            Explode(h, r);
        } else {
            transform.position = (transform.position + dir);
        }
    }
	private void Explode(RaycastHit hitInfo, Ray ray) {
        // Pulls the rocket 1.8 units back along its path, so the blast centre sits in front of the
        // surface.
        transform.position = hitInfo.point - transform.forward * 1.8f;
        Speed = 0;
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies) {
            // Counts a hit on either enemy layer toward the level's hit total, even when no
            // Enemy_Controller is found.
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
            Enemy_Controller enemy = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (enemy != null) {
                enemy.rocketHit(hitInfo);
            }
        }


		if (ImpactPrefab != null) {
			// Offset 0.4 units out along the normal, then nudged 0.01 along its local forward,
			// which LookRotation has aligned with the normal.
			GameObject impact = vp_Utility.Instantiate(ImpactPrefab, hitInfo.point + hitInfo.normal * 0.4f, Quaternion.LookRotation(hitInfo.normal)) as GameObject;
			impact.transform.Translate(Vector3.forward * 0.01f);
		}
		if (ExplosionDecal != null) {
            // The decal is placed only when DoesSurfaceBreakHeightVariance returns false. It gets
            // a random roll and a 0.05 lift off the surface, and is parented to the hit object so
            // it moves with it.
            if (!Spawner1.DoesSurfaceBreakHeightVariance(hitInfo, ray.origin, 0.35f, 0.01f)) {
                GameObject blastMark = Instantiate(ExplosionDecal, hitInfo.point + hitInfo.normal * 0.05f, Quaternion.LookRotation(hitInfo.normal) * Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.forward)) as GameObject;
                blastMark.transform.localScale = Vector3.one * 2;
                blastMark.transform.SetParent(hitInfo.transform, true);
            }
        }

        Strafe_Utils.applyAudioAggro(transform.position, 40, 3, null, "Default", -1);

        FracturedChunk FC = hitInfo.collider.GetComponent<FracturedChunk>();
        if (FC != null) {
            FC.DetachFromObject(true);
        }

        // Candidates come from the force radius, so a damage radius larger than
        // explosionForceRadius reaches no farther.
        Collider[] overlapHits = Physics.OverlapSphere(transform.position, explosionForceRadius);
        Vector3 explosionSource = transform.position;
        // Lowering the source 1.5 units gives an upward component to the push on anything level
        // with the blast.
        explosionSource.y -= 1.5f;

        vp_FPController FPC = null;
        // Stops a HealthHandler that owns several colliders in the sphere from taking damage more
        // than once.
        HashSet<HealthHandler> damagedHandlers = new HashSet<HealthHandler>();

        foreach (Collider c in overlapHits)
        {
            HealthHandler h = HealthHandler.getHandler(c.gameObject);
            Vector3 diff = c.gameObject.transform.position - transform.position;

            float distance = diff.sqrMagnitude;

            // Example with both radii at 2 and maxDamage 20: a collider whose transform is 1 unit
            // away gives 1 - 1/4 = 0.75, so 15 damage after the int cast. Distance is measured to
            // the transform's position, not the collider's surface.
            float damageForce = explosionDamageRadius * explosionDamageRadius;
            // Falloff uses squared distance, so it drops faster near the centre; beyond the radius
            // the value is clamped to zero.
            float pctFromDamage = Mathf.Clamp01(1.0f - (distance / damageForce));

            float radiusForce = explosionForceRadius * explosionForceRadius;
            float pctFromForceRadius = Mathf.Clamp01(1.0f - (distance / radiusForce));
            if (h != null)
            {
                if (damagedHandlers.Add(h))
                    h.sendDamage(this.gameObject, h, "Bazooka", (int)(pctFromDamage * maxDamage), false);
                // The player is pushed once per explosion, and only through a player collider that
                // has a HealthHandler. The velocity push is scaled by 0.002, and the vertical
                // motor throttle gains the upward part times RocketJumpModifier.
                if (FPC == null && c.transform.root == StrafeMan_Controller.playerGameObject.transform)
                {
                    FPC = c.transform.root.GetComponent<vp_FPController>();
                    FPC.AddForce((FPC.transform.position - explosionSource).normalized * pctFromForceRadius * Force * 0.002f);
                    FPC.setMotorThrottleY((FPC.transform.position - explosionSource).normalized.y * pctFromForceRadius * RocketJumpModifier + FPC.getMotorThrottleY());
                }
            }
            // Every rigidbody in range is pushed with Force scaled by the same falloff, whether or
            // not it took damage.
            if (c.attachedRigidbody != null)
                c.attachedRigidbody.AddForce((c.gameObject.transform.position - explosionSource).normalized * (Force * pctFromForceRadius));
        }
        rocketTrail.Stop();
        if (ps != null) {
            ps.enableEmission = false;
        }
        Speed = 0;
        Destroy(this.gameObject);
    }
}
