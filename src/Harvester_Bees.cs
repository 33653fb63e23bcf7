/*
 * Flies a homing projectile at the player. It first counts Delay down while flying straight, then
 * switches to FinalSpeed and turns toward a point one unit above the player, with roll spin and a
 * random yaw wobble that ramps up over drunkWarmUp. Each LateUpdate sphere-casts ahead, then
 * either moves forward or calls Explode. Explode places it at the hit and reports hits on flying
 * enemies. It then spawns the impact and decal prefabs, raises audio aggro and detaches a
 * fractured chunk. Finally it applies distance-scaled damage and force around the blast, stops
 * effects and destroys itself.
 */
using System;
using UnityEngine;

public class Harvester_Bees : MonoBehaviour
{
    public static int missleNum = 0;

    private void Start()
    {
        // Unparenting lets the projectile move in world space, no longer carried along by whatever
        // spawned it.
        base.transform.parent = null;
        // The inspector value is kept here because DrunkDeviation is overwritten each frame during
        // warm-up.
        this.maxDiviation = this.DrunkDeviation;
        this.myTarget = StrafeMan_Controller.playerComponent.transform;
        this.ps = base.GetComponentInChildren<ParticleSystem>();
        this.currentDeviation = 0f;
        base.transform.Rotate(base.transform.forward, 360f * UnityEngine.Random.value, Space.World);
    }

