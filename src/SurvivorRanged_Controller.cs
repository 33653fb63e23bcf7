using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Tilde;

public class SurvivorRanged_Controller : Enemy_Controller, ISpawnable {

	[ConsoleVariable]
	static public float maxPredictedPositionDeltaAngle = 0;
	public float ai_rangedSurvivor_aimingSpeed;
	public bool PredictsPosition = true;

	[SerializeField]
	private Transform BaseAimPoint;
	[SerializeField]
	private float AimPitchOffsetForIdle;
	[SerializeField]
	private float AimPitchOffsetForShoot;
	[SerializeField]
	private Transform Gun;
	[SerializeField]
	private Transform GunRBForDeath;

	[SerializeField]
	private GameObject LaserSight;
	[SerializeField]
	private float LaserSightFocusTime = 1f;
	[SerializeField]
	private float lightBrightness = 4f;

	protected bool reorientTowardsTarget;
	protected Vector3 targetReorientation = Vector3.zero;

	protected float initialDampSpeed = 0.1f;

	// Set in SetAimIdle() by way of the SetAimIdle task
	protected bool aimIdle;

	protected Light laserLight;

	protected Transform aimIdleTarget;

	private static int aimIdleBoolHash = -1;

	protected Material laserSightMat;
	protected int laserSightColorID;
	protected Color clearLaserSightColor;
	protected Color baseLaserSightColor;
	protected Quaternion originalLaserSightRotation;
	protected float endLaserSightFocusTime;
	protected Vector3 lastPerfectPosition;

	private Vector3 lastPredictedTargetPosition = Vector3.zero;
	
	private static int pitchAimFloatHash = -1;
	private static int yawAimFloatHash = -1;
	private float currentAimPitch = 0;
	private float currentAimYaw = 0;
	private float currentPitchVelocity = 0; // for SmoothDamp
	private float currentYawVelocity = 0; // for SmoothDamp
	private Vector3 targetPositionAimVelocity;

	protected override void Start() {
		base.Start();

		// Hashes are static, so the first instance to start computes them for all.
		if (pitchAimFloatHash == -1) {
			pitchAimFloatHash = Animator.StringToHash("Pitch Aim");
			yawAimFloatHash = Animator.StringToHash("Yaw Aim");
			aimIdleBoolHash = Animator.StringToHash("AimIdle");
		}

		if (LaserSight != null) {
			originalLaserSightRotation = LaserSight.transform.localRotation;
			var lasers = LaserSight.GetComponentsInChildren<MeshRenderer>();
			
			laserLight = LaserSight.GetComponent<Light>();
			
			if (lasers.Length > 0) {
				// Right now, all renderers are using the same material
				laserSightMat = lasers[0].material;

				// Share the instanced material across all renderers
				for (int i = 0; i < lasers.Length; ++i) {
					// One instanced material on every renderer means a single SetColor fades the
					// whole laser.
					lasers[i].sharedMaterial = laserSightMat;
				}

				laserSightColorID = Shader.PropertyToID("_TintColor");

				baseLaserSightColor = laserSightMat.GetColor(laserSightColorID);

				clearLaserSightColor = baseLaserSightColor;
				// Same tint with zero alpha, so the fade changes only transparency.
				clearLaserSightColor.a = 0;
			}
		}
	}

	public void SetAimIdle(bool enableAimIdle, bool enableLaserSight, Transform target) {
		aimIdle = enableAimIdle;
		aimIdleTarget = target;
		// The laser shows only when both flags are set; LaserSight is dereferenced unconditionally
		// here.
		LaserSight.SetActive(enableLaserSight && enableAimIdle);

		if (enableLaserSight && enableAimIdle) {
			// Reset the laser sight
			laserSightMat.SetColor(laserSightColorID, clearLaserSightColor);
			LaserSight.transform.localRotation = originalLaserSightRotation;

			// Starts the focus window; the aim logic in RotateTowards keys off this same end time.
			endLaserSightFocusTime = Time.time + LaserSightFocusTime;
		}

		m_animator.SetBool(aimIdleBoolHash, aimIdle);
	}

