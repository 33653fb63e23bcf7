/*
 * Fires a variant of the drunken rocket that targets ground enemies, carries the player's forward
 * speed, and launches from one muzzle or four cycling ones. Start captures the wobble limit, may
 * run FindTarget and places the rocket. FindTarget picks the closest enemy that is in front of a
 * ray and in line of sight, and stores it in a static target that later rockets share. While no
 * target is held, LateUpdate retries the search every SearchTimer seconds; it then steers like the
 * homing rocket and sweeps ahead for contact. Explode damages and pushes only the collider it hit.
 */
using UnityEngine;
using System;

public class DrunkenHomingRocketMachinegun : MonoBehaviour {
    /// <summary>
    /// Shared by all rockets of this class. FindTarget only searches when it is 0, and it only
    /// advances when useMultiMuzzle is true.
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

    public static Enemy_Controller target;

    public float Delay = 2f;

    protected Vector3 FixedWiff;

    public bool WeightAgainstCurveDistance;
    public bool useMultiMuzzle = true;

    /// <summary>
    /// Seconds between retries of FindTarget while myTarget is null; _searchTimerAccumulated counts
    /// toward it.
    /// </summary>
    protected float SearchTimer = 0.3f;

	protected float _searchTimerAccumulated;

    public bool searchOnStart;
    public bool useSiding = true;
    
    void Start () {
        Ray r = new Ray(StrafeMan_Controller.playerComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);

        maxDiviation = DrunkDeviation;

        // With no delay the rocket homes from its first frame, so it searches now. Otherwise it
        // starts with no target unless searchOnStart asks for an early search, and LateUpdate
        // retries later.
        if (Delay == 0) {
            FindTarget(r);
        }
        else {
            myTarget = null;
        }

        if (searchOnStart && Delay != 0) {
            FindTarget(r);
        }

        // Adds the player's forward motor throttle to both speeds, so the rocket carries the
        // player's forward motion.
        Speed += StrafeMan_Controller.playerComponent.MotorThrottle.z;
        FinalSpeed += StrafeMan_Controller.playerComponent.MotorThrottle.z;

        PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform;
        ps = GetComponentInChildren<ParticleSystem>();
        currentDeviation = 0;
        
        Transform rot = transform;

        // FindTarget has already run above, so it saw missleNum before this increment. Without
        // multi-muzzle, a single object named muzzle is used and missleNum never changes.
        if (useMultiMuzzle) {
            rot = GameObject.Find("muzzle" + missleNum).transform;
            if (missleNum < 3) {
                missleNum++;
            } else {
                missleNum = 0;
            }
        } else {
            rot = GameObject.Find("muzzle").transform;
        }

        transform.position = rot.position;
        transform.rotation = Quaternion.LookRotation(rot.forward);
        transform.Rotate(transform.forward, 360 * UnityEngine.Random.value, Space.World);
    }

    private void FindTarget(Ray r) {
        // When missleNum is not 0, the search is skipped and this rocket adopts whatever the
        // static target holds, which may be null.
        if (missleNum == 0) {
            RaycastHit[] hits = Physics.SphereCastAll(r, 10, 50, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.Enemies }));
            int closestTarget = 0;
            float closestDist = 1000;
            bool valid = false;

            // A plane through the ray origin that faces along the ray; GetSide is true for points
            // in front of it.
            Plane p = new Plane(r.direction, r.origin);

