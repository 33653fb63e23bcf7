/*
 * Drives a first-person melee attack and bullet reflection cast from the player camera. Start
 * gathers child transforms tagged VelocityTrackingPoint. The AE_ methods toggle the attack flag,
 * the reflect flag and per-point tracking, and each tracked point runs a TrackVelocityPoint
 * coroutine that samples its position at TrackingRate. FixedUpdate reads that shared state: while
 * reflectable it sphere-casts for bullets, and while attacking it sphere-casts forward, may swap
 * in a cast aimed through a tracked point, and then applies sounds, effects, force and delayed
 * damage. Both casts clear currentlyAttacking, so one AE_StartAttack yields at most one hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class MeleeDamager : MonoBehaviour {
	public delegate void StartOrEndAttack();

	[SerializeField]
	private bool canReflect = false;
	/// <summary>
	/// canReflect enables reflection for this weapon, while reflectable is true only between
	/// AE_StartReflect and AE_EndReflect; FixedUpdate needs both.
	/// </summary>
	private bool reflectable = false;

	public StartOrEndAttack StartAttackCallbacks;
	public StartOrEndAttack EndAttackCallbacks;

	[SerializeField]
	private float MeleeCastDistance = 1.5f;
	[SerializeField]
	private float MeleeCastRadius = 0.3f;
	[SerializeField]
	protected float MeleeDamage = 10.0f;
	[SerializeField]
	protected float Force = 200.0f;
	/// <summary>
	/// Indexed by (int)MeleeHitType; OnValidate keeps six entries, with entry i labelled as hit
	/// type i.
	/// </summary>
	[SerializeField]
	private MeleeHitSoundsGroup[] SoundGroups = new MeleeHitSoundsGroup[6];
	[SerializeField]
	private MeleeHitParticleEffectsGroup[] ParticleEffectsGroups = new MeleeHitParticleEffectsGroup[6];

	protected Transform playerCameraTransform;
	private Camera playerCamera;
	private bool currentlyAttacking = false;

	public AudioMixerGroup group;

	private bool bonusApplied = false;

	// Velocity Estimation Logic
	private Transform[] velocityTrackingPoints;
	/// <summary>
	/// Last and second-last sampled world positions per tracking point, written only by
	/// TrackVelocityPoint.
	/// </summary>
	private Vector3[] previousVelocityPositions;
	private Vector3[] secondPreviousVelocityPositions;
	/// <summary>
	/// Bit i set means point i is being tracked; currentHighestVelocityNdx is the highest set bit,
	/// or -1 when none is set, and it bounds the estimate loop in FixedUpdate.
	/// </summary>
	private int currentlyTrackingPoints = 0;
	private int currentHighestVelocityNdx = -1;

	/// <summary>
	/// Bit i set means point i's coroutine may take another sample.
	/// Starting at -1 sets every bit.
	/// </summary>
	private int previousVelocityPositionConsumed = -1;
	/// <summary>
	/// Samples per second; 15 gives an interval of 1/15, about 0.067 s.
	/// </summary>
	[SerializeField]
	private int TrackingRate = 15; //per second.

	[SerializeField]
	private float reflectRadius = 0.3f;
	[SerializeField]
	private float reflectDistance = 1.5f;
	[SerializeField]
	private float reflectSpeedModifier = 0.75f;

	void Start() {
		// The order of this array decides which bit of the AE_ masks refers to which point.
		var velPts = GetComponentsInChildren<Transform>();
		var velPtsList = new List<Transform>();
		//This will catch the object itself as well, but it also has the tag if it's the dagger.
		for (int i = 0; i < velPts.Length; i++) {
			var velPt = velPts[i];
			if (velPt.CompareTag("VelocityTrackingPoint")) {
				velPtsList.Add(velPt);
			}
		}
		velocityTrackingPoints = velPtsList.ToArray();
		previousVelocityPositions = new Vector3[velocityTrackingPoints.Length];
		secondPreviousVelocityPositions = new Vector3[velocityTrackingPoints.Length];

		// Camera references are cached here, so the casts and gizmos depend on Start having run.
		playerCameraTransform = StrafeMan_Controller.playerComponent.myCamera.transform;
		playerCamera = StrafeMan_Controller.playerComponent.myCameraComponent;
	}

	void OnValidate() {
		// Resizes to exactly six entries, copying at most the first six and dropping the rest; new
		// trailing entries get their hit type.
		if (SoundGroups.Length != 6) {
			MeleeHitSoundsGroup[] temp = new MeleeHitSoundsGroup[6];
			if (SoundGroups.Length < 6) {
				for (int i = 0; i < SoundGroups.Length; i++) {
					temp[i] = SoundGroups[i];
				}
				for (int i = SoundGroups.Length; i < temp.Length; i++) {
					temp[i].HitType = (MeleeHitType)i;
				}
			} else {
				for (int i = 0; i < temp.Length; i++) {
					temp[i] = SoundGroups[i];
				}
			}
			SoundGroups = temp;
		}
		if (ParticleEffectsGroups.Length != 6) {
			MeleeHitParticleEffectsGroup[] temp = new MeleeHitParticleEffectsGroup[6];
			if (ParticleEffectsGroups.Length < 6) {
				for (int i = 0; i < ParticleEffectsGroups.Length; i++) {
					temp[i] = ParticleEffectsGroups[i];
				}
				for (int i = ParticleEffectsGroups.Length; i < temp.Length; i++) {
					temp[i].HitType = (MeleeHitType)i;
				}
			} else {
				for (int i = 0; i < temp.Length; i++) {
					temp[i] = ParticleEffectsGroups[i];
				}
			}
			ParticleEffectsGroups = temp;
		}
		// Both arrays hold exactly six entries here.
		for (int i = 0; i < 6; i++) {
			ParticleEffectsGroups[i].HitType = (MeleeHitType)i;
			SoundGroups[i].HitType = (MeleeHitType)i;
		}
	}
	
	public void OnDrawGizmos() {
		// Returns until Start has cached the camera; then it draws the attack cast as two end
		// spheres joined by a centre line and four lines offset by the radius along the camera's
		// up and right.
		if (playerCameraTransform == null) { return; }
		var playerCameraForward = playerCameraTransform.forward;
		var playerCameraRight = playerCameraTransform.right;
		var playerCameraUp = playerCameraTransform.up;

		var castOrigin = playerCameraTransform.position;
		var castEnd = castOrigin + playerCameraForward * MeleeCastDistance;
		Gizmos.DrawWireSphere(castOrigin, MeleeCastRadius);
		Gizmos.DrawWireSphere(castEnd, MeleeCastRadius);
		Gizmos.DrawLine(castOrigin, castEnd);
		Gizmos.DrawLine(castOrigin + playerCameraUp * MeleeCastRadius, castEnd + playerCameraUp * MeleeCastRadius);
		Gizmos.DrawLine(castOrigin + playerCameraRight * MeleeCastRadius, castEnd + playerCameraRight * MeleeCastRadius);
		Gizmos.DrawLine(castOrigin + -playerCameraUp * MeleeCastRadius, castEnd + -playerCameraUp * MeleeCastRadius);
		Gizmos.DrawLine(castOrigin + -playerCameraRight * MeleeCastRadius, castEnd + -playerCameraRight * MeleeCastRadius);
	}

	public AudioSource PlayMeleeSound(MeleeHitType type) {
		var clip = SoundGroups[(int)type].GetRandomClip();
		// Returns null without playing anything when the group yields no clip.
		if (clip == null) { return null; }
		// For any gender setting other than "Male", and only if the group has female sounds, pitch
		// is fixed at voicePitch by passing it as both bounds; otherwise pitch varies randomly
		// between 0.9 and 1.1.
		if (SettingsController.gender != "Male" && SoundGroups[(int)type].FemaleSounds.Length > 0) {
			return Strafe_Utils.PlayAudioAt(clip, transform.position, 1f, 3f, 0f, group, true, SettingsController.voicePitch, SettingsController.voicePitch);
		} else {
			return Strafe_Utils.PlayAudioAt(clip, transform.position, 1f, 3f, 0f, group, true, .9f, 1.1f);
		}
	}
	
	public Transform SpawnMeleeParticleEffect(MeleeHitType type, Vector3 position, Vector3 normal) {
		var itemPrefab = ParticleEffectsGroups[(int)type].GetRandomEffect();
		// LookRotation(normal) points the effect's forward axis along the surface normal.
		var instantiatedItem = Instantiate(itemPrefab, position, Quaternion.LookRotation(normal)) as Transform;
			return instantiatedItem;
	}

	/// <summary>
	/// Starts tracking each point whose bit is set in the mask, reading bit i as point i; points
	/// already tracked are left alone, so no second coroutine starts for them. Example: mask 5
	/// (binary 101) with nothing tracked starts points 0 and 2 and raises currentHighestVelocityNdx
	/// to 2. Bits beyond the point count are ignored.
	/// </summary>
	void AE_StartVelocityTracking(int velocityPointsMask) {
		// 1 << ndx | 1 << ndx
		for (int i = 0, b = velocityPointsMask; b != 0 && i < velocityTrackingPoints.Length; b >>= 1, i++) {
			var trackingThis = (b & 1) != 0;
			var currentlyTrackingThis = (currentlyTrackingPoints & (1 << i)) != 0;
			if (trackingThis && !currentlyTrackingThis) {
				currentlyTrackingPoints |= 1 << i;
				// Setting the consumed bit lets the new coroutine take its first sample without
				// waiting.
				previousVelocityPositionConsumed |= 1 << i;
				StartCoroutine(TrackVelocityPoint(i));
				if (i > currentHighestVelocityNdx) currentHighestVelocityNdx = i;
			}
		}
	}

	/// <summary>
	/// Clears the mask's bits, which ends those points' coroutines at their next check, then
	/// rescans for the highest bit still set. Example: tracking 101 and ending mask 4 leaves 001,
	/// so the highest index becomes 0; ending every point leaves -1.
	/// </summary>
	void AE_EndVelocityTracking(int velocityPointsMask) {
		currentlyTrackingPoints &= ~velocityPointsMask;
		int currentMask;
		currentMask = currentlyTrackingPoints;
		currentHighestVelocityNdx = -1;
		for (int i = 0; currentMask != 0 && i < velocityTrackingPoints.Length; currentMask >>= 1, i++) {
			if ((currentMask & 1) != 0 && i > currentHighestVelocityNdx) currentHighestVelocityNdx = i;
		}
	}

	/// <summary>
	/// currentlyAttacking makes each FixedUpdate run the melee cast until something is hit or
	/// AE_EndAttack clears it.
	/// </summary>
	void AE_StartAttack() {
		if (StartAttackCallbacks != null) StartAttackCallbacks();
		currentlyAttacking = true;
	}

	void AE_EndAttack() {
		if (EndAttackCallbacks != null) EndAttackCallbacks();
		currentlyAttacking = false;
	}

	/// <summary>
	/// Samples one point's position into a two-deep history while its tracking bit is set. After
	/// each sample it clears the consumed bit, waits one interval and sets the bit again. Each wait
	/// is shortened by how late the loop resumed: at 15 per second, resuming 0.01 s late gives a
	/// wait of about 0.057 s instead of 0.067 s.
	/// </summary>
	IEnumerator TrackVelocityPoint(int velPointNdx) {
		var trackingRateSeconds = 1f / TrackingRate;
		var nextUpdate = Time.time;
		var shiftedNdx = 1 << velPointNdx;
		while ((currentlyTrackingPoints & (shiftedNdx)) != 0) {
			// Waits on the consumed bit, which is set when tracking starts and after each
			// interval, and stops waiting once tracking of the point ends.
			while ((previousVelocityPositionConsumed & (shiftedNdx)) == 0 && (currentlyTrackingPoints & (shiftedNdx)) != 0)
				yield return new WaitForEndOfFrame();
			// Shifting the history first lets GetVelocityOfVelocityPoint fall back one sample when
			// the latest sample equals the current position.
			secondPreviousVelocityPositions[velPointNdx] = previousVelocityPositions[velPointNdx];
			previousVelocityPositions[velPointNdx] = velocityTrackingPoints[velPointNdx].position;
			previousVelocityPositionConsumed &= ~shiftedNdx;
			float diff = Time.time - nextUpdate;
			nextUpdate = Time.time + trackingRateSeconds - diff;
			yield return new WaitForSeconds(trackingRateSeconds - diff);
			previousVelocityPositionConsumed |= shiftedNdx;
		}
	}

	/// <summary>
	/// Reflection only happens while canReflect is also set.
	/// </summary>
	void AE_StartReflect() {
		reflectable = true;
	}

	void AE_EndReflect() {
		reflectable = false;
	}

	void FixedUpdate() {
		// Applied once per component: in PunchOut the cast grows by 20%, e.g. distance 1.5 to 1.8
		// and radius 0.3 to 0.36.
		if (!bonusApplied && LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut) {
			bonusApplied = true;
			MeleeCastDistance *= 1.2f;
			MeleeCastRadius *= 1.2f;
		}

		//Code to reflect bullets if active reflect frame
		if (canReflect && reflectable) {
			bool somethingReflected = false;

			// The ray starts one unit behind the camera so bullets at or inside the camera are
			// caught; with reflectDistance 1.5 the sweep reaches 0.5 units in front of the camera.
			// Collide makes trigger colliders on the Bullets layer count.
			Ray castRay = new Ray(playerCameraTransform.position - playerCameraTransform.forward, playerCameraTransform.forward);
			RaycastHit castHit = new RaycastHit();
			if (Physics.SphereCast(castRay, reflectRadius, out castHit, reflectDistance, Strafe_Utils.OnlyTheseLayers(LayerNumber.Bullets), QueryTriggerInteraction.Collide)) {
				Debug.Log("HIT!");
				GameObject hitObject = castHit.collider.gameObject;
				ReliableBullet bullet = hitObject.GetComponent<ReliableBullet>();
				AcidBubbleBullet toDestroy = hitObject.GetComponent<AcidBubbleBullet>();
				HazmatGrenade grenade = hitObject.GetComponent<HazmatGrenade>();

				if (hitObject != null) {
					// Acid bubbles are destroyed rather than reflected.
					if (toDestroy != null) {
						Destroy(hitObject);
						SpawnMeleeParticleEffect(MeleeHitType.Dissipate, castHit.point, castHit.normal);
						PlayMeleeSound(MeleeHitType.Solid);
						somethingReflected = true;
					} else if (bullet != null) {
						// The direction runs from the player camera to a point half the owner's
						// CharacterController height above the owner's position, so the shot heads
						// back toward the owner's middle.
						bullet.Reflect(bullet.owner.GetComponent<CharacterController>().height / 2f * Vector3.up +
							bullet.owner.transform.position - StrafeMan_Controller.playerComponent.myCamera.transform.position
							, reflectSpeedModifier);
						SpawnMeleeParticleEffect(MeleeHitType.Reflect, castHit.point, castHit.normal);
						PlayMeleeSound(MeleeHitType.Solid);
						somethingReflected = true;
					} else if (grenade != null) {
						// Horizontal velocity is reversed and tripled, e.g. x 2 and z -1 become -6
						// and 3, and the vertical part is replaced by the camera forward's y
						// component; the collider radius then doubles and DamageID is set to
						// Explosion.
						grenade.myRB.velocity = new Vector3(-grenade.myRB.velocity.x * 3, StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward.y, -grenade.myRB.velocity.z * 3);
						grenade.myExploder.DamageID = "Explosion";
						grenade.GetComponent<CapsuleCollider>().radius *= 2;
					}
				}

				// Clearing the attack flag once any bullet-layer collider is hit stops the melee
				// cast below from also running in this FixedUpdate.
				currentlyAttacking = false;
			}
		}
		if (currentlyAttacking) {
			//This is a SphereCast instead of a Raycast because we want to make
			//	the hitting of enemies feel good and intuitive.
			var hit = false;
			// Main cast from the camera along its forward, ignoring the Player layer.
			Ray castRay = new Ray(playerCameraTransform.position, playerCameraTransform.forward);
			RaycastHit castHit = new RaycastHit();
			if (Physics.SphereCast(castRay, MeleeCastRadius, out castHit, MeleeCastDistance, Strafe_Utils.AllLayersExcept(LayerNumber.Player))) {
				var healthHandlerOfHitObject = HealthHandler.getHandler(castHit.collider.gameObject);
				Enemy_Controller hitEnemy = castHit.collider.gameObject.GetComponentInParent<Enemy_Controller>();
				var adjustedVelocityPointNdx = -1;
				var lowestVelPointNdx = -1;
				var estimateCastRay = castRay;
				var estimateCastHit = new RaycastHit();
				// Tries an estimate cast aimed through each tracked point in index order. An
				// estimate that hits sets adjustedVelocityPointNdx and the loop goes on, so a
				// later point can override an earlier one. The loop stops early when the main hit
				// was an enemy and the estimate also hits an enemy, or when the main hit was no
				// enemy but had a health handler and the estimate hits the same collider. A
				// disagreeing estimate from the highest tracked index resets the choice to -1,
				// falling back to the main hit.
				for (int i = 0; i <= currentHighestVelocityNdx; i++) {
					if ((currentlyTrackingPoints & (1 << i)) == 0) continue; //Not tracking this ndx
					if (lowestVelPointNdx == -1) lowestVelPointNdx = i;
					var adjustedVelocityPoint = velocityTrackingPoints[i];
					var screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
					// Converts the point's screen offset to the range -1 to 1 per axis, then z = 1
					// turns it into a camera-space direction through the point. Example: a point
					// at the screen centre gives (0, 0, 1), the camera forward; a point at the
					// right edge gives (1, 0, 1), about 45 degrees to the right after normalizing.
					var velPointInCameraSpace = playerCamera.WorldToScreenPoint(adjustedVelocityPoint.position) - screenCenter;
					velPointInCameraSpace.x /= screenCenter.x;
					velPointInCameraSpace.y /= screenCenter.y;
					velPointInCameraSpace.z = 1f; //do this or theNormalized vector will actually just point there
					velPointInCameraSpace.Normalize();
					estimateCastRay.direction = playerCameraTransform.TransformDirection(velPointInCameraSpace);
					// The cast radius is the mean of the point's three world scale axes.
					var velPointRadius = (adjustedVelocityPoint.lossyScale.x + adjustedVelocityPoint.lossyScale.y + adjustedVelocityPoint.lossyScale.z) / 3;
					var pointCastHit = new RaycastHit();
					if (Physics.SphereCast(estimateCastRay, velPointRadius, out pointCastHit, MeleeCastDistance, Strafe_Utils.AllLayersExcept(LayerNumber.Player))) {
						adjustedVelocityPointNdx = i;
						estimateCastHit = pointCastHit;
						if (hitEnemy != null) {
							var enemyOfNormalHitObject = estimateCastHit.collider.gameObject.GetComponentInParent<Enemy_Controller>();
							if (enemyOfNormalHitObject != null) { //Use  the normals HitEnemy, don't override!
								// The estimate's handler replaces the main one, so damage goes to
								// the enemy part that the point reached.
								healthHandlerOfHitObject = HealthHandler.getHandler(estimateCastHit.collider.gameObject);
								break;
							} else { //Revert the velocityPointNdx.
								if (i == currentHighestVelocityNdx) adjustedVelocityPointNdx = -1;
								//This is realistic; exterior points may be in enemy collider
								//	but it's rough giving something you would have known exactly
								//	what to do with you when casting with originally.
							}
						} else if (healthHandlerOfHitObject != null) { //Original had something to hit?
							if (castHit.collider == estimateCastHit.collider) { //Original and estimate hit same: good
								break;
							} else { //Original and estimate hit differently; not enemy, likely good, but revert just in case
								if (i == currentHighestVelocityNdx) adjustedVelocityPointNdx = -1;
							}
						}
					}
				}
				// The chosen hit supplies the impact point and collider; the push direction comes
				// from the chosen point, or from the lowest tracked point when no estimate was
				// kept.
				var velocityRaycast = adjustedVelocityPointNdx != -1 ? estimateCastHit : castHit;
				var velocity = GetVelocityOfVelocityPoint(adjustedVelocityPointNdx != -1 ? adjustedVelocityPointNdx : lowestVelPointNdx);
				// The direction has unit length, so Force sets the size: 200 by default, and 1200
				// in PunchOut after the ×3 and the later ×2.
				velocity *= Force;
				if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut) {
					velocity *= 3;
				}

				if (!hit) {
					PlayHitSoundEffects(hitEnemy);
					SpawnHitParticleEffects(hitEnemy, velocityRaycast);
				}
				if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut) {
					velocity *= 2;
				}
				var hitRigidbody = velocityRaycast.collider.attachedRigidbody;
				if (hitRigidbody != null) ApplyForce(hitRigidbody, velocityRaycast.point, velocity);
				// Enemy_Controller.AttemptAddForce receives twenty times the rigidbody impulse.
				Enemy_Controller.AttemptAddForce(velocity * 20, velocityRaycast.point, velocityRaycast.collider.transform, velocityRaycast.collider);
				// Damage lands 0.1 s after the hit, using the handler captured here.
				vp_Timer.In(.1f, () => {
					if (healthHandlerOfHitObject != null) {
						ApplyDamage(healthHandlerOfHitObject);
					}
				});
				StrafeMan_Controller.playerComponent.ScreenShake(StrafeMan_Controller.playerGameObject.transform, .2f, 1.0f, .2f);
				currentlyAttacking = false;
			}
		}

	}

	protected virtual void PlayHitSoundEffects(Enemy_Controller hitEnemy) {
		// A Turret_Controller counts as solid, so turrets get the solid sound.
		bool hitNonSolid = (hitEnemy != null && hitEnemy is Turret_Controller);
		if (hitEnemy != null && !hitNonSolid) {
			//play enemy hit.
			PlayMeleeSound(MeleeHitType.Flesh);
		} else {
			//play solid sound.
			PlayMeleeSound(MeleeHitType.Solid);
		}
	}

	protected virtual void SpawnHitParticleEffects(Enemy_Controller hitEnemy, RaycastHit castHit) {
		bool hitNonSolid = (hitEnemy != null && hitEnemy is Turret_Controller);
		// Flesh effects are only for non-turret enemies; everything else, including no enemy at
		// all, gets the solid effect.
		if (hitEnemy != null && !hitNonSolid) {
			hitEnemy.shotgunHit(castHit); hitEnemy.shotgunHit(castHit);
			SpawnMeleeParticleEffect(MeleeHitType.Flesh, castHit.point, castHit.normal);
		} else {
			SpawnMeleeParticleEffect(MeleeHitType.Solid, castHit.point, castHit.normal);
		}
	}

	protected virtual void ApplyDamage(HealthHandler healthHandler) {
		// In PunchOut the damage field itself is overwritten, so it stays 100000 for later calls.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut) {
			MeleeDamage = 100000;
		}
		healthHandler.sendDamage(gameObject, healthHandler, "Melee", MeleeDamage, false);


		// Each damaging hit also adds one to the player's HitsThisLevel count.
		vp_Value<int> hitsThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
		hitsThisLevel.Set(hitsThisLevel.Get() + 1);
	}

	protected virtual void ApplyForce(Rigidbody rigidbody, Vector3 point, Vector3 velocity, bool checkVelocity = true) {
		// When the push points away from where the player looks (negative dot product), it is
		// reversed so it has a non-negative component along the look direction.
		if (checkVelocity) {
			var playerLook = playerCameraTransform.forward;
			var normalizedAppliedVelocity = velocity.normalized;
			var dot = Vector3.Dot(playerLook, normalizedAppliedVelocity);
			if (dot < 0) {
				velocity *= -1;
			}
		}
		rigidbody.AddForceAtPosition(velocity, point, ForceMode.Impulse);
	}

	//This is better than comparing vector magnitudes
	private bool VectorApproximate(Vector3 a, Vector3 b, float epsilon = .001f) {
		// Each axis must differ by less than epsilon; with .001, (0, 0, 0) and (0.0005, 0, 0.0009)
		// match.
		bool xBool = Mathf.Abs(a.x - b.x) < epsilon;
		bool yBool = Mathf.Abs(a.y - b.y) < epsilon;
		bool zBool = Mathf.Abs(a.z - b.z) < epsilon;
		return xBool && yBool && zBool;
	}

	/// <summary>
	/// Returns only a unit direction: the current position minus the last sample. If the point has
	/// not moved since that sample, the second-last one is used instead. Example: last sample (0,
	/// 0, 0) and current (0.2, 0, 0) give (1, 0, 0).
	/// </summary>
	private Vector3 GetVelocityOfVelocityPoint(int velPointNdx) {
		var vOne = velocityTrackingPoints[velPointNdx].position;
		var vTwo = previousVelocityPositions[velPointNdx];
		if (VectorApproximate(vOne, vTwo)) vTwo = secondPreviousVelocityPositions[velPointNdx];
		return (vOne - vTwo).normalized;
	}
}
