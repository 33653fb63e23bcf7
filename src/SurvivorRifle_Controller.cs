/*
 * Drives a rifle-carrying enemy on top of Enemy_Controller. In each Update, while there is a
 * target and the animator's Aiming flag is set, it turns the direction to the target into signed
 * yaw and pitch for the animator. LateUpdate then twists the root bone by the stored yaw.
 * Animation events call the footstep, ranged-attack and transition handlers, and a shot the base
 * class accepts briefly shows a muzzle flash and smoke. On death the gun is moved under a separate
 * physics object. The ISpawnable members place it on flat, clear ground and restart its behavior
 * tree after generation.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.Audio;

public class SurvivorRifle_Controller : Enemy_Controller,ISpawnable
{

	/// <summary>
	/// The visible weapon; die() reparents it under GunRBForDeath so it falls with that object.
	/// </summary>
	[SerializeField]
	private Transform Gun;

	[SerializeField]
	private Transform GunRBForDeath;

	[SerializeField]
	private Light MuzzleFlash;

	[SerializeField]
	private EllipsoidParticleEmitter SmokeEmitter;

	/// <summary>
	/// Picked at random in Start; the footstep source exists only when a clip was found, so
	/// AE_FootStep does nothing otherwise.
	/// </summary>
	private AudioClip FootstepSFX;

	private AudioSource FootstepSource;

	/// <summary>
	/// When set, the behavior tree's NoBullets variable is written in Start (debug path) or in
	/// PlacedByGeneration.
	/// </summary>
	public bool CanStartMeleeOnly;

	public bool DebugMeleeOnly;

	/// <summary>
	/// False from Start until the AE_TransitionEnded animation event fires.
	/// </summary>
	public bool RangedToMeleeTransitionEnded { get; protected set; }

	protected static int aimingHash = Animator.StringToHash("Aiming");

	protected static int aimYawHash = Animator.StringToHash("Aim Yaw Angle");

	protected static int aimPitchHash = Animator.StringToHash("Aim Pitch Angle");

	protected int performRangedAttackNextFrame = -1;

	/// <summary>
	/// Scales normalizedYaw in LateUpdate; at 1, a stored yaw of 30 twists the root bone 30
	/// degrees.
	/// </summary>
	public float rotationMultiplier = 1f;

	/// <summary>
	/// Selects the second aiming path in Update, the only code that writes normalizedYaw; with it
	/// false the stored yaw stays 0 and LateUpdate adds no twist.
	/// </summary>
	public bool newAiming;

	protected float normalizedYaw;

	protected Transform RootBone;

	public AudioClip[] NormalFootsteps;

	public AudioClip[] ProximityGrunts;

	public AudioMixerGroup ProximityMixer;

	/// <summary>
	/// Countdown so the player distance is checked every 0.2 seconds rather than every frame.
	/// </summary>
	private float ProximityCheck;

	/// <summary>
	/// Grunts play once when the player comes within 10 units and rearm only after the player is
	/// beyond 20, so hovering near one edge does not repeat them.
	/// </summary>
	private bool PlayedProximity;

    protected override void Awake()
    {
        base.Awake();
    }

	protected override void Start()
	{
		base.Start();
		// Needs a SkinnedMeshRenderer child; LateUpdate rotates this bone every frame.
		RootBone = GetComponentInChildren<SkinnedMeshRenderer>().rootBone;
		RangedToMeleeTransitionEnded = false;
        if(NormalFootsteps != null && NormalFootsteps.Length > 0)
        {
            // Random.Range with ints excludes the upper bound, so the index is always valid.
            FootstepSFX = NormalFootsteps[UnityEngine.Random.Range(0,NormalFootsteps.Length)];
        }
		if(FootstepSFX != null)
		{
			FootstepSource = gameObject.AddComponent<AudioSource>();
			FootstepSource.clip = FootstepSFX;
			// Requires StrafeMan_Controller.playerComponent to exist before this Start runs.
			FootstepSource.outputAudioMixerGroup = StrafeMan_Controller.playerComponent.sounds.EnemiesMixer;
			FootstepSource.playOnAwake = false;
			// Gives each instance a slightly different pitch between 0.925 and 1.075.
			FootstepSource.pitch = UnityEngine.Random.Range(0.925f,1.075f);
			// Fully 3D with linear falloff: full volume within 5 units, silent past 20.
			FootstepSource.spatialBlend = 1f;
			FootstepSource.rolloffMode = AudioRolloffMode.Linear;
			FootstepSource.minDistance = 5f;
			FootstepSource.maxDistance = 20f;
			FootstepSource.loop = false;
		}

			// Debug path restarts the behavior tree directly; NoBullets is forced true only when
			// CanStartMeleeOnly is also set.
			if(DebugMeleeOnly)
			{
				BehaviorTree b = GetComponent<BehaviorTree>();
				BehaviorManager.instance.RestartBehavior(b);
					if(CanStartMeleeOnly)
					{
					    b.SetVariable("NoBullets",(SharedBool)true);
					}
			}
	}

    protected override void Update()
    {
        // While paused, nothing runs, including base.Update.
        if(Time.timeScale == 0)
        {
            return;
        }
        // Without an animator the enemy drops its scrap and credits and dies; the dead check stops
        // this from repeating, and base.Update is skipped.
        if(m_animator==null)
        {
            if(!dead)
            {
                SpawnScrap();
                SpawnCredits();
                die();
            }
            return;
        }
        
        if ((CurrentTarget != null)&&(m_animator.GetBool(SurvivorRifle_Controller.aimingHash)))
        {
            // Yaw is the angle between the flattened forward and the flat direction to the target,
            // clamped to 0..45 and made positive to the right.
            if (!newAiming)
            {
                Vector3 forward = Transform.forward;
                Vector3 right = Transform.right;
                Vector3 toTarget = (CurrentTarget.position - Transform.position).normalized;
                Vector3 flatDirection = toTarget;
                flatDirection.y = 0f;
                flatDirection.Normalize();
                bool targetOnRight = false;
                bool targetAtOrAbove = false;
                float rightSign = Mathf.Sign(Vector3.Dot(flatDirection, right));
                if (rightSign > 0f)
                {
                    targetOnRight = true;
                }
                else
                {
                    targetOnRight = false;
                }
                if (toTarget.y >= 0f)
                {
                    targetAtOrAbove = true;
                }
                // Strips the sideways part of the flat direction so only elevation remains.
                // Example: a target straight ahead and 45 degrees up gives dot 1, the added term
                // is zero, and pitch measures 45.
                Vector3 pitchDirection = toTarget + (Vector3.Dot(flatDirection, forward) * forward - flatDirection);
                pitchDirection.Normalize();
                float yawDegrees = Mathf.Clamp(Vector3.Angle(new Vector3(forward.x, 0f, forward.z).normalized, flatDirection), 0f, 45f);
                float pitchDegrees = Mathf.Clamp(Vector3.Angle(forward, pitchDirection), 0f, 45f);
                yawDegrees *= (targetOnRight ? 1f : -1f);
                pitchDegrees *= (targetAtOrAbove ? 1f : -1f);
                m_animator.SetFloat(SurvivorRifle_Controller.aimPitchHash, pitchDegrees);
                m_animator.SetFloat(SurvivorRifle_Controller.aimYawHash, yawDegrees);
            }
            else
            {
                Vector3 forward = Transform.forward;
                Vector3 right = Transform.right;
                // Aims from half the CharacterController height above the feet to a point 0.3
                // above the target. With height 2, the origin is 1 unit up.
                Vector3 to = CurrentTarget.position + Vector3.up * 0.3f;
                Vector3 position = Transform.position + Vector3.up * CharacterController.height * 0.5f;
                Vector3 toTarget = (to - position).normalized;
                Vector3 flatDirection = toTarget;
                flatDirection.y = 0f;
                flatDirection.Normalize();
                // Rotating the flat direction onto forward removes the yaw from toTarget and
                // leaves its elevation in front. Example: a target 60 degrees right and 30 up
                // gives yaw 60 and pitch 30.
                Vector3 pitchDirection = Quaternion.FromToRotation(flatDirection, forward) * toTarget;
                float yawDegrees = Vector3.Angle(forward, flatDirection);
                float pitchDegrees = Vector3.Angle(forward, pitchDirection);
                bool targetOnRight = false;
                bool targetAtOrAbove = false;
                float rightSign = Mathf.Sign(Vector3.Dot(flatDirection, right));
                if (rightSign > 0f)
                {
                    targetOnRight = true;
                }
                else
                {
                    targetOnRight = false;
                }
                if (toTarget.y >= 0f)
                {
                    targetAtOrAbove = true;
                }
                yawDegrees *= (targetOnRight ? 1f : -1f);
                pitchDegrees *= (targetAtOrAbove ? 1f : -1f);
                // Yaw is boosted by 1.2 and clamped to ±44.5 before being stored for LateUpdate:
                // 30 becomes 36, and 40 becomes 48 and clamps to 44.5. The animator receives the
                // negated value.
                normalizedYaw = Mathf.Clamp(yawDegrees * 1.2f, -44.5f, 44.5f);
                float clampedPitch = Mathf.Clamp(pitchDegrees, -44.5f, 44.5f);
                if (Mathf.Abs(normalizedYaw) > 45f)
                {
                    float currentPitch = m_animator.GetFloat(SurvivorRifle_Controller.aimPitchHash);
                    m_animator.SetFloat(SurvivorRifle_Controller.aimPitchHash, Mathf.MoveTowards(currentPitch, 0f, 40f * Time.deltaTime));
                    m_animator.SetFloat(SurvivorRifle_Controller.aimYawHash, -normalizedYaw);
                }
                else
                {
                    // Pitch eases toward its clamped target by at most 40 degrees per second,
                    // about 0.67 per frame at 60 fps.
                    float currentPitch = m_animator.GetFloat(SurvivorRifle_Controller.aimPitchHash);
                    m_animator.SetFloat(SurvivorRifle_Controller.aimPitchHash, Mathf.MoveTowards(currentPitch, clampedPitch, 40f * Time.deltaTime));
                    m_animator.SetFloat(SurvivorRifle_Controller.aimYawHash, -normalizedYaw);
                }
            }
        }
		if(ProximityGrunts != null && ProximityGrunts.Length > 0)
		{
			ProximityCheck -= Time.deltaTime;
			if(ProximityCheck <= 0)
			{
				ProximityCheck = 0.2f;
				if(!PlayedProximity)
				{
					if(Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position,transform.position) < 10)
					{
						PlayedProximity = true;
						Strafe_Utils.PlayAudioAt(ProximityGrunts[UnityEngine.Random.Range(0,ProximityGrunts.Length)],transform.position,0.9f,5,0.0f,ProximityMixer,true,0.75f,1.25f);
					}
				}
				else
				{
					if(Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position,transform.position) > 20)
					{
						PlayedProximity = false;
					}
				}
			}
		}
        // Reached only when not paused and the animator exists, after the aim parameters are set.
        base.Update();
    }

	/// <summary>
	/// Animation-event handler: starts the clip only when it is idle, the enemy is moving and it is
	/// grounded, and stops it once the enemy halts or leaves the ground, so a step never restarts
	/// mid-clip.
	/// </summary>
	public void AE_FootStep()
	{
		if(FootstepSource != null)
		{
			if(!FootstepSource.isPlaying && m_MoveVector != Vector2.zero && Grounded)
			{
				FootstepSource.Play();
			}
			if(FootstepSource.isPlaying)
			{
				if(m_MoveVector == Vector2.zero || !Grounded)
				{
					FootstepSource.Stop();
				}
			}
		}
	}

    protected override void LateUpdate()
    {
        // Runs after animation has posed the bones; multiplying on the right turns the bone about
        // its own up axis.
        RootBone.rotation *= Quaternion.AngleAxis(normalizedYaw * rotationMultiplier, Vector3.up);

        base.LateUpdate();
    }

    public override bool AE_OnRangedAttack(int attackType)
    {
        // The base class decides whether the shot happens; on rejection, no flash or smoke is
        // shown.
        bool shotAccepted = base.AE_OnRangedAttack(attackType);
        if (!shotAccepted)
        {
            return shotAccepted;
        }
        MuzzleFlash.enabled = true;
        SmokeEmitter.emit = true;
        // Effects switch off after 0.2 seconds; the null checks cover the object being destroyed
        // before the timer fires.
        vp_Timer.In(0.2f, delegate () {
            if (MuzzleFlash != null)
            {
                MuzzleFlash.enabled = false;
            }
            if (SmokeEmitter != null)
            {
                SmokeEmitter.emit = false;
            }
        }, null);
        return true;
    }
    #region Death

    protected override void die()
    {
        base.die();
        // Matches the physics object to the gun's world pose before reparenting, then zeroes the
        // local offsets so the gun keeps its place. Both objects are activated only after
        // base.die().
        GunRBForDeath.position = Gun.position;
        GunRBForDeath.rotation = Gun.rotation;
        Gun.SetParent(GunRBForDeath);
        Gun.localPosition = Vector3.zero;
        Gun.localRotation = Quaternion.identity;
        Gun.GetChild(0).gameObject.SetActive(true);
        GunRBForDeath.gameObject.SetActive(true);
    }


    /// <summary>
    /// Called by name from an animation event.
    /// </summary>
    private void AE_TransitionEnded()
    {
        RangedToMeleeTransitionEnded = true;
    }

    #endregion

	#region ISPAWNABLE

	public GameObject SpawnableType
	{
		get
		{
			return gameObject;
		}
	}


	public string SpawnID
	{
		get
		{
			// The same ID Turret_Controller reports.
			return "Standard-Biped";
		}
	}

	public bool AcceptableSpawntype(SpawnType type)
	{
		if(type == SpawnType.Ground)
		{
			return true;
		}
		return false;
	}


	public ValidSpawn BakedPlacementTest(UnityEngine.Vector3 Position, UnityEngine.RaycastHit Hit,LevelNode1 owner, Spawner1 Spawner)
	{
		// Rejects surfaces the spawner judges too uneven.
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit,Position,1,0.5f))
		{
			return null;
		}
		// Any collider within 1.5 units of a point 1.7 above the hit rejects the spot.
		bool coll =  Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
		if (coll)
		{
			return null;
		}
		else
		{
			// Spawns with a random yaw of 0 to 360, raised 0.3 above the surface.
			return new ValidSpawn(gameObject, Quaternion.Euler(0, 360 * UnityEngine.Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
		}
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> Checker = Spawn.Owner.myOctree;
		Vector3 originalPos = G.transform.position;
		Vector3 myPos = Spawn.GetPositionInRoom(G);
		// The arrays pair by index: Glutton2, Turret and Hive1 need 3; BigFire needs 4; Stalker2
		// needs 5; the three Survivor types need 15. Without an octree the test passes.
		if ((Checker!=null)&&(!Spawn.Owner.HasSufficientSpace(myPos,new Type[]{typeof(Glutton2_Controller),typeof(Turret_Controller),typeof(Hive1),typeof(BigFire),typeof(Stalker2_Controller),typeof(SurvivorAcid_Controller), typeof(SurvivorRanged_Controller),typeof(SurvivorRifle_Controller)},new float[]{3,3,3,4,5,15,15,15})))
		{
			return false;
		}
		return true;
	}


	public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
	{
			//Nothing to do here;
	}

	public void PlacedByGeneration(ValidSpawn VS)
	{
		BehaviorTree b = GetComponent<BehaviorTree>();
		BehaviorManager.instance.RestartBehavior(b);
		if(CanStartMeleeOnly)
		{
		    // NoBullets is true when the draw exceeds 0.3, about 70% of placements.
		    b.SetVariable("NoBullets",(SharedBool)(LevelGenManager.Random.NextDouble()>0.3f));
		}
	}

	public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		// Offers no spawn suggestions.
		return null;
	}

	#endregion

}
