/*
 * Drives an enemy that clings to a wall or ceiling with gravity switched off, then falls, lands
 * and fights with leap and melee attacks. Placement runs through Internal_Start, which OnEnable
 * calls for hand-placed enemies and PlacedByGeneration calls for generated ones. The enemy
 * destroys itself if no wall or ceiling fits. Behavior tree tasks call the Start*, OnLanded and
 * Idle methods to set animator booleans, while the AE_ methods do the physical part: gravity,
 * forces and damage flags. Gravity is restored from a value captured once, and the spawn interface
 * methods decide where generation may place the enemy.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class Carrier_Controller : Enemy_Controller, ISpawnable {
	/// <summary>
	/// Tolerance on normal components used to judge whether a surface counts as a vertical wall or
	/// a horizontal ceiling in Internal_Start.
	/// </summary>
	private const float Epsilon = 0.25f;
	/// <summary>
	/// This is a layer mask, not a layer index: value 1 selects only layer 0 for the placement
	/// raycasts.
	/// </summary>
	private const int LevelGeoLayers = 1;

	/// <summary>
	/// Height runs straight up from the enemy's position and Radius is the capsule radius; the leap
	/// hit check in FixedUpdate uses both.
	/// </summary>
	[System.Serializable]
	public struct CapsuleDef {
		public float Height;
		public float Radius;
	}

	[Tooltip("A positional offset from the wall when spawning on wall")]
	public float WallSpawnOffset = 0.6075f;
	[Tooltip("A positional offset from the ceiling when spawning on ceiling")]
	public float CeilingSpawnOffset = 0.830f;

	[Tooltip("The length of the ray cast that detects if the carrier is near a wall or ceiling")]
	public float SpawnCastCheckingDistance = 3f;
	[Tooltip("The amount of force exerted when the carrier detaches itself from the wall")]
	public float FallOffForceMultiplier = 0.1f;
	[Tooltip("Modifier to the physics gravity modifier for the initial fall off")]
	public float FallOffGravityMultiplier = 1.5f;

	[Tooltip("The amount of force exerted when the carrier does a leap attack")]
	public float LeapAttackForceMultiplier = 0.4f;
	[Tooltip("The angle of attack for the carrier's leap")]
	public float LeapAttackAngle = 45f;
	[Tooltip("How fast the leap attack goes")]
	public float LeapAcceleration = 0.25f;

	[Tooltip("Size of the capsule hitbox when checking for player collision during leap attack")]
	public CapsuleDef LeapAttackCapsuleHitbox;

	[Tooltip("How much damage does the leap attack inflict")]
	public int LeapAttackDamage = 10;

	[Tooltip("How much damage does the standard melee attack inflict")]
	public int MeleeAttackDamage = 10;

	[Tooltip("The range which the player should be within")]
	public float MeleeAttackRange = 3.5f;
	[Tooltip("The FOV the player should be in relative to the mob")]
	public float MeleeAttackFOV = 45f;


    public AudioClip LandingSound;
    public AudioClip DeathSound;

    public AudioClip WalkingLoop;
    public AudioMixerGroup Mixer;

    protected AudioSource walkingLoopSource;

    /// <summary>
    /// Backing value, where -1 means nothing has been captured yet.
    /// </summary>
    float _defaultGravityModifier = -1f;
    float defaultGravityModifier
    {
        get { return _defaultGravityModifier; }
        // Only the first assignment is kept and later ones are ignored. For example, a prefab
        // value of 0.2 is stored on the first enable. After gravity is zeroed, a re-enable that
        // assigns 0 leaves 0.2 in place, so OnLanded and AE_FallOff restore the real gravity.
        set
        {
            if (_defaultGravityModifier == -1f)
            {
                _defaultGravityModifier = value;
            }
        }
    }

	Animator animator;
	bool defaultAffectedByFallDamage;
	int playerLayer;
	bool currentlyLeaping;
	bool appliedLeapDamage;
	bool appliedMeleeDamage;

	/// <summary>
	/// Set by AE_FinishedLanding; the FinishedLanding property also counts an Idle-tagged animator
	/// state as finished.
	/// </summary>
	public bool finishedLanding;

	public bool FinishedLanding
	{
		// Reads the base layer; unlike IsIdling, this does not check for a missing animator.
		get { return finishedLanding || animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"); }
	}

	public bool IsIdling
	{
		get
		{
			if(animator != null)
				return animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle");
			else
				return false;
		}
	}

	/// <summary>
	/// True once Internal_Start has put the enemy on a wall or ceiling; Update returns early while
	/// it is false.
	/// </summary>
	bool RunStart;

    int failCount = 0;
    public override void OnControllerColliderHit(ControllerColliderHit hit)
    {
        base.OnControllerColliderHit(hit);
		// Only the first contact after spawning deals the 25-point fall hit. HasLandedOnce becomes
		// true even when the object hit has no health handler.
		if (!HasLandedOnce) {
			HealthHandler handler = HealthHandler.getHandler(hit.collider.gameObject);
			if (handler != null) {
				handler.sendDamage(gameObject, handler, "CarrierFall", 25, false);
			}
			HasLandedOnce = true;
		}
    }

    public override bool sendAudioAggro(float volume, GameObject target = null, string source = "Default")
    {
        // Sounds tagged as coming from the player are ignored entirely, without updating the path
        // target.
        if (source == "Player")
        {
            return false;
        }
        if (target != null)
        {
            m_EnemyPath.target = target.transform;
        }
        // Any other sound retargets the path, even one too quiet to aggro. Aggro needs double the
        // volume to exceed Enemy_Hearing: volume 0.3 against hearing 0.5 gives 0.6 and triggers
        // it.
        if (volume * 2 > Enemy_Hearing)
        {
            AggroFromAudio = true;
            return true;
        }
        return false;
    }
	bool firstRun = false;
	protected bool HasLandedOnce = false;

    /// <summary>
    /// On a re-enable after placement succeeded, gravity is zeroed again so the body stays stuck to
    /// its wall or ceiling until it falls off; one that has already landed keeps its gravity and place.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (RunStart)
        {
            base.Start();
            if (HasLandedOnce)
            {
                return;
            }
            Internal_Start();
            defaultGravityModifier = PhysicsGravityModifier;
            PhysicsGravityModifier = 0;
            return;
        }
        else
        {
            // During level generation, only the physics state and animator are prepared here;
            // placement waits for PlacedByGeneration to call Internal_Start.
            if (LevelGenManager.TheLevelGenManager != null)
            {
                base.Start();
                defaultGravityModifier = PhysicsGravityModifier;
                PhysicsGravityModifier = 0;
                defaultAffectedByFallDamage = AffectedByFallDamage;
                AffectedByFallDamage = false;
                animator = gameObject.GetComponent<Animator>();
            }
            else
            {
                // Without a level generation manager, the enemy was placed by hand, so it fetches
                // its path component and places itself at once.
                base.Start();
                defaultGravityModifier = PhysicsGravityModifier;
                PhysicsGravityModifier = 0;
                defaultAffectedByFallDamage = AffectedByFallDamage;
                AffectedByFallDamage = false;
                m_EnemyPath = gameObject.GetComponent<Enemy_Path>();
                animator = gameObject.GetComponent<Animator>();
				Internal_Start();
			}
        }
		// Only reached when RunStart is false, because both RunStart branches return before this
		// point.
		if (Skin != SkinType.DontOverride) {
			SetSkin ();
		}
    }

    protected override void OnDisable()
    {
        if (LevelGenManager.TheLevelGenManager != null)
        {
        }
    }

    //This Start() function class must do nothing, due to inheritance complexities when testing for spawn placement
    protected override void Start() {
        
    }
    protected void Internal_Start() {
        // Reuses an existing AudioSource or adds one, then sets it up as a stopped 3D loop.
        // OnStartSeek starts it; the attack, leap and death code stop it.
        walkingLoopSource = gameObject.GetComponent<AudioSource>();
        if (walkingLoopSource == null)
        {
            walkingLoopSource = gameObject.AddComponent<AudioSource>();
        }

        // Set audio properties.
        walkingLoopSource.minDistance = 6;
        walkingLoopSource.maxDistance = 60;
        walkingLoopSource.rolloffMode = AudioRolloffMode.Logarithmic;
        walkingLoopSource.clip = WalkingLoop;
        walkingLoopSource.loop = true;
        walkingLoopSource.outputAudioMixerGroup = Mixer;
        walkingLoopSource.volume = 1.0f;
        walkingLoopSource.playOnAwake = false;
        walkingLoopSource.Stop();

        // Expects animator and m_EnemyPath to be set already, as OnEnable does before calling
        // here. The wall probe looks behind the enemy and the ceiling probe straight up, both
        // limited to SpawnCastCheckingDistance.
        Vector3 forward = m_Transform.forward;
        Vector3 up = m_Transform.up;
        Ray spawnRay = new Ray(m_Transform.position, -forward);

        RaycastHit wallHit = new RaycastHit();
        bool hitClose = Physics.Raycast(spawnRay, out wallHit, SpawnCastCheckingDistance, LevelGeoLayers);

        // Reuses the same ray with the same origin, now aimed along the enemy's up axis.
        spawnRay.direction = up;

        RaycastHit ceilingHit = new RaycastHit();
        bool ceilingHitClose = Physics.Raycast(spawnRay, out ceilingHit, SpawnCastCheckingDistance, LevelGeoLayers);

        if (hitClose && ceilingHitClose)
        {
            // Highly problematic place to be and is not reliable, so have it on the ceiling
            hitClose = false;
        }

        if (hitClose)
        {
            // A wall counts only if its normal is nearly horizontal, with |y| at most 0.25;
            // otherwise the error is logged and RunStart stays false.
            if (Mathf.Abs(wallHit.normal.y) > Epsilon)
            {
                Debug.LogError(string.Format("Wall that {0} is trying to spawn near is not vertical! Normal was ({1}).", name, wallHit.normal));
            }
            else
            {
                // Flattening the normal keeps the enemy upright. It is pushed out by radius plus
                // offset, for example 0.5 + 0.6075 = 1.1075 units from the hit point. It then
                // faces away from the wall, which is the direction AE_FallOff later pushes it.
                Vector3 wallNormalFlattened = wallHit.normal;
                wallNormalFlattened.y = 0;
                wallNormalFlattened.Normalize();

                m_Transform.position = wallHit.point + (wallNormalFlattened * (m_CharacterController.radius + WallSpawnOffset));
                m_Transform.forward = wallNormalFlattened;

                animator.SetBool("IdleWall", true);
                RunStart = true;
            }
        }
        else if (ceilingHitClose)
        {
            // A ceiling counts only if |normal.y| is within 0.25 of 1, so at least 0.75.
            if (Mathf.Abs(Mathf.Abs(ceilingHit.normal.y) - 1) > Epsilon)
            {
                // Not considered a ceiling
            }
            else
            {
                // Hangs the enemy below the hit point by its height plus the offset, for example 2
                // + 0.83 = 2.83 units along the negative up axis.
                m_Transform.position = ceilingHit.point + (up * -(m_CharacterController.height + CeilingSpawnOffset));

                animator.SetBool("IdleCeiling", true);
                RunStart = true;
            }
        }
        else
        {
            // Don't see anything worthwhile, just despawn
        }

        // In the Copter run mode, an upside-down enemy that found a ceiling is removed.
        if(ceilingHitClose && LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter) {
            if(transform.up.y < 0) {
                Destroy(gameObject);
            }
        }

		m_CharacterController.enabled = true;
		m_EnemyPath.setTargetToPlayer();
        m_EnemyPath.Rotate = false;

        // Mask containing only the player layer, used by the leap hit check.
        playerLayer = Strafe_Utils.AddLayersToMask(0, new int[] { LayerNumber.Player });

        // Destroy is deferred to the end of the frame, so callers such as PlacedByGeneration still
        // finish their work on this object.
        if (!RunStart)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Combines external force, motor throttle and, while airborne, fall speed into one move, then
    /// recomputes grounding with a sphere cast.
    /// </summary>
    protected override void FixedMove() {
        m_MoveDirection = Vector3.zero;
        m_MoveDirection += m_ExternalForce;
        m_MoveDirection += m_MotorThrottle;

        if (!m_Grounded)
            m_MoveDirection.y += m_FallSpeed;

        m_CurrentAntiBumpOffset = 0f;
        // When grounded and not moving up, adds a downward push equal to the larger of the step
        // offset and the horizontal speed, keeping the controller pressed onto slopes and steps.
        if (m_Grounded && (m_MotorThrottle.y <= 0.001f)) {
            m_CurrentAntiBumpOffset = Mathf.Max(m_CharacterController.stepOffset, Vector3.Scale(m_MoveDirection, (Vector3.one - Vector3.up)).magnitude);
            m_MoveDirection += m_CurrentAntiBumpOffset * Vector3.down;
        }

		// Movement is scaled to a 60 fps frame: with lastDelta 1/60 and timeScale 1 the factor is
		// 1, and at 1/30 each move doubles.
		m_PredictedPos = Transform.position + vp_Utility.NaNSafeVector3(m_MoveDirection * lastDelta * 60 * Time.timeScale);
		
		// seek final movement vector from our movement sources combined
		Vector3 moveVector = Vector3.zero;

		// if platform, clamp vector to platform bounds
		if ((m_Platform != null)
			&& m_PositionOnPlatform != Vector3.zero) {
			// On a platform, the offset needed to stay at the stored local position is added
			// first.
			moveVector += vp_Utility.NaNSafeVector3(m_Platform.TransformPoint(m_PositionOnPlatform) - m_Transform.position);
		}
		if (m_MoveDirection != Vector3.zero) {
			moveVector += vp_Utility.NaNSafeVector3(m_MoveDirection * lastDelta * 60 * Time.timeScale);
		}
		
		// PERFORM MOVEMENT
		m_CharacterController.Move(moveVector);

        Debug.DrawRay(Transform.position + (Vector3.up * m_CharacterController.radius), Vector3.down, Color.blue);
        // Casts a sphere of the controller's radius from one radius above the feet, down by skin
        // width plus 0.001. Any collider it hits in externalBlockersStrafe counts as ground for
        // the next step.
        m_GroundHitRay.origin = Transform.position + (Vector3.up * m_CharacterController.radius);
        m_GroundHitRay.direction = Vector3.down;
        Physics.SphereCast(m_GroundHitRay, m_CharacterController.radius, out m_GroundHit,
			m_SkinWidth + 0.001f, externalBlockersStrafe);
		
		m_Grounded = m_GroundHit.collider != null;
    }

	/// <summary>
	/// Sets the flag that ApplyMeleeDamage waits for; repeat calls during one attack change
	/// nothing.
	/// </summary>
	private void OnMeleeHit()
	{
		if(!appliedMeleeDamage)
		{
			appliedMeleeDamage = true;
		}
	}
    protected override void Update()
    {
        // Beyond 50 units, or before placement has succeeded, the enemy does nothing this frame.
        if (DisableByDistance(50f)) return;

        if (!RunStart)
        {
            return;
        }

		bool wasDead = dead;

		// The base behavior is skipped while idling on a surface, except at exactly zero health,
		// so death still gets processed.
		if (!IsIdling || (HealthHandler.getHandler(gameObject).health == 0))
		{
			base.Update();
		}

		// Comparing against the value from before base.Update means the death sound plays only on
		// the frame the enemy dies. The walking loop is stopped on every dead frame.
		if(dead) {
			if(!wasDead) {
				AudioSource s = Strafe_Utils.PlayAudioAt(
					DeathSound, transform.position,
					Volume: 1.0f, MinDist: 10f,
					Spread: 0.0f,
					mixer: Mixer,
					pitchRandMin: 0.9f,
					pitchRandMax: 1.1f
				);
				if(s != null && s.enabled) {
					// Widens the sound's reach to 200 units with linear falloff.
					s.maxDistance = 200;
					s.rolloffMode = AudioRolloffMode.Linear;
				}
            }

			walkingLoopSource.Stop();
		}
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        removeRBForces();

        // Checks a capsule from the feet up to the hitbox height, against the player layer only.
        // Damage lands at most once per leap, because AE_LeapAttack clears appliedLeapDamage and
        // this check sets it.
        if(currentlyLeaping && !appliedLeapDamage && Physics.CheckCapsule(m_Transform.position, 
			m_Transform.position + (Vector3.up * LeapAttackCapsuleHitbox.Height),
            LeapAttackCapsuleHitbox.Radius, playerLayer))
		{
			HealthHandler.getHandler(Enemy_Controller.StrafePlayer).sendDamage(gameObject,HealthHandler.getHandler(Enemy_Controller.StrafePlayer), "MELEE-Carrier Leap", LeapAttackDamage, false);
			appliedLeapDamage = true;
		}
    }
    /// <summary>
    /// Clears both hanging idle states; the physical detach happens in AE_FallOff.
    /// </summary>
    public void StartFallOff()
    {
        animator.SetBool("IdleWall", false);
        animator.SetBool("IdleCeiling", false);
        animator.SetBool("Fall", true);
    }

    public void OnLanded()
    {
        m_EnemyPath.SearchPath();
		// HasLandedOnce is set 0.2 seconds later rather than at once, unless a collision has
		// already set it.
		if (!HasLandedOnce) {
			vp_Timer.In (0.2f, () => {
				HasLandedOnce = true;
			});
		}

        AudioSource s = Strafe_Utils.PlayAudioAt(
            LandingSound, transform.position,
            Volume: 1.0f, MinDist: 10f,
            Spread: 0.0f,
            mixer: Mixer,
            pitchRandMin: 0.9f,
            pitchRandMax: 1.1f
        );
        if (s != null && s.enabled)
        {
            s.maxDistance = 200;
            s.rolloffMode = AudioRolloffMode.Linear;
        }

        SetInitialLandingAnimationStates();

		// Clears leftover leap or fall momentum, hands turning back to the path component, then
		// restores the gravity captured before it was zeroed.
		m_ExternalForce = Vector3.zero;
		MotorAcceleration = 0;
		m_MotorThrottle = Vector3.zero;

		m_EnemyPath.Rotate = true;
		currentlyLeaping = false;
        PhysicsGravityModifier = defaultGravityModifier;
    }

    public void SetInitialLandingAnimationStates()
    {
        animator.SetBool("Fall", false);
        animator.SetBool("Leap", false);
        animator.SetBool("Idle", true);
    }

    public void AE_FallOff()
    {
		m_CharacterController.enabled = true;
        // Re-enables the controller and applies heavier gravity, for example 0.2 × 1.5 = 0.3. The
        // push goes along forward, which for a wall spawn points away from the wall.
        PhysicsGravityModifier = defaultGravityModifier * FallOffGravityMultiplier;
        AddForce(m_Transform.forward * FallOffForceMultiplier);
    }

    public void AE_FinishedLanding()
    {
        finishedLanding = true;
    }

    public void StartLeapAttack()
    {
        animator.SetBool("Leap", true);
        animator.SetBool("Idle", false);
        animator.SetBool("Walk", false);
        walkingLoopSource.Stop();
    }

    public void AE_LeapAttack()
    {
		// Rotating forward by the negative angle about the right axis tilts it upward. At 45°, a
		// flat forward becomes about 0.707 up and 0.707 forward, then about 0.283 each after the
		// 0.4 multiplier.
		Vector3 rotatedDirection = Quaternion.AngleAxis(-LeapAttackAngle, m_Transform.right) * m_Transform.forward;

        Debug.DrawRay(m_Transform.position, rotatedDirection, Color.red, 30f);

		Vector3 direction = rotatedDirection * LeapAttackForceMultiplier;
        // Adds lift against gravity: with gravity y of -9.81, modifier 1 and time scale 1, that is
        // 0.0196. Half of the final vertical value also goes into the motor throttle.
        direction.y -= Physics.gravity.y * (PhysicsGravityModifier * 0.002f) * vp_TimeUtility.AdjustedTimeScale;

		AddForce(direction);
		m_MotorThrottle.y = direction.y / 2;
		MotorAcceleration = LeapAcceleration;

		// Turning is frozen and the damage flag cleared, so FixedUpdate can hit the player once
		// during this leap.
		m_EnemyPath.Rotate = false;
		currentlyLeaping = true;
		appliedLeapDamage = false;
    }

	public void StartMeleeAttack()
	{
		// Stops movement and arms a new attack: ApplyMeleeDamage returns false until OnMeleeHit
		// fires.
		MotorAcceleration = 0;
        walkingLoopSource.Stop();

        animator.SetBool("Idle", false);
		animator.SetBool("Walk", false);
		animator.SetBool("Attack", true);
		
		m_EnemyPath.Rotate = false;
		appliedMeleeDamage = false;
	}

	/// <summary>
	/// Returns false until the hit has happened, so callers can poll it. After that, it resets the
	/// animator and returns true whether or not the player was struck.
	/// </summary>
	public bool ApplyMeleeDamage()
	{
		if(!appliedMeleeDamage)
		{
			return false;
		}

		animator.SetBool("Attack", false);
		animator.SetBool("Idle", true);

		Transform target = Enemy_Controller.StrafePlayer.transform;
		Vector3 playerDirection = target.position - m_Transform.position;
		// Range uses the full 3D distance squared (3.5 gives 12.25), but the facing angle uses the
		// flattened direction, so height difference affects only the range test.
		if (playerDirection.sqrMagnitude < (MeleeAttackRange * MeleeAttackRange))
		{
			playerDirection.y = 0;
			playerDirection.Normalize();
			if (Vector3.Angle(m_Transform.forward, playerDirection) < MeleeAttackFOV)
			{
				HealthHandler.getHandler(Enemy_Controller.StrafePlayer).sendDamage(gameObject, HealthHandler.getHandler(Enemy_Controller.StrafePlayer), "MELEE-Carrier Melee", MeleeAttackDamage, false);
			}
		}

		m_EnemyPath.Rotate = true;
		return true;
	}

	public override void OldSeekPlayer()
	{
		base.OldSeekPlayer();
		animator.SetBool("Walk", true);
        animator.SetBool("Idle", false);
	}

    public override void OnStartSeek(SeekType seekType)
    {
        base.OnStartSeek(seekType);
        if(!walkingLoopSource.isPlaying)
        {
            walkingLoopSource.Play();
        }
        // Uses the seek type's enum value as an index, so SeekSpeeds needs an entry for every
        // value passed in.
        int seekTypeIndex = (int)seekType;

        MotorAcceleration = SeekSpeeds[seekTypeIndex];
    }

    public void Idle()
    {
        animator.SetBool("Idle", true);
        animator.SetBool("Walk", false);
        animator.SetBool("Leap", false);
        animator.SetBool("Attack", false);
    }
	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}
	public string SpawnID {
		get {
			return gameObject.name;
		}
	}
	/// <summary>
	/// Plays a random swing clip when any are set, with almost no pitch variation.
	/// </summary>
	public void AE_MeleeSound() {
		if(SwingSounds != null && SwingSounds.Length > 0) {
			Strafe_Utils.PlayAudioAt(SwingSounds[UnityEngine.Random.Range(0, SwingSounds.Length)],
			transform.position, 1.0f, 1.50f, 0.0f,
			mixer: SwingMixer,
			pitchRandMin: 1.0f, pitchRandMax:1.01f);

		}
	}
	/// <summary>
	/// Ceiling placement is not offered to generation, only ground and wall.
	/// </summary>
	public bool AcceptableSpawntype(SpawnType type) {
		return (type == SpawnType.Ground || type == SpawnType.Wall);
	}
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner) {
		// The spawn type is read from the direction pointing from the candidate position to the
		// surface hit.
		Vector3 NormalFromSpawnPointToBasePoint = (Hit.point - Position).normalized;
		SpawnType type = Spawner1.ConvertToSpawnType(NormalFromSpawnPointToBasePoint);

		// Rejects the spot if any collider overlaps a sphere of radius 1.5 whose edge sits 0.01
		// off the hit surface.
		bool spaceGood = Physics.CheckSphere(Hit.point + (Hit.normal * 1.51f), 1.5f);
		if (spaceGood) {
			return null;
		}
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 2, 0.2f)) {
			return null;
		}
		// Looks down from just off the surface, counting triggers. A PainTouch below rejects the
		// spot, as does ground nearer than 6 or farther than 25. No hit within 30 passes.
		RaycastHit DownHit;
		Ray DownRay = new Ray(Hit.point + (Hit.normal * 0.2f), Vector3.down);
		if (Physics.Raycast(DownRay, out DownHit, 30f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide)) {
			PainTouch hazard = DownHit.collider.GetComponent<PainTouch>();
			if (hazard != null) {
				return null;
			}

            const int Min = 6;
            const int Max = 25;
			if(DownHit.distance < Min || DownHit.distance > Max) {
				return null;
			}
		}
		if (type == SpawnType.Ground) {
			// Ground spawns get a random yaw and sit 2 units off the surface; wall spawns face
			// along the wall normal, 1.5 units out.
			return new ValidSpawn(gameObject,
						(Quaternion.identity * Quaternion.AngleAxis((Random.value * 361), Vector3.up)),
						Hit.point + Hit.normal * 2f, Node, Spawner);
		} else if (type == SpawnType.Wall) {
			return new ValidSpawn(gameObject,
				Quaternion.LookRotation(Hit.normal),
				Hit.point + Hit.normal * 1.5f, Node, Spawner);
		} else {
			//Hazard, in the bin
			return null;
		}
	}
	/// <summary>
	/// Without an octree, the spawn passes. Otherwise the room must offer the listed clearance from
	/// each type, for example 14 units from other carriers and 4 from fires.
	/// </summary>
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
		PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
		Vector3 Position = Spawn.GetPositionInRoom(G);
		if (Octree != null
		&& (!Spawn.Owner.HasSufficientSpace(Position,
		new System.Type[] { typeof(Glutton2_Controller)
						, typeof(Turret_Controller)
						, typeof(Hive1)
						, typeof(BigFire)
						, typeof(Carrier_Controller)},
		new float[] { 10f,
						10f,
						6f,
						4f,
						14f }))) {
			return false;
		}
		return true;
	}
	public void StoreBakedData(List<ValidSpawn> spawns) {
		
	}
	/// <summary>
	/// Places itself first; if that fails, Destroy is deferred, so the cave adjustments below still
	/// run. In the cave zone, the skin is forced, health rises by half and MurderzoneValue doubles.
	/// </summary>
	public void PlacedByGeneration(ValidSpawn VS) {
		this.Internal_Start();

		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave) {
			Skin = SkinType.Burbs;
		    myHealth.health *= 1.5f;
            MurderzoneValue *= 2f;
		}
		if (Skin != SkinType.DontOverride) {
			SetSkin ();
		}
	}
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		return null;
	}
}
