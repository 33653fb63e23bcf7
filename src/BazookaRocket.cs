/*
 * Runs a rocket that flies with ReliableBullet's base movement, removes itself after 8 seconds of
 * flight and, on impact, deals area damage and knockback. Start hooks up the trail audio and, for
 * enemy rockets, rebuilds the flight path from the current transform. HasHit spawns the impact and
 * counts player hits on flying enemies. It then gathers every collider within 4 units and damages
 * each distinct HealthHandler once, with squared-distance falloff. Enemies, the player controller
 * and rigidbodies are pushed away from a point below the blast before the rocket stops its trail
 * and destroys itself.
 */
using BehaviorDesigner.Runtime;
using System.Collections.Generic;
using UnityEngine;

public class BazookaRocket : ReliableBullet {
	public AudioSource rocketTrail;
	ParticleSystem ps;
	public bool EnemyRocket = false;
	protected float RocketLifeTime;

	/// <summary>
	/// Start overwrites this with Damage, so the inspector value is the blast's full damage.
	/// </summary>
	private float maxDamage = 100;
	private float explosionDamageRadius = 4;
	private float explosionForceRadius = 4;

	protected override void Start() {
		RocketLifeTime = 0;
		rocketTrail = GetComponent<AudioSource>();
		rocketTrail.outputAudioMixerGroup = group;
		base.Start();

		// Enemy rockets rebuild the path after base.Start, so it runs from wherever the rocket is
		// now along its forward axis.
		if (EnemyRocket) {
			trueStartLocation = transform.position;
			artificialStartLocation = trueStartLocation;
			finalDestination = trueStartLocation + transform.forward * Range;
			totalDistance = Vector3.Distance(artificialStartLocation, finalDestination);
		}

		maxDamage = Damage;
		ps = GetComponentInChildren<ParticleSystem>();
	}

	protected override void FixedUpdate() {
		RocketLifeTime += Time.fixedDeltaTime;
		// The lifetime is fixed at 8 seconds of FixedUpdate time.
		if (RocketLifeTime > 8) {
			Destroy(this.gameObject);
		}
		base.FixedUpdate();
	}

	public override void HasHit(Ray ray, RaycastHit hitInfo) {
		shouldLerp = false;

		// The impact faces out along the surface normal and is nudged 0.01 forward, off the
		// surface.
		GameObject impact = Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject;
		
		impact.transform.Translate(Vector3.forward * 0.01f);
		transform.position = hitInfo.point;
		if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying) {
			// Only player rockets that hit the EnemiesFlying layer count toward HitsThisLevel.
			if (!EnemyRocket) {
				StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set (StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get () + 1);
			}
			Enemy_Controller c = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
			if (c != null) {
				c.rocketHit(hitInfo);
				c.bulletHit(hitInfo);
			}
		}

		List<int> unwantedLayers = new List<int> ( NoDecalOnTheseLayers );

		if (!unwantedLayers.Contains (hitInfo.collider.gameObject.layer) && m_ImpactPrefab != null) {
			
		}

		Strafe_Utils.applyAudioAggro(transform.position, 40, 3);

		// No layer mask is passed, so every collider within the radius is considered.
		Collider[] cols = Physics.OverlapSphere(transform.position, explosionForceRadius);
		Vector3 pos = transform.position;
		// Pushes are aimed away from a point 1.5 units below the blast, which tilts them upward.
		pos.y -= 1.5f;

		vp_FPController pc = null;
		// A handler reached through several colliders is damaged only once, because Add returns
		// false for repeats.
		HashSet<HealthHandler> damagedHandlers = new HashSet<HealthHandler>();

		foreach (Collider col in cols) {
			HealthHandler health = HealthHandler.getHandler(col.gameObject);
			Vector3 toTarget = (col.gameObject.transform.position - transform.position);
			float distance = toTarget.sqrMagnitude;
			float radius = (explosionDamageRadius * explosionDamageRadius);
			// Falloff is computed on squared distances. At half the radius (2 of 4), 1 − 4/16
			// gives 75% damage. Distances measure to each collider's transform, not its surface,
			// so percentile is held at zero for large objects.
			float percentile = Mathf.Max(0f, 1 - (distance / radius));

			float fRadius = (explosionForceRadius * explosionForceRadius);
			// With both radii at 4, this equals percentile.
			float percentile2 = Mathf.Max(0f, 1 - (distance / fRadius));

			if (health != null) {
				if (damagedHandlers.Add(health))
					health.sendDamage(this.gameObject, health, this.DamageMethodName, (int)(percentile * maxDamage));
				if (Enemy_Controller.GetEnemyController (col.gameObject) != null) {
					Enemy_Controller e = Enemy_Controller.GetEnemyController (col.gameObject);
					Vector3 force = (e.transform.position - pos).normalized;

					force *= percentile2 * Force * 0.001f;
					// The enemy push is flattened to horizontal and scaled by 0.001 before it
					// becomes motor throttle.
					force.y = 0;

					e.setMotorThrottle (force);
					Debug.DrawRay (e.transform.position, (e.transform.position - pos).normalized);
				}

				// Setting pc means the player is pushed only once, however many of their colliders
				// are in range.
				if (pc == null && col.transform.root == StrafeMan_Controller.playerGameObject.transform) {
					pc = col.transform.root.GetComponent<vp_FPController>();
					pc.AddForce((pc.transform.position - pos).normalized * percentile2 * Force * 0.002f);
				}
			}

			if (col.attachedRigidbody != null) {
				col.attachedRigidbody.AddForce((col.gameObject.transform.position - pos).normalized * (Force * percentile2));
			}

			// This runs for every collider, including ones with no HealthHandler.
			Enemy_Controller.AttemptAddForce((col.gameObject.transform.position - pos).normalized * (Force * percentile2), col.gameObject.transform.position, col.gameObject.transform, col);
		}

		rocketTrail.Stop();
		playImpact();
		if (ps != null)
			ps.enableEmission = false;
		vp_Utility.Destroy(gameObject);

	}
}