            for (int i = 0; i < hits.Length; i++) {
                // The side check only takes effect when useSiding is true; enemies behind the ray
                // origin are then skipped.
                if (!p.GetSide(hits[i].transform.position) && useSiding)
                    continue;

                float dist = Vector3.Distance(hits[i].transform.position, r.origin);
                // Adds the perpendicular distance from the aim ray. An enemy 20 units ahead and 5
                // to the side scores about 20.6 + 5 = 25.6, which favours enemies near the line of
                // aim.
                if(WeightAgainstCurveDistance)
                    dist += Vector3.Cross(r.direction, hits[i].transform.position - r.origin).magnitude;

                // The line-of-sight test runs only for a candidate that would beat the current
                // best. A World-layer hit short of the enemy by more than 2 units rejects it and
                // leaves closestDist unchanged.
                if (dist < closestDist)
                {
                    Ray sightCheck = new Ray(r.origin, (hits[i].transform.position - r.origin).normalized);
                    RaycastHit sightCheckHit;
                    if (Physics.Raycast(sightCheck, out sightCheckHit, (hits[i].transform.position - r.origin).magnitude - 2, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World })))
                        continue;
                    valid = true;
                    closestDist = dist;
                    closestTarget = i;
                }
            }
            // valid is needed because closestTarget defaults to 0, which could point at a rejected
            // hit.
            if (hits.Length > 0 && valid) {
                target = hits[closestTarget].transform.root.GetComponent<Enemy_Controller>();
            } else {
                target = null;
            }
        }

        if (target == null) {
            // With no target, the rocket steers at a point 100 units along the search ray.
            FixedWiff = r.GetPoint(100);
        }

        myTarget = target;
    }

    void LateUpdate() {
        // Retries use the rocket's own position and heading, not the player's camera ray.
        if (myTarget == null) {
			_searchTimerAccumulated += Time.deltaTime;
            if (_searchTimerAccumulated > SearchTimer) {
                _searchTimerAccumulated = 0;
                FindTarget(new Ray(transform.position, transform.forward));
            }
        }
        lifeTime += Time.deltaTime;

        if(lifeTime < drunkWarmUp) {
            DrunkDeviation = Mathf.Lerp(0, maxDiviation, lifeTime / drunkWarmUp);
            DrunkDeviation = Mathf.Clamp(DrunkDeviation, 0, maxDiviation);
        } else {
            DrunkDeviation = maxDiviation;
        }

        waverUpdate += Time.deltaTime;
        if(waverUpdate > waverUpdateRate) {
            currentDeviation = DrunkDeviation * UnityEngine.Random.value - (DrunkDeviation) / 2;
            waverUpdate = 0;
        }

        // Steers as the homing rocket does: straight flight until Delay drops below zero, then a
        // turn capped per frame toward one unit above the target's pivot, plus roll and random
        // yaw.
        if(myTarget != null && Delay < 0) {
            Speed = FinalSpeed;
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
        
        // The cast starts 1.5 units ahead of the rocket and skips the Enemies layer along with the
        // player's layers, so colliders on those layers do not stop it.
        Ray r = new Ray(transform.position + transform.forward * 1.5f, transform.forward);
        RaycastHit h;
        if (Physics.SphereCast(r, rocketRadius, out h, Speed*2 * Time.deltaTime, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Bullets, LayerNumber.IgnorePlayerWeapons, LayerNumber.Player, LayerNumber.Enemies }))) {
            Explode(h, r);
        } else {
            transform.position = (transform.position + dir);
        }
    }
	private void Explode(RaycastHit hitInfo, Ray ray) {
        // Pulls the rocket 1.8 units back along its path before effects are placed.
        transform.position = hitInfo.point - transform.forward * 1.8f;
        Speed = 0;
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies) {
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
            Enemy_Controller enemy = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (enemy != null) {
                enemy.shotgunHit(hitInfo);
            }
        }


		if (ImpactPrefab != null) {
			GameObject impact = vp_Utility.Instantiate(ImpactPrefab, hitInfo.point + hitInfo.normal * 0.4f, Quaternion.LookRotation(hitInfo.normal)) as GameObject;
			impact.transform.Translate(Vector3.forward * 0.01f);
		}
		if (ExplosionDecal != null) {
            // No surface-variance check is made here. Parenting keeps the decal's world size, and
            // doubling its local scale afterward makes it twice the size it had when spawned.
            GameObject blastMark = Instantiate(ExplosionDecal, hitInfo.point + hitInfo.normal * 0.05f, Quaternion.LookRotation(hitInfo.normal) * Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.forward)) as GameObject;
            blastMark.transform.SetParent(hitInfo.transform, true);
            blastMark.transform.localScale *= 2;
        }

        Strafe_Utils.applyAudioAggro(transform.position, 40, 3, null, "Default", -1);

        FracturedChunk FC = hitInfo.collider.GetComponent<FracturedChunk>();
        if (FC != null) {
            FC.DetachFromObject(true);
        }

        Vector3 explosionSource = transform.position;
        explosionSource.y -= 1.5f;

        // Only the struck collider is damaged and pushed. There is no area effect, and the damage
        // is the full maxDamage with no falloff.
        Collider c = hitInfo.collider;
        
        HealthHandler h = HealthHandler.getHandler(c.gameObject);
        if (h != null)
        {
            h.sendDamage(this.gameObject, h, "Bazooka", maxDamage, false);
        }
        if (c.attachedRigidbody != null)
            c.attachedRigidbody.AddForce((c.gameObject.transform.position - explosionSource).normalized * (Force));

        if(rocketTrail != null)
            rocketTrail.Stop();
        if (ps != null) {
            ps.enableEmission = false;
        }
        Speed = 0;
        Destroy(this.gameObject);
    }
}
