/*
 * Drives one enemy in a Unity scene: each Update checks the shared freeze flag, runs any seek
 * hook, turns health loss into a hurt sound or death, and then moves the body through a custom
 * character-controller pipeline of throttle, forces, move, collisions and ground checks. Animation
 * events from attack clips call the AE_ methods, which resolve melee hits, spawn projectiles and
 * raise or lower transient bools. OnStartMeleeAttack, OnStartRangedAttack and OnStartSeek keep
 * animator bools mutually exclusive, and each needs its matching end call, which indexes the
 * attack array with the current type. Run modifiers read in OnEnable rescale health, hitboxes and
 * size. On death the live pose, gib state and recent hit forces are copied onto a separate ragdoll
 * hierarchy, and this object is then switched off and parented under it. Static members hold the
 * freeze flag, the player reference and lazily loaded prefabs shared by every enemy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.RVO;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

/// <summary>
/// Builds on vp_EnemyController's motor fields and overrides its force, throttle, move, collision,
/// slope and deflection steps with its own versions.
/// </summary>
public class AltEnemy_Controller : vp_EnemyController, IEnemyStatsDescriptors
{
	// vp_EnemyController references:
	// Transform - The transform attached to the object this instance is controlling
	// MotorThrottle - A Vector3 representing where the enemy wants to travel. Accumulated over multiple frames and then zeroes out.
	// ExternalForce - A Vector3 representing forces acting on the enemy (wind, bounce from the ground, etc). Decays over multiple frames.
	// Grounded - Boolean represening whether the enemy is on the ground or not. WARNING: Grounded only gets updated when the enemy is moving!
	// AddForceInternal(Vector3 force) - Add to ExternalForce
	// UpdateMotor() - Computes the next value stored in MotorThrottle

	public delegate void OnEnemyDeath(Enemy_Controller enemy);	// Whenever an enemy dies, they 'call' this function so other systems can hook into it
	public OnEnemyDeath DeathCallback;							// Hook into this function to receive calls when this enemy dies

	/// <summary>
	/// Signature for listeners kept per transient bool name in transientBoolSetCallbacks.
	/// </summary>
	public delegate void TransientSetBoolCallback(bool val);

	public AudioClip[] SleepingSounds;
	public AudioClip SnoringSFX;
	public float MurderzoneValue;

	public enum StartState { NotMoving, Wandering, Seeking, Idle }	// The state the enemy should be in at the end of Start()
	
	// This transform is here because in ftLevel, the camera is well above the middle of the enemy.
	// This leads to a break where things are inside the enemy's head, though not its fov reference cap'n.
	public Transform fovReferenceTransform;
	/// <summary>
	/// Cached by Start and fetched lazily by ForceAggro and Pathing; NewWander, OnStart_Seek,
	/// OldSeekPlayer and sendAudioAggro use the field directly, so Start must have run before them.
	/// </summary>
	protected Enemy_Path m_EnemyPath;

	/// <summary>
	/// Set by ForceAggro or by a loud enough sendAudioAggro and never cleared in this class; read
	/// through HasBeenAudioAggrod.
	/// </summary>
	protected bool AggroFromAudio = false;

	private void IndexRigidBodys()
	{
		// Collects the rigidbodies in this hierarchy; die later destroys the ones with no parent
		// and makes the rest dynamic.
		myRBs = gameObject.GetComponentsInChildren<Rigidbody>();
	}

	/// <summary>
	/// Points pathing at a target (the player when none is given, going by the callee) and sets the
	/// same aggro flag that a loud enough sendAudioAggro sets.
	/// </summary>
	public virtual void ForceAggro(Transform forcedTarget = null)
	{
		if(m_EnemyPath == null)
			m_EnemyPath = gameObject.GetComponent<Enemy_Path>();
		
		m_EnemyPath.setTargetToPlayer(forcedTarget);
		AggroFromAudio = true;
	}

	/// <summary>
	/// Layer mask built in Awake and used by every ground sphere cast and by the wall capsule cast;
	/// it is zero until Awake runs.
	/// </summary>
	private int externalBlockersStrafe = 0;

	private void setHealthHandler()
	{
		myHealth = gameObject.GetComponent<HealthHandler>();
	}

	/// <summary>
	/// Must exist: Start and Update read its health without a null check.
	/// </summary>
	public HealthHandler myHealth;
	public Rigidbody[] myRBs;

	protected Animator m_animator;		// Reference to the enemy's animator

	public GameObject bodyshotblood;
	public GameObject machinegunBodyHit;
	public GameObject shotgunBodyHit;
	public GameObject railgunBodyHit;
	public GameObject pickupBodyHit;
	public GameObject rocketBodyHit;
	public GameObject spikeBootHit;

	private Dictionary<GameObject, GameObject> precachedBodyShots = new Dictionary<GameObject, GameObject>();
	
	public List<AudioClip> AggroSounds = new List<AudioClip>();
	public List<AudioClip> Hurt_Small  = new List<AudioClip>();
	public List<AudioClip> Hurt_Large  = new List<AudioClip>();
	public float ForcedVolume = 1f;
	public float ForcedBlend = 1f; 
	public bool unlimitedBodyShots = false;
	public List<AudioClip> Seeking     = new List<AudioClip>();

	/// <summary>
	/// Health at the end of the previous Update; its difference to the current health drives the
	/// small hurt sound.
	/// </summary>
	protected float lastHealth = 0.0f;

	/// <summary>
	/// Minimum single-frame health drop that plays a Hurt_Small clip; the default -1 turns the
	/// check off. With 10, a drop from 50 to 38 plays a clip, while a drop from 50 to 45 does not.
	/// </summary>
	[SerializeField] protected float HealthDeltaForHurtSmallSounds = -1;
	/// <summary>
	/// Threshold for sendAudioAggro, compared against twice the incoming volume.
	/// </summary>
	public float Enemy_Hearing = 1f; 
	
	#region Deactivation

	protected float _movementFpsDelta = 0f; // Kind of a hack to avoid issues where characters aren't spatialized beyond collider bounds when ice skating in FT Level.
	
	/// <summary>
	/// Set at the end of the first die call; after that Update and EnemyMovement return early, and
	/// the death sound can play only once.
	/// </summary>
	protected bool dead = false;
	bool isLuftCamera = false; // Each enemy needs to use a potentially different camera for fov/ distance checks, so we use this bool to indicate which.
	
	/// <summary>
	/// Filled by indexBodyPartIds. bodyParts maps each part object to its ID and bodyPartsInverse
	/// maps IDs back, leaving out misc; fall and toxic-ground damage look up LegL and LegR here.
	/// </summary>
	protected Dictionary<GameObject, string> bodyParts = new Dictionary<GameObject, string>();
	protected Dictionary<string, GameObject> bodyPartsInverse = new Dictionary<string, GameObject>();
	public StartState startState = StartState.NotMoving; // Determines how the enemy should act when they first load.
	/// <summary>
	/// Set by Start when the enemy starts Idle; CanStart_Wander then refuses to wander unless
	/// startState is Wandering.
	/// </summary>
	public bool lockState = false;
	/// <summary>
	/// Lets this enemy keep updating and moving while the shared _Frozen flag is set.
	/// </summary>
	public bool IgnoreFreeze = false;
	
	protected bool ActiveByDistance = true;
	
	/// <summary>
	/// When true, die plays a random Hurt_Large clip, preferring OneShotSoundsSource and otherwise
	/// using an AudioSource on this object or on its ragdoll counterpart.
	/// </summary>
	[SerializeField] protected bool HandleDeathSounds = false;
	[SerializeField] protected AudioSource OneShotSoundsSource = null;
	
	#endregion
	
	#region Game Logic
	
	protected Transform[] children;
	protected Animator mechanim;

	public int maxScrap = 4;
	public float DropChance = 1;
	protected int _scrapAmount;
	/// <summary>
	/// Number of scrap pickups SpawnScrap creates; the ToughAndRich modifier doubles it once.
	/// </summary>
	public int scrapAmount
	{
		get
		{
			return _scrapAmount;
		}
		set
		{
			_scrapAmount = value;
		}
	}

	public float CreditsDropChance = 0.5f;
	/// <summary>
	/// Awake clamps this to at most 3.
	/// </summary>
	public int maxCredits = 3;
	protected int _creditsAmount;
	/// <summary>
	/// SpawnCredits spawns a single pickup when this is positive and passes it this value minus
	/// one.
	/// </summary>
	public int creditsAmount
	{
		get
		{
			return _creditsAmount;
		}
		set
		{
			_creditsAmount = value;
		}
	}

	/// <summary>
	/// The attack index used by the attack methods and animation events selects an entry here and
	/// also a tag in MeleeAttackTags, so only indices 0 to 4 work with the animator tag check;
	/// RangedAttacks follows the same rule with RangedAttackTags.
	/// </summary>
	[SerializeField] public MeleeAttackData[] MeleeAttacks;
	[SerializeField] public RangedAttackData[] RangedAttacks;

	/// <summary>
	/// Indexed by (int)SeekType in OnStartSeek and OnEndSeek when the walk or run fields do not
	/// apply, so it needs an entry for each such seek type; SeekAnimatorTriggerNames is indexed the
	/// same way.
	/// </summary>
	[SerializeField] public float[] SeekSpeeds = new float[3];
	[SerializeField] public float WalkSpeed = 0f;
	[SerializeField] public float RunSpeed = 0f;
	[SerializeField] public bool AffectedByFallDamage = true;

	[SerializeField] [Tooltip("Temporary hack until we migrate to a system where we just use the control vector")]
	public bool ControlVectorAlwaysForwards = true;

	[SerializeField] public string WalkAnimatorTriggerName = "WalkTrigger";
	[SerializeField] public string RunAnimatorTriggerName = "RunTrigger";
	[SerializeField] public string[] SeekAnimatorTriggerNames = new string[3];

	/// <summary>
	/// Normal keeps the mesh textures; every other value makes SetSkin pick altTextures[value - 1].
	/// </summary>
	public enum SkinType
	{
		Normal,
		Canyon,
		Burbs,
		Athena
	}
	
	public SkinType Skin;
	public Texture[] altTextures;

	[SerializeField] public string EnemyName = string.Empty;
	[SerializeField] public string[] MeleeDeathDescriptions = new string[4]{"WHACKED","SMACKED","SPANKED","SMUCKERED"};
	[SerializeField] public string[] RangedDeathDescriptions = new string[3]{"GUNNED DOWN","BLASTED","FRAGGED"};

	/// <summary>
	/// IEnemyStatsDescriptors members; each returns the serialized field itself, so changes to a
	/// returned array change this enemy's data.
	/// </summary>
	public string StatsEnemyName
	{
		get
		{
			return EnemyName;
		}
	}

	public string[] StatsMeleeDeaths
	{
		get
		{
			return MeleeDeathDescriptions;
		}
	}

	public string[] StatsRangedDeaths
	{
		get
		{
			return RangedDeathDescriptions;
		}
	}
	
	/// <summary>
	/// When true, SetSkin also gives the chosen alternate texture to every GibSpawner, including
	/// ones on inactive children.
	/// </summary>
	public bool AutoTextureGibs = true;
	
	/// <summary>
	/// When false, Update does not turn back on a behaviour tree that a freeze turned off.
	/// </summary>
	public bool followFreezeRulesForBTree = true;
	
	protected Ray m_GroundHitRay;
	protected BehaviorTree myBehaviorTree;
	
	protected GibSpawner[] gibSpawners;
	
	/// <summary>
	/// Parallel lists: entry i of RagdollTransforms mirrors bone i of OriginalTransforms, and entry
	/// 0 is the ragdoll root. Start builds OriginalToRagDollTransform from them by index, and die
	/// copies pose and active state across by index.
	/// </summary>
	public List<Transform> OriginalTransforms;
	public List<Transform> RagdollTransforms;
	
	public Dictionary<Transform, Transform> OriginalToRagDollTransform = new Dictionary<Transform, Transform>();
	/// <summary>
	/// Hits queued by AttemptAddForce; die drains the queue and replays the forces younger than 0.2
	/// seconds onto the ragdoll.
	/// </summary>
	public Queue<ForceOnEnemy> ActiveForces = new Queue<ForceOnEnemy>();

	/// <summary>
	/// Loaded once from Resources by the first Awake that finds it null, then shared by all
	/// enemies.
	/// </summary>
	public static GameObject FliesResource;
	/// <summary>
	/// Every BodyPartHealth found by indexBodyPartIds; die asks each one to gib, and
	/// RandomGibOnDeath picks from it.
	/// </summary>
	private BodyPartHealth[] bph;

	public AudioClip[] SwingSounds;
	public UnityEngine.Audio.AudioMixerGroup SwingMixer;
	
	#endregion
	
	#region Members

	/// <summary>
	/// Named flags raised by the AE_SetBool and AE_SetBoolIfFalse animation events and lowered by
	/// AE_ResetBool; other code polls them through GetTransientBool.
	/// </summary>
	protected Dictionary<string, bool> transientBools = new Dictionary<string, bool>();
	/// <summary>
	/// Listener delegates per flag name, managed by SetListenerForTransientBool and
	/// RemoveListenerForTransientBool.
	/// </summary>
	protected Dictionary<string, TransientSetBoolCallback> transientBoolSetCallbacks = new Dictionary<string, TransientSetBoolCallback>();

	/// <summary>
	/// Animator state tags checked by the start methods so an attack that is already playing is not
	/// triggered again; the index is the attack type.
	/// </summary>
	internal static string[] MeleeAttackTags = new string[5]{"MeleeAttack0","MeleeAttack1","MeleeAttack2","MeleeAttack3","MeleeAttack4"};
	internal static string[] RangedAttackTags = new string[5]{"RangedAttack0","RangedAttack1","RangedAttack2","RangedAttack3","RangedAttack4"};

	/// <summary>
	/// Registry keyed by root GameObject, read by GetEnemyController.
	/// </summary>
	public static Dictionary<GameObject, Enemy_Controller> enemies = new Dictionary<GameObject, Enemy_Controller>();
	public static HashSet<Enemy_Controller> EnemiesInLevel = new HashSet<Enemy_Controller>();
	
	/// <summary>
	/// Freeze flag shared by all enemies, set by Freeze and cleared by UnFreeze. While it is set,
	/// Update and EnemyMovement do nothing unless IgnoreFreeze is on.
	/// </summary>
	private static bool m_Frozen = false;
	/// <summary>
	/// Player reference shared by all enemies. The first Start that finds it null fills it in,
	/// falling back to LuftMan.TheLuftMan, and the instance simpleFOVCheck measures distance to it.
	/// </summary>
	protected static GameObject StrafePlayer = null;
	
	/// <summary>
	/// Seconds between ground sphere casts while the enemy rests on the ground with no forces on
	/// it.
	/// </summary>
	protected float GroundCheckTimer = 0.3f;
	/// <summary>
	/// Zero means not yet captured. OnEnable records the scale only once, so the SmallEnemies
	/// halving always starts from the original size and never compounds.
	/// </summary>
	protected Vector3 initialScale = Vector3.zero;

	public static bool _Frozen
	{
		get
		{
			return m_Frozen;
		}
		protected set
		{
			m_Frozen = value;
		}
	}

	public static GameObject CurrentStrafePlayer
	{
		get
		{
			return StrafePlayer;
		}
	}

	public bool HasBeenAudioAggrod
	{
		get
		{
			return AggroFromAudio;
		}
	}
	
	public bool isDead
	{
		get
		{
			return dead;
		}
	}
	
	public static GameObject getPlayer()
	{
		return StrafePlayer;
	}

	public static void Freeze()
	{
		_Frozen = true;
	}

	public static void UnFreeze()
	{
		_Frozen = false;
	}
	
	public Enemy_Path Pathing
	{
		get
		{
			// Uses Unity's overloaded null check, so a destroyed Enemy_Path also triggers a fresh
			// GetComponent.
			if (!m_EnemyPath)
			{
				m_EnemyPath = GetComponent<Enemy_Path>();
			}

			return m_EnemyPath;
		}
	}

	#endregion
	
	#region CUSTOM Overrides to the Player Controller
	
	[HideInInspector]
	public Vector3 GallonsTextPosition = Vector3.one * -1000.0f;

	#endregion
	
	#region vp_EnemyController API IMPLEMENTATION

	/// <summary>
	/// Vision settings for the instance simpleFOVCheck: the full cone width in degrees, the number
	/// of rays across it, and the ray length.
	/// </summary>
	public int fov=60;
	public int fovChecks=5;
	public int visionDistance=10;

	public Vector2 MoveVector
	{
		get
		{
			return this.m_MoveVector;
		}
		set
		{
			this.m_MoveVector = value;
		}
	}

	#endregion
	
	#region Statics for Great Justice

	public static Enemy_Controller GetEnemyController(GameObject g)
	{
		// Looks up the root object, so any child collider of an enemy resolves to that enemy;
		// returns null when the root is not registered.
		if(enemies.ContainsKey(g.transform.root.gameObject))
			return enemies[g.transform.root.gameObject];
		else
			return null;
	}

	#endregion
	
	
	#region UnityEnemyController API

	public bool CurrentlyAttacking
	{
		get { return CurrentlyMeleeAttacking || CurrentlyRangedAttacking; }
	}

	public bool CurrentlyMeleeAttacking
	{
		// An attack counts as active only while both a type index and a target are set; the cancel
		// and end methods clear both.
		get { return currentMeleeAttackType >= 0 && currentMeleeAttackTarget != null; }
	}

	public bool CurrentlyRangedAttacking
	{
		get { return currentRangedAttackType >= 0 && currentRangedAttackTarget != null; }
	}

	/// <summary>
	/// Clears the state without touching the animator, unlike OnEndMeleeAttack, so a raised bool
	/// trigger stays raised.
	/// </summary>
	public virtual void CancelMeleeAttack()
	{
		currentMeleeAttackType = -1;
		currentMeleeAttackTarget = null;
	}

	public virtual void OnStartMeleeAttack(int attackType, Transform target)
	{
		// Target and index are stored before the animator check, so melee events from a clip that
		// is already playing resolve against the new target.
		currentMeleeAttackTarget = target;
		currentMeleeAttackType = attackType;
		MeleeAttackData attack = MeleeAttacks[currentMeleeAttackType];

		// Skips the trigger when the base layer is already in a state tagged for this attack, so a
		// repeated start does not queue a second swing.
		if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag(MeleeAttackTags[attackType]))
		{
			if (attack.TriggerIsBool)
			{
				m_animator.SetBool(attack.AnimatorTriggerName, true);
			}
			else
			{
				m_animator.SetTrigger(attack.AnimatorTriggerName);
			}
		}

		// Lowers every other melee bool and all ranged bools so only one attack animation is
		// requested at a time; one-shot triggers are left alone.
		for (int i = 0; i < MeleeAttacks.Length; i++)
		{
			if (i == currentMeleeAttackType)
				continue;

			MeleeAttackData otherMeleeAttack = MeleeAttacks[i];

			if (otherMeleeAttack.TriggerIsBool)
			{
				m_animator.SetBool(otherMeleeAttack.AnimatorTriggerName, false);
			}
		}
		
		// Cancel ranged attacks
		for (int i = 0; i < RangedAttacks.Length; i++)
		{
			RangedAttackData rangedAttack = RangedAttacks[i];

			if (rangedAttack.TriggerIsBool)
			{
				m_animator.SetBool(rangedAttack.AnimatorTriggerName, false);
			}
		}
	}

	/// <summary>
	/// Needs an active attack: with the type at -1 the array lookup throws.
	/// </summary>
	public virtual void OnEndMeleeAttack()
	{
		MeleeAttackData attack = MeleeAttacks[currentMeleeAttackType];

		if (attack.TriggerIsBool)
		{
			m_animator.SetBool(attack.AnimatorTriggerName, false);
		}

		currentMeleeAttackType = -1;
		currentMeleeAttackTarget = null;
	}
	
	public string GetCurrentMeleeAnimationTriggerName()
	{
		return MeleeAttacks[currentMeleeAttackType].AnimatorTriggerName;
	}

	public void EnsureMeleeAttacking()
	{
		// Upon transitioning to the attack state we already set the appropriate things, but to make sure the enemy 
		// doesn't randomly stop we need to set the bool trigger every now and then
		MeleeAttackData attack = MeleeAttacks[currentMeleeAttackType];

		// Only bool-driven attacks need re-raising; one-shot triggers are skipped.
		if (attack.TriggerIsBool && !m_animator.GetBool(attack.AnimatorTriggerName))
		{
			m_animator.SetBool(attack.AnimatorTriggerName, true);
		}
	}
	
	/// <summary>
	/// Mirrors OnStartMeleeAttack for ranged attacks: it stores the state, triggers the animation
	/// unless a state with this tag is already playing, and lowers every other attack bool.
	/// </summary>
	public virtual void OnStartRangedAttack(int attackType, Transform target)
	{
		currentRangedAttackTarget = target;
		currentRangedAttackType = attackType;
		RangedAttackData attack = RangedAttacks[currentRangedAttackType];

		if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag(RangedAttackTags[attackType]))
		{
			if (attack.TriggerIsBool)
			{
				m_animator.SetBool(attack.AnimatorTriggerName, true);
			}
			else
			{
				m_animator.SetTrigger(attack.AnimatorTriggerName);
			}
		}

		for (int i = 0; i < RangedAttacks.Length; i++)
		{
			if (i == currentRangedAttackType)
				continue;

			RangedAttackData otherRangedAttack = RangedAttacks[i];

			if (otherRangedAttack.TriggerIsBool)
			{
				m_animator.SetBool(otherRangedAttack.AnimatorTriggerName, false);
			}
		}
		
		// Cancel melee attacks
		for (int i = 0; i < MeleeAttacks.Length; i++)
		{
			MeleeAttackData meleeAttack = MeleeAttacks[i];

			if (meleeAttack.TriggerIsBool)
			{
				m_animator.SetBool(meleeAttack.AnimatorTriggerName, false);
			}
		}

		// Resets the counter that AE_OnRangedAttack increments for each firing event of this
		// attack.
		rangedEventsFired = 0;
	}

	public virtual void OnEndRangedAttack()
	{
		RangedAttackData attack = RangedAttacks[currentRangedAttackType];

		if (attack.TriggerIsBool)
		{
			m_animator.SetBool(attack.AnimatorTriggerName, false);
		}

		currentRangedAttackType = -1;
		currentRangedAttackTarget = null;
	}

	public string GetCurrentRangedAnimationTriggerName()
	{
		return RangedAttacks[currentRangedAttackType].AnimatorTriggerName;
	}

	public void EnsureRangeAttacking()
	{
		RangedAttackData attack = RangedAttacks[currentRangedAttackType];

		if (attack.TriggerIsBool && !m_animator.GetBool(attack.AnimatorTriggerName))
		{
			m_animator.SetBool(attack.AnimatorTriggerName, true);
		}
	}

	/// <summary>
	/// Counts AE_OnRangedAttack calls that got past the target check since the last
	/// OnStartRangedAttack, including calls later dropped by the transition check.
	/// </summary>
	protected int rangedEventsFired = 0;

	/// <summary>
	/// Animation event for the hit frame of a melee clip; it ignores its attackType argument and
	/// uses the current attack instead.
	/// </summary>
	protected virtual void AE_OnMeleeAttack(int attackType)
	{
		if (m_animator.IsInTransition(0))
		{
			// Sometimes this triggers one final time after the attack is acknowledged as complete. Should be harmless, 
			// but if it does cause trouble just compare with the currently active attack or some managed animation state data.
			return;
		}

		if (currentMeleeAttackTarget == null || currentMeleeAttackType == -1)
		{
			// This can happen if for example the target dies in the middle of the attack. This exists here so that we can normally just ignore it.
			return; 
		}

		MeleeAttackData attack = MeleeAttacks[currentMeleeAttackType];
		// Searched upward from the target, so a target that is a body part finds its parent's
		// handler.
		HealthHandler targetHealthHandler = currentMeleeAttackTarget.GetComponentInParent<HealthHandler>();

		if (targetHealthHandler == null)
		{
			Debug.LogError(gameObject + " has been passed a target with no health handler", gameObject);
			Debug.LogError("^^^ " + currentMeleeAttackTarget.gameObject + " has no health handler ^^^", currentMeleeAttackTarget.gameObject);
			return;
		}

		bool attackTargetInMelee = true;

		// Calculate angle and distance and see if they are within reasonable values
		Vector3 toTargetDirection = currentMeleeAttackTarget.position - Transform.position;

		// Compares squared lengths to avoid a square root: with DistanceRange 2, the target must
		// be within 4 squared units, that is 2 units.
		if (toTargetDirection.sqrMagnitude > attack.DistanceRange * attack.DistanceRange)
			attackTargetInMelee = false;

		// The facing test ignores height, so a target above or below the enemy still counts if it
		// is in front horizontally.
		Vector3 toTargetDirectionOnGround = toTargetDirection;
		toTargetDirectionOnGround.y = 0;
		toTargetDirectionOnGround.Normalize();

		// AngleRange is the full cone width: with 90, the target must be within 45 degrees on
		// either side of forward.
		if (attackTargetInMelee && Vector3.Angle(Transform.forward, toTargetDirectionOnGround) > attack.AngleRange * 0.5f)
			attackTargetInMelee = false;

		if (attackTargetInMelee && attack.Knockback)
		{
			StrafeMan_Controller strafeController = currentMeleeAttackTarget.GetComponent<StrafeMan_Controller>();

			if (strafeController != null)
			{
				// Rotates the flat push direction about the enemy's right axis by minus
				// KnockbackAngle, which tilts it upward; for a target straight ahead, angle 30 and
				// force 10 give a push of length 10 aimed 30 degrees above horizontal.
				Vector3 dir = Quaternion.AngleAxis(-attack.KnockbackAngle, Transform.right) * toTargetDirectionOnGround * attack.KnockbackForce;
				strafeController.AddForce(dir);
				Debug.DrawLine(currentMeleeAttackTarget.position, currentMeleeAttackTarget.position + dir, Color.red, 10000);
			}
			else
			{
				Debug.LogWarning("Target is not capable of knockback", currentMeleeAttackTarget.gameObject);
			}
		}

		if (attackTargetInMelee)
		{
			targetHealthHandler.sendDamage(this.gameObject, targetHealthHandler, "MELEE", attack.Damage);
		}

		// Without hit confirm, OnMeleeAttack fires on every swing event, hit or miss; with hit
		// confirm, AE_OnMeleeHitConfirm raises it instead.
		if (!attack.UseHitConfirm)
			if (OnMeleeAttack != null)
				OnMeleeAttack();
	}
	
	/// <summary>
	/// Second animation event for attacks that use hit confirm; raises OnMeleeAttack for the
	/// current attack.
	/// </summary>
	public void AE_OnMeleeHitConfirm(int attackType)
	{
		if (currentMeleeAttackTarget == null && currentMeleeAttackType == -1)
		{
			return;
		}

		MeleeAttackData attack = MeleeAttacks[currentMeleeAttackType];

		if (OnMeleeAttack != null)
			OnMeleeAttack();
	}

	/// <summary>
	/// Animation event for firing. Returns false when no attack is active, the animator is in
	/// transition (unless the attack ignores that), the target has no HealthHandler, or there is no
	/// emitter. Otherwise it returns true, even when the prefab is missing and only an error is
	/// logged.
	/// </summary>
	public virtual bool AE_OnRangedAttack(int attackType)
	{
		if (currentRangedAttackTarget == null || currentRangedAttackType == -1)
		{
			// This can happen if for example the target dies in the middle of the attack. This exists here so that we can normally just ignore it.
			return false;
		}

		RangedAttackData attack = RangedAttacks[currentRangedAttackType];
		rangedEventsFired++;

		if (!attack.IgnoreAnimatorTransitionCheck && m_animator.IsInTransition(0))
		{
			// Sometimes this triggers one final time after the attack is acknowledged as complete. Should be harmless, 
			// but if it does cause trouble just compare with the currently active attack or some managed animation state data.
			return false;
		}

		// Unlike the melee event, the HealthHandler must sit on the target transform itself.
		HealthHandler targetHealthHandler = currentRangedAttackTarget.GetComponent<HealthHandler>();

		if (targetHealthHandler == null)
		{
			Debug.LogError(gameObject + " has been passed a target with no health handler", gameObject);
			Debug.LogError("^^^ " + currentRangedAttackTarget.gameObject + " has no health handler ^^^", currentRangedAttackTarget.gameObject);
			return false;
		}

		// Aim point: 0.3 above the pivot, or for a CharacterController target its centre plus 30%
		// of its height; with centre (0,1,0) and height 2 that is 1.6 above the pivot.
		Vector3 targetPosition = currentRangedAttackTarget.position + Vector3.up * 0.3f;
		CharacterController cc = currentRangedAttackTarget.GetComponent<CharacterController>();

		if (cc != null)
		{
			targetPosition = currentRangedAttackTarget.position + cc.center + Vector3.up * 0.3f * cc.height;
		}

		/** Handle ranged attack **/
		if (attack.ProjectileEmitter == null)
		{
			return false;
		}

		Vector3 toTargetDir = targetPosition - attack.ProjectileEmitter.position;
		Vector3 fwd = attack.ProjectileEmitter.forward;
		Vector3 dir = fwd;

		// Per-axis limits take priority, and an unset one (zero or less) falls back to AngleLimit.
		// Whenever a limit is exceeded, the shot is built by rotating the emitter's forward rather
		// than aiming straight at the target.
		if (attack.PitchAngleLimit > 0 || attack.YawAngleLimit > 0)
		{
			float yaw = attack.YawAngleLimit > 0 ? attack.YawAngleLimit : attack.AngleLimit;
			float pitch = attack.PitchAngleLimit > 0 ? attack.PitchAngleLimit : attack.AngleLimit;

			dir = toTargetDir.normalized;
	
			// For an emitter facing (0,0,1), up comes out as (-1,0,0), a horizontal side axis, and
			// right as (0,1,0), the vertical axis; the rotations below use them in that sense.
			Vector3 up = Vector3.Cross(fwd, Vector3.up).normalized;
			Vector3 right = Vector3.Cross(up, fwd).normalized;
	
			Debug.DrawRay(attack.ProjectileEmitter.position, fwd, Color.blue, 100);
			Debug.DrawRay(attack.ProjectileEmitter.position, up, Color.red, 100);
			Debug.DrawRay(attack.ProjectileEmitter.position, right, Color.green, 100);
	
			Debug.DrawRay(attack.ProjectileEmitter.position, dir, Color.cyan, 100);
	
			// horizontalPlaneProjection drops the world-height part of the aim, and
			// verticalPlaneProjection removes the side component, leaving the part in the
			// emitter's vertical plane.
			Vector3 horizontalPlaneProjection = dir;
			horizontalPlaneProjection.y = 0;
	
			Vector3 verticalPlaneProjection = dir;
			verticalPlaneProjection -= Vector3.Dot(dir, up) * up;
	
			bool adjust = false;
			Quaternion correction = Quaternion.identity;
	
			float angle = Vector3.Angle(fwd, horizontalPlaneProjection);
	
			// Horizontal deviation beyond the yaw limit turns the shot about the vertical axis by
			// exactly the limit, toward the side the target is on.
			if (angle > yaw)
			{
				correction *= Quaternion.AngleAxis(yaw * -Mathf.Sign(Vector3.Dot(dir, up)), right);
				adjust = true;
			}
	
			angle = Vector3.Angle(fwd, verticalPlaneProjection);
	
			// Vertical deviation is clamped to the pitch limit. Once a yaw correction exists it is
			// applied even within the limit, because dir is then rebuilt from fwd and would
			// otherwise lose its vertical part.
			if (angle > pitch || adjust)
			{
				angle = angle > pitch ? pitch : angle; // Handle case where already adjusted once
				correction *= Quaternion.AngleAxis(angle * Mathf.Sign(Vector3.Dot(dir, right)), up);
				adjust = true;
			}
	
			if (adjust)
			{
				dir = correction * fwd;
				Debug.DrawRay(attack.ProjectileEmitter.position, dir, Color.magenta, 100);
			}
		}
		else if (attack.AngleLimit > 0)
		{
			// Single cone: a target more than AngleLimit off forward gets a shot turned exactly
			// AngleLimit toward it, so with a limit of 30 and a target 50 degrees off, the shot
			// leaves 30 degrees off. With no limit at all, the shot goes straight along the
			// emitter's forward.
			dir = toTargetDir.normalized;

			if (Vector3.Angle(fwd, dir) > attack.AngleLimit)
			{
				Vector3 axis = Vector3.Cross(fwd, dir);
				dir = Quaternion.AngleAxis(attack.AngleLimit, axis) * fwd;
			}
		}
		
		
		// We cast a ray against whatever we find between our eyes and the projectile emitter
		Vector3 from = Transform.position + Vector3.up * CharacterController.height;
		Vector3 projectileSource = attack.ProjectileEmitter.position;
		
		Vector3 to = projectileSource - from;
		Ray ray = new Ray(from, to);
		RaycastHit hit = new RaycastHit();

		// If world geometry lies between head height and the emitter, the spawn point moves to 0.1
		// units short of the hit on the head side, so the projectile does not start inside or past
		// a wall.
		if (Physics.Raycast(ray, out hit, to.magnitude, 1 << LayerNumber.World))
		{
			projectileSource = hit.point - to.normalized * 0.1f;
		}
		
		// The RocketArena run modifier swaps this attack's projectile for the shared enemy rocket
		// prefab.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena)
		{
			attack.ProjectilePrefab = EnemyRocket;
		}

		if (attack.ProjectilePrefab)
		{
			// Spawned facing the clamped direction. Owner and homing target are handed over only
			// when the projectile has the matching interfaces.
			GameObject go = vp_Utility.Instantiate(attack.ProjectilePrefab, projectileSource, Quaternion.LookRotation(dir, Vector3.up)) as GameObject;
			if (go.GetComponent<IBulletOwner>() != null)
			{
				go.GetComponent<IBulletOwner>().owner = this.gameObject;
			}
			if (go.GetComponent<ITransientBulletData>() != null)
			{
				ITransientBulletData transientBullet = go.GetComponent<ITransientBulletData>();
				transientBullet.BulletTarget = currentRangedAttackTarget;
				transientBullet.BulletTargetOffset = Vector3.up * 0.3f;
			}
		}
		else
		{
			Debug.LogError("No projectile prefab! Did you forget to assign one?", this);
		}

		// UseOnRangedAttackEnd moves the OnRangedAttack callback to AE_OnRangedAttackEnd, so one
		// of the two events raises it for a given attack.
		if (OnRangedAttack != null && !attack.UseOnRangedAttackEnd)
		{
			OnRangedAttack();
		}
		else if (OnRangedAttack == null && !attack.UseOnRangedAttackEnd)
		{
			Debug.LogError("OnRangedAttack is null!", this);
		}
		
		return true;
	}
	
	
	public void AE_OnRangedAttackEnd(int attackType)
	{
		if (currentRangedAttackTarget == null && currentRangedAttackType == -1)
		{
			// This can happen if for example the attacking is done. Should not be the case nowadays.
			return;
		}

		RangedAttackData attack = RangedAttacks[currentRangedAttackType];

		if (OnRangedAttack != null && attack.UseOnRangedAttackEnd)
		{
			OnRangedAttack();
		}
		else if (OnRangedAttack == null && attack.UseOnRangedAttackEnd)
		{
			Debug.LogError("OnRangedAttack is null!", this);
		}
	}

	/// <summary>
	/// Prefers a random clip from AttackSounds and falls back to the single AttackSound, routed to
	/// this object's AudioSource mixer group when there is one. Uses the attackType argument, not
	/// the current attack.
	/// </summary>
	public void AE_PlayMeleeAttackSound(int attackType)
	{
		MeleeAttackData attack = MeleeAttacks[attackType];
		
		if (attack.AttackSounds != null && attack.AttackSounds.Length > 0)
		{
			AudioSource m_AudioSource = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(attack.AttackSounds[UnityEngine.Random.Range(0, attack.AttackSounds.Length)], Transform.position, 1f, 1f, 0f, m_AudioSource != null ? m_AudioSource.outputAudioMixerGroup : null);
		}
		else if (attack.AttackSound != null)
		{
			AudioSource m_AudioSource = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(attack.AttackSound, Transform.position, 1f, 1f, 0f, m_AudioSource != null ? m_AudioSource.outputAudioMixerGroup : null);
		}
	}

	public void AE_PlayRangedAttackSound(int attackType)
	{
		RangedAttackData attack = RangedAttacks[attackType];

		if (attack.AttackSounds != null && attack.AttackSounds.Length > 0)
		{
			AudioSource m_AudioSource = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(attack.AttackSounds[UnityEngine.Random.Range(0, attack.AttackSounds.Length)], Transform.position, 1f, 6f, 0f, m_AudioSource != null ? m_AudioSource.outputAudioMixerGroup : null);
		}
		else if (attack.AttackSound != null)
		{
			AudioSource m_AudioSource = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(attack.AttackSound, Transform.position, 1f, 1f, 0f, m_AudioSource != null ? m_AudioSource.outputAudioMixerGroup : null);
		}
	}

	/// <summary>
	/// Passes SeekType.MAX, so OnEndSeek clears the seek bool for CurrentSeekType and reports
	/// success to pathing.
	/// </summary>
	public void AE_StopSeek()
	{
		OnEndSeek(SeekType.MAX, true);
	}

	/// <summary>
	/// Ends in the same state as AE_SetBool: the flag is true afterwards either way.
	/// </summary>
	public void AE_SetBoolIfFalse(string boolName)
	{
		if (transientBools.ContainsKey(boolName))
		{
			// An existing false entry becomes true; a missing key is created as true.
			if (!transientBools[boolName])
			{
				transientBools[boolName] = true;
			}
		}
		else
		{
			transientBools.Add(boolName, true);
		}
	}

	public void AE_SetBool(string boolName)
	{
		if (transientBools.ContainsKey(boolName))
		{
			transientBools[boolName] = true;
		}
		else
		{
			transientBools.Add(boolName, true);
		}
	}

	/// <summary>
	/// Only lowers flags that already exist; an unknown name stays absent, which GetTransientBool
	/// also reads as false.
	/// </summary>
	public void AE_ResetBool(string boolName)
	{
		if (transientBools.ContainsKey(boolName))
		{
			transientBools[boolName] = false;
		}
	}

	public bool GetTransientBool(string boolName)
	{
		bool val = false;

		// A missing name reads as false, since TryGetValue leaves the default.
		transientBools.TryGetValue(boolName, out val);

		return val;
	}

	public void SetListenerForTransientBool(string boolName, TransientSetBoolCallback callback)
	{
		TransientSetBoolCallback cb = null;
		bool exists = transientBoolSetCallbacks.TryGetValue(boolName, out cb);

		// Combines with any callbacks already stored for the name; adding the same delegate twice
		// lists it twice.
		cb += callback;

		if (exists)
		{
			transientBoolSetCallbacks[boolName] = cb;
		}
		else
		{
			transientBoolSetCallbacks.Add(boolName, cb);
		}
	}

	public void RemoveListenerForTransientBool(string boolName, TransientSetBoolCallback callback)
	{
		TransientSetBoolCallback cb = null;
		bool exists = transientBoolSetCallbacks.TryGetValue(boolName, out cb);

		// Removes one occurrence of the callback; for an unknown name an entry holding null is
		// still stored.
		cb -= callback;

		if (exists)
		{
			transientBoolSetCallbacks[boolName] = cb;
		}
		else
		{
			transientBoolSetCallbacks.Add(boolName, cb);
		}
	}
	
	public virtual void StartSplineRide(string message)
	{
		UnityEngine.Random.Range(0f, 1f);
	}

	public virtual void StopSplineRide(string message)
	{
	}

	#endregion
	
	public delegate void OnMeleeAttackCallback();
	public OnMeleeAttackCallback OnMeleeAttack;

	public delegate void OnRangedAttackCallback();
	public OnRangedAttackCallback OnRangedAttack;

	/// <summary>
	/// -1 means no attack. The start methods set these fields, and the end and cancel methods clear
	/// them.
	/// </summary>
	public int currentMeleeAttackType = -1;
	public Transform currentMeleeAttackTarget = null;
	protected int currentRangedAttackType = -1;
	protected Transform currentRangedAttackTarget = null;
	
	/// <summary>
	/// Per-frame seek hooks: the fixed one runs inside EnemyMovement before the motor update, and
	/// the other runs at the start of Update's live section; OnEndSeek clears both.
	/// </summary>
	public System.Action OnAsyncSeekFixedUpdate;
	public System.Action OnAsyncSeekUpdate;
	
	/// <summary>
	/// Remembered by OnStartSeek so that OnEndSeek called with SeekType.MAX knows which seek bool
	/// to clear.
	/// </summary>
	public SeekType CurrentSeekType { get; protected set; }
	public Transform CurrentTarget { get; set; }

	/// <summary>
	/// Does nothing for Normal or when there is no SkinnedMeshRenderer. Reading .material gives
	/// each renderer its own material instance before the texture is swapped. Burbs, enum value 2,
	/// uses altTextures[1], so Athena needs at least three textures.
	/// </summary>
	public virtual void SetSkin()
	{
		if (Skin != SkinType.Normal)
		{
			if (GetComponentInChildren<SkinnedMeshRenderer>() == null)
			{
				return;
			}

			SkinnedMeshRenderer[] skins = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer skin in skins)
			{
				skin.material.mainTexture = altTextures[(int) Skin - 1];
			}

			if (AutoTextureGibs == true)
			{
				GibSpawner[] gibs = GetComponentsInChildren<GibSpawner>(true);
				foreach (GibSpawner gib in gibs)
				{
					gib.altTextureToUse = altTextures[(int) Skin - 1];
				}
			}
		}
	}

	/// <summary>
	/// Spawns scrapAmount pickups one unit above the pivot. Each starts at a random unit direction
	/// plus one unit up, so its vertical velocity is never negative.
	/// </summary>
	public void SpawnScrap()
	{
		for (int i = 0; i < scrapAmount; i++)
		{
			GameObject scrapAmt = vp_Utility.Instantiate(ScrapPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity) as GameObject;
			scrapAmt.GetComponent<Rigidbody>().velocity = UnityEngine.Random.onUnitSphere + Vector3.up;
		}
	}

	/// <summary>
	/// Spawns one pickup, not one per credit; with 3 credits it is created once and given
	/// SetValue(2).
	/// </summary>
	public void SpawnCredits()
	{
		if (creditsAmount > 0)
		{
			GameObject creditsInst = vp_Utility.Instantiate(CreditsPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity) as GameObject;
			creditsInst.GetComponent<Rigidbody>().velocity = UnityEngine.Random.onUnitSphere + Vector3.up;
			Credits creditsScript = creditsInst.GetComponent<Credits>();
			creditsScript.SetValue(creditsAmount - 1);
		}
	}

	public BehaviorTree getTree
	{
		get
		{
			return myBehaviorTree;
		}
	}
	
	protected bool hasWoken = false;
	
	/// <summary>
	/// Called from Update on the frame health reaches zero, after scrap and credits spawn.
	/// </summary>
	protected virtual void die()
	{
		// Each body part gets its gib check from its own state before anything moves to the
		// ragdoll.
		for (int i = 0; i < bph.Length; i++)
		{
			bph[i].CheckForGibOnDeath();
		}

		if (StrafeMan_Controller.playerComponent.isSurfing)
		{
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.COWABUNGA);
		}

		StrafeMan_Controller.playerComponent.RegenHealth();

		if (StrafeMan_Controller.MurderzoneRoom != null)
		{
			// No hit recorded yet, so the popup goes at the controller centre.
			if (GallonsTextPosition == Vector3.one * -1000.0f)
			{
				GallonsTextPosition = transform.position + CharacterController.center;
			}

			GameObject v = vp_Utility.Instantiate(StrafeMan_Controller.MurderzoneRoom.GallonsText, GallonsTextPosition, Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0)) as GameObject;
			MurderzoneKillNumbers m = v.GetComponent<MurderzoneKillNumbers>();
			m.text[0].text = MurderzoneValue.ToString();
			AudioSource popSound = Strafe_Utils.PlayAudioAt("MurderZone_GallonPopup", v.transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);
			popSound.spatialBlend = .5f;
			// Adds MurderzoneValue, truncated to an int, to the UI blood total; a value of 2.7
			// adds 2.
			StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood += (int) MurderzoneValue;
		}

		// The ragdoll path needs at least two ragdoll transforms; otherwise only a log line is
		// written, and the enemy is still shut down below.
		if (RagdollTransforms != null && RagdollTransforms.Count > 1)
		{
			// Queued through vp_Timer's FixedUpdateDelayedAction; the delegate works on the
			// ragdoll bones that the code below positions and activates.
			vp_Timer.Instance.StartCoroutine(vp_Timer.FixedUpdateDelayedAction(delegate
				{
					while (ActiveForces.Count > 0)
					{
						ForceOnEnemy force = ActiveForces.Dequeue();

						// Only hits from the last 0.2 seconds count; older ones are discarded as
						// the queue drains, and hits on transforms not in OriginalTransforms are
						// skipped.
						if (Time.time - force.time < 0.2f)
						{
							int index = OriginalTransforms.IndexOf(force.transform);

							if (index == -1)
								continue;

							// Each hit is replayed on the ragdoll bone mirroring the struck bone
							// and then on each ancestor up to the root, always at the original hit
							// point. It starts at half strength and loses 10% per level: a force
							// of 10 applies 5, then 4.5, then 4.05, and so on; bones without a
							// Rigidbody still take part in the decay.
							Transform curTransform = RagdollTransforms[index];

							while (true)
							{
								Rigidbody rb = curTransform.gameObject.GetComponent<Rigidbody>();

								if (rb != null)
								{
									rb.AddForceAtPosition(force.forceDir * 0.5f, RagdollTransforms[index].TransformPoint(force.localPos), force.ForceMode);
								}

								curTransform = curTransform.parent;

								if (curTransform == null)
									break;

								force.forceDir = force.forceDir * 0.9f;

								// The loop ends at the top of the hierarchy or once the force has
								// shrunk to exactly zero.
								if (force.forceDir.sqrMagnitude == 0)
									break;
							}
						}
					}
				}));

			// Unparents the ragdoll root so it stands in world space before this object is placed
			// under it.
			RagdollTransforms[0].transform.parent = null;

			List<Transform> problemChildren = null;

			// Go from the body downwards making sure that matching ragdoll transforms are active or inactive
			for (int i = 0; i < RagdollTransforms.Count; i++)
			{
				if (OriginalTransforms[i] == null)
				{
					// Disable mismatches
					if (RagdollTransforms[i] != null)
						RagdollTransforms[i].gameObject.SetActive(false);
					continue;
				}

				// A child-count mismatch means the original bone has children the ragdoll bone
				// lacks; those without a ragdoll counterpart are collected and moved across after
				// the loop.
				if (OriginalTransforms[i].childCount != RagdollTransforms[i].childCount)
				{
					if (problemChildren == null)
						problemChildren = new List<Transform>();

					for (int j = 0; j < OriginalTransforms[i].childCount; j++)
					{
						Transform oChild = OriginalTransforms[i].GetChild(j);

						if (!OriginalToRagDollTransform.ContainsKey(oChild))
						{
							problemChildren.Add(oChild);
						}
					}
				}

				// Ragdoll bones copy the active state of their originals, so parts that are
				// already removed stay hidden.
				RagdollTransforms[i].gameObject.SetActive(OriginalTransforms[i].gameObject.activeSelf);

				GibSpawner ragdollGib = RagdollTransforms[i].GetComponent<GibSpawner>();

				if (ragdollGib != null)
				{
					GibSpawner originalGib = OriginalTransforms[i].GetComponent<GibSpawner>();

					if (originalGib != null)
					{
						HealthHandler hh = HealthHandler.getHandler(OriginalTransforms[i].gameObject);

						ragdollGib.Gibed = originalGib.Gibed;
						ragdollGib.GibChildren = originalGib.GibChildren;

						// Parts that already gibbed replay silently, while parts at zero health
						// that never gibbed gib now with their normal effects.
						if (originalGib.Gibed)
						{
							ragdollGib.SpawnSilent();
						}

						if (!originalGib.Gibed && hh.health <= 0)
						{
							ragdollGib.Spawn();
						}
					}
				}

				// Copy transform data for all active ragdoll bones
				RagdollTransforms[i].position = OriginalTransforms[i].position;
				RagdollTransforms[i].rotation = OriginalTransforms[i].rotation;
				RagdollTransforms[i].localScale = OriginalTransforms[i].localScale;
			}

			// Each collected child is reparented to the ragdoll counterpart of its original parent
			// so it follows the ragdoll; children whose parent has no counterpart stay where they
			// are.
			if (problemChildren != null)
			{
				for (int j = 0; j < problemChildren.Count; j++)
				{
					if (OriginalToRagDollTransform.ContainsKey(problemChildren[j].parent))
					{
						problemChildren[j].parent = OriginalToRagDollTransform[problemChildren[j].parent];
					}
				}
			}

			// Copy materials so that we can continue texturize gibs even after creating a ragdoll
			SkinnedMeshRenderer[] ragdollSkins = RagdollTransforms[0].GetComponentsInChildren<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] orgSkins = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

			// Renderers are matched by index, so both hierarchies must list them in the same
			// order, and the ragdoll must have at least as many.
			for (int i = 0; i < orgSkins.Length; i++)
			{
				ragdollSkins[i].sharedMaterials = orgSkins[i].sharedMaterials;	// Just manipulate shared material
			}

			// Remove all conflicting components and parent this gameObject to the new GameObject root
			gameObject.SetActive(false);
			gameObject.transform.parent = RagdollTransforms[0].transform;

			// A 10% chance of a flies effect that follows the first BoxCollider under the ragdoll
			// root, skipped while a MurderzoneController exists.
			if (UnityEngine.Random.value < 0.1f && MurderzoneController.TheMurderZoneController == null)
			{
				GameObject flies = vp_Utility.Instantiate(FliesResource) as GameObject;

				if (RagdollTransforms != null && RagdollTransforms.Count > 0 && RagdollTransforms[0] != null)
				{
					flies.GetComponent<SpawnFlies>().Follow = RagdollTransforms[0].transform.GetComponentInChildren<BoxCollider>().transform;
				}
			}
		}
		else
		{
			Debug.Log("What? why is this ragdoll failing? " + gameObject);
		}

		// dead is still false on the first call, so the sound plays only once.
		if (HandleDeathSounds && !dead)
		{
			AudioSource hurtSmall;
			
			if (RagdollTransforms == null || RagdollTransforms.Count == 0)
			{
				hurtSmall = (OneShotSoundsSource == null) ? GetComponent<AudioSource>() : OneShotSoundsSource;
			}
			else
			{
				// With a ragdoll, the default source is the AudioSource on the ragdoll counterpart
				// of this transform, and the map must hold an entry for this transform. If that
				// object has no AudioSource, one is added that copies this object's volume and
				// mixer group.
				hurtSmall = (OneShotSoundsSource == null) ? OriginalToRagDollTransform[this.transform].GetComponent<AudioSource>() : OneShotSoundsSource;

				if (hurtSmall == null)
				{
					hurtSmall = OriginalToRagDollTransform[this.transform].gameObject.AddComponent<AudioSource>();
					AudioSource origAS = GetComponent<AudioSource>();

					if (origAS != null)
					{
						hurtSmall.volume = origAS.volume;
						hurtSmall.outputAudioMixerGroup = origAS.outputAudioMixerGroup;
					}
				}
			}

			if (hurtSmall != null)
			{
				hurtSmall.clip = vp_Utility.RandomObject<AudioClip>(Hurt_Large);
				hurtSmall.volume = ForcedVolume;
				hurtSmall.spatialBlend = ForcedBlend;
				hurtSmall.Play();
			}
		}

		// Marks the enemy dead, then counts the kill through the player's per-level vp_Value.
		dead = true;

		vp_Value<int> killCount = StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel;
		killCount.Set(killCount.Get() + 1);

		// Moves the whole hierarchy to the Static layer, turns off this component and the
		// character controller, and removes pathing, animator and behaviour tree.
		Strafe_Utils.RecursiveSetLayer(gameObject, LayerNumber.Static);
		this.enabled = false;
		m_CharacterController.enabled = false;

		Destroy(this.gameObject.GetComponent<Enemy_Path>());
		Destroy(this.gameObject.GetComponent<Seeker>());
		// Disable all rigidbodies
		for (int i = 0; i < myRBs.Length; i++)
		{
			Rigidbody rb = myRBs[i];

			if (rb == null)
				continue;

			// Rigidbodies with no parent are removed; child rigidbodies become dynamic with
			// gravity.
			if (rb.transform.parent == null)
			{
				Destroy(rb);
			}
			else
			{
				rb.isKinematic = false;
				rb.useGravity = true;
			}
		}

		Destroy(this.gameObject.GetComponent<Animator>());

		BehaviorTree baddieTree = this.gameObject.GetComponent<BehaviorTree>();

		if (baddieTree != null)
		{
			Destroy(baddieTree);
		}
	}

	/// <summary>
	/// Each early return leaves the body where it is: during a freeze, after death, at zero time
	/// scale, or while the controller is disabled.
	/// </summary>
	protected virtual void EnemyMovement()
	{
		if (_Frozen && !IgnoreFreeze)
			return;

		if (dead)
			return;

		if (Time.timeScale == 0f)
			return;

		if (!m_CharacterController.enabled)
			return;

		if (ControlVectorAlwaysForwards)
		{
			m_MoveVector = new Vector2(0f, 1f);
		}

		if (OnAsyncSeekFixedUpdate != null)
		{
			OnAsyncSeekFixedUpdate();
		}

		UpdateMotor();

		// Nothing moves us, so only check the ground every now and then
		if (m_MotorThrottle == Vector3.zero && m_Grounded && m_ExternalForce == Vector3.zero)
		{
			// Resting enemies skip the full physics pipeline and only check for ground every
			// GroundCheckTimer seconds.
			PeriodicallyCheckGround();
			return;
		}

		// Order matters: forces are updated before the move uses them, and collisions are resolved
		// against the ground hit that the move just measured.
		UpdateForces();
		FixedMove();
		UpdateCollisions();
		UpdatePlatformMove();

		m_PrevPos = Transform.position;

		// On about 30% of moving grounded frames the blood map under the enemy is sampled. Toxic
		// ground deals 0.3 to each leg, and enemies missing either leg part are skipped.
		if (Grounded && UnityEngine.Random.value > 0.7f)
		{
			BloodMapPixel pixel = BloodMapUtil.GetBloodMapPixel(transform, 0.25f);

			if (pixel == BloodMapPixel.Toxic)
			{
				if (!bodyPartsInverse.ContainsKey("LegL") || !bodyPartsInverse.ContainsKey("LegR"))
				{
					return;
				}

				HealthHandler leftLeg = HealthHandler.getHandler(bodyPartsInverse["LegL"]);
				leftLeg.sendDamage(gameObject, leftLeg, "Toxic", 0.3f);

				HealthHandler rightLeg = HealthHandler.getHandler(bodyPartsInverse["LegR"]);
				rightLeg.sendDamage(gameObject, rightLeg, "Toxic", 0.3f);
			}
		}
	}

	/// <summary>
	/// While grounded and not rising, fall speed is reset each call to a single gravity step
	/// instead of accumulating; in the air it accumulates. External force is then divided by 1 +
	/// PhysicsForceDamping per step, so a damping of 0.1 removes about 9% each step.
	/// </summary>
	protected override void UpdateForces()
	{
		// Apply gravity
		if (m_Grounded && m_FallSpeed <= 0f)
		{
			// With gravity -9.81 and PhysicsGravityModifier 0.2, one step is about -0.0039 before
			// the time-scale and frame-rate multipliers.
			m_FallSpeed = Physics.gravity.y * (PhysicsGravityModifier * 0.002f) * vp_TimeUtility.AdjustedTimeScale * Strafe_Utils.DeltaToFixedMultiplier(Time.deltaTime);
		}
		else
		{
			m_FallSpeed += Physics.gravity.y * (PhysicsGravityModifier * 0.002f) * vp_TimeUtility.AdjustedTimeScale * Strafe_Utils.DeltaToFixedMultiplier(Time.deltaTime);
		}

		// Gravity is negative, so a falling value means falling faster; m_HighestFallSpeed keeps
		// that value for the landing impact.
		if (m_FallSpeed < m_LastFallSpeed)
		{
			m_HighestFallSpeed = m_FallSpeed;
		}

		m_LastFallSpeed = m_FallSpeed;

		// Apply smooth force frames
		if (m_SmoothForceFrame[0] != Vector3.zero)
		{
			// Uses one queued smooth-force frame per call: frame 0 is applied, then the queue
			// shifts left by one, stopping at the first empty slot, and the last of the 120 slots
			// is cleared.
			AddForceInternal(m_SmoothForceFrame[0]);

			for (int i = 0; i < 120; i++)
			{
				m_SmoothForceFrame[i] = (i < 119) ? m_SmoothForceFrame[i + 1] : Vector3.zero;

				if (m_SmoothForceFrame[i] == Vector3.zero)
					break;
			}
		}

		// Dampen external forces
		m_ExternalForce /= (1f + PhysicsForceDamping * vp_TimeUtility.AdjustedTimeScale * Strafe_Utils.DeltaToFixedMultiplier(Time.deltaTime));
	}
	
	public virtual bool CanSeek()
	{
		// The base class always allows seeking.
		return true;
	}
	
	public virtual void OnStartSeek(SeekType seekType)
	{
		float seekSpeed = 1.0f;
		CurrentSeekType = seekType;
		
		// Walk and run use their own speed and bool only when the matching speed is non-zero;
		// otherwise they fall through to the indexed seek arrays.
		if (seekType == SeekType.WALK && WalkSpeed != 0)
		{
			seekSpeed = WalkSpeed;
			
			if (!string.IsNullOrEmpty(WalkAnimatorTriggerName))
			{
				m_animator.SetBool(WalkAnimatorTriggerName, true);
			}
		}
		else if (seekType == SeekType.RUN && RunSpeed != 0)
		{
			seekSpeed = RunSpeed;
			
			if (!string.IsNullOrEmpty(RunAnimatorTriggerName))
			{
				m_animator.SetBool(RunAnimatorTriggerName, true);
			}
		}
		else
		{
			// Fallback: SeekSpeeds and SeekAnimatorTriggerNames are indexed by the enum value, so
			// WALK with a WalkSpeed of 0 uses SeekSpeeds[(int)SeekType.WALK].
			int seekIndex = (int) seekType;
			seekSpeed = SeekSpeeds[seekIndex];
			
			if (!string.IsNullOrEmpty(SeekAnimatorTriggerNames[seekIndex]))
			{
				m_animator.SetBool(SeekAnimatorTriggerNames[seekIndex], true);
			}
		}
		
		Pathing.OnStartSeek(seekSpeed);

		// Turn off ALL attack animations
		for (int i = 0; i < MeleeAttacks.Length; i++)
		{
			MeleeAttackData meleeAttack = MeleeAttacks[i];

			if (meleeAttack.TriggerIsBool)
			{
				m_animator.SetBool(meleeAttack.AnimatorTriggerName, false);
			}
		}

		for (int i = 0; i < RangedAttacks.Length; i++)
		{
			RangedAttackData rangedAttack = RangedAttacks[i];

			if (rangedAttack.TriggerIsBool)
			{
				m_animator.SetBool(rangedAttack.AnimatorTriggerName, false);
			}
		}
	}

	/// <summary>
	/// Pathing is told the outcome first. The bool cleared mirrors the branch OnStartSeek took;
	/// SeekType.MAX stands for CurrentSeekType and only reaches the SeekAnimatorTriggerNames
	/// branch.
	/// </summary>
	public virtual void OnEndSeek(SeekType seekType, bool success)
	{
		Pathing.OnEndSeek(success);

		if (seekType == SeekType.WALK && WalkSpeed != 0)
		{
			if (!string.IsNullOrEmpty(WalkAnimatorTriggerName))
			{
				m_animator.SetBool(WalkAnimatorTriggerName, false);
			}
		}
		else if (seekType == SeekType.RUN && RunSpeed != 0)
		{
			if (!string.IsNullOrEmpty(RunAnimatorTriggerName))
			{
				m_animator.SetBool(RunAnimatorTriggerName, false);
			}
		}
		else if (!string.IsNullOrEmpty(SeekAnimatorTriggerNames[(seekType == SeekType.MAX ? (int)CurrentSeekType : (int)seekType)]))
		{
			m_animator.SetBool(SeekAnimatorTriggerNames[(seekType == SeekType.MAX ? (int)CurrentSeekType : (int)seekType)], false);
		}

		// Clearing both hooks ends any per-frame seek logic.
		OnAsyncSeekUpdate = OnAsyncSeekFixedUpdate = null;
	}

	#region Unity CharacterController Implementation

	/// <summary>
	/// The seed is a random integer below 50000, and the finished path goes to Enemy_Path's own
	/// OnCompletedPath. Uses m_EnemyPath directly, so Start must have run.
	/// </summary>
	public virtual void NewWander()
	{
		int seed = (int)(UnityEngine.Random.value * 50000);
		m_EnemyPath.newRandomPath(seed, new OnPathDelegate(m_EnemyPath.OnCompletedPath));
	}

	/// <summary>
	/// The double cross product gives a direction in the ceiling plane. For a flat ceiling with
	/// normal (0,-1,0) it is zero, so the upward force is simply removed.
	/// </summary>
	protected override void DeflectUpForce()
	{
		// 1. Return if we're not touching the ceiling
		if (!m_HeadContact)
			return;

		// 2. Calculate new direction for the excess up force
		m_NewDir = Vector3.Cross(Vector3.Cross(m_CeilingHit.normal, Vector3.up), m_CeilingHit.normal);

		// 3. Store impact force vertical component for later use
		m_ForceImpact = m_MotorThrottle.y + m_ExternalForce.y;

		// 3. Apply excess force to the deflection vector
		Vector3 newForce = m_NewDir * (m_MotorThrottle.y + m_ExternalForce.y) * (1 - PhysicsWallFriction);

		// 4. Recalculate vertical component of impact force for later use
		m_ForceImpact -= newForce.magnitude;

		// 5. Apply new force
		AddForce(newForce * Time.timeScale);

		// 6. Neutralize upward forces after reflecting on ceiling
		m_MotorThrottle.y = 0;
		m_ExternalForce.y = 0;

		// 7. Neutralize fall speed after a jump that ended up hitting the ceiling
		m_FallSpeed = 0;

		// 8. Zero-out the horizontal part
		m_NewDir.x = Transform.InverseTransformDirection(m_NewDir).x;
	}
	
	/// <summary>
	/// Only external forces and smooth-force frames are redirected; the motor throttle is left
	/// untouched. Moving into a wall at 60 degrees from its tangent gives a dot of 0.5, so with
	/// friction 0.2 and no bounce, 40% of the force carries on along the wall.
	/// </summary>
	protected override void DeflectHorizontalForce()
	{
		// 1. Calculate predicted hypotenuse from predicted position and collider radius
		m_PredictedPos.y = Transform.position.y;
		m_PrevPos.y = Transform.position.y;
		m_PrevDir = (m_PredictedPos - m_PrevPos).normalized;
		CapsuleBottom = m_PrevPos + Vector3.up * m_CharacterController.radius;
		CapsuleTop = CapsuleBottom + Vector3.up * (m_CharacterController.height - m_CharacterController.radius * 2.0f);

		// Sweeps the capsule horizontally from the previous to the predicted position, using the
		// mask that ignores enemies; nothing in the way means no deflection.
		if (!Physics.CapsuleCast(CapsuleBottom, CapsuleTop, m_CharacterController.radius, m_PrevDir, out m_WallHit, Vector3.Distance(m_PrevPos, m_PredictedPos), externalBlockersStrafe))
			return;

		// 2. Calculate new direction for the excess directional force
		m_NewDir = Vector3.Cross(m_WallHit.normal, Vector3.up).normalized;

		// 3. Negate new direction if it haves towards unwanted rotation
		if (Vector3.Dot(Vector3.Cross(m_WallHit.point - Transform.position, m_PrevPos - Transform.position), Vector3.up) > 0)
			m_NewDir = -m_NewDir;

		// 4. Set force multiplier so that friction can be applied from this shot and set bounce back if bounce back is enabled
		m_ForceMultiplier = Mathf.Abs(Vector3.Dot(m_PrevDir, m_NewDir)) * (1 - PhysicsWallFriction);
		if (PhysicsWallBounce > 0)
		{
			m_NewDir = Vector3.Lerp(m_NewDir, Vector3.Reflect(m_PrevDir, m_WallHit.normal), PhysicsWallBounce);
			m_ForceMultiplier = Mathf.Lerp(m_ForceMultiplier, 1.0f, PhysicsWallBounce * (1 - PhysicsWallFriction));
		}

		// 5. Neutralize any Y forces and update motor throttle & external forces.
		m_ForceImpact = 0;
		// The vertical external force is set aside so only the horizontal part is redirected, then
		// restored unchanged.
		float prevYExtForce = m_ExternalForce.y;
		m_ExternalForce.y = 0;

		// 5.1. Update magnitude for later use
		m_ForceImpact = m_ExternalForce.magnitude;

		// 5.2. We weaken the throttle according to the above calculated angle
		m_ExternalForce = m_NewDir * m_ExternalForce.magnitude * m_ForceMultiplier;
		
		m_ForceImpact -= m_ExternalForce.magnitude;

		// 5.3 Do the same for force frames
		for (int i = 0; i < 120; i++)
		{
			if (m_SmoothForceFrame[i] == Vector3.zero)
				break;

			m_SmoothForceFrame[i] = m_SmoothForceFrame[i].magnitude * m_NewDir * m_ForceMultiplier;
		}

		m_ExternalForce.y = prevYExtForce;
	}

	protected override bool CanStart_Jump()
	{
		// Logs every attempt, then defers to the base check.
		Debug.Log("Attempting");
		return base.CanStart_Jump();
	}

	#endregion
	
	#region Unity MonoBehaviour API

	protected override void Awake()
	{
		if (FliesResource == null) {
			FliesResource = Resources.Load ("Fly") as GameObject;
		}

		if (maxCredits > 3)
		{
			maxCredits = 3;
		}

		// Grab references
		m_CharacterController = gameObject.GetComponent<CharacterController>();
		
		// The character controller is fetched before base.Awake runs.
		base.Awake();
		
		// Rigidbodies are only indexed when none were assigned in the inspector.
		if (myRBs.Length == 0) 
		{
			IndexRigidBodys();
		}
		
		gibSpawners = GetComponentsInChildren<GibSpawner>();
		indexBodyPartIds();
		setHealthHandler();
		
		// No layers can be grounded on except the terrain & environment
		externalBlockersStrafe = Strafe_Utils.RemoveLayersFromMask(-1820327957, LayerNumber.Enemies, LayerNumber.EnemiesFlying);
		
		// The collider is rebuilt from its height: height 2 gives centre (0,1,0), radius 0.5,
		// crouch height 1 and crouch centre (0,0.5,0).
		m_NormalHeight = CharacterController.height;
		CharacterController.center = m_NormalCenter = new Vector3(0, m_NormalHeight * .5f, 0);
		CharacterController.radius = m_NormalHeight * .25f;
		m_CrouchHeight = m_NormalHeight * .5f;
		m_CrouchCenter = m_NormalCenter * .5f;
		
		m_animator = GetComponent<Animator>();
		
		// A random initial phase spreads the resting ground checks of many enemies across
		// different frames.
		_GroundCheckTime = UnityEngine.Random.Range(0f, GroundCheckTimer);
	}

	/// <summary>
	/// Spawns the impact prefab facing out of the surface; a prefab named turret_impact is created
	/// with Object.Instantiate instead of vp_Utility.Instantiate. The hit point is recorded for the
	/// death popup even when no prefab is given.
	/// </summary>
	protected virtual void PlayBulletHit(RaycastHit hit, GameObject prefab, Transform toBeParent = null)
	{
		if (prefab != null)
		{
			GameObject go = null;
			if (prefab.name != "turret_impact")
			{
				go = vp_Utility.Instantiate(prefab, hit.point, Quaternion.LookRotation(hit.normal)) as GameObject;
			}
			else
			{
				go = Instantiate(prefab, hit.point, Quaternion.LookRotation(hit.normal)) as GameObject;
			}

			if (toBeParent != null)
			{
				go.transform.parent = toBeParent;
			}
		}

		GallonsTextPosition = hit.point;
	}

	public virtual void bulletHit(RaycastHit hit)
	{
		// Each weapon-specific handler falls back to bodyshotblood when its own effect is not
		// assigned.
		PlayBulletHit(hit, machinegunBodyHit != null ? machinegunBodyHit : bodyshotblood);
	}

	public virtual void railgunHit(RaycastHit hit)
	{
		// Railgun impacts are parented to the struck collider so they move with it.
		PlayBulletHit(hit, railgunBodyHit != null ? railgunBodyHit : bodyshotblood, hit.collider.transform);
	}

	public virtual void shotgunHit(RaycastHit hit)
	{
		PlayBulletHit(hit, shotgunBodyHit != null ? shotgunBodyHit : bodyshotblood);
	}

	public virtual void pickupHit(RaycastHit hit)
	{
		PlayBulletHit(hit, pickupBodyHit != null ? pickupBodyHit : bodyshotblood);
	}

	public virtual void rocketHit(RaycastHit hit)
	{
		PlayBulletHit(hit, rocketBodyHit != null ? rocketBodyHit : bodyshotblood);
	}

	public virtual void spikeShoeHit(RaycastHit hit)
	{
		PlayBulletHit(hit, spikeBootHit != null ? spikeBootHit : bodyshotblood);
	}

	public void ForceReset()
	{
		// Reruns Start; the ragdoll map is filled only while it is empty, so repeating it adds no
		// duplicate keys.
		Start();
	}
	
	/// <summary>
	/// The prefabs below are loaded from Resources on first use and cached in statics shared by all
	/// enemies.
	/// </summary>
	protected static GameObject _ScrapPrefab;
	public static GameObject ScrapPrefab
	{
		get
		{
			if (_ScrapPrefab == null)
			{
				_ScrapPrefab = Resources.Load("Economy/scrapfab") as GameObject;
			}
			
			return _ScrapPrefab;
		}
	}

	protected static GameObject _EnemyRocket;
	public static GameObject EnemyRocket
	{
		get
		{
			if (_EnemyRocket == null)
			{
				_EnemyRocket = Resources.Load("EnemyRocket") as GameObject;
			}
			
			return _EnemyRocket;
		}
	}

	protected static GameObject _CreditsPrefab;
	public static GameObject CreditsPrefab
	{
		get
		{
			if (_CreditsPrefab == null)
			{
				_CreditsPrefab = Resources.Load("Economy/credit_card") as GameObject;
			}

			return _CreditsPrefab;
		}
	}
	
	public Vector3 getMotorThrottle()
	{
		return m_MotorThrottle;
	}

	public virtual void setMotorThrottle(Vector3 v)
	{
		m_MotorThrottle = v;
	}
	
	/// <summary>
	/// Guard so the ToughAndRich boost is applied only once across repeated enables; setToHardCore,
	/// setToInstaGib and setToExtraGib play the same role for their modifiers.
	/// </summary>
	protected bool Tougher;
	protected virtual void OnEnable()
	{
		if (initialScale == Vector3.zero)
		{
			initialScale = transform.localScale;
		}

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.SmallEnemies)
		{
			// The SmallEnemies modifier raises the shared enemy mixer pitch to 2.
			StrafeMan_Controller.playerComponent.sounds.EnemiesMixer.audioMixer.SetFloat("EnemyPitch", 2.0f);
		}

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ScrambledEnemies)
		{
			// change hitboxes
			CharacterController cc = GetComponent<CharacterController>();
			// Caps the world-space hitbox height at 2.5 while keeping its bottom in place: scale 2
			// and height 2 give 4, so height becomes 1.25 and the centre drops by 0.375.
			float ccHeight = transform.localScale.y*cc.height;
			
			float maxHeight = 2.5f;
			if(ccHeight > maxHeight)
			{
				float realScale = maxHeight / transform.localScale.y;
				float difference = cc.height - realScale;
				cc.height -= difference;
				cc.center = cc.center - Vector3.up*(difference/2);
			}
		}

		// Triples the health of every HealthHandler in the hierarchy and doubles scrap, once.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ToughAndRich && !Tougher)
		{
			Tougher = true;
			
			HealthHandler[] hhs = GetComponentsInChildren<HealthHandler>();

			for (int i = 0; i < hhs.Length; i++)
			{
				hhs[i].health *= 3f;
			}

			scrapAmount *= 2; // Increase scrap amount
		}
		
		if (!setToHardCore && LevelGenManager.CurrentMod == LevelGenManager.RunMod.HardCore)
		{
			setToHardCore = true;
			HealthHandler[] hhs = GetComponentsInChildren<HealthHandler>();
			
			for (int i = 0; i < hhs.Length; i++)
			{
				hhs[i].health *= 1.5f;
			}
		}
		
		// InstaGib drops health to 1 and, like ExtraGib, hooks RandomGibOnDeath to the next damage
		// event.
		if (!setToInstaGib && LevelGenManager.CurrentMod == LevelGenManager.RunMod.InstaGib)
		{
			setToInstaGib = true;
			myHealth.health = 1;
			myHealth.DamageCallbacks += RandomGibOnDeath;
		}
		
		if (!setToExtraGib && LevelGenManager.CurrentMod == LevelGenManager.RunMod.ExtraGib)
		{
			setToExtraGib = true;
			myHealth.DamageCallbacks += RandomGibOnDeath;
		}

		// These subscriptions are matched by OnDisable, so each enable adds exactly one pair.
		if (myHealth != null)
		{
			myHealth.DamageCallbacks += this.DamageTaken;
			myHealth.HealCallbacks += this.HealthReceived;
		}

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.SmallEnemies)
		{
			// Halves the captured original scale, so repeated enables do not keep shrinking the
			// enemy.
			transform.localScale = initialScale * .5f;
		}
		
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.EnemiesUpCloseOnly)
		{
			foreach(Transform child in transform)
			{
				if (child.gameObject.layer == LayerNumber.World)
				{
					GameObjectExtensions.SetLayerRecursivelyIf(child.gameObject, LayerNumber.EnemiesFlying, LayerNumber.World);
				}
				else
				{
					GameObjectExtensions.SetLayerRecursivelyIf(child.gameObject, child.gameObject.layer, LayerNumber.World);
				}
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself first, so it runs on one damage event only. It picks 4 parts (8 under
	/// ExtraGib, never more than there are parts) at random, possibly the same part twice, and
	/// gives maximal damage to any that are still alive.
	/// </summary>
	protected void RandomGibOnDeath(ref HealthHandler.DamageInfo info)
	{
		myHealth.DamageCallbacks -= RandomGibOnDeath;
		
		int numGibs = 4;

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ExtraGib)
		{
			numGibs = 8;
		}
		
		if (bph.Length < numGibs)
		{
			numGibs = bph.Length;
		}
		
		for (int i = 0; i < numGibs; i++)
		{
			BodyPartHealth randomPart = SeededRandom.GetSeededRandom(bph, UnityEngine.Random.value);
			
			if (randomPart.health > 0)
			{
				randomPart.sendDamage(gameObject, randomPart, "InstaGib", float.MaxValue);
			}
		}
	}

	protected virtual void OnDisable()
	{
		if (myHealth != null)
		{
			myHealth.DamageCallbacks -= this.DamageTaken;
			myHealth.HealCallbacks -= this.HealthReceived;
		}
	}

	protected override void Start()
	{
		// Builds the original-to-ragdoll map by index only once; RagdollTransforms needs at least
		// as many entries as OriginalTransforms.
		if (OriginalTransforms != null && OriginalToRagDollTransform.Count == 0)
		{
			for (int i = 0; i < OriginalTransforms.Count; i++)
			{
				OriginalToRagDollTransform.Add(OriginalTransforms[i], RagdollTransforms[i]);
			}
		}

		base.Start();
		
		try
		{
			mechanim = GetComponentInChildren<Animator>();

			if (mechanim != null)
			{
				// Restarts the current state at a random normalised time so identical enemies do
				// not animate in step.
				int hash = mechanim.GetCurrentAnimatorStateInfo(0).fullPathHash;
				mechanim.Play(hash, 0, UnityEngine.Random.value);

				// An Idle start forces the Idle state and sets lockState, which CanStart_Wander
				// checks.
				if (startState == StartState.Idle)
				{
					try
					{
						mechanim.Play("Idle");
						lockState = true;
					}
					catch (UnityException e)
					{
						Debug.LogError(e);
					}
				}
			}
		}
		catch (UnityException e)
		{
			Debug.LogError(e);
		}
		
		// The player reference is shared, so only the first enemy to start resolves it.
		if (StrafePlayer == null)
		{
			StrafePlayer = StrafeMan_Controller.playerGameObject;

			if (StrafePlayer == null)
			{
				StrafePlayer = LuftMan.TheLuftMan;
			}
		}

		SetPosition(Transform.position);

		m_EnemyPath = (Enemy_Path) gameObject.GetComponent(typeof(Enemy_Path));

		if (PhysicsHasCollisionTrigger && m_Trigger != null)
		{
			// The collision trigger gets a kinematic rigidbody without gravity, which Unity needs
			// on one side of a pair to report trigger contacts.
			m_Trigger.layer = 24;
			m_Trigger.AddComponent<Rigidbody>();
			m_Trigger.GetComponent<Rigidbody>().isKinematic = true;
			m_Trigger.GetComponent<Rigidbody>().useGravity = false;
		}
		
		myBehaviorTree = GetComponent<BehaviorTree>();

		// Baseline for the hurt-sound check in the first Update.
		lastHealth = myHealth.health;
	}

	protected virtual bool CanStart_Wander()
	{
		// Refuses only when the state is locked and the enemy did not start out wandering.
		if(startState != StartState.Wandering && lockState) return false;
		return true;
	}

	protected virtual void OnStart_Seek()
	{
		m_EnemyPath.canSearch = true;			// From Start()
	}

	protected float _GroundCheckTime;
	protected bool setToInstaGib = false;
	protected bool setToExtraGib = false;
	protected bool setToHardCore = false;
	

	public virtual void OldSeekPlayer()
	{
		m_EnemyPath.canSearch = true;
		MotorAcceleration = RunSpeed;
	}

	protected virtual UnityEngine.Vector3 OnValue_Forward
	{
		get
		{
			return this.transform.forward;
		}
	}
	
	public virtual bool DisableByDistance(float distance)
	{
		// Enemies of this class are never disabled by distance; the method is virtual for
		// subclasses.
		return false;
	}

	/// <summary>
	/// Turns a fraction of the remaining angle each call, Pathing.turningSpeed times deltaTime, and
	/// keeps only the yaw; speed 5 at 60 fps covers about 8% of the remaining angle per frame. A
	/// zero direction leaves the rotation as it is.
	/// </summary>
	public virtual Vector3 RotateTowards(Vector3 dir)
	{
		if (dir == Vector3.zero)
			return this.Transform.forward;
		
		// Calculate how fast we should turn to face the target this frame.
		Quaternion currentTransformRotation = this.Transform.rotation;
		Quaternion targetDirRotation = Quaternion.LookRotation(dir);
		currentTransformRotation = Quaternion.Slerp(currentTransformRotation, targetDirRotation, Pathing.turningSpeed * Time.deltaTime);
		Vector3 euler = currentTransformRotation.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		currentTransformRotation = Quaternion.Euler(euler);
		Transform.rotation = currentTransformRotation;

		return Transform.forward;
	}
	
	protected override void Update()
	{
		// While frozen, the behaviour tree is paused and the animator turned off (only when a tree
		// exists), and nothing else runs.
		if (_Frozen && !IgnoreFreeze)
		{
			if (myBehaviorTree != null)
			{
				myBehaviorTree.PauseWhenDisabled = true;
				myBehaviorTree.enabled = false;
				if (m_animator != null)
				{
					m_animator.enabled = false;
				}
			}

			return;
		}
		else
		{
			// After a freeze, the tree and animator come back only if followFreezeRulesForBTree is
			// set.
			if (myBehaviorTree != null && !myBehaviorTree.enabled && followFreezeRulesForBTree)
			{
				myBehaviorTree.enabled = true;
				if (m_animator != null)
				{
					m_animator.enabled = true;
				}
			}
		}

		if (dead)
			return;
		
		if (OnAsyncSeekUpdate != null)
		{
			OnAsyncSeekUpdate();
		}

		// Death is handled here on the first frame health is at or below zero; die sets dead and
		// disables this component, so it is not repeated.
		if (myHealth.health <= 0)
		{
			SpawnScrap();
			SpawnCredits();
			die();
		}
		else if (HealthDeltaForHurtSmallSounds != -1 && lastHealth - myHealth.health >= HealthDeltaForHurtSmallSounds)
		{
			// A single-frame drop of at least HealthDeltaForHurtSmallSounds plays a random
			// Hurt_Small clip on OneShotSoundsSource or on this object's AudioSource.
			AudioSource hurtSmall = (OneShotSoundsSource == null) ? GetComponent<AudioSource>() : OneShotSoundsSource;
			
			if (hurtSmall != null)
			{
				hurtSmall.clip = vp_Utility.RandomObject<AudioClip>(Hurt_Small);
				hurtSmall.volume = ForcedVolume;
				hurtSmall.spatialBlend = ForcedBlend;
				hurtSmall.Play();
			}
		}
		
		// Pathing turns the enemy toward its next waypoint before movement runs; lastHealth is
		// updated after the check so the next frame compares against this one.
		Pathing.pointTowardsNextPointOnPath();
		lastHealth = myHealth.health;
		
		EnemyMovement();
	}
	
	protected virtual void removeRBForces()
	{
		if (dead)
			return;
	}

	protected virtual void OnStop_Seek()
	{
		// Stops both path searching and path following.
		Pathing.canSearch = false;
		Pathing.canMove = false;
	}

	/// <summary>
	/// Casts a sphere of the controller radius down from radius height, reaching only skin width
	/// plus 0.001, so only ground touching the feet counts; this happens once per GroundCheckTimer
	/// seconds of accumulated time.
	/// </summary>
	protected virtual void PeriodicallyCheckGround()
	{
		_GroundCheckTime += Time.deltaTime;

		if (_GroundCheckTime > GroundCheckTimer)
		{
			_GroundCheckTime = 0.0f;
			m_GroundHitRay.origin = Transform.position + Vector3.up * m_CharacterController.radius;
			m_GroundHitRay.direction = Vector3.down;
			Physics.SphereCast(m_GroundHitRay, m_CharacterController.radius, out m_GroundHit, m_SkinWidth + 0.001f, externalBlockersStrafe);
			m_Grounded = m_GroundHit.collider != null;
		}
	}
	
	/// <summary>
	/// Adds forward thrust and then divides the horizontal throttle by 1 + MotorDamping, so it
	/// settles at 0.1 * MotorAcceleration / MotorDamping. Acceleration 1 and damping 0.1 settle at
	/// 1 on flat ground.
	/// </summary>
	protected override void UpdateThrottleWalk()
	{
		// During level generation the throttle is zeroed so enemies stay in place.
		if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating == true)
		{
			m_MotorThrottle = Vector3.zero;
			return;
		}

		// 1. Calculate acceleration factor (will we use this force in next airborne frame or this grounded frame)
		m_MotorAirSpeedModifier = m_Grounded ? 1f : MotorAirSpeed;

		// 2. Apply motor throttle, amount of motor slowdown and slope influence with air control factor
		m_MotorThrottle += m_MoveVector.y * (Transform.TransformDirection(Vector3.forward * (MotorAcceleration * 0.1f) * m_MotorAirSpeedModifier) * m_SlopeFactor);

		// 3. Slow down movement by the MotorDamping factor (motor friction)
		m_MotorThrottle.x /= (1 + (MotorDamping * m_MotorAirSpeedModifier));
		m_MotorThrottle.z /= (1 + (MotorDamping * m_MotorAirSpeedModifier));
	}
	
	/// <summary>
	/// The move is scaled by deltaTime * 60, so at 60 fps one unit of move direction gives one unit
	/// of travel per frame. The predicted position set here is where DeflectHorizontalForce sweeps
	/// toward.
	/// </summary>
	protected override void FixedMove()
	{
		m_MoveDirection = Vector3.zero;

		m_MoveDirection += m_ExternalForce;
		m_MoveDirection += m_MotorThrottle;

		// Apply gravity if we aren't on the ground
		if (!m_Grounded)
		{
			m_MoveDirection.y += m_FallSpeed;
		}

		// Move predictor
		m_PredictedPos = Transform.position + vp_Utility.NaNSafeVector3(m_MoveDirection * Time.deltaTime * 60 * Time.timeScale);

		// On a platform, the enemy is first carried to its stored spot on the platform and then
		// applies its own movement.
		if (m_Platform != null && m_PositionOnPlatform != Vector3.zero)
		{
			m_CharacterController.Move(vp_Utility.NaNSafeVector3(m_Platform.TransformPoint(m_PositionOnPlatform) - m_Transform.position));
		}

		// Actually move the character

		// Time.deltaTime max is 0.10 for some reason which leads to max the character moving 2 units per 0.015 seconds = 
		// = 133.33 units per second likely just movement. So even if deltaTime was 0.20 it would still be frame rate independent as long as we divide it by 60 again
		if (m_MoveDirection != Vector3.zero)
		{
			m_CharacterController.Move(vp_Utility.NaNSafeVector3(m_MoveDirection * Time.deltaTime * 60 * Time.timeScale));
		}

		Debug.DrawRay(Transform.position + Vector3.up * m_CharacterController.radius, Vector3.down, Color.blue);
		// Grounded state is measured after every move with the same short sphere cast that
		// PeriodicallyCheckGround uses.
		m_GroundHitRay.origin = Transform.position + Vector3.up * m_CharacterController.radius;
		m_GroundHitRay.direction = Vector3.down;
		Physics.SphereCast(m_GroundHitRay, m_CharacterController.radius, out m_GroundHit, m_SkinWidth + 0.001f, externalBlockersStrafe);
		m_Grounded = m_GroundHit.collider != null;

	}

	/// <summary>
	/// Impact is computed only on the frame the ground object changes, such as on landing, and is
	/// zero otherwise. A highest fall speed of -0.5 at time scale 1 gives an impact of 0.5.
	/// </summary>
	protected override void UpdateCollisions()
	{
		// If we are on the ground, subtract the appropriate fall impact
		if (m_GroundHit.transform != null && m_GroundHit.transform != m_LastGroundHit.transform)
		{
			m_SmoothPosition.y = Transform.position.y;

			if (!MotorFreeFly)
			{
				m_FallImpact = -m_HighestFallSpeed * Time.timeScale;
			}
			else
			{
				m_FallImpact = -(CharacterController.velocity.y * 0.01f) * Time.timeScale;
			}
			
			m_HighestFallSpeed = 0;

			// Neutralize motor force
			m_MotorThrottle.y = 0;
			m_MotorJumpForceAcc = 0;
			m_MotorJumpForceHoldSkipFrames = 0;

			// Stand on the platform
			if (m_GroundHit.collider.gameObject.layer == 28)
			{
				m_Platform = m_GroundHit.transform;
				m_LastPlatformAngle = m_Platform.eulerAngles.y; // do this to avoid the camera whipping around the instant the character mounts the platform
			}
			// Sometimes platform will be set to null after only 1 frame of being on it because flickering collider
			else
			{
				m_Platform = null;
			}
		}
		else
		{
			m_FallImpact = 0;
		}

		m_LastGroundHit = m_GroundHit;

		// Add fall impact to fall speed (this way we can apply fall damage the frame we land on the ground first time)
		UpdateImpactDamage();
	}

	protected override void UpdateSlopeFactor()
	{
		if (!m_Grounded)
		{
			m_SlopeFactor = 1.0f;
			return;
		}

		// The angle between the ground normal and the throttle is 90 degrees on flat ground,
		// giving 1. At 60 degrees the factor is 1.33, taken as downhill, which becomes 0.9 with
		// the default MotorSlopeSpeedDown. At 120 degrees it is 0.67, taken as uphill, which
		// becomes 0.8.
		m_SlopeFactor = 1.0f + (1.0f - (Vector3.Angle(m_GroundHit.normal, m_MotorThrottle) / 90.0f));

		// If the slope is very mild then just treat it like flat land
		if (Mathf.Abs(1.0f - m_SlopeFactor) < 0.01f)
		{
			m_SlopeFactor = 1.0f;
		}

		// Going downhill
		else if (m_SlopeFactor > 1.0f)
		{
			if (MotorSlopeSpeedDown == 1f)
			{
				m_SlopeFactor = 1.0f / m_SlopeFactor; // 1.3
				m_SlopeFactor *= 1.2f;
			}
			else
			{
				m_SlopeFactor *= MotorSlopeSpeedDown;
			}
		}

		// Going uphill
		else
		{
			// We write this like it is so that we can make sure setting it to 1f doesn't alter the anticipated speed curve
			if (MotorSlopeSpeedUp == 1f)
			{
				m_SlopeFactor *= 1.2f;
			}
			else
			{
				m_SlopeFactor *= MotorSlopeSpeedUp;
			}

			// Rather than using triangle abc we use triangle dbc
			Vector3 a = m_GroundHitRay.origin + m_GroundHitRay.direction * m_GroundHit.distance;
			// b is the unit vector from the contact point to the sphere centre, which is the
			// surface normal at the contact; its angle from up is the slope steepness checked
			// against slopeLimit.
			Vector3 b = (a - m_GroundHit.point) / m_CharacterController.radius;
			float slopeAngle = Vector3.Angle(b, Vector3.up);

			// Dont allow walking up too steep slopes
			if (slopeAngle > m_CharacterController.slopeLimit)
			{
				m_SlopeFactor = 0f;
			}
		}
	}

	#endregion
	
	/// <summary>
	/// Impacts above 0.35 always damage the left leg and damage the right leg half the time, each
	/// by twice the impact, so a 0.5 impact deals 1.0. Skipped during level generation, when
	/// AffectedByFallDamage is off, or when either leg part is missing.
	/// </summary>
	protected void UpdateImpactDamage()
	{
		if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating == true)
		{
			return;
		}

		// Apply fall damage
		if (AffectedByFallDamage && m_FallImpact > 0.35f)
		{
			if (bodyPartsInverse == null)
			{
				return;
			}
			
			if (!bodyPartsInverse.ContainsKey("LegL") || !bodyPartsInverse.ContainsKey("LegR"))
			{
				return;
			}
			
			HealthHandler ll = HealthHandler.getHandler(bodyPartsInverse["LegL"]);
			HealthHandler rl = HealthHandler.getHandler(bodyPartsInverse["LegR"]);
			
			if (ll != null)
			{
				// Impact force * 2 = damage
				ll.sendDamage(gameObject, ll, "falling", m_FallImpact * 2f);
			}
			
			if (UnityEngine.Random.value > 0.5f && rl != null)
			{
				// Impact force * 2 = damage
				rl.sendDamage(gameObject, rl, "falling", m_FallImpact * 2f);
			}
		}
	}

	public void OnDrawGizmos()
	{
	}
	
	/// <summary>
	/// Needs StrafePlayer and fovReferenceTransform to be set; with zero checks it reports not
	/// seen.
	/// </summary>
	public bool simpleFOVCheck()
	{
		if (fovChecks == 0)
			return false;
		
		if (Vector3.Distance(fovReferenceTransform.position, StrafePlayer.transform.position) < visionDistance)
		{
			// Integer division: fov 60 with 5 checks gives a 12-degree gap, and the sweep starts
			// at yaw minus 30, so rays go out at -18, -6, 6, 18 and 30 degrees.
			int gapAmount = fov / fovChecks;
			
			Quaternion priQuat = fovReferenceTransform.rotation;
			
			Vector3 euler = fovReferenceTransform.rotation.eulerAngles;
			euler = new Vector3(euler.x, (euler.y - fov / 2), euler.z);
			
			for (int i = 0; i < fovChecks; i++)
			{
				euler = new Vector3(euler.x, (euler.y + gapAmount), euler.z);
				// The reference transform is rotated to aim each ray and restored before every
				// return from this branch.
				fovReferenceTransform.rotation = Quaternion.Euler(euler);
				
				Ray ray = new Ray(fovReferenceTransform.position, fovReferenceTransform.forward);
				RaycastHit hitInfo;
				
				// The ray stops at the first collider of any layer, so only an unobstructed hit on
				// the Player layer counts as seen.
				if (Physics.Raycast(ray, out hitInfo, visionDistance))
				{
					if (hitInfo.collider.gameObject.layer == LayerNumber.Player)
					{
						fovReferenceTransform.rotation = priQuat;
						return true;
					}
				}
			}
			
			fovReferenceTransform.rotation = priQuat;
		}
			
		return false;
	}

	// Little hacky. Shouldn't do this normally, but we basically do the logic
	// outside of BehaviorDesigner.
	public static bool simpleFOVCheck(Transform target, Transform fovReferenceTransform, float visionDistance, int fovChecks, int fov)
	{
		// Same sweep as the instance method, but against any target and with no guard for zero
		// checks, so fovChecks must be non-zero or the division throws.
		if (Vector3.Distance(fovReferenceTransform.position, target.position) < visionDistance)
		{
			int gapAmount = fov / fovChecks;
			
			Quaternion priQuat = fovReferenceTransform.rotation;
			
			Vector3 euler = fovReferenceTransform.rotation.eulerAngles;
			
			euler = new Vector3(euler.x, (euler.y - fov / 2), euler.z);
			
			for (int i = 0; i < fovChecks; i++)
			{
				euler = new Vector3(euler.x, (euler.y + gapAmount), euler.z);
				fovReferenceTransform.rotation = Quaternion.Euler(euler);
				
				Ray ray = new Ray(fovReferenceTransform.position, fovReferenceTransform.forward);
				RaycastHit hitInfo;
				
				if (Physics.Raycast(ray, out hitInfo, visionDistance))
				{
					if (hitInfo.collider.gameObject.layer == LayerNumber.Player)
					{
						fovReferenceTransform.rotation = priQuat;
						return true;
					}
				}
			}
			
			fovReferenceTransform.rotation = priQuat;
		}
		
		return false;
	}
	
	/// <summary>
	/// Parts with an empty ID are ignored. Misc parts are kept in bodyParts only, so several can
	/// share that ID, while any other ID must be unique or the inverse Add throws.
	/// </summary>
	protected virtual void indexBodyPartIds()
	{
		bodyParts = new Dictionary<GameObject, string>();
		bodyPartsInverse = new Dictionary<string, GameObject>();
		bph = GetComponentsInChildren<BodyPartHealth>();

		foreach (BodyPartHealth curBody in bph)
		{
			if (curBody.bodyPartID.Length > 0)
			{
				bodyParts.Add(curBody.gameObject, curBody.bodyPartID);
				if (curBody.bodyPartID != "misc")
				{
					bodyPartsInverse.Add(curBody.bodyPartID, curBody.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null for an unknown or misc ID.
	/// </summary>
	public GameObject getBodyPartById(string s)
	{
		GameObject bodyPart = null;
		bodyPartsInverse.TryGetValue(s, out bodyPart);
		return bodyPart;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an object that is not an indexed body part.
	/// </summary>
	public string getBodyPartByGO(GameObject go)
	{
		return bodyParts[go];
	}

	/// <summary>
	/// A given target always becomes the path target, even when the sound is too quiet. With
	/// Enemy_Hearing 1, a volume of 0.6 gives 1.2 and aggroes, while 0.5 gives exactly 1 and does
	/// not.
	/// </summary>
	public virtual void sendAudioAggro(float volume, GameObject target = null, string source = "Default")
	{
		if (target != null)
		{
			m_EnemyPath.target = target.transform;
		}
		
		if ((volume * 2) > Enemy_Hearing)
		{
			AggroFromAudio = true;
		}
	}

	/// <summary>
	/// Empty hooks subscribed to the health handler in OnEnable; subclasses override them to react
	/// to damage and healing.
	/// </summary>
	protected virtual void DamageTaken(ref HealthHandler.DamageInfo info)
	{
		
	}

	protected virtual void HealthReceived(float heal)
	{
		
	}
	
	/// <summary>
	/// Queues an impact force to be applied to a rigidbody during ragdoll physics.
	/// </summary>
	/// <param name="ForceDir">normalized direction the force is to travel, along with magnitude of the vector</param>
	/// <param name="WorldPos">world space point on a child of transform</param>
	/// <param name="trans">the transform to apply the force to</param>
	/// <param name="Col">the collider that the transform is within</param>
	public static void AttemptAddForce(Vector3 ForceDir, Vector3 WorldPos, Transform trans, Collider Col)
	{
		// Stores the hit point in the struck transform's local space so die can map it onto the
		// matching ragdoll bone; does nothing when the root has no Enemy_Controller.
		Enemy_Controller Aggressor = trans.root.GetComponent<Enemy_Controller>();
		if(Aggressor != null)
			Aggressor.ActiveForces.Enqueue(new ForceOnEnemy(trans, Time.time, trans.InverseTransformPoint(WorldPos), ForceDir, Col));
	}

	/// <summary>
	/// Same as the overload above, with an explicit ForceMode for the ragdoll replay.
	/// </summary>
	public static void AttemptAddForce(Vector3 ForceDir, Vector3 WorldPos, Transform trans, Collider Col, ForceMode forceMode)
	{
		Enemy_Controller Aggressor = trans.root.GetComponent<Enemy_Controller>();
		if(Aggressor != null)
			Aggressor.ActiveForces.Enqueue(new ForceOnEnemy(trans, Time.time, trans.InverseTransformPoint(WorldPos), ForceDir, Col, forceMode));
	}
}