    private void LateUpdate()
    {
        this.lifeTime += Time.deltaTime;
        // With maxDiviation 10 and drunkWarmUp 2, lifeTime 0.5 gives 2.5. A drunkWarmUp of 0 skips
        // straight to the full value.
        if (this.lifeTime < this.drunkWarmUp)
        {
            this.DrunkDeviation = Mathf.Lerp(0f, this.maxDiviation, this.lifeTime / this.drunkWarmUp);
            this.DrunkDeviation = Mathf.Clamp(this.DrunkDeviation, 0f, this.maxDiviation);
        }
        else
        {
            this.DrunkDeviation = this.maxDiviation;
        }
        this.waverUpdate += Time.deltaTime;
        if (this.waverUpdate > this.waverUpdateRate)
        {
            // A new wobble is drawn every waverUpdateRate seconds, in the range -D/2 to D/2. With
            // D = 10 that is a yaw of -5 to 5 degrees per second.
            this.currentDeviation = this.DrunkDeviation * UnityEngine.Random.value - this.DrunkDeviation / 2f;
            this.waverUpdate = 0f;
        }
        // Until Delay drops below zero, or while there is no target, the projectile keeps its
        // starting Speed and heading.
        if (this.myTarget != null && this.Delay < 0f)
        {
            this.Speed = this.FinalSpeed;
            // MaxDeltaRotate caps the turn per frame, not per second.
            base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, Quaternion.LookRotation((this.myTarget.transform.position + Vector3.up - base.transform.position).normalized), this.MaxDeltaRotate);
            base.transform.Rotate(new Vector3(0f, 0f, this.drunkSpin * Time.deltaTime));
            base.transform.Rotate(new Vector3(0f, this.currentDeviation * Time.deltaTime, 0f));
        }
        else
        {
            this.Delay -= Time.deltaTime;
        }
        Vector3 step = base.transform.forward * this.Speed * Time.deltaTime;
        Ray ray = new Ray(base.transform.position, base.transform.forward);
        RaycastHit hit;
        // Casting twice this frame's step looks ahead, so fast frames do not skip past thin
        // geometry. Bullets, IgnorePlayerWeapons and Player layers are passed through.
        if (Physics.SphereCast(ray, this.rocketRadius, out hit, this.Speed * 2f * Time.deltaTime, Strafe_Utils.AllLayersExcept(new int[]
        {
            LayerNumber.Bullets,
            LayerNumber.IgnorePlayerWeapons,
            LayerNumber.Player
        })))
        {
            this.Explode(hit, ray);
        }
        else
        {
            base.transform.position = base.transform.position + step;
        }
    }

    private void Explode(RaycastHit hitInfo, Ray ray)
    {
        // Backing off 1.8 units along the flight direction puts the blast centre in front of the
        // surface.
        base.transform.position = hitInfo.point - base.transform.forward * 1.8f;
        this.Speed = 0f;
        // Only EnemiesFlying hits add to the player's HitsThisLevel and call rocketHit.
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying)
        {
            vp_Value<int> hitsThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
            hitsThisLevel.Set(hitsThisLevel.Get() + 1);
            Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (enemyController != null)
            {
                enemyController.rocketHit(hitInfo);
            }
        }
        if (this.ImpactPrefab != null)
        {
            // The impact sits 0.4 units out along the surface normal and is then nudged 0.01
            // further along it.
            GameObject impact = vp_Utility.Instantiate(this.ImpactPrefab, hitInfo.point + hitInfo.normal * 0.4f, Quaternion.LookRotation(hitInfo.normal)) as GameObject;
            impact.transform.Translate(Vector3.forward * 0.01f);
        }
        // The decal is skipped where the surface check fails; otherwise it is spun randomly about
        // the normal and doubled in size.
        if (this.ExplosionDecal != null && !Spawner1.DoesSurfaceBreakHeightVariance(hitInfo, ray.origin, 0.35f, 0.01f))
        {
            GameObject decal = UnityEngine.Object.Instantiate(this.ExplosionDecal, hitInfo.point + hitInfo.normal * 0.05f, Quaternion.LookRotation(hitInfo.normal) * Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.forward)) as GameObject;
            decal.transform.localScale = Vector3.one * 2f;
        }
        Strafe_Utils.applyAudioAggro(base.transform.position, 40f, 3f, null, "Default", -1);
        FracturedChunk chunk = hitInfo.collider.GetComponent<FracturedChunk>();
        if (chunk != null)
        {
            chunk.DetachFromObject(true);
        }
        // Candidates come from explosionForceRadius only, so a damage radius larger than that
        // reaches no farther.
        Collider[] colliders = Physics.OverlapSphere(base.transform.position, this.explosionForceRadius);
        Vector3 center = base.transform.position;
        // Lowering the push centre by 1.5 units gives every push an upward component.
        center.y -= 1.5f;
        vp_FPController playerController = null;
        System.Collections.Generic.HashSet<HealthHandler> damagedHandlers = new System.Collections.Generic.HashSet<HealthHandler>();
        foreach (Collider collider in colliders)
        {
            HealthHandler healthHandler = HealthHandler.getHandler(collider.gameObject);
            Vector3 offset = collider.gameObject.transform.position - base.transform.position;
            float sqrDistance = offset.sqrMagnitude;
            float damageRadiusSqr = this.explosionDamageRadius * this.explosionDamageRadius;
            // Damage falls off with squared distance and is zero past the damage radius; at
            // half the radius it keeps 75 percent.
            float damageFalloff = Mathf.Max(0f, 1f - sqrDistance / damageRadiusSqr);
            float forceRadiusSqr = this.explosionForceRadius * this.explosionForceRadius;
            float forceFalloff = Mathf.Max(0f, 1f - sqrDistance / forceRadiusSqr);
            // Damage is truncated to a whole number: with radius 2 and maxDamage 20, a collider
            // 1.5 units away gets 1 − 2.25/4 = 0.4375, so 8.75 becomes 8. Distance is measured to
            // the collider's transform, not its surface.
            if (healthHandler != null)
            {
                // A handler with several colliders in the blast takes its damage once.
                if (damagedHandlers.Add(healthHandler))
                    healthHandler.sendDamage(base.gameObject, healthHandler, "Bazooka", (float)((int)(damageFalloff * this.maxDamage)), false);
                // The player is pushed only once per blast, and only through a collider that has a
                // health handler. The impulse is scaled by 0.002, and its upward part, times
                // RocketJumpModifier, adds to the vertical throttle.
                if (playerController == null && collider.transform.root == StrafeMan_Controller.playerGameObject.transform)
                {
                    playerController = collider.transform.root.GetComponent<vp_FPController>();
                    playerController.AddForce((playerController.transform.position - center).normalized * forceFalloff * this.Force * 0.002f);
                    playerController.setMotorThrottleY((playerController.transform.position - center).normalized.y * forceFalloff * this.RocketJumpModifier + playerController.getMotorThrottleY());
                }
            }
            if (collider.attachedRigidbody != null)
            {
                collider.attachedRigidbody.AddForce((collider.gameObject.transform.position - center).normalized * (this.Force * forceFalloff));
            }
        }
        if (this.rocketTrail != null)
        {
            this.rocketTrail.Stop();
        }
        if (this.ps != null)
        {
            this.ps.enableEmission = false;
        }
        this.Speed = 0f;
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Starting speed during the Delay phase; it is replaced by FinalSpeed once homing begins.
    /// </summary>
    public float Speed;

    public float FinalSpeed;

    /// <summary>
    /// Damage at the exact centre, before falloff.
    /// </summary>
    public float maxDamage = 20f;

    public float rocketRadius;

    public float explosionDamageRadius = 2f;

    public float explosionForceRadius = 2f;

    /// <summary>
    /// Degrees turned toward the target per frame.
    /// </summary>
    public float MaxDeltaRotate;

    /// <summary>
    /// Roll about the flight axis, in degrees per second.
    /// </summary>
    public float drunkSpin;

    public float DrunkDeviation;

    public float Force;

    public AudioSource rocketTrail;

    public float RocketJumpModifier = 0.1f;

    /// <summary>
    /// Seconds over which the wobble grows from zero to full.
    /// </summary>
    public float drunkWarmUp;

    protected float maxDiviation;

    protected float lifeTime;

    public GameObject ExplosionDecal;

    public float waverUpdateRate = 0.4f;

    protected float waverUpdate;

    protected float currentDeviation;

    private ParticleSystem ps;

    public GameObject ImpactPrefab;

    /// <summary>
    /// Seconds of straight flight before homing starts.
    /// </summary>
    public float Delay = 2f;

    protected Transform myTarget;
}