	protected override void Update() {
		if (LaserSight.activeInHierarchy) {
			LaserSight.transform.forward = lastPredictedTargetPosition - LaserSight.transform.position;

			// Crosshair
			if (Time.time < endLaserSightFocusTime) {
				laserLight.color = Color.red;

				float t = endLaserSightFocusTime - Time.time;

				// Dim Color -> Bright color
				float LerpVal = 1f - t / LaserSightFocusTime;

				// Clear -> baseColor
				var finalColor = clearLaserSightColor;
				finalColor.a = Mathf.Lerp(0f, baseLaserSightColor.a, LerpVal);
				laserLight.intensity = Mathf.Lerp(0f, lightBrightness, LerpVal);

				laserSightMat.SetColor(laserSightColorID, finalColor);

				// Last few seconds
				if (endLaserSightFocusTime - Time.time < 0.2f) {
					// Kinda hokey, but we need to re-set the alpha in case we're not already in the white state.
					laserSightMat.SetColor(laserSightColorID, Color.white);
					laserLight.color = Color.white;
				}
			}
			// Set back to base color
			else {
				if (laserSightMat.GetColor(laserSightColorID) != baseLaserSightColor) {
					// Base colour and zero light intensity return only 0.1 s after the window
					// ends.
					if (endLaserSightFocusTime - Time.time < -0.1f) {
						laserSightMat.SetColor(laserSightColorID, baseLaserSightColor);
						laserLight.intensity = 0;
					}
				}
			}

			if (LaserSight.activeInHierarchy) {
				// Fire a raycast in the direction the laser is pointing
				// Find the point of the nearest collision 
				Transform lightT = LaserSight.transform;
				Vector3 lightNormalizedForward = (lastPredictedTargetPosition - lightT.position).normalized;

				var ray = new Ray(lightT.position, lightNormalizedForward);
				RaycastHit hit = new RaycastHit();
				Vector3 localScale = lightT.localScale;
				if (Physics.Raycast(ray, out hit, 1000f, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World, LayerNumber.Enemies, LayerNumber.Player }))) {
					// Length is divided by the root's x scale so a scaled enemy's laser still ends
					// at the hit point.
					localScale.z = hit.distance * (1f / transform.root.localScale.x);
				}
				else {
					// With no hit within 1000 the laser keeps a fixed length of 1000.
					localScale.z = 1000f;
				}
				lightT.localScale = localScale;

				lightT.forward = lightNormalizedForward;
			}
		}

		base.Update();
	}

	protected override void FixedUpdate() {
		this.removeRBForces();
		base.FixedUpdate();
	}

	public override bool AE_OnRangedAttack(int attackType) {
		if (currentRangedAttackTarget == null || currentRangedAttackType == -1) {
			return false;
		}

		// Avoid floods- re-routing the flood to one projectile if we're still gestating
		if (m_animator.IsInTransition(0)) {
			rangedEventsFired++;
			return false;
		}

		var attackData = RangedAttacks[currentRangedAttackType];

		HealthHandler hHandler = currentRangedAttackTarget.GetComponent<HealthHandler>();

		if (hHandler == null) {
			Debug.LogError(this.gameObject + " has been passed a target with no health handler", this.gameObject);
			Debug.LogError("^^^ " + currentRangedAttackTarget.gameObject + " has no health handler ^^^", currentRangedAttackTarget.gameObject);
			return false;
		}

		// Fires at the same predicted point the laser draws.
		Vector3 targetPosition = lastPredictedTargetPosition;

		Vector3 dirToTarget = targetPosition - attackData.ProjectileEmitter.position;
		Vector3 pointingDirection = attackData.ProjectileEmitter.forward;
		Vector3 projectileDirection = dirToTarget.normalized;

		// Clamp within range of current pointing dir
		if (Vector3.Angle(pointingDirection, projectileDirection) > attackData.AngleLimit) {
			// Rotates the emitter forward by exactly AngleLimit toward the wanted direction, so a
			// shot past the limit leaves on the edge of the cone.
			Vector3 rotationAxis = Vector3.Cross(pointingDirection, projectileDirection);

			// Clamps any firing angle to our current permissible arc
			projectileDirection = Quaternion.AngleAxis(attackData.AngleLimit, rotationAxis) * pointingDirection;
		}

		// Check for blocking ground
		Vector3 eyeLoc = Transform.position + Vector3.up * CharacterController.height;

		Vector3 spawnLoc = attackData.ProjectileEmitter.position;

		// Adjust spawn location if blocked
		Vector3 orig = spawnLoc - eyeLoc;
		Ray ray = new Ray(eyeLoc, orig);
		RaycastHit hit = new RaycastHit();

		// Casts from head height to the emitter on layer mask 1; if blocked, the projectile spawns
		// 0.1 back from the hit so it never starts inside geometry.
		if (Physics.Raycast(ray, out hit, orig.magnitude, 1)) {
			spawnLoc = hit.point - orig.normalized * 0.1f;
		}

		if (attackData.ProjectilePrefab) {

			var newProjectile = Instantiate(attackData.ProjectilePrefab, spawnLoc, Quaternion.LookRotation(projectileDirection)) as GameObject;

			// Friendly fire not enabled by default- but only if it's possible.
			if (newProjectile.GetComponent<IBulletOwner>() != null)
				newProjectile.GetComponent<IBulletOwner>().owner = this.gameObject;

			// Cannot form a projectile that is essentially useless.
			if (newProjectile.GetComponent<IRangedEnemyProjectile>() != null)
				newProjectile.GetComponent<IRangedEnemyProjectile>().InitProjectile(this, currentRangedAttackTarget);
		}
		else {
			Debug.LogError("No projectile prefab! Did you forget to assign one?", this);
		}

		// When the attack data uses the end event, OnRangedAttack is left for that path instead.
		if (OnRangedAttack != null && !attackData.UseOnRangedAttackEnd) {
			OnRangedAttack();
		}
		else if (OnRangedAttack == null && !attackData.UseOnRangedAttackEnd) {
			Debug.LogError("OnRangedAttack is null!", this);
		}

		return true;
	}

	public override Vector3 RotateTowards(Vector3 dir) {
		// Custom aiming applies only while ranged attacking or aim-idling, and never during a
		// melee attack.
		if (CurrentlyRangedAttacking || aimIdle) {
			if (!CurrentlyMeleeAttacking) {
				Vector3 currentOrientation = Transform.forward;

				Vector3 rightMooinDir = Transform.right;

				// 1.9 is the proper level to shoot at! I don't know why!
				Transform aimTransform = aimIdle ? aimIdleTarget : currentRangedAttackTarget;

				if (reorientTowardsTarget) {
					// We're already remaining stationary if we're reorienting
					base.RotateTowards(targetReorientation);
					// Reorientation ends once facing is within about 11.5 degrees of the stored
					// direction (dot above 0.98).
					if (Vector3.Dot(targetReorientation, currentOrientation) > 0.98f) {
						reorientTowardsTarget = false;
					}
				}

				// Aims 1.9 above the target's pivot.
				Vector3 target = aimTransform.position + Vector3.up * 1.9f;

				// Predictive maneuvering for ranged enemies:

				// For compensate time spent in the ranged attack
				// Must stcik to predicting this to this frame, doesn't have to be when they reach the actual location!

				CharacterController possibleRigidbody = aimTransform.GetComponent<CharacterController>();

				if (possibleRigidbody != null) {

					var velocity = possibleRigidbody.velocity;
					// Vertical speed is cut to a sixth so jumps and falls shift the prediction
					// less.
					velocity.y /= 6f;

					// Prediction always uses the speed of the first ranged attack's projectile.
					var projData = RangedAttacks[0];

					// assumption- projectiles are authored with IProjectileSpeed
					IProjectileProperties projectileProperties = projData.ProjectilePrefab.GetComponent<IProjectileProperties>();
					if (projectileProperties != null) {

						var originalTargetPos = target;

						// If there's a better way to get a perfect pitch into the laser, we could use it here
						// We need the delay on the pitch in order to properly set it up. This is to anticipate the target being in high speed, so we start aiming for it a few seconds in advance
						if (endLaserSightFocusTime - Time.time > 0.2f) {
							if (PredictsPosition) {
								target = PredictTargetPosition(projData.ProjectileEmitter.position, projectileProperties.ProjectileSpeed, target, ref velocity, 0.3f);
							}

							lastPerfectPosition = target;
							if (ai_rangedSurvivor_aimingSpeed > 0f) {
								target = Vector3.SmoothDamp(lastPredictedTargetPosition, target, ref targetPositionAimVelocity, ai_rangedSurvivor_aimingSpeed);
							}

							// For weird cases where straif gets predicted in such a way that they have onyl just turned away, putting the entire burlap voltage thing behind your shoulder for a frame
							// If there's a better way to get a perfect pitch into the laser, we could use it here
							if (maxPredictedPositionDeltaAngle > 0f) {
								// Measured from the body, comparing the raw target direction with
								// the predicted one.
								var prevDirToTarget = originalTargetPos - Transform.position;
								var newDirToTarget = target - Transform.position;

								// Do it relatively
								float angle = Vector3.Angle(prevDirToTarget, newDirToTarget);
								if (angle > maxPredictedPositionDeltaAngle) {
									// work out the missing length within the triangle
									var BC = target - originalTargetPos;
									var BA = -prevDirToTarget;
									float a = prevDirToTarget.magnitude;

									float sinB = Mathf.Sin(maxPredictedPositionDeltaAngle * Mathf.Deg2Rad);
									float C = Vector3.Angle(BA, BC);
									float A = 180f - maxPredictedPositionDeltaAngle - C;

									float sinA = Mathf.Sin(A * Mathf.Deg2Rad);

									// AC/sinB = a/sinA
									float AC = sinB * a / sinA;

									target = originalTargetPos + BC.normalized * AC;
								}
							}

							lastPredictedTargetPosition = target;
						}
						else {
							// Zeroing the speed disables all smoothing on this controller from now
							// on, not just for this shot.
							ai_rangedSurvivor_aimingSpeed = 0;
							// Within 0.11 s after focus ends the last unsmoothed prediction is
							// used.
							if (endLaserSightFocusTime - Time.time > -0.11f) {
								target = lastPerfectPosition;
							}
						}

					}
				}

				// Spawn point and directionality
				// Could be a bit off- not sure about the head's offset from the local position
				Vector3 spawnPoint = Transform.position + CharacterController.height * Vector3.up;


				// World space; Where we're looking
				targetReorientation = (target - spawnPoint).normalized;

				// World space; Where we take off
				Vector3 maintainedDirectionWOPitch = targetReorientation;      // Y direction will always be level!
				maintainedDirectionWOPitch.y = 0f;
				maintainedDirectionWOPitch.Normalize();

				bool turnClockwise = false; // If True- it's clockwise, if False, it's counterclockwise, if None it's straight up or down, we lose our reference frame
				bool movingUpwards = false; // Weird cases- directly up and down vectors with no horizontal

				// Try to turn clockwise to the desired direction if the cross product is greter than or equal to 0
				// If the cross is actually exactly 0, then <0 clamps it to the 2nd option position, but it generates negative yawAngles sometimes.
				float yawPolarity = Mathf.Sign(Vector3.Dot(maintainedDirectionWOPitch, rightMooinDir));
				if (yawPolarity > 0f) {
					turnClockwise = true;
				}
				else {
					turnClockwise = false;
				}

				// Wide turn if we're not looking straight up or down
				if (targetReorientation.y >= 0.0f) {
					movingUpwards = true;
				}

				// Project out the "up/down" component.
				Vector3 newPitchApproxVector3 = targetReorientation + (Vector3.Dot(maintainedDirectionWOPitch, currentOrientation) * currentOrientation - maintainedDirectionWOPitch);
				newPitchApproxVector3.Normalize();

				float newYawAngle = Vector3.Angle(new Vector3(currentOrientation.x, 0f, currentOrientation.z).normalized, maintainedDirectionWOPitch);
				float newPitchAngle = Vector3.Angle(currentOrientation, newPitchApproxVector3);

				// Brute force the -360f to 360f range
				newYawAngle *= turnClockwise ? 1f : -1f;
				newPitchAngle *= movingUpwards ? 1f : -1f;

				// Don't ranged attack if outside of cone of fire
				// Both 45
				float targetYawClampedToArc = Mathf.Clamp(newYawAngle, -45f, 45f) / 45f;
				float targetPitchClampedToArc = Mathf.Clamp(newPitchAngle + (aimIdle ? AimPitchOffsetForIdle : AimPitchOffsetForShoot), -45f, 45f) / 45f;

				// Interpolate over 0.1f second (in the net revision, maybe a third) in case of network latency / weirdness
				currentAimPitch = (ai_rangedSurvivor_aimingSpeed <= 0f ? targetPitchClampedToArc : Mathf.SmoothDamp(currentAimPitch, targetPitchClampedToArc, ref currentPitchVelocity, ai_rangedSurvivor_aimingSpeed));
				currentAimYaw = ai_rangedSurvivor_aimingSpeed <= 0f ? targetYawClampedToArc : Mathf.SmoothDamp(currentAimYaw, targetYawClampedToArc, ref currentYawVelocity, ai_rangedSurvivor_aimingSpeed);

				m_animator.SetFloat(pitchAimFloatHash, currentAimPitch);
				m_animator.SetFloat(yawAimFloatHash, currentAimYaw);

				if (!reorientTowardsTarget) {
					// If straying too far- quit!
					if (newYawAngle < -45f || newYawAngle > 45f) {
						reorientTowardsTarget = true;

						// Project down onto a Horizontal plane
						targetReorientation = maintainedDirectionWOPitch;
					}
				}

				// Only the level direction is returned, so the body yaws while pitch is left to
				// the animator.
				return maintainedDirectionWOPitch;
			}
		}
		return base.RotateTowards(dir);
	}

	/// <summary>
	/// Solves |P - T - V t| = projectile speed × t for the intercept time t.
	/// </summary>
	private float CalculateTForAimPrediction(Vector3 projEmitterPosition, float projectileSpeed, Vector3 targetPosition, ref Vector3 targetVelocity) {
		float C = projectileSpeed * projectileSpeed;   // projectileSpeed squared

		float G = targetVelocity.sqrMagnitude;// magnitude of target velocity squared

		float X = 0f;

		Vector3 targetDir = targetVelocity.normalized;

		// If the player is traveling faster, we need to cap the difference to pass through in order to avoid getting unreasonable times greater than 0-1
		if (G > C) {
			// Could be busted- but it's in to ensure a t small enough to predict the value through, for eg- climbing a spiral in straight line @ 13.4 m/s 
			X = projectileSpeed - projectileSpeed * 0.05f;
			G = X * X;

			// The cap is written back through ref, so the caller extrapolates with the capped
			// velocity.
			targetVelocity = targetDir * X;
		}
		else {
			X = Mathf.Sqrt(G);
		}
		Vector3 P_T_Vec = projEmitterPosition - targetPosition;

		float Q = P_T_Vec.sqrMagnitude;	// magnitude of vector between turret position and target position squared
		float magPT = P_T_Vec.magnitude;// magnitude of vector between turret position and target position

		// Divides by the distance, so a target exactly at the emitter gives NaN.
		Vector3 unitPT = P_T_Vec / magPT;// P_T_Vec.normalized();

		float R = Vector3.Dot(unitPT, targetDir);

		// Quadratic equation
		// Get t, the number of fixed frames before the turret projectile and the target are at the same position (i.e.: time to intercept!)
		// T = (-k+-sqrt(k^2-4(C-G)(-Q))) / 2(C-G)		// Where k = 2XQR
		// T = (-k+-sqrt(k^2-4(C-G)(-Q))) * 0.5/(C-G)	// <- most efficient version of the equation
		// Where the +- is either plus or minus (-), and in this case we'll have to test a little to get it.

		float CG = C - G;
		float TwoQR = 2f * magPT * X * R;
		float negQ = -Q;

		float insideSqrt = TwoQR * TwoQR - 4f * CG * negQ;
		float sqr = Mathf.Sqrt(insideSqrt);
		float twoCG = 0.5f * (1f / CG);

		float time1 = (-TwoQR + sqr) * twoCG;
		float time2 = (-TwoQR - sqr) * twoCG;

		// The smaller positive root is preferred; if neither is positive, one second is used.
		float finalTime = Mathf.Min(time1, time2);
		if (finalTime < Mathf.Epsilon) {
			finalTime = Mathf.Max(time1, time2);
		}
		if (finalTime < Mathf.Epsilon) {
			finalTime = 1f;
		}

		return finalTime;
	}

	/// <summary>
	/// Extrapolates linearly; AdditionalTravelTime adds lead beyond the intercept.
	/// </summary>
	private Vector3 PredictTargetPosition(Vector3 projEmitterPosition, float projectileSpeed, Vector3 targetPosition, ref Vector3 targetVelocity, float AdditionalTravelTime = 0f) {
		float finalTime = CalculateTForAimPrediction(projEmitterPosition, projectileSpeed, targetPosition, ref targetVelocity);

		finalTime += AdditionalTravelTime;

		return targetPosition + targetVelocity * finalTime;
	}

	//T is a measure of orientation towards the target that is also proportionate to time, in units of time.
	//When we aimed in the direction proportionate to time T, the result is that the projectile will hit the target at its future location.
	private Vector3 PredictProjectileAim(Vector3 projEmitterPosition, float projectileSpeed, Vector3 targetPosition, ref Vector3 targetVelocity, float AdditionalTravelTime = 0f) {
		float finalTime = CalculateTForAimPrediction(projEmitterPosition, projectileSpeed, targetPosition, ref targetVelocity);

		finalTime += AdditionalTravelTime;

		// Intercept Vector = Velocity + (Target - Spawn) / TimeToIntercept
		return targetVelocity + (targetPosition - projEmitterPosition) / finalTime;
	}

	protected override void die() {
		base.die();

		LaserSight.SetActive(false);

		GunRBForDeath.position = this.Gun.position;
		GunRBForDeath.rotation = this.Gun.rotation;

		// The gun is moved under the prepared rigidbody at the same pose so it drops as a separate
		// physics object.
		this.Gun.SetParent(GunRBForDeath);

		this.Gun.localPosition = Vector3.zero;
		this.Gun.localRotation = Quaternion.identity;

		GunRBForDeath.gameObject.SetActive(true);
	}

	#region ISpawnable

	public GameObject SpawnableType {
		get {
			return this.gameObject;
		}
	}
	public string SpawnID {
		get {
			return "Standard-Biped";
		}
	}
	public bool AcceptableSpawntype(SpawnType type) {
		switch (type) {
			case SpawnType.Ground:
				return true;
		}
		return false;
	}
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner) {
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))
			return null;

		// Make sure there's no obstructions.
		// Plus some leeway for centering.
		bool overlaps = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
		if (overlaps)
			return null;
		else
			return new ValidSpawn(this.gameObject, Quaternion.Euler(0f, 360f * UnityEngine.Random.value, 0f), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
		var octree = Spawn.Owner.myOctree;
		Vector3 testLoc = Spawn.GetPositionInRoom(G);

		if (octree != null)
			if (!Spawn.Owner.HasSufficientSpace(testLoc,
				new System.Type[] { typeof(Glutton2_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire), typeof(Stalker2_Controller), typeof(SurvivorRanged_Controller), typeof(SurvivorAcid_Controller), typeof(SurvivorRifle_Controller) },
				new float[] { 3f, 3f, 3f, 4f, 5f, 15f, 15f, 15f })) {
				return false;
			}

		return true;
	}

	public void StoreBakedData(List<ValidSpawn> spawns) {

	}

	public void PlacedByGeneration(ValidSpawn VS) {
		BehaviorTree baby = this.GetComponent<BehaviorTree>();
		BehaviorManager.instance.RestartBehavior(baby);
	}

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		// Survivors.....should never be maelstrom spawned
		return null;
	}

	#endregion
}
