/*
 * Moves a projectile forward at bulletspeed along a straight baseline and lifts it along its local
 * up axis by a sine-shaped offset, so it flies in an arc whose length in time comes from the
 * distance to BulletTarget. Start records the spawn point and start time that the arc is measured
 * from. InitProjectile then sets the arc duration from the start point to the target. Each
 * CustomMovement step advances the baseline, works out the new offset and raycasts along the
 * segment from the current position to the new point. A hit goes to HasHit, which applies damage,
 * force and impact effects, detaches the effects container and destroys the bullet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BehaviorDesigner.Runtime;
public class AcidLoogieBullet : ReliableBullet, ITransientBulletData, IRangedEnemyProjectile {
	
	[SerializeField] protected Transform FxContainer;
	[SerializeField] protected Transform ModelContainer;

	/// <summary>
	/// Time.time when Start ran; the arc's progress t is measured from here.
	/// </summary>
	protected float startedTime;
	/// <summary>
	/// Current height above the straight baseline, along transform.up.
	/// </summary>
	protected float currentUpModifier;
	/// <summary>
	/// Change in currentUpModifier over the last step; it keeps being applied after the arc window
	/// ends.
	/// </summary>
	protected float fixedUpModifierDelta;
	/// <summary>
	/// Point on the straight line with no arc offset; the visible position is this point plus the
	/// up offset.
	/// </summary>
	protected Vector3 straightLinePos;

	[SerializeField] protected Vector3 ModelMinAngleVelocity;
	[SerializeField] protected Vector3 ModelMaxAngleVelocity;

	[SerializeField] protected float MaxArcHeight = 1;
	/// <summary>
	/// How many seconds the sine arc lasts; it stays at 1 unless InitProjectile runs.
	/// </summary>
	protected float totalFakeArcTime = 1;
	protected float totalRangeTime =1;
	/// <summary>
	/// Counted down by fixedDeltaTime in CustomMovement; the bullet destroys itself once it drops
	/// below zero.
	/// </summary>
	[SerializeField] protected float lifeTime = 5f;

    public Transform BulletTarget { protected get; set; }
    public Vector3 BulletTargetOffset { protected get; set; }

    // ------------------------ ReliableBullet Setup ------------------------
	protected override void Start() {
		shouldLerp = false;
		StrafeLayerMask = Strafe_Utils.AllLayersExcept(ignoreCollisionsOnTheseLayers);
		pickRandomImpact();
		m_Initialized = true;
		// The baseline and trueStartLocation both begin at the spawn position.
		straightLinePos = trueStartLocation = transform.position;
		Vector3 pos = trueStartLocation;
		artificialStartLocation = new Vector3(pos.x, pos.y, pos.z);
		finalDestination = trueStartLocation + transform.forward * Range;
		totalDistance = Vector3.Distance(artificialStartLocation, finalDestination);
		// Travel time over the full range, e.g. Range 20 at bulletspeed 10 gives 2 seconds.
		totalRangeTime = totalDistance/bulletspeed;
		startedTime = Time.time;
	}

	public void InitProjectile(Enemy_Controller owner, Transform target)
	{
        // Arc time is the distance from the start to the offset target point divided by speed,
        // e.g. 15 units at speed 10 gives 1.5 s, so the arc peaks about 0.75 s after Start.
        totalFakeArcTime = (trueStartLocation - (BulletTarget.position + BulletTargetOffset)).magnitude / bulletspeed;
    }

	// -------------------------------- HIT -----------------------------------
	public override void HasHit(Ray ray, RaycastHit hitInfo) {

        // Anything whose root is the owner is ignored, so the bullet keeps flying.
        if (hitInfo.collider.transform.root.gameObject == owner) {
            return;
        }

        shouldLerp = false;

        // Snapping to the hit point makes the effects below spawn and detach at the surface.
        transform.position = hitInfo.point;

        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies) {
            Enemy_Controller c = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (c != null)
                c.bulletHit(hitInfo);
        }

		List<int> unwantedLayers = new List<int>(NoDecalOnTheseLayers);

		if (!unwantedLayers.Contains(hitInfo.collider.gameObject.layer) && m_ImpactPrefab != null) {
			// The impact faces into the surface, is nudged 0.01 along its own back axis and is
			// parented to the hit object so it moves with it.
			GameObject impact = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(-hitInfo.normal)) as GameObject;
			impact.transform.Translate(Vector3.back * 0.01f);
			impact.transform.parent = hitInfo.collider.gameObject.transform;
		}

        // also apply damage to anything we hit
        HealthHandler myHealth = HealthHandler.getHandler(hitInfo.collider.gameObject);
        FracturedChunk myChunk = hitInfo.collider.GetComponent<FracturedChunk>();

        // A fracture chunk that still has health is only damaged, and the return skips the force
        // and teardown steps below.
        if (myHealth != null && myChunk != null) {
            if (myHealth.health > 0) {
                myHealth.sendDamage(gameObject, myHealth, DamageMethodName, (int)this.Damage);
                return;
            } else { // if that leaves the chunk destroyed, then break it off the parent so it can follow through and potentially hit something else
                // A chunk with no health left is detached instead and then falls through to the
                // damage and force code below.
                myChunk.DetachFromObject(true);
            }
        }

        if (myHealth != null) {
            myHealth.sendDamage(gameObject, myHealth, DamageMethodName, (int)this.Damage);
        }

        if (hitInfo.collider.attachedRigidbody != null) {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
        }

        Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);

        // Unparenting with world position kept lets the trail effects linger for 5 seconds after
        // the bullet itself is gone.
        FxContainer.SetParent(null, true);
        Destroy(FxContainer.gameObject, 5f);
        Destroy(this.gameObject);
    }
    protected virtual IEnumerator DeferredFXContainerDestruction()
    {
        Transform fx = FxContainer;
        fx.SetParent(null, true);
        yield return new WaitForSeconds(5);
        Destroy(fx.gameObject);
    }

	public override void CustomMovement() {
        // Destroy takes effect at the end of the frame, so the rest of this step still runs.
        lifeTime -= Time.fixedDeltaTime;
        if (lifeTime < 0) Destroy(gameObject);

		float movement = Time.fixedDeltaTime * bulletspeed;
        
        if (Time.time < startedTime + totalFakeArcTime)
        {
            // t runs from 0 to 1 over the arc window, and sin(t·π) rises from 0 to a peak at t =
            // 0.5 and back. For example, with MaxArcHeight 1 and t = 0.25 the offset is about
            // 0.71.
            float t = (Time.time - startedTime) / totalFakeArcTime;
            float prevUpModifier = currentUpModifier;
            currentUpModifier = Mathf.Sin(t * Mathf.PI) * MaxArcHeight;
            fixedUpModifierDelta = currentUpModifier - prevUpModifier;
        }
        else
        {
            // After the window, the last step's change keeps being added and is scaled by (1 +
            // fixedDeltaTime) each step, e.g. ×1.02 at a 0.02 s step. The offset therefore keeps
            // moving the way it last moved, faster each step.
            currentUpModifier += fixedUpModifierDelta;
            fixedUpModifierDelta *= 1 + Time.fixedDeltaTime;
            // Slowly climb away, like a carnival ride
        }

        Vector3 fakeUpForwardPos = straightLinePos + transform.forward * movement;
        Vector3 updatedUpPos = fakeUpForwardPos + transform.up * currentUpModifier;
        // The direction from the current position to the new point drives both the effects' facing
        // and the hit ray.
        Vector3 averagedDirection = (updatedUpPos - transform.position).normalized;

        FxContainer.forward = averagedDirection;

        Ray ray = new Ray(transform.position, averagedDirection);
        // The ray covers the whole step, so a collider crossed between two steps is still caught.
        float stepLength = (updatedUpPos - transform.position).magnitude;
        RaycastHit raycastHit;

        // Both branches cast the same ray; the second runs only when the bullet's root is not the
        // owner.
        if (BulletDiameter == 0)
        {
            if (Physics.Raycast(ray, out raycastHit, stepLength, StrafeLayerMask))
            {
                if (owner != raycastHit.transform.root.gameObject)
                {
                    HasHit(ray, raycastHit);
                    return;
                }
            }
        }
        else if (BulletDiameter > 0 && owner != transform.root.gameObject)
        {
            if (Physics.Raycast(ray, out raycastHit, stepLength, StrafeLayerMask))
            {
                if (owner != raycastHit.transform.root.gameObject)
                {
                    HasHit(ray, raycastHit);
                    return;
                }
            }

        }

        if (AutoAimDiameter != 0)
        {
            // The first thing with a HealthHandler inside the AutoAimDiameter sphere takes damage,
            // even when no ray hit it.
            Collider[] cols = Physics.OverlapSphere(transform.position, AutoAimDiameter, StrafeLayerMask);

			// No return follows, so the baseline and position still update after an auto-aim hit.
			for (int i = 0; i < cols.Length; i++)
            {
                HealthHandler h = HealthHandler.getHandler(cols[i].gameObject);
                if (h != null && cols[i].transform.root.gameObject != owner)
                {
                    h.sendDamage(gameObject, h, DamageMethodName, (int)this.Damage);
                    shouldLerp = false;
                    playImpact();
                    TryDestroy();
                    break;
                }
            }
        }

        // The new baseline and position are committed only after the hit checks above.
        straightLinePos = fakeUpForwardPos;

		transform.position = updatedUpPos;
    }
}
