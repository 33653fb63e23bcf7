/*
 * Drives one enemy character on top of the vp_FPController motor. When enabled it applies the
 * active run modifier, and each Update it runs its own steps for forces, throttle, sliding,
 * movement and collisions. The pathing component, behavior tree and animation events call in
 * through the seek and attack callbacks, which track the current seek and attack and switch
 * Animator parameters to match. Health is polled every frame; at zero the enemy drops loot, hands
 * its pose and recent hit forces to a prepared ragdoll copy, and removes its own components.
 * Static members hold a registry of live enemies, a freeze flag shared by all enemies, lazily
 * loaded prefabs and the player object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// Implements IEnemyStatsDescriptors through StatsEnemyName, StatsMeleeDeaths and
/// StatsRangedDeaths, which return the serialized name and the death-description arrays themselves,
/// so callers share the same array instances.
/// </summary>
public class Enemy_Controller : vp_FPController, IEnemyStatsDescriptors {
	#region metadata

	/// <summary>
	/// Vector3.one * -1000 marks that no hit has been recorded. PlayBulletHit overwrites it with
	/// each hit point, and die compares against the same value to fall back to the body center when
	/// placing the kill popup.
	/// </summary>
	[HideInInspector]
	public Vector3 GallonsTextPosition = Vector3.one * -1000.0f;

	#endregion
	/// <summary>
	/// Every skin except Normal and DontOverride maps to altTextures[(int)Skin - 1], so Canyon uses
	/// index 0, Burbs 1 and Athena 2; altTextures needs an entry for the highest skin in use.
	/// </summary>
	public enum SkinType { Normal, Canyon, Burbs, Athena, DontOverride }

	/// <summary>
	/// Together with lockState, this decides which of Wander and Seek may start; Start also gives
	/// Idle special handling.
	/// </summary>
	public enum StartState {NotMoving, Wandering, Seeking, Idle, NoAI, STAND, Lurking, Patrol}

	public delegate void OnEnemyDeath(Enemy_Controller enemy);
	public delegate void OnMeleeAttackCallback();
	public delegate void OnRangedAttackCallback();

	#region members

	private const float optimizationDistanceSquared = 225; //15 meters from player
	private const float maxDelta = 1.0f/45.0f; //ideally, it shouldn't skip more than a frame + a framerate (60fps)

	public AudioClip[] SleepingSounds;
	public AudioClip SnoringSFX;
	/// <summary>
	/// Inputs to the instance simpleFOVCheck: fov degrees are split into fovChecks rays, each
	/// visionDistance long.
	/// </summary>
	public int fov = 60;
	public int fovChecks = 5;
	public int visionDistance = 10;
	/// <summary>
	/// Amount shown in the kill popup and added to the player's blood counter in die; in RPG mode a
	/// value of zero is replaced by 3.
	/// </summary>
	public float MurderzoneValue = 0f;

	//Optional
	public Enemy_Controller.OnEnemyDeath DeathCallback = null;

	/// <summary>
	/// Optional per-seek hooks: Update polls OnAsyncSeekUpdate, EnemyMovement polls
	/// OnAsyncSeekFixedUpdate, and OnEndSeek clears both.
	/// </summary>
	public System.Action OnAsyncSeekFixedUpdate = null;
	public System.Action OnAsyncSeekUpdate = null;

	protected static GameObject _GallonsGO;
	/// <summary>
	/// Loaded from Resources on first access and cached in a static, so every enemy shares one
	/// prefab reference; a failed load leaves it null and is tried again on the next access.
	/// </summary>
	public static GameObject GallonsGO {
		get {
			if (_GallonsGO == null) {
				_GallonsGO = Resources.Load("GallonNumbers") as GameObject;
			}

			return _GallonsGO;
		}
	}

	private Dictionary<GameObject,GameObject> precachedBodyShots = new Dictionary<GameObject, GameObject>();

	#region wtf

	/// <summary>
	/// Filled in when still unset by ForceAggro and Pathing, and assigned again in Start; die
	/// destroys the Enemy_Path component it points to.
	/// </summary>
	protected Enemy_Path m_EnemyPath;
	public Transform fovReferenceTransform;

	#endregion

	/// <summary>
	/// Set by ForceAggro, and by sendAudioAggro when a sound is loud enough; read through
	/// HasBeenAudioAggrod and never cleared in this class.
	/// </summary>
	protected bool AggroFromAudio = false;

	/// <summary>
	/// Layermask used when trying to adjust to ground during movement updates.
	/// </summary>
	protected int externalBlockersStrafe = 0;

	/// <summary>
	/// The health script used if the mob has a health system
	/// </summary>
	public HealthHandler myHealth;
	/// <summary>
	/// If null, this list is populated in the editor with all the RB's found in the children of this game object
	/// will be turned into ragdolls upon death if there are any RBs
	/// </summary>
	public Rigidbody[] myRBs;
	/// <summary>
	/// The Animator component if Mecanim is used
	/// </summary>
	protected Animator m_animator;


	/// <summary>
	/// When boolets stick to enemies, the enemy instantiates this fxn
	/// Prefab should have a ParticleSystem with all the hit effects
	/// Ideally, a sound component
	/// </summary>
	/// <value>The bodyattachment.</value>
	public GameObject bodyshotblood;

	public GameObject machinegunBodyHit;
	public GameObject shotgunBodyHit;
	public GameObject railgunBodyHit;
	public GameObject pickupBodyHit;
	public GameObject rocketBodyHit;
	public GameObject spikeBootHit;

	public bool unlimitedBodyShots = false;

	/// <summary>
	/// For calculating health delta. Set to enemy health at end
	/// of sequence and calculate at beginning, thus giving us health
	/// delta
	/// </summary>
	protected float lastHealth = 0.0f;

	protected float _movementFpsDelta = 0;
	/// <summary>
	/// Capsule end offsets computed once in Start from the CharacterController center and height;
	/// FixedMove adds them to a ground hit point for its overlap test. Example: height 2 with
	/// center y 1 gives a top y of 2.35 and a bottom y of 0.5.
	/// </summary>
	public Vector3 adjustedTop;
	public Vector3 adjustedBottom;

	/// <summary>
	/// Set at the end of die. It stops Update and EnemyMovement, and it limits the death sound and
	/// DeathCallback to the first die call.
	/// </summary>
	protected bool dead = false;

	private bool isLuftCamera = false;

	protected bool hasWoken;
	protected float _GroundCheckTime;
	/// <summary>
	/// setToInstaGib, setToExtraGib, setToHardCore and Tougher make each run-modifier change in
	/// OnEnable apply once per enemy, although OnEnable runs on every re-enable.
	/// </summary>
	protected bool setToInstaGib;
	protected bool setToExtraGib;
	protected bool setToHardCore;
	/// <summary>
	/// When set, FixedMove hands each move to it instead of the CharacterController.
	/// </summary>
	protected MoveWithFallback fallback;
	public AudioClip[] SwingSounds;
	public UnityEngine.Audio.AudioMixerGroup SwingMixer;
	public bool PrefabHandlesRocketArena;
	/// <summary>
	/// Frame time used for movement integration. EnemyMovement sets it to Time.deltaTime, or, after
	/// skipped frames, to their summed deltas plus the current one.
	/// </summary>
	protected float lastDelta;
	/// <summary>
	/// True while EnemyMovement is skipping frames for a distant enemy.
	/// </summary>
	protected bool skippedFrame;
	protected bool Tougher;

	/// <summary>
	/// Threshold for sendAudioAggro: a sound aggroes the enemy when twice its volume exceeds this
	/// value.
	/// </summary>
	public float Enemy_Hearing = 1f;
	protected bool ActiveByDistance = true;
	public bool AutoTextureGibs = true;
	public bool followFreezeRulesForBTree = true;
	public bool useOptimizedMovement = true;
	/// <summary>
	/// Enables the distance-based frame skipping in EnemyMovement.
	/// </summary>
	public bool allowSkippedUpdate = true;
	/// <summary>
	/// Seconds between ground probes while the enemy stands still. Awake starts each enemy's timer
	/// at a random point in this range, so the probes of different enemies are staggered.
	/// </summary>
	protected float GroundCheckTimer = 0.3f;

	/// <summary>
	/// Registry of enabled enemies keyed by their own GameObject. OnEnable adds entries and
	/// GetEnemyController looks up by a transform's root, so lookups from child colliders succeed
	/// only when the key is the hierarchy root.
	/// </summary>
	public static Dictionary<GameObject, Enemy_Controller> enemies = new Dictionary<GameObject, Enemy_Controller>();
	/// <summary>
	/// Enemies that have started and not yet died: Start adds them and die removes them. Being a
	/// set, it ignores the second add when ForceReset runs Start again.
	/// </summary>
	public static HashSet<Enemy_Controller> EnemiesInLevel = new HashSet<Enemy_Controller>();
	/// <summary>
	/// -1 means not computed yet. MoveAlt fills it once from the caller's layer, and because it is
	/// static, all enemies then share that mask.
	/// </summary>
	public static int Enemy_controllerCollisionMask = -1;
	/// <summary>
	/// Scratch ray shared by FixedMove across all enemies; only its origin is changed, and its
	/// direction stays down.
	/// </summary>
	protected static Ray movementRay = new Ray(Vector3.zero, Vector3.down);
	protected static int movementRayLayerMask = Strafe_Utils.AllLayersExcept(new int[] { 14, 15, 29 });
	protected static int movementOverlapLayerMask = Strafe_Utils.AllLayersExcept(new int[] { 29 });

	#endregion


	#region Enemy Start State
	public StartState startState;
	/// <summary>
	/// When true, only the activity that matches startState can start. Start sets it for Idle
	/// starters, which blocks both Wander and Seek for them.
	/// </summary>
	public bool lockState;
	#endregion

	#region ragdoll stuff
	/// <summary>
	/// A list of all the transforms on the ragdolled-guy
	/// Populated in editor
	/// </summary>
	public List<Transform> OriginalTransforms;
	/// <summary>
	/// Must line up index by index with OriginalTransforms. Start pairs the two lists by position
	/// into OriginalToRagDollTransform, die syncs and maps them by the same index, and
	/// RagdollTransforms[0] is the ragdoll's root.
	/// </summary>
	public List<Transform> RagdollTransforms;
	/// <summary>
	/// Lookup from original to ragdoll transforms, built in Start. die uses it to find the ragdoll
	/// copy of this enemy's own transform and to reparent pieces added at runtime.
	/// </summary>
	public Dictionary<Transform, Transform> OriginalToRagDollTransform = new Dictionary<Transform, Transform>();
	#endregion

	#region Ignore Freeze RayGun Effect
	/// <summary>
	/// Lets this enemy keep updating and moving while the static freeze flag is set.
	/// </summary>
	public bool IgnoreFreeze = false;
	#endregion

	#region Death Sounds


	/// <summary>
	/// When true, die plays a random Hurt_Large clip on the first death. It uses
	/// OneShotSoundsSource if assigned, otherwise an AudioSource on the body or on its ragdoll
	/// copy.
	/// </summary>
	[SerializeField]
	protected bool HandleDeathSounds;

	[SerializeField]
	protected AudioSource OneShotSoundsSource = null;

	public List<AudioClip> AggroSounds = new List<AudioClip>();
	public List<AudioClip> Hurt_Small = new List<AudioClip>();
	public List<AudioClip> Hurt_Large = new List<AudioClip>();

	/// <summary>
	/// Written to the source's volume and spatialBlend each time a hurt or death clip plays,
	/// replacing the source's own settings.
	/// </summary>
	public float ForcedVolume = 1.0f;
	public float ForcedBlend = 1.0f;

	#endregion

	#region Seeking Sounds
	public List<AudioClip> Seeking = new List<AudioClip>();

	/// <summary>
	/// For playing Hurt_Small sound
	/// </summary>
	[SerializeField]
	protected float HealthDeltaForHurtSmallSounds = -1;
	#endregion

	protected Transform[] children;

	protected Animator mechanim; //a copy of m_animator hack

	#region Scrap/Credits
	public float DropChance;
	/// <summary>
	/// Passes straight through to _scrapAmount. OnEnable doubles it under ToughAndRich, and
	/// SpawnScrap spawns this many pieces.
	/// </summary>
	public int scrapAmount {
		get {
			return _scrapAmount;
		}
		set {
			_scrapAmount = value;
		}
	}
	/// <summary>
	/// SpawnCredits drops one credit object when this is positive and sets its value to
	/// creditsAmount - 1.
	/// </summary>
	public int creditsAmount {
		get {
			return _creditsAmount;
		}
		set {
			_creditsAmount = value;
		}
	}
	protected int _scrapAmount;
	public int maxScrap = 4;
	protected int _creditsAmount;
	public float CreditsDropChance = 0.5f;
	/// <summary>
	/// Awake lowers any value above 3 to 3.
	/// </summary>
	public int maxCredits = 3;
	#endregion

	//Speed that the enemy moves at during different states
	[SerializeField]
	public float WalkSpeed;
	[SerializeField]
	public float RunSpeed;
	/// <summary>
	/// Length exclusive to the number of enemy seek types (currently 3)
	/// If set, overrides the seekspeeds defined here
	/// </summary>
	[SerializeField]
	public float[] SeekSpeeds = new float[3];

	[SerializeField]
	public bool AffectedByFallDamage = true;

	[SerializeField]
	public MeleeAttackData[] MeleeAttacks;
	[SerializeField]
	public RangedAttackData[] RangedAttacks;

	public SkinType Skin;
	public Texture[] altTextures;

	#region Enemy Movement and Anim


	/// <summary>
	/// When true, EnemyMovement overwrites the move vector with straight ahead every frame, so
	/// values set through MoveVector do not last.
	/// </summary>
	[SerializeField]
	/// <summary>
	/// Temporary hack until we migrate to a system where we just use the control vector
	/// </summary>
	[Tooltip("Temporary hack until we migrate to a system where we just use the control vector")]
	public bool ControlVectorAlwaysForwards = true;

	/// <summary>
	/// The walk animator trigger name.
	/// </summary>
	[SerializeField]
	public string WalkAnimatorTriggerName = "WalkTrigger";
	/// <summary>
	/// The run animator trigger name.
	/// </summary>
	[SerializeField]
	public string RunAnimatorTriggerName = "RunTrigger";
	/// <summary>
	/// The animator trigger names for each seek type
	/// </summary>
	[SerializeField]
	public string[] SeekAnimatorTriggerNames = new string[3];

	/// <summary>
	/// Shared by FixedMove and PeriodicallyCheckGround for the downward sphere cast.
	/// UpdateSlopeFactor reads its origin and direction back, so it must describe the latest cast.
	/// </summary>
	protected Ray m_GroundHitRay;
	#endregion


	#region Behavior Designer Members


	/// <summary>
	/// Update pauses and disables this tree while the enemy is frozen or off-turn, and die destroys
	/// it.
	/// </summary>
	protected BehaviorDesigner.Runtime.BehaviorTree myBehaviorTree;


	#endregion


	#region Gibs


	protected GibSpawner[] gibSpawners;


	#endregion


	#region Metadata support interface (for met dialog)
	[SerializeField]
	public string EnemyName = string.Empty;
	public string StatsEnemyName {
		get {
			return EnemyName;
		}
	}

	[SerializeField]
	public string[] MeleeDeathDescriptions = new string[] {
		"WHACKED",
		"SMACKED",
		"SPANKED",
		"SMUCKERED"
	};
	public string[] StatsMeleeDeaths {
		get {
			return MeleeDeathDescriptions;
		}
	}

	[SerializeField]
	public string[] RangedDeathDescriptions = new string[] {
		"GUNNED DOWN",
		"BLASTED",
		"FRAGGED"
	};

	public string[] StatsRangedDeaths {
		get {
			return RangedDeathDescriptions;
		}
	}
	#endregion


	#region History

	/// <summary>
	/// Loaded in Awake by the first enemy that finds it unset; die spawns it over about one ragdoll
	/// in ten.
	/// </summary>
	public static GameObject FliesResource;

	/// <summary>
	/// Awake calls this only when myRBs was left empty; it collects every Rigidbody under this
	/// object, including one on the root.
	/// </summary>
	private void IndexRigidBodys() {
		myRBs = gameObject.GetComponentsInChildren<Rigidbody>();
	}

	/// <summary>
	/// All BodyPartHealth components, filled by indexBodyPartIds during Awake. RandomGibOnDeath and
	/// die iterate over it, so it must be set before either runs.
	/// </summary>
	private BodyPartHealth[] bph;

	#endregion

	/// <summary>
	/// Sets the enemy's target to the player, assuming the enemy hasn't seen the player yet.
	/// </summary>
	/// <param name="forcedTarget">Forced target.</param>
	public virtual void ForceAggro(Transform forcedTarget = null) {
		// Fetched here when still unset, so the call also works before Start has assigned it.
		if (m_EnemyPath == null) {
			m_EnemyPath = gameObject.GetComponent(typeof(Enemy_Path)) as Enemy_Path;
		}
		m_EnemyPath.setTargetToPlayer(forcedTarget);
		AggroFromAudio = true;
	}

	/// <summary>
	/// Takes the HealthHandler on this object only, not on its children. Update, Start and the run
	/// modifiers read myHealth as the enemy's overall health.
	/// </summary>
	private void setHealthHandler()
	{
		myHealth = (HealthHandler) gameObject.GetComponent(typeof(HealthHandler));
	}

	/// <summary>
	/// Textures are swapped only when at least one SkinnedMeshRenderer exists. Reading .material
	/// gives each renderer its own material instance, so the shared asset is left untouched. With
	/// AutoTextureGibs, gib spawners under the enemy, inactive ones included, get the same texture
	/// to use.
	/// </summary>
	public virtual void SetSkin() {
		if (Skin != SkinType.Normal && Skin != SkinType.DontOverride) {
			if (GetComponentInChildren<SkinnedMeshRenderer>() == null)
				return;
			SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
			for (int i = 0; i < smrs.Length; i++) {
				smrs[i].material.mainTexture = altTextures[(int)Skin - 1];
			}
			if (AutoTextureGibs)
			{
				var gs = GetComponentsInChildren<GibSpawner>(true);
				for (int i = 0; i < gs.Length; i++)
				{
					gs[i].altTextureToUse = altTextures[(int)Skin - 1];
				}

			}
		}
	}

	/// <summary>
	/// m_CharacterController is fetched before base.Awake runs. After it, the capsule is rebuilt
	/// from its height: a height of 2 gives center y 1, radius 0.5, crouch height 1 and crouch
	/// center y 0.5.
	/// </summary>
	protected override void Awake() {
		ResetsState = false;
		DefaultSetStateOnAwake = false;
		if(FliesResource == null) {
			FliesResource = Resources.Load("Fly") as GameObject;
		}
		if (maxCredits > 3)
			maxCredits = 3;
		m_CharacterController = GetComponent<CharacterController>();
		base.Awake ();
		
		if (myRBs.Length == 0)
			IndexRigidBodys();

		gibSpawners = GetComponentsInChildren<GibSpawner> ();

		indexBodyPartIds();
		setHealthHandler();
		// Starts from a fixed layer mask and takes out the two enemy layers, so the ground probes
		// and wall casts that use it ignore other enemies.
		externalBlockersStrafe = Strafe_Utils.RemoveLayersFromMask(-1820327957, new int[] { LayerNumber.Enemies, LayerNumber.EnemiesFlying });
		m_NormalHeight = CharacterController.height;
        CharacterController.center = m_NormalCenter = new Vector3(0f, m_NormalHeight * 0.5f, 0f);
        CharacterController.radius = m_NormalHeight *0.25f;
		m_CrouchHeight = m_NormalHeight * 0.5f;
		m_CrouchCenter = m_NormalCenter * 0.5f;

		m_animator = GetComponent<Animator>();

		_GroundCheckTime = UnityEngine.Random.Range(0.0f, GroundCheckTimer);
	}

	//It's assumed that by default these GOs are bulletholes
	protected virtual void PlayBulletHit(RaycastHit hit, GameObject prefab, Transform toBeParent = null) {
		// With a null prefab no effect spawns, but the hit point is still recorded below for the
		// death popup. The effect is turned to face along the surface normal.
		if(prefab != null) {
			//get rotation by normal
			GameObject shotBlood = null;
			//Either pooled object
			if(prefab.name != "turret_impact") {
				shotBlood = vp_Utility.Instantiate(prefab, hit.point, Quaternion.LookRotation(hit.normal)) as GameObject;
			}
			//or instantiate because they want it special
			else {
				shotBlood = (GameObject) GameObject.Instantiate(prefab, hit.point, Quaternion.LookRotation(hit.normal));
			}

			// Only the railgun path passes a parent. It attaches the effect to the collider that
			// was hit, so the effect moves with that body part.
			if(toBeParent != null)
				shotBlood.transform.parent = toBeParent;
		}

		GallonsTextPosition = hit.point;
	}
	
	/// <summary>
	/// Each hit handler uses its weapon-specific prefab and falls back to bodyshotblood when that
	/// slot is empty.
	/// </summary>
	public virtual void bulletHit(RaycastHit hit) {
		PlayBulletHit(hit, machinegunBodyHit != null ? machinegunBodyHit : bodyshotblood);
	}
	
	public virtual void railgunHit(RaycastHit hit) {
		PlayBulletHit(hit, railgunBodyHit != null ? railgunBodyHit : bodyshotblood, hit.collider.transform);
	}
	
	public virtual void shotgunHit(RaycastHit hit) {
		PlayBulletHit(hit, shotgunBodyHit != null ? shotgunBodyHit : bodyshotblood);
	}

	public virtual void pickupHit(RaycastHit hit) {
		PlayBulletHit(hit, pickupBodyHit != null ? pickupBodyHit : bodyshotblood);
	}

	public virtual void rocketHit(RaycastHit hit) {
		PlayBulletHit(hit, rocketBodyHit != null ? rocketBodyHit : bodyshotblood);
	}

	public virtual void spikeShoeHit(RaycastHit hit) {
		PlayBulletHit(hit, spikeBootHit != null ? spikeBootHit : bodyshotblood);
	}
	
	/// <summary>
	/// Runs Start again. The ragdoll map is filled only when empty and EnemiesInLevel is a set, so
	/// those steps do not duplicate, but LevelGenManager.AddEnemyToArray is called again.
	/// </summary>
	public void ForceReset() {
		Start ();
	}

	/// <summary>
	/// Vector3.zero means the scale has not been captured yet. The first OnEnable stores the
	/// authored scale, so SmallEnemies always halves that value and never an already halved one.
	/// </summary>
	protected Vector3 initialScale = Vector3.zero;
	protected override void OnEnable() {
		if (initialScale == Vector3.zero)
			initialScale = transform.localScale;
		base.OnEnable();
		// SmallEnemies sets the shared enemy mixer's EnemyPitch to 2, and an enable under any
		// other mode sets it to 1, so the last enemy enabled decides the pitch for all.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.SmallEnemies) {
			StrafeMan_Controller.playerComponent.sounds.EnemiesMixer.audioMixer.SetFloat("EnemyPitch", 2);
			var MovecFallback = GetComponent<MoveWithFallback>();
			if(MovecFallback != null) {
				DestroyImmediate(MovecFallback);
			}
		}
		else
			StrafeMan_Controller.playerComponent.sounds.EnemiesMixer.audioMixer.SetFloat("EnemyPitch", 1);
		// Caps a scaled enemy's world height at 2.5. Example: scale y 2 with height 2 gives 4;
		// newRatio is 2.5 / 2 = 1.25 and the offset is 0.75, so the height drops to 1.25 (2.5 in
		// world units) and the center moves down 0.375, which keeps the feet where they were.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.ScrambledEnemies) {
			var charController = GetComponent<CharacterController>();
			var enemyHeight = transform.localScale.y * charController.height;
			if(enemyHeight > 2.5f) { //2.25 is a nice height but 2.5 should be more fair
				var desiredHeight = 2.5f;
				var newRatio = desiredHeight / transform.localScale.y;
				var offset = (charController.height - newRatio);
				charController.height -= offset;
				charController.center -= Vector3.up * (offset / 2);
				var MovecFallback = GetComponent<MoveWithFallback>();
				if(MovecFallback != null) {
					DestroyImmediate(MovecFallback);
				}
			}
			
		}
		// The Tougher flag makes health triple and scrap double only once per enemy, not on every
		// enable. Every HealthHandler under the enemy is scaled, body parts included.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.ToughAndRich && !Tougher) {
			Tougher = true;
			var healths = GetComponentsInChildren<HealthHandler>();
			for (int i = 0; i < healths.Length; i++)
			{
				healths[i].health *= 3;
			}
			scrapAmount *= 2;
		}
		// HardCore multiplies every HealthHandler under the enemy by 1.5, once.
		if(!setToHardCore && LevelGenManager.CurrentMod == LevelGenManager.RunMod.HardCore) {
			setToHardCore = true;
			var healths = GetComponentsInChildren<HealthHandler>();
			for (int i = 0; i < healths.Length; i++)
			{
				healths[i].health *= 1.5f;
			}
		}
		// InstaGib drops the main health to 1 and subscribes RandomGibOnDeath, which removes
		// itself on its first call.
		if(!setToInstaGib && LevelGenManager.CurrentMod == LevelGenManager.RunMod.InstaGib) {
			setToInstaGib = true;
			myHealth.health = 1;
			myHealth.DamageCallbacks += RandomGibOnDeath;
		}
		// ExtraGib keeps normal health but subscribes the same one-shot handler, which then gibs
		// up to 8 parts.
		if(!setToExtraGib && LevelGenManager.CurrentMod == LevelGenManager.RunMod.ExtraGib) {
			setToExtraGib = true;
			myHealth.DamageCallbacks += RandomGibOnDeath;
		}
		// The check stops a re-enable from adding a duplicate key, which would throw.
		if(!enemies.ContainsKey(gameObject))
			enemies.Add(gameObject, this);
		// These two subscriptions are the ones OnDisable removes, so each enable is matched by a
		// disable.
		if(myHealth != null) {
			myHealth.DamageCallbacks += DamageTaken;
			myHealth.HealCallbacks += HealthReceived;
		}
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.SmallEnemies) {
			transform.localScale = initialScale / 2;
		}
		// The foreach visits only direct children; the recursive helper covers the hierarchy below
		// each of them.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.EnemiesUpCloseOnly) {
			foreach(Transform child in transform) {
				if(child.gameObject.layer == LayerNumber.World) {
					child.gameObject.SetLayerRecursivelyIf(LayerNumber.EnemiesFlying, LayerNumber.World);
				}
				else
					child.gameObject.SetLayerRecursivelyIf(child.gameObject.layer, LayerNumber.World);
			}
		}
	}

	/// <summary>
	/// Runs on the first damage event after it is subscribed, whatever that damage is. It makes up
	/// to 4 picks, or 8 under ExtraGib, capped at the number of BodyPartHealth components. Each
	/// pick is random and can repeat, and parts already at zero health are skipped, so fewer parts
	/// than the count may be destroyed.
	/// </summary>
	protected void RandomGibOnDeath(ref HealthHandler.DamageInfo info) {
		myHealth.DamageCallbacks -= RandomGibOnDeath;
		var toDestroy = 4;
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.ExtraGib)
			toDestroy = 8;
		if(bph.Length < toDestroy) {
			toDestroy = bph.Length;
		}
		for (int i = 0; i < toDestroy; i++)
		{
			var rando = SeededRandom.GetSeededRandom(bph, UnityEngine.Random.value);
			// A living pick is sent float.MaxValue damage tagged InstaGib.
			if(rando.health > 0)
				rando.sendDamage(gameObject, rando, "InstaGib", float.MaxValue);
		}
	}

	/// <summary>
	/// Removes the damage and heal listeners added in OnEnable; the entry in the static enemies
	/// dictionary stays.
	/// </summary>
	protected override void OnDisable() {
		base.OnDisable();

		if (myHealth != null) {
			myHealth.DamageCallbacks -= DamageTaken;
			myHealth.HealCallbacks -= HealthReceived;
		}
	}


	protected override void Start() {
		// Pairs the editor lists by index. The Count check keeps a second Start from calling Add
		// with keys that already exist, which would throw.
		if (OriginalTransforms != null && OriginalToRagDollTransform.Count == 0) {
			for (int i = 0; i < OriginalTransforms.Count; i++)
			{
				OriginalToRagDollTransform.Add(OriginalTransforms[i], RagdollTransforms[i]);
			}
		}
		// Registration happens before base.Start runs.
		LevelGenManager.AddEnemyToArray (this);
		EnemiesInLevel.Add(this);
		base.Start ();
		
		try {
			// Replaying the current state from a random normalized time puts enemies that spawn
			// together out of step with each other.
			mechanim = this.GetComponentInChildren(typeof(Animator)) as Animator;
			if (mechanim != null) {
				int state = mechanim.GetCurrentAnimatorStateInfo(0).fullPathHash;
				mechanim.Play(state, 0, UnityEngine.Random.value);
				// Idle starters jump to the Idle state and lock their state, which keeps Wander
				// and Seek from starting later.
				if (this.startState == StartState.Idle) {
					try {
						mechanim.Play("Idle");
						lockState = true;
					}
					catch (UnityException e) {
						Debug.LogError(e);
					}
				}
			}
		}
		catch (UnityException e) {
			Debug.LogError(e);
		}
		
		// The shared player reference falls back to LuftMan.TheLuftMan when the main player object
		// is missing. It is static, so the first enemy to start sets it for all.
		if (StrafePlayer == null) {
			StrafePlayer = StrafeMan_Controller.playerGameObject;
			if (StrafePlayer == null) {
				StrafePlayer = LuftMan.TheLuftMan;
			}
		}
		
		SetPosition (Transform.position);

		m_EnemyPath = gameObject.GetComponent (typeof(Enemy_Path)) as Enemy_Path;

		// The trigger child moves to layer 24 and gets a kinematic Rigidbody without gravity, so
		// it can report trigger contacts without being pushed by physics.
		if (PhysicsHasCollisionTrigger && m_Trigger != null) {
			m_Trigger.layer = 24;
			m_Trigger.AddComponent<Rigidbody>();
			m_Trigger.GetComponent<Rigidbody>().isKinematic = true;
			m_Trigger.GetComponent<Rigidbody>().useGravity = false;
		}

		myBehaviorTree = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();

		//for health delta
		lastHealth = myHealth.health;
		
		// The capsule ends are offset along y only, for the overlap check in FixedMove.
		adjustedTop = m_CharacterController.center + ((m_CharacterController.height / 2f) * (Vector3.up * 1.35f));
		adjustedBottom = m_CharacterController.center - ((m_CharacterController.height / 2f) * (Vector3.up * 0.50f));
	}

	/// <summary>
	/// Returns false only when the state is locked to something other than Wandering, so an
	/// unlocked enemy can always wander.
	/// </summary>
	protected virtual bool CanStart_Wander() {
		if (startState != StartState.Wandering && lockState) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Stops any seek, turns off path searching and requests a new random path.
	/// </summary>
	protected virtual void OnStart_Wander() {
		Mob.Seek.Stop();

		m_EnemyPath.canSearch = false;

		NewWander ();
	}
	
	protected virtual bool CanStart_Seek() {
		if (startState != StartState.Seeking && lockState) {
		   return false; 
		}
		
		return true;
	}
	
	/// <summary>
	/// Stops wandering if it is active and turns path searching back on, the reverse of
	/// OnStart_Wander.
	/// </summary>
	protected virtual void OnStart_Seek() {
		if(Mob.Wander.Active) {
			Mob.Wander.Stop();
		}

		m_EnemyPath.canSearch = true;
	}

	/// <summary>
	/// The seed is drawn from 0 to 49999, and the path component's own OnCompletedPath handles the
	/// result.
	/// </summary>
	public virtual void NewWander(){
		int seed = (int)(UnityEngine.Random.value * 50000);
		m_EnemyPath.newRandomPath (seed, new OnPathDelegate(m_EnemyPath.OnCompletedPath));
	}


	protected override void DeflectUpForce() {
		// Runs only while the head touches a ceiling.
		if (!m_HeadContact) {
			return;
		}
		// The double cross product gives a direction along the ceiling plane. The upward throttle
		// and external force are turned into a push along the ceiling, scaled by 1 -
		// PhysicsWallFriction.
		m_NewDir = Vector3.Cross(Vector3.Cross(m_CeilingHit.normal, Vector3.up), m_CeilingHit.normal);

		m_ForceImpact = m_MotorThrottle.y + m_ExternalForce.y;
		
		Vector3 Deflect = m_NewDir * (m_MotorThrottle.y + m_ExternalForce.y) * (1f - PhysicsWallFriction);
		// Impact is the part of the vertical force that was not redirected.
		m_ForceImpact -= Deflect.magnitude;

		AddForce(Deflect * Time.timeScale);
		
		// All upward motion is then cancelled, so the body stops rising into the ceiling.
		m_MotorThrottle.y = 0.0f;
		m_ExternalForce.y = 0.0f;
		m_FallSpeed = 0.0f;
		m_NewDir.x = Transform.InverseTransformDirection(m_NewDir).x;
	}

	protected override void DeflectHorizontalForce() {
		// if forces push us along x and/or z, we create a ray along the move direction
		m_PredictedPos.y = Transform.position.y;
		// Both positions take the current height, so the cast tests horizontal travel only.
		m_PrevPos.y = Transform.position.y;
		m_PrevDir = (m_PredictedPos - m_PrevPos).normalized;
		CapsuleBottom = m_PrevPos + Vector3.up * m_CharacterController.radius;
        CapsuleTop = CapsuleBottom + Vector3.up * (m_CharacterController.height - m_CharacterController.radius*2);

		// A capsule the size of the controller is swept from the previous position toward the
		// predicted one on externalBlockersStrafe layers; with no hit there is nothing to deflect.
		if (!Physics.CapsuleCast(CapsuleBottom, CapsuleTop,m_CharacterController.radius, m_PrevDir, out m_WallHit, Vector3.Distance(m_PrevPos, m_PredictedPos), externalBlockersStrafe)) {
		    return;
		}
	
		m_NewDir = Vector3.Cross(m_WallHit.normal, Vector3.up).normalized;
		// Flips the wall tangent depending on where the hit point lies relative to the previous
		// position, which picks one of the two directions along the wall.
		if (Vector3.Dot(Vector3.Cross(m_WallHit.point - Transform.position, m_PrevPos - Transform.position), Vector3.up) > 0.0f) {
			m_NewDir = -m_NewDir;
		}

		// The force kept along the wall scales with how parallel the motion was to it. Example: a
		// head-on hit gives a dot of 0 and stops the force, while a dot of 0.5 with friction 0.2
		// keeps 0.4 of it.
		m_ForceMultiplier = Mathf.Abs(Vector3.Dot(m_PrevDir, m_NewDir)) * (1f - PhysicsWallFriction);

		// Bounce turns the direction toward the reflection off the wall and raises the multiplier
		// toward 1 by bounce times (1 - friction).
		if (PhysicsWallBounce > 0f) {
		m_NewDir = Vector3.Lerp(m_NewDir, Vector3.Reflect(m_PrevDir, m_WallHit.normal), PhysicsWallBounce);
		m_ForceMultiplier = Mathf.Lerp(m_ForceMultiplier,1,PhysicsWallBounce * (1f - PhysicsWallFriction));
		}		

		m_ForceImpact = 0.0f;

		// The vertical external force is set aside so only the horizontal part is redirected, then
		// restored at the end.
		float tmp = m_ExternalForce.y;
		m_ExternalForce.y = 0.0f;

        m_ForceImpact = m_ExternalForce.magnitude;
		
		m_ExternalForce = m_NewDir * m_ExternalForce.magnitude * m_ForceMultiplier;

	    m_ForceImpact -= m_ExternalForce.magnitude;
		
		//also dampen + redirect any offset forces in m_SmoothForceFrame[], because otherwise they'll
		//slowly push back the character against the wall during the smoothing frames
		for (int i = 0; i < 120; ++i) {
			// The queue is packed from index 0, so the first empty slot ends the loop.
			if (m_SmoothForceFrame[i] == Vector3.zero)
				break;
			m_SmoothForceFrame[i] = m_SmoothForceFrame[i].magnitude * m_NewDir * m_ForceMultiplier;
		}

		m_ExternalForce.y = tmp;
	}

	protected override bool CanStart_Jump() {
		Debug.Log("Attempting");
		return base.CanStart_Jump();
	}

	protected override void OnStart_Jump() {
		Debug.Log ("jumpStart");
		base.OnStart_Jump();
	}

	#region Update (Exclude EnemyMovement())
	
	protected override void Update() {
		// && binds tighter than ||, so the enemy halts when the global freeze applies to it or
		// when CheckTurn says it is not its turn. Only enemies with a behavior tree get the tree
		// paused and the animator held at speed 0.
		if (_Frozen && !IgnoreFreeze || !CheckTurn()) {
			if (myBehaviorTree != null) {
				myBehaviorTree.PauseWhenDisabled = true;
				myBehaviorTree.enabled = false;
				if(m_animator != null)
					m_animator.speed = 0;
			}
			return;
		}
		else if(myBehaviorTree != null && !myBehaviorTree.enabled && followFreezeRulesForBTree){
			myBehaviorTree.enabled = true;
			if(m_animator != null)
					m_animator.speed = 1;
		}
		if (dead) {
			return;
		}
		// In low-performance mode, enemies more than 60 units from the player skip the rest of
		// Update unless frozen or while ThePizzaMan exists.
		if(LevelGenManager.lowPerf && !_Frozen && PizzaManController.ThePizzaMan == null && (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.transform.position) > 60)) {
			return;
		}

		// if we have async seek update functionality, poll it
		if (OnAsyncSeekUpdate != null)
			OnAsyncSeekUpdate();

		// Health is checked every frame rather than on damage, so loot and death come on the first
		// Update after health reaches zero.
		if (myHealth.health <= 0) {
			SpawnScrap ();
			SpawnCredits ();
			die();
		}
		else {
			//if the health delta is large enough, play hurt small sound
			if(HealthDeltaForHurtSmallSounds != -1) {
				if (lastHealth - myHealth.health >= HealthDeltaForHurtSmallSounds) {
					AudioSource aSource = OneShotSoundsSource == null ?    
						GetComponent<AudioSource>() : OneShotSoundsSource;
					if (aSource != null) {
						aSource.clip = Hurt_Small.RandomObject();
						aSource.volume = ForcedVolume;
						aSource.spatialBlend = ForcedBlend;
						aSource.Play();
					}
				}
			}
		}
		this.Pathing.pointTowardsNextPointOnPath();
		lastHealth = myHealth.health;
		
		EnemyMovement ();
		
	}

	/// <summary>
	/// Stops both path searching and path following.
	/// </summary>
	protected virtual void OnStop_Seek() {
		Pathing.canSearch = false;
		Pathing.canMove = false;
	}

	/// <summary>
	/// Spawns scrapAmount pieces one unit above the pivot, each thrown in a random direction plus
	/// one unit up; zero or negative amounts spawn nothing.
	/// </summary>
	public void SpawnScrap() {
		for (int i = 0; i < scrapAmount; i++)
		{
			GameObject scrap = vp_Utility.Instantiate(ScrapPrefab, this.transform.position + new Vector3(0,1,0), Quaternion.identity) as GameObject;
			scrap.GetComponent<Rigidbody>().velocity = UnityEngine.Random.onUnitSphere + Vector3.up;
		}
	}

	/// <summary>
	/// Drops at most one credit object whatever the amount; its value is creditsAmount - 1, so an
	/// amount of 3 sets 2.
	/// </summary>
	public void SpawnCredits() {
		if(creditsAmount > 0) {
			GameObject scrap = vp_Utility.Instantiate(CreditsPrefab, this.transform.position + new Vector3(0,1,0), Quaternion.identity) as GameObject;
			scrap.GetComponent<Rigidbody>().velocity = UnityEngine.Random.onUnitSphere + Vector3.up;
			Credits c = scrap.GetComponent<Credits>();
			c.SetValue(creditsAmount - 1);
		}
	}

	/// <summary>
	/// Same lazy static loading as GallonsGO, also used for the enemy rocket and the credits
	/// prefab.
	/// </summary>
	protected static GameObject _ScrapPrefab;
	public static GameObject ScrapPrefab {
		get {
			if (_ScrapPrefab == null) {
				_ScrapPrefab = Resources.Load("Economy/scrapfab") as GameObject;
			}
			return _ScrapPrefab;
		}
	}

	protected static GameObject _EnemyRocket;
	public static GameObject EnemyRocket {
		get {
			if (_EnemyRocket == null) {
				_EnemyRocket = Resources.Load("EnemyRocket") as GameObject;
			}
			return _EnemyRocket;
		}
	}
	protected static GameObject _CreditsPrefab;
	public static GameObject CreditsPrefab {
		get {
			if (_CreditsPrefab == null) {
				_CreditsPrefab = Resources.Load("Economy/credit_card") as GameObject;
			}
			return _CreditsPrefab;
		}
	}
	protected virtual void die () {
		// In low-performance mode the ragdoll copy is scheduled for destruction after 10 to 24
		// whole seconds, because the integer overload of Random.Range leaves out its maximum.
		if(LevelGenManager.lowPerf && OriginalToRagDollTransform != null && OriginalToRagDollTransform.ContainsKey(this.transform)) {
			vp_Utility.Destroy(OriginalToRagDollTransform[this.transform].gameObject, UnityEngine.Random.Range(10,25));
		}
		if (EnemiesInLevel.Contains(this))
		EnemiesInLevel.Remove(this);
		// Each body part gets its own chance to gib as the enemy dies.
		for (int i = 0; i < bph.Length; i++)
		{
			bph[i].CheckForGibOnDeath();
		}
		if(StrafeMan_Controller.playerComponent.isSurfing) {
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.COWABUNGA);
		}
		StrafeMan_Controller.playerComponent.RegenHealth();
		var isRpg = LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG;
		// The kill popup appears only in a murderzone room or in RPG mode. It is turned to the
		// camera's yaw and placed at the last hit point, or at the body center when no hit was
		// recorded.
		if (StrafeMan_Controller.MurderzoneRoom != null || isRpg) {
			if(GallonsTextPosition == Vector3.one * -1000f)
				GallonsTextPosition = this.transform.position + CharacterController.center;
			GameObject Popup = vp_Utility.Instantiate (GallonsGO, GallonsTextPosition, Quaternion.Euler (0, Camera.main.transform.rotation.eulerAngles.y, 0)) as GameObject;
			MurderzoneKillNumbers makn = Popup.GetComponent<MurderzoneKillNumbers> ();
			// In RPG mode an unset value becomes 3 and is shown with an XP suffix; the same value
			// is added to the player's blood counter.
			if (isRpg && MurderzoneValue == 0) {
				MurderzoneValue = 3;
			} 
			makn.text [0].text = MurderzoneValue.ToString ();
			if (isRpg)
				makn.text [1].text = " XP";
			var audioSource = Strafe_Utils.PlayAudioAt("MurderZone_GallonPopup", Popup.transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
			audioSource.spatialBlend = 0.5f;
			StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood += (int)MurderzoneValue;
		}
		// The ragdoll handoff needs more than one ragdoll transform.
		if (RagdollTransforms != null && RagdollTransforms.Count > 1) {
			// Queued hits are replayed one fixed update later. Forces older than 0.2 seconds are
			// dropped. Each remaining force is applied at half strength to the matching ragdoll
			// bone and then to each parent up to the root, shrinking by 0.9 per level: a force of
			// 10 gives 5, 4.5, 4.05 and so on. Every application uses the hit point on the struck
			// bone.
			vp_Timer.Instance.StartCoroutine(vp_Timer.FixedUpdateDelayedAction(() =>
			                                                                   {
				while (ActiveForces.Count > 0) {
					var f = ActiveForces.Dequeue();
					if (Time.time - f.time < 0.2f) {
						var index = OriginalTransforms.IndexOf(f.transform);
						// Hits on transforms that are not in OriginalTransforms are skipped.
						if (index == -1)
							continue;
						var t = RagdollTransforms[index];
						do {
							var r = t.gameObject.GetComponent<Rigidbody>();
							if (r != null) {
								r.AddForceAtPosition(f.forceDir * 0.5f, RagdollTransforms[index].TransformPoint(f.localPos), f.ForceMode);
							}
							if ((t = t.parent) == null)
								break;
							f.forceDir *= 0.9f;
						}
						while (f.forceDir.sqrMagnitude > 0);
					}
				}
			}));
			
			// The ragdoll root is detached first, so it is top-level before the pose is copied
			// onto it.
			RagdollTransforms[0].transform.parent = null;
			List<Transform> newBits = null;
			
			for (int i = 0; i < RagdollTransforms.Count; i++) {
				// A missing original hides its ragdoll counterpart instead of syncing it.
				if (OriginalTransforms[i] == null) {
					if (RagdollTransforms[i] != null)
						RagdollTransforms[i].gameObject.SetActive(false);
					continue;
				}
				
				//copy all new transforms from the original model
				//some items (equipRangedMeleePart, equipRangedMeleeParts, espXXX, etc) are
				//dynamically added, so we need to check if there's new transforms, and add
				//them to the ragdolled model
				if (OriginalTransforms[i].childCount != RagdollTransforms[i].childCount) {
					if (newBits == null)
						newBits = new List<Transform>();
					for (int j = 0; j < OriginalTransforms[i].childCount; j++) {
						var c = OriginalTransforms[i].GetChild(j);
						if (!OriginalToRagDollTransform.ContainsKey(c)) {
							newBits.Add(c);
						}
					}
				}
				
				//sync active state
				RagdollTransforms[i].gameObject.SetActive(OriginalTransforms[i].gameObject.activeSelf);

				//copy some vars from gib spawner components, because external things touch those,
				//and, err, otherwise gibs will slowly desync from the models
				var rGibSpawner = RagdollTransforms[i].GetComponent<GibSpawner>();
				if (rGibSpawner != null) {
					var gibSpawner = OriginalTransforms[i].GetComponent<GibSpawner>();
					if (gibSpawner != null) {
						// Gib state is mirrored. A gibbed part is gibbed again silently on the
						// ragdoll, and a part at zero health that has not gibbed yet gibs on the
						// ragdoll side instead. Every original with a GibSpawner needs a
						// HealthHandler here.
						var healthHandler = HealthHandler.getHandler(OriginalTransforms[i].gameObject);
						rGibSpawner.Gibed = gibSpawner.Gibed;
						rGibSpawner.GibChildren = gibSpawner.GibChildren;
						if (gibSpawner.Gibed)
							rGibSpawner.SpawnSilent();

						if(!gibSpawner.Gibed && healthHandler.health <= 0) {
							rGibSpawner.Spawn();
						}
					}
				}
				
				//sync position/rotation/scale
				RagdollTransforms[i].position = OriginalTransforms[i].position;
				RagdollTransforms[i].rotation = OriginalTransforms[i].rotation;
				RagdollTransforms[i].localScale = OriginalTransforms[i].localScale;
			}
			
			//replace ragdoll parents as necessary
			if (newBits != null) {
				// Children added at runtime are moved under their parent's ragdoll counterpart, so
				// attached items fall with the ragdoll; a child whose parent has no counterpart
				// stays where it is.
				for (int i = 0; i < newBits.Count; i++) {
					if (OriginalToRagDollTransform.ContainsKey(newBits[i].parent))
						newBits[i].parent = OriginalToRagDollTransform[newBits[i].parent];
				}
			}
			
			//copy shared materials
			SkinnedMeshRenderer[] newSmr = RagdollTransforms[0].GetComponentsInChildren<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] oldSmr = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			for (int i = 0; i < oldSmr.Length; i++) {
				newSmr[i].sharedMaterials = oldSmr[i].sharedMaterials;
			}
			
			//disable frankenstein model, parent it to rd
			//this enemy will still be alive in some cases with a spawned bit disabled. For now we just hide the game object
			EventHandler = null; //force ragdoll to not get frozen
			// The living model is hidden and carried under the ragdoll root instead of being
			// destroyed.
			this.gameObject.SetActive(false);
			gameObject.transform.parent = RagdollTransforms[0].transform;

			// About one death in ten spawns flies that follow the ragdoll's first BoxCollider,
			// except when a murderzone controller exists.
			if (UnityEngine.Random.value < 0.1f && MurderzoneController.TheMurderZoneController == null) {
				GameObject fly = vp_Utility.Instantiate(FliesResource) as GameObject;
				if(RagdollTransforms != null && RagdollTransforms.Count > 0 && RagdollTransforms[0] != null)
					fly.GetComponent<SpawnFlies>().Follow = RagdollTransforms[0].transform.GetComponentInChildren<BoxCollider>().transform;
			}
		}

		// Death sounds play only on the first die call. With a ragdoll, the sound comes from the
		// ragdoll copy of this root, which gets an AudioSource with the original's volume and
		// mixer group if it has none.
		if(HandleDeathSounds && !dead) {
			AudioSource aSource = null;
			if (RagdollTransforms == null || RagdollTransforms.Count == 0)  {
				aSource = OneShotSoundsSource == null ? GetComponent<AudioSource>() : OneShotSoundsSource;
			}
			else {

				aSource = OneShotSoundsSource == null ? OriginalToRagDollTransform[this.transform].GetComponent<AudioSource>() : OneShotSoundsSource;

				if(aSource == null) {
					aSource = OriginalToRagDollTransform[this.transform].gameObject.AddComponent<AudioSource>();
					AudioSource origSource = GetComponent<AudioSource>();
					if(origSource != null) {
						aSource.volume = origSource.volume;
						aSource.outputAudioMixerGroup = origSource.outputAudioMixerGroup;
					}
				}
				
			}
			
			if (aSource != null) {
				aSource.clip = Hurt_Large.RandomObject();
				aSource.volume = ForcedVolume;
				aSource.spatialBlend = ForcedBlend;
				aSource.Play();
			}
		}
		
		// DeathCallback also fires only once, just before dead is set.
		if (!dead && DeathCallback != null)
			DeathCallback(this);
		
		dead = true;
		
		// Adds one to the level kill counter on every die call.
		StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Get() + 1);
		
		Strafe_Utils.RecursiveSetLayer(gameObject, LayerNumber.Static);
		
		// Once this component is disabled, Update and EnemyMovement stop running for this enemy.
		enabled = false;
		m_CharacterController.enabled = false;
		Destroy(gameObject.GetComponent<Enemy_Path>());
		Destroy(gameObject.GetComponent<Seeker>());
		
		// Null entries are skipped, and child bodies become dynamic with gravity.
		foreach (Rigidbody RB in myRBs) {
			if (RB == null) {
				continue;
			} else if (RB.transform.parent == null) {
				//at least remove the top level rb to remove this model from the navmesh/free it from
				//player's bullets
				Destroy(RB);
			} else {
				RB.isKinematic = false;
				RB.useGravity = true;
			}
		}
		
		Destroy(gameObject.GetComponent<Animator>());

		BehaviorDesigner.Runtime.BehaviorTree behavior = gameObject.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		if (behavior != null)
			Destroy(behavior);
	}

	/// <summary>
	/// Does not call the base FixedUpdate, because movement runs from Update through EnemyMovement.
	/// Under Copter, an enemy turned upside down is set upright again and keeps its yaw.
	/// </summary>
	protected override void FixedUpdate () {
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter) {
			if(transform.up.y < 0) {
				transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
			}
		}
	}
	
	#endregion
	
	#region EnemyMovement

	protected virtual void EnemyMovement() {
		if (_Frozen && !IgnoreFreeze) {
			return;
		}
		if (dead) {
			return;
		}
		// Nothing moves while time is stopped.
		if (Time.timeScale == 0.0f) {
			return;
		}
		
		if (ControlVectorAlwaysForwards) {
			m_MoveVector = new Vector2(0, 1);
		}

		if (OnAsyncSeekFixedUpdate != null)
			OnAsyncSeekFixedUpdate();

		// After the base UpdateMotor step, a grounded enemy with no throttle and no external force
		// only re-probes the ground on its timer and skips the rest, which leaves lastDelta
		// unchanged.
		UpdateMotor();
		if (m_MotorThrottle == Vector3.zero && m_Grounded && m_ExternalForce == Vector3.zero) {
			PeriodicallyCheckGround();
			return;
		}

		// Beyond 15 units, movement may skip frames while the summed delta stays below maxDelta
		// (1/45 s). At 60 fps the first frame is skipped and the next runs with about 0.033 s. At
		// 200 fps, frames of 0.005 s are skipped three times (lastDelta 0.005, 0.01, 0.015), and
		// the fourth runs with 0.02.
		if (StrafeMan_Controller.playerComponent != null && allowSkippedUpdate) {
			if ((transform.position - StrafeMan_Controller.playerComponent.transform.position).sqrMagnitude > optimizationDistanceSquared) {
				if (!skippedFrame || (skippedFrame &&  lastDelta + Time.deltaTime + Time.deltaTime < maxDelta)) {
					if (!skippedFrame)
						lastDelta = Time.deltaTime;
					else
						lastDelta += Time.deltaTime;
					skippedFrame = true;
					return;
				}
			}
		} else {
			// With no player, or with skipping turned off, the flag is cleared; within 15 units it
			// is left as it is and used up just below.
			skippedFrame = false;
		}

		if (skippedFrame) {
			lastDelta = Time.deltaTime + lastDelta; //2x delta
			skippedFrame = false;
		}
		else {
			lastDelta = Time.deltaTime;
		}

		
		
		// Runs forces, the move, collision bookkeeping and platform tracking in that order, then
		// saves m_PrevPos for the next frame's deflection cast.
		UpdateForces();
		FixedMove();
		UpdateCollisions();
		UpdatePlatformMove();
		
		m_PrevPos = Transform.position;

		// toxic blood on the ground hurts the legs
		if (Grounded && UnityEngine.Random.value > 0.7f) {
			// On about 30 percent of grounded moves, toxic ground under the enemy deals 0.3 damage
			// to each leg; enemies missing LegL or LegR take none.
			BloodMapPixel tempBloodMapPixel = BloodMapUtil.GetBloodMapPixel(this.transform, 0.25f);
			if (tempBloodMapPixel == BloodMapPixel.Toxic) {
				if (!bodyPartsInverse.ContainsKey("LegL") || !bodyPartsInverse.ContainsKey("LegR")) {
					return;
				}
				HealthHandler.getHandler(bodyPartsInverse["LegL"]).sendDamage(gameObject, HealthHandler.getHandler(bodyPartsInverse["LegL"]), "Toxic", 0.3f);
				HealthHandler.getHandler(bodyPartsInverse["LegR"]).sendDamage(gameObject, HealthHandler.getHandler(bodyPartsInverse["LegR"]), "Toxic", 0.3f);
			}
		}
	}
	#endregion

	#region Motor Update

	protected override void UpdateForces() {
		// A grounded enemy's fall speed is reset to one step of gravity each frame instead of
		// building up, while an airborne one keeps adding. Both are scaled from lastDelta, so a
		// frame after skips gets a larger step.
		if (m_Grounded && m_FallSpeed <= 0.0f) {
			// keep grounded
			m_FallSpeed = Physics.gravity.y * (PhysicsGravityModifier * 0.002f) * vp_TimeUtility.AdjustedTimeScale * Strafe_Utils.DeltaToFixedMultiplier(lastDelta);
		} else {
			m_FallSpeed += Physics.gravity.y * (PhysicsGravityModifier * 0.002f) * vp_TimeUtility.AdjustedTimeScale * Strafe_Utils.DeltaToFixedMultiplier(lastDelta);
		}
		// Fall speed is negative while falling, so this keeps the fastest descent for the landing
		// impact.
		if (m_FallSpeed < m_LastFallSpeed) {
			m_HighestFallSpeed = m_FallSpeed;
		}
		m_LastFallSpeed = m_FallSpeed;
		// The smoothed-force queue releases one frame's force per update and shifts the rest down
		// by one.
		if (m_SmoothForceFrame[0] != Vector3.zero) {
			AddForceInternal(m_SmoothForceFrame[0]);
			for (int i = 0; i < 120; ++i) {
				m_SmoothForceFrame[i] = ((i < 119) ? m_SmoothForceFrame[i + 1] : Vector3.zero);
				if (m_SmoothForceFrame[i] == Vector3.zero)
					break;
			}
		}
		// External force decays by division: damping 0.1 at normal time scale with a multiplier of
		// 1 leaves 1/1.1 of it each update.
		m_ExternalForce /= 1 + PhysicsForceDamping * vp_TimeUtility.AdjustedTimeScale * Strafe_Utils.DeltaToFixedMultiplier(lastDelta);
	}

	protected virtual void removeRBForces() {
		if (dead) {
			return;
		}
	}

	/// <summary>
	/// A sphere of the controller's radius is cast down from one radius above the feet, only skin
	/// width plus 0.001 far, so grounded means ground within that gap on externalBlockersStrafe
	/// layers.
	/// </summary>
	protected virtual void PeriodicallyCheckGround() {
		_GroundCheckTime += Time.deltaTime;
		
		if (_GroundCheckTime > GroundCheckTimer) {
			_GroundCheckTime = 0.0f;
			
			m_GroundHitRay.origin = Transform.position + Vector3.up * m_CharacterController.radius;
			m_GroundHitRay.direction = Vector3.down;
			Physics.SphereCast(m_GroundHitRay, m_CharacterController.radius, out m_GroundHit, m_SkinWidth + 0.001f, externalBlockersStrafe);
			m_Grounded = m_GroundHit.collider != null;
		}
	}

	protected override void UpdateThrottleWalk() {
		// While the level generator is running, the throttle stays zero.
		if(LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating) {
			m_MotorThrottle = Vector3.zero;
			return;
		}
		m_MotorAirSpeedModifier = m_Grounded ? 1.0f : MotorAirSpeed;
		// Example: acceleration 1, damping 0.1, grounded on flat ground, moving forward. Each step
		// adds 0.1 and then divides the horizontal part by 1.1, which settles where s = (s + 0.1)
		// / 1.1, at 1.0. In the air, MotorAirSpeed scales both the gain and the damping term.
		m_MotorThrottle += m_MoveVector.y
		        * Transform.TransformDirection(Vector3.forward
		                * (MotorAcceleration * 0.1f) * m_MotorAirSpeedModifier)
		        	* m_SlopeFactor;
		m_MotorThrottle.x /= 1.0f + MotorDamping * m_MotorAirSpeedModifier;
		m_MotorThrottle.z /= 1.0f + MotorDamping * m_MotorAirSpeedModifier;
	}

	/// <summary>
	/// Free movement follows Mob.Forward instead of the body's facing and adds sideways input;
	/// damping here scales with Time.timeScale.
	/// </summary>
	protected override void UpdateThrottleFree() {
		m_MotorThrottle += m_MoveVector.y
		        * Transform.TransformDirection(Transform.InverseTransformDirection(Mob.Forward.Get()) * (MotorAcceleration * 0.1f))
				+ m_MoveVector.x
				* Transform.TransformDirection(Vector3.right * (MotorAcceleration * 0.1f));
		
		m_MotorThrottle.x /= 1.0f + MotorDamping * Time.timeScale;
		m_MotorThrottle.z /= 1.0f + MotorDamping * Time.timeScale;
	}

	/// <summary>
	/// While jumping and airborne, the first three frames only count up; after that, hold force
	/// builds each frame the body is still rising. UpdateCollisions clears the counter and the
	/// force on landing.
	/// </summary>
	protected override void UpdateJumpForceWalk() {
		if (Mob.Jump.Active && !m_Grounded) {
			if (m_MotorJumpForceHoldSkipFrames > 2) {
				//if we're still on the way up and key's still held, deplete force
				if (m_CharacterController.velocity.y >= 0.0f) {
					m_MotorJumpForceAcc += MotorJumpForceHold;
				}
			}
			else {
				++m_MotorJumpForceHoldSkipFrames;
			}
		}
	}

	protected override void UpdateJumpForceFree() {
		if (Mob.Jump.Active) {
			m_MotorJumpForceAcc += MotorJumpForceHold;
		}
	}

	protected override void UpdateSliding() {
		bool wasSlideFast = m_SlideFast;
		bool wasSlide = m_Slide;
		m_Slide = false;

		if (!m_Grounded) {
			m_OnSteepGroundSince = 0.0f;
			m_SlideFast = false;
		}
		else {
			// Ground steeper than PhysicsSlopeSlideLimit slides. Up to the controller's
			// slopeLimit, the slide speed gets a floor of slidiness times 0.01 and is then divided
			// by 1.05 per update at normal time scale. Beyond slopeLimit the slide is fast, and
			// its speed grows with the time spent on steep ground.
			if (GroundAngle > PhysicsSlopeSlideLimit) {
				m_Slide = true;
				if (GroundAngle <= m_CharacterController.slopeLimit) {
					m_SlopeSlideSpeed = Mathf.Max(m_SlopeSlideSpeed, PhysicsSlopeSlidiness * 0.01f);
					m_OnSteepGroundSince = 0.0f;
					m_SlideFast = false;
					m_SlopeSlideSpeed = ((Mathf.Abs(m_SlopeSlideSpeed) < 0.0001f) ? 0.0f : (m_SlopeSlideSpeed / (1 + 0.05f * vp_TimeUtility.AdjustedTimeScale)));
				}
				else {
					if (m_SlopeSlideSpeed > 0.01f) {
						m_SlideFast = true;
					}
					if (m_OnSteepGroundSince == 0.0f) {
						m_OnSteepGroundSince = Time.time;
					}
					// Example: slidiness 10 after 2 seconds on steep ground adds 0.1 * 0.25 =
					// 0.025 per update at time scale 1, never dropping below 0.1.
					m_SlopeSlideSpeed += PhysicsSlopeSlidiness * 0.01f * ((Time.time - m_OnSteepGroundSince) * 0.125f) * vp_TimeUtility.AdjustedTimeScale;
					m_SlopeSlideSpeed = Mathf.Max(PhysicsSlopeSlidiness * 0.01f, m_SlopeSlideSpeed);
				}
				// The double cross product with the ground normal gives the downhill direction
				// along the surface.
				AddForce(Vector3.Cross(Vector3.Cross(GroundNormal, Vector3.down), GroundNormal) 
				         * m_SlopeSlideSpeed * vp_TimeUtility.AdjustedTimeScale);
			}
			else {
				m_OnSteepGroundSince = 0.0f;
				m_SlideFast = false;
				m_SlopeSlideSpeed = 0.0f;
			}
		}

		// Any throttle clears the Slide state flag, though the slope force above has already been
		// added.
		if (m_MotorThrottle != Vector3.zero) {
			m_Slide = false;
		}

		// During a fast slide the height is recorded; leaving it while airborne sets fall speed
		// from the height change since that recording.
		if (m_SlideFast) {
			m_SlideFallSpeed = Transform.position.y;
		}
		else if (wasSlideFast && !Grounded) {
			m_FallSpeed = Transform.position.y - m_SlideFallSpeed;
		}

		// States are sent to the event handler only when they change.
		if (wasSlide != m_Slide) {
			Mob.SetState("Slide", m_Slide);
		}
		if (wasSlideFast != m_SlideFast) {
			Mob.SetState("SlideFast", m_SlideFast);
		}
	}

	protected override void FixedMove() {
		m_MoveDirection = Vector3.zero;
		m_MoveDirection += m_ExternalForce;
		m_MoveDirection += m_MotorThrottle;
		// Gravity is added only while airborne; grounded enemies rely on the downward anti-bump
		// push below.
		if (!m_Grounded) {
			m_MoveDirection.y += m_FallSpeed;
		}
		m_CurrentAntiBumpOffset = 0.0f;
		// When grounded and not moving up, the move is pushed down by stepOffset or by the
		// horizontal speed, whichever is larger, so the controller stays on slopes and steps.
		if (m_Grounded && m_MotorThrottle.y <= 0.001f) {
			m_CurrentAntiBumpOffset = Mathf.Max(m_CharacterController.stepOffset, 
			                                    Vector3.Scale(m_MoveDirection, Vector3.one - Vector3.up).magnitude);
			m_MoveDirection += m_CurrentAntiBumpOffset * Vector3.down;
		}

		// Moves are scaled by lastDelta * 60, so at 60 fps one update moves by the direction once,
		// and a frame with doubled delta after a skip moves twice as far.
		m_PredictedPos = Transform.position + vp_Utility.NaNSafeVector3(m_MoveDirection * lastDelta * 60 * Time.timeScale);

		Vector3 playerPos = Vector3.zero;
		// Adds how far the platform carried the stored local position since the last update.
		if (m_Platform != null && m_PositionOnPlatform != Vector3.zero) {
			playerPos += vp_Utility.NaNSafeVector3(m_Platform.TransformPoint(m_PositionOnPlatform) - m_Transform.position);
		}
		if (m_MoveDirection != Vector3.zero) {
			playerPos += vp_Utility.NaNSafeVector3(m_MoveDirection * lastDelta * 60 * Time.timeScale);
		}

		// The probe starts one unit above where the enemy will be and reaches 2 units down,
		// skipping layers 14, 15 and 29.
		movementRay.origin = Transform.position + playerPos + Vector3.up;
		RaycastHit hit;

		if (fallback == null && Grounded && Physics.Raycast (movementRay, out hit, 2.0f, movementRayLayerMask)) {
			//pb_Objects are non-convex and cause the CharController to not know how to move
			//things. For this, well, we'll just move the CC using our own logic unless this enemy is over one of said objects
			if (hit.transform.GetComponent<pb_Object>() != null) {
					// Over such ground the enemy is placed straight on the hit point plus skin
					// width, but only when a capsule there touches nothing outside its own
					// hierarchy; any other collider sends the move through the
					// CharacterController.
					int hits = Physics.OverlapCapsuleNonAlloc(hit.point + adjustedTop, hit.point + adjustedBottom, m_CharacterController.radius, Strafe_Utils._EnemyBuffer, movementOverlapLayerMask);
					bool stupidLayer = false;
					for (int i = 0; i < hits; i++)
					{
						if(Strafe_Utils._EnemyBuffer[i].transform.root == Transform)
							continue;
						else {
							stupidLayer = true;
							break;
						}
					}
				if (!stupidLayer) {
					Transform.position = hit.point + Vector3.up * m_SkinWidth;
				} else {
					m_CharacterController.Move(playerPos);
				}
			} else {
				m_CharacterController.Move(playerPos);
			}
		} else if (fallback != null) {
			fallback.Move(playerPos);
		} else {
			m_CharacterController.Move (playerPos);
		}
		Debug.DrawRay(Transform.position + Vector3.up * m_CharacterController.radius, Vector3.down, Color.blue);
		m_GroundHitRay.origin = Transform.position + Vector3.up * m_CharacterController.radius;
		m_GroundHitRay.direction = Vector3.down;
		// Grounding is probed again after every move, with the same cast as
		// PeriodicallyCheckGround.
		Physics.SphereCast(m_GroundHitRay, m_CharacterController.radius, out m_GroundHit, m_SkinWidth + 0.001f, externalBlockersStrafe);
		m_Grounded = m_GroundHit.collider != null;
	}

	/// <summary>
	/// Under TakeTurns, whole seconds are rounded to the nearest multiple of 5, and enemies act
	/// only when that multiple is odd. Example: seconds 0-2 round to 0 (paused), 3-7 to 5 (active),
	/// 8-12 to 10 (paused) and 13-17 to 15 (active). All other modes always return true.
	/// </summary>
	protected bool CheckTurn() {
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.TakeTurns) {
			var time = Mathf.Floor(Time.time);
			time = Mathf.Round(time / 5) * 5;
			if (time % 2 == 0)
				return false;
			return true;
		}
		return true;
	}

	protected override void UpdateCollisions() {
		// A landing is a ground hit on a different transform than last update. Fall impact comes
		// from the fastest descent, or from vertical velocity when free-flying, and the jump state
		// resets. Ground on layer 28 becomes the platform to ride.
		if (m_GroundHit.transform != null && m_GroundHit.transform != m_LastGroundHit.transform) {
			m_SmoothPosition.y = Transform.position.y; // when touching a platform, we don't smooth the height of the platform
			// the higher the fall speed the lower the impact
			if(!MotorFreeFly) {
				m_FallImpact = -m_HighestFallSpeed * Time.timeScale;
			}
			else {
				m_FallImpact = -(CharacterController.velocity.y * 0.01f) * Time.timeScale;
			}
			m_HighestFallSpeed = 0.0f;
			m_MotorThrottle.y = 0.0f;
			m_MotorJumpForceAcc = 0.0f;
			m_MotorJumpForceHoldSkipFrames = 0;
			if (m_GroundHit.collider.gameObject.layer == 28) {
				m_Platform = m_GroundHit.transform;
				m_LastPlatformAngle = m_Platform.eulerAngles.y;
			} else {
				m_Platform = null;
			}
		} else {
			// Staying on the same ground reports no impact.
			m_FallImpact = 0.0f;
		}

		m_LastGroundHit = m_GroundHit;

		UpdateImpactDamage ();
	}

	protected void UpdateImpactDamage() {
	}

	/// <summary>
	/// Stores the position in the platform's local space for FixedMove to follow next update, and
	/// turns the Rotation value by the platform's yaw change since the last update.
	/// </summary>
	protected void UpdatePlatformMove() {
		if (m_Platform == null) {
			return;
		}

		m_PositionOnPlatform = m_Platform.InverseTransformPoint(m_Transform.position);
		Mob.Rotation.Set(new Vector2(Mob.Rotation.Get().x, Mob.Rotation.Get().y - Mathf.DeltaAngle(m_Platform.eulerAngles.y, m_LastPlatformAngle)));
		m_LastPlatformAngle = m_Platform.eulerAngles.y;
		m_LastPlatformPos = m_Platform.position;
		m_SmoothPosition = Transform.position;
	}

	/// <summary>
	/// Updates the slope factor.
	/// </summary>
	protected override void UpdateSlopeFactor() {

		if (!m_Grounded) {
			m_SlopeFactor = 1.0f;
			return;
		}

		// The angle between the ground normal and the throttle sets the factor: 90 degrees (level
		// motion on flat ground) gives 1, 60 degrees (downhill) about 1.33, and 120 degrees
		// (uphill) about 0.67. Values within 0.01 of 1 snap to 1.
		m_SlopeFactor = 1f + (1f - (Vector3.Angle(m_GroundHit.normal, m_MotorThrottle) / 90f));

		if (Mathf.Abs(1.0f - m_SlopeFactor) < 0.01f) {
			m_SlopeFactor = 1.0f;
		} else if (m_SlopeFactor > 1.0f) {
			// Downhill with the default speed setting inverts the factor and boosts it: 1.33
			// becomes 0.75 * 1.2 = 0.9.
			if (MotorSlopeSpeedDown == 1.0f)
			{
				// going DOWN we need to move faster in order to stay in sync with the down-sliding, so we invert
				// the slope factor and add a bit on top of it
				m_SlopeFactor = 1.0f / m_SlopeFactor;
				m_SlopeFactor *= 1.2f;
			}
			else
			{
				m_SlopeFactor *= MotorSlopeSpeedDown;
			}
		} else {
			// Uphill with the default setting: 0.67 * 1.2 = 0.8.
			if (MotorSlopeSpeedUp == 1.0f)
			{
				m_SlopeFactor *= 1.2f;
			}
			else
			{
				m_SlopeFactor *= MotorSlopeSpeedUp;
			}
			// The ground angle is rebuilt from the sphere-cast geometry, where the cast end minus
			// the hit point, divided by the radius, is the contact normal. Ground steeper than
			// slopeLimit stops uphill throttle entirely.
			Vector3 castEnd = m_GroundHitRay.origin + m_GroundHitRay.direction * m_GroundHit.distance;
			Vector3 normal = (castEnd - m_GroundHit.point) / m_CharacterController.radius;
			float groundAngle = Vector3.Angle(normal, Vector3.up);
			m_SlopeFactor = groundAngle > m_CharacterController.slopeLimit ? 0.0f : m_SlopeFactor;
		}
	}
	#endregion

	#region PhysicsSeek Callbacks

	/// <summary>
	/// Called by a Pathfinding to begin moving
	/// </summary>
	public virtual void OldSeekPlayer() {
		// Turns on path searching and uses RunSpeed as the motor acceleration.
		m_EnemyPath.canSearch = true;
		this.MotorAcceleration = RunSpeed;
	}

	/// <summary>
	/// Called by the pathfinding system.
	/// </summary>
	public virtual Vector3 RotateTowards(Vector3 dir) {
		// A zero direction leaves the rotation as it is. Otherwise the body turns part of the way,
		// at turningSpeed * deltaTime per call, and keeps only yaw, so it never pitches or rolls;
		// the new forward is returned.
		if (dir == Vector3.zero) {
			return Transform.forward;
		}
		Quaternion Orot = Transform.rotation;
		Quaternion Drot = Quaternion.LookRotation(dir);
		Orot = Quaternion.Slerp(Orot, Drot, Pathing.turningSpeed * UnityEngine.Time.deltaTime);
		Vector3 E = Orot.eulerAngles;
		E.z = 0.0f;
		E.x = 0.0f;
		Orot = Quaternion.Euler(E);
		Transform.rotation = Orot;
		
		return Transform.forward;
	}

	/// <summary>
	/// Used by some enemies to enforce a seek time interval etc
	/// </summary>
	/// <returns><c>true</c>, if seek was canned, <c>false</c> otherwise.</returns>
	public virtual bool CanSeek() {
		return true;
	}

	/// <summary>
	/// Set by OnStartSeek; OnEndSeek falls back to it when called with SeekType.MAX.
	/// </summary>
	public SeekType CurrentSeekType {
		get;
		protected set;
	}

	/// <summary>
	/// Called by the Pathfinding when the enemy starts seeking
	/// Invokes other callbacks
	/// </summary>
	/// <param name="seekType">Seek type.</param>
	public virtual void OnStartSeek(SeekType seekType) {
		float speed = 1.0f;
		CurrentSeekType = seekType;
		// WALK and RUN use their own speed and parameter only when that speed is non-zero.
		// Otherwise, and for every other seek type, SeekSpeeds and SeekAnimatorTriggerNames are
		// indexed by the enum value, so both arrays need an entry for it.
		if (seekType == SeekType.WALK && WalkSpeed != 0) {
			speed = this.WalkSpeed;
			if (!string.IsNullOrEmpty(WalkAnimatorTriggerName)) {
				m_animator.SetBool(WalkAnimatorTriggerName, true);
			}
			
		} else if (seekType == SeekType.RUN && RunSpeed != 0) {
			speed = this.RunSpeed;
			
			if (!string.IsNullOrEmpty(RunAnimatorTriggerName)) {
				m_animator.SetBool(RunAnimatorTriggerName, true);
			}
		} else {
			int seekTypeEnumIndex = (int) seekType;
			speed = SeekSpeeds[seekTypeEnumIndex];
			if (!string.IsNullOrEmpty(SeekAnimatorTriggerNames[seekTypeEnumIndex])) {
				m_animator.SetBool(SeekAnimatorTriggerNames[seekTypeEnumIndex], true);
			}
		}
		
		// Every bool-type attack parameter is then cleared; trigger-type ones are left alone.
		Pathing.OnStartSeek(speed);
		
		for (int i = 0; i < MeleeAttacks.Length; i++) {
			MeleeAttackData attackData = MeleeAttacks[i];
			if (attackData.TriggerIsBool) {
				m_animator.SetBool(attackData.AnimatorTriggerName, false);
			}
		}
		
		for (int i = 0; i < RangedAttacks.Length; i++) {
			RangedAttackData attackData = RangedAttacks[i];
			if (attackData.TriggerIsBool) {
				m_animator.SetBool(attackData.AnimatorTriggerName, false);
			}
		}
	}

	/// <summary>
	/// Called by the Pathfinding when the enemy is finished seeking
	/// Invokes other callbacks
	/// </summary>
	/// <param name="seekType">Seek type.</param>
	/// <param name="success">If set to <c>true</c> success.</param>
	public virtual void OnEndSeek(SeekType seekType, bool success) {
		Pathing.OnEndSeek(success);
		if (seekType == SeekType.WALK && WalkSpeed != 0) {
			if (!string.IsNullOrEmpty(WalkAnimatorTriggerName)) {
				m_animator.SetBool(WalkAnimatorTriggerName, false);
			}
			
		} else if (seekType == SeekType.RUN && RunSpeed != 0) {
			
			if (!string.IsNullOrEmpty(RunAnimatorTriggerName)) {
				m_animator.SetBool(RunAnimatorTriggerName, false);
			}
		} else {
			int seekTypeEnumIndex = (int) seekType;

			// MAX, sent by AE_StopSeek, always lands in this branch and uses CurrentSeekType's
			// index, so it clears the SeekAnimatorTriggerNames entry even when the seek used the
			// walk or run parameter.
			if (seekType == SeekType.MAX)
				seekTypeEnumIndex = (int)CurrentSeekType;

			if (!string.IsNullOrEmpty(SeekAnimatorTriggerNames[seekTypeEnumIndex])) {
				m_animator.SetBool(SeekAnimatorTriggerNames[seekTypeEnumIndex], false);
			}
		}
		// The per-seek hooks are dropped at the end of every seek.
		OnAsyncSeekUpdate = OnAsyncSeekFixedUpdate = null;
	}

	#endregion

	#region Melee/Ranged Attack Callbacks

	/// <summary>
	/// Animator state tags per attack index; attack types above 4 have no tag here and would index
	/// past these arrays.
	/// </summary>
	internal static string[] MeleeAttackTags = new string[] { "MeleeAttack0", "MeleeAttack1", "MeleeAttack2", "MeleeAttack3", "MeleeAttack4" };
	internal static string[] RangedAttackTags = new string[] { "RangedAttack0", "RangedAttack1", "RangedAttack2", "RangedAttack3", "RangedAttack4" };

	/// <summary>
	/// A melee or ranged attack counts as running only while its type is 0 or more and its target
	/// is set.
	/// </summary>
	public Transform currentMeleeAttackTarget;
	public int currentMeleeAttackType = -1;
	protected Transform currentRangedAttackTarget;
	protected int currentRangedAttackType = -1;
	protected int rangedEventsFired;

	/// <summary>
	/// Determines whether this instance is currently attacking
	/// </summary>
	/// <returns><c>true</c> if this instance is currently attacking; otherwise, <c>false</c>.</returns>

	public bool CurrentlyAttacking {
		get {
			return CurrentlyMeleeAttacking || CurrentlyRangedAttacking;
		}
	}

	public bool CurrentlyMeleeAttacking {
		get {
			return currentMeleeAttackType >= 0 && currentMeleeAttackTarget != null;
		}
	}

	/// <summary>
	/// Unlike OnEndMeleeAttack, this leaves the Animator parameters untouched.
	/// </summary>
	public virtual void CancelMeleeAttack() {
		currentMeleeAttackType = -1;
		currentMeleeAttackTarget = null;
	}

	public virtual void OnStartMeleeAttack(int attackType, Transform target) {

		currentMeleeAttackTarget = target;

		currentMeleeAttackType = attackType;

		MeleeAttackData attackData = MeleeAttacks[currentMeleeAttackType];

		// The parameter is set only when the current state is not already tagged for this attack,
		// so a repeated start does not restart a swing that is already playing.
		if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag(MeleeAttackTags[attackType])) {
			if (attackData.TriggerIsBool) {
				m_animator.SetBool(attackData.AnimatorTriggerName, true);
			}
			else {
				m_animator.SetTrigger(attackData.AnimatorTriggerName);
			}
		}

		

		// Other melee bools and all ranged bools are cleared, so only this attack stays on.
		for (int i = 0; i < MeleeAttacks.Length; i++) {

			if (i == currentMeleeAttackType) {
				continue;
			}

			MeleeAttackData iAttackData = MeleeAttacks[i];
			if (iAttackData.TriggerIsBool) {
				m_animator.SetBool(iAttackData.AnimatorTriggerName, false);
			}
		}
		
		for (int i = 0; i < RangedAttacks.Length; i++) {
			RangedAttackData attackData2 = RangedAttacks[i];
			if (attackData2.TriggerIsBool) {
				m_animator.SetBool(attackData2.AnimatorTriggerName, false);
			}
		}
	}

	public virtual void OnEndMeleeAttack() {
		if (currentMeleeAttackType != -1) {
			MeleeAttackData attackData = MeleeAttacks[currentMeleeAttackType];
			if (attackData.TriggerIsBool) {
				m_animator.SetBool(attackData.AnimatorTriggerName, false);
			}
		}

		currentMeleeAttackType = -1;
		currentMeleeAttackTarget = null;
	}

	/// <summary>
	/// Needs a melee attack in progress, because type -1 is out of range.
	/// </summary>
	public string GetCurrentMeleeAnimationTriggerName() {
		return MeleeAttacks[currentMeleeAttackType].AnimatorTriggerName;
	}

	public bool CurrentlyRangedAttacking {
		get {
			return currentRangedAttackType >= 0 && currentRangedAttackTarget != null;
		}
	}

	/// <summary>
	/// Sets the running attack's bool again if something cleared it, and leaves trigger-type
	/// attacks alone. Needs an attack in progress.
	/// </summary>
	public void EnsureMeleeAttacking() {
		MeleeAttackData iAttackData = MeleeAttacks[currentMeleeAttackType];
		if (iAttackData.TriggerIsBool && !m_animator.GetBool(iAttackData.AnimatorTriggerName)) {
			m_animator.SetBool(iAttackData.AnimatorTriggerName, true);
		}
	}

	public virtual void OnStartRangedAttack(int attackType, Transform target) {
		currentRangedAttackTarget = target;

		currentRangedAttackType = attackType;

		RangedAttackData attackData = RangedAttacks[currentRangedAttackType];
		if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag(RangedAttackTags[attackType])) {
			if (attackData.TriggerIsBool) {
				m_animator.SetBool(attackData.AnimatorTriggerName, true);
			}
			else {
				m_animator.SetTrigger(attackData.AnimatorTriggerName);
			}
		}
		
		for (int i = 0; i < RangedAttacks.Length; i++) {

			if (i == currentRangedAttackType) {
				continue;
			}

			RangedAttackData iAttackData = RangedAttacks[i];
			if (iAttackData.TriggerIsBool) {
				m_animator.SetBool(iAttackData.AnimatorTriggerName, false);
			}
		}
		
		for (int i = 0; i < MeleeAttacks.Length; i++) {
			MeleeAttackData iAttackData = MeleeAttacks[i];
			if (iAttackData.TriggerIsBool) {
				m_animator.SetBool(iAttackData.AnimatorTriggerName, false);
			}
		}

		// Resets the count of ranged animation events for this attack.
		rangedEventsFired = 0;
	}

	/// <summary>
	/// Reads RangedAttacks at the current type directly, so call it only while a ranged attack is
	/// in progress.
	/// </summary>
	public virtual void OnEndRangedAttack() {
		RangedAttackData attackData = RangedAttacks[currentRangedAttackType];
		if (attackData.TriggerIsBool) {
			m_animator.SetBool(attackData.AnimatorTriggerName, false);
		}

		currentRangedAttackType = -1;
		currentRangedAttackTarget = null;
	}

	public string GetCurrentRangedAnimationTriggerName() {
		return RangedAttacks[currentRangedAttackType].AnimatorTriggerName;
	}

	public void EnsureRangeAttacking() {
		RangedAttackData attackData = RangedAttacks[currentRangedAttackType];
		if (attackData.TriggerIsBool && !m_animator.GetBool(attackData.AnimatorTriggerName)) {
			m_animator.SetBool(attackData.AnimatorTriggerName, true);
		}
	}

	#endregion

	#region Melee/Ranged Attack Animation Events
	/// <summary>
	/// Fired by AE_OnMeleeAttack, or by AE_OnMeleeHitConfirm when the attack uses hit confirmation.
	/// </summary>
	public OnMeleeAttackCallback OnMeleeAttack;
	protected virtual void AE_OnMeleeAttack(int attackType) {
		// Animation events that arrive during a blend are ignored.
		if (m_animator.IsInTransition(0)) {
			return;
		}

		// Bails out if either the target or the attack type is unset.
		if (currentMeleeAttackTarget == null || currentMeleeAttackType == -1) {
			return;
		}

		MeleeAttackData attackInfo = MeleeAttacks[currentMeleeAttackType];

		// The HealthHandler is searched for from the target up through its parents.
		HealthHandler targetHealth = currentMeleeAttackTarget.GetComponentInParent<HealthHandler>();
		if (targetHealth == null) {
			
			Debug.LogError(gameObject + " has been passed a target with no health handler", gameObject);
			Debug.LogError("^^^ " + currentMeleeAttackTarget.gameObject + " has no health handler ^^^", currentMeleeAttackTarget.gameObject);
			return;
		}

		bool shouldHit = true;
		//use melee angle range and distance attributes to calculate whether it hits
		Vector3 toTarget = currentMeleeAttackTarget.position - Transform.position;
		// The target is out of range when farther than DistanceRange; the distance is compared
		// squared to avoid a square root.
		if (toTarget.sqrMagnitude > attackInfo.DistanceRange * attackInfo.DistanceRange) {
			shouldHit = false;
		}

		Vector3 toTarget_NoY = toTarget;
		toTarget_NoY.y = 0;
		toTarget_NoY.Normalize();
		// The angle test works on the flat plane, and AngleRange is the full cone, so 90 allows 45
		// degrees on either side of forward.
		if (shouldHit && Vector3.Angle(Transform.forward, toTarget_NoY) > attackInfo.AngleRange * 0.5f ) {
			shouldHit = false;
		}

		if (shouldHit && attackInfo.Knockback) {
			StrafeMan_Controller strafeMan = currentMeleeAttackTarget.GetComponent<StrafeMan_Controller>();
			if(strafeMan != null) {
				// Knockback pushes along the flat direction to the target, tilted by
				// KnockbackAngle around the enemy's right axis. Only targets with a
				// StrafeMan_Controller receive it.
				Vector3 knockbackDir = Quaternion.AngleAxis(-attackInfo.KnockbackAngle, Transform.right) * toTarget_NoY * attackInfo.KnockbackForce;
				strafeMan.AddForce(knockbackDir);
				Debug.DrawLine(currentMeleeAttackTarget.position, currentMeleeAttackTarget.position + knockbackDir, Color.red, 10000);
			}
			else {
				Debug.LogWarning("Target is not capable of knockback", currentMeleeAttackTarget.gameObject);
			}
			
		}

		//if should still hit
		if (shouldHit) {
			targetHealth.sendDamage(gameObject, targetHealth, "MELEE", attackInfo.Damage);
		}

		// The callback runs whether or not the hit landed; with UseHitConfirm it waits for
		// AE_OnMeleeHitConfirm instead.
		if(!attackInfo.UseHitConfirm) {
			if(OnMeleeAttack != null)
				OnMeleeAttack();
		}
	}

	public void AE_OnMeleeHitConfirm(int attackType) 
	{
		// Returns early only when both the target and the type are unset.
		if (currentMeleeAttackTarget == null && currentMeleeAttackType == -1) {
			return;
		}
		
		MeleeAttackData attackInfo = MeleeAttacks[currentMeleeAttackType];
		if(OnMeleeAttack != null)
			OnMeleeAttack();
	}

	public OnRangedAttackCallback OnRangedAttack;

	public virtual bool AE_OnRangedAttack(int attackType) {
		if (currentRangedAttackTarget == null || currentRangedAttackType == -1) {
			return false;
		}

		RangedAttackData attackData = RangedAttacks[currentRangedAttackType];

		// Counted before the transition check, so events skipped during a blend still count.
		rangedEventsFired++;

		if (!attackData.IgnoreAnimatorTransitionCheck && m_animator.IsInTransition(0)) {
			return false;
		}


		// Unlike melee, the HealthHandler must be on the target transform itself.
		HealthHandler targetHealth = currentRangedAttackTarget.GetComponent<HealthHandler>();
		if (targetHealth == null) {
			
			Debug.LogError(gameObject + " has been passed a target with no health handler", gameObject);
			Debug.LogError("^^^ " + currentRangedAttackTarget.gameObject + " has no health handler ^^^", currentRangedAttackTarget.gameObject);
			return false;
		}


		// find the player's torso, because that looks better for ranged attacks
		// than aiming near their feet
		Vector3 targetPos = currentRangedAttackTarget.position + Vector3.up * 0.3f;
		// With a CharacterController, the aim point is its center raised by 0.3 of its height, so
		// height 2 with center y 1 aims 1.6 above the pivot. Under IAmJoby, when the player is the
		// original one, the raise is dropped.
		CharacterController charController = currentRangedAttackTarget.GetComponent<CharacterController>();
		if (charController != null) {
			targetPos = currentRangedAttackTarget.position + charController.center + Vector3.up * 0.3f * charController.height;
			if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby && StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman) {
				targetPos = currentRangedAttackTarget.position + charController.center;
			}
		}


		// Without an emitter there is no shot and no callback.
		if (attackData.ProjectileEmitter == null) {
			return false;
		}

		Vector3 toTarget = targetPos - attackData.ProjectileEmitter.position;

		
		Vector3 originalForwardDir = attackData.ProjectileEmitter.forward;
		Vector3 forwardDir = originalForwardDir;

		// angle clamping
		if (attackData.PitchAngleLimit > 0.0f || attackData.YawAngleLimit > 0.0f) {
			

			// Clamps each axis separately; an axis with no limit of its own falls back to
			// AngleLimit.
			float pitchAngleLimit = attackData.PitchAngleLimit > 0.0f ? attackData.PitchAngleLimit : attackData.AngleLimit;
			float yawAngleLimit = attackData.YawAngleLimit > 0.0f ? attackData.YawAngleLimit : attackData.AngleLimit;

			// we purposefully do not normalize original FWD dir above, because the length of it is important later
			forwardDir = toTarget.normalized;
			
			// Right and up axes are built from the emitter's facing, so yaw is measured around
			// that up axis and pitch around that right axis.
			Vector3 rightDir = Vector3.Cross(originalForwardDir, Vector3.up).normalized;
			
			Vector3 upDir = Vector3.Cross(rightDir, originalForwardDir).normalized;
			
			Debug.DrawRay(attackData.ProjectileEmitter.position, originalForwardDir, Color.blue, 100.0f);
			Debug.DrawRay(attackData.ProjectileEmitter.position, rightDir, Color.red, 100.0f);
			Debug.DrawRay(attackData.ProjectileEmitter.position, upDir, Color.green, 100.0f);
			Debug.DrawRay(attackData.ProjectileEmitter.position, forwardDir, Color.cyan, 100.0f);

			Vector3 fwd_XZ = forwardDir;
			fwd_XZ.y = 0;
			Vector3 fwd_YZ = forwardDir - Vector3.Dot(forwardDir, rightDir) * rightDir;
			
			bool constrainedRotation = false;
			Quaternion constrainedRotationQuaternion_ORG_FWD = Quaternion.identity;
			
			//adjust yaw
			float angle = Vector3.Angle(originalForwardDir, fwd_XZ);
			// Yaw beyond the limit is turned to exactly the limit, on the target's side.
			if (angle > yawAngleLimit) {
				constrainedRotationQuaternion_ORG_FWD = constrainedRotationQuaternion_ORG_FWD * Quaternion.AngleAxis(yawAngleLimit * -Mathf.Sign(Vector3.Dot(forwardDir, rightDir)), upDir);
				constrainedRotation = true;
			}
			
			//adjust pitch
			angle = Vector3.Angle(originalForwardDir, fwd_YZ);
			// Once yaw has been clamped, pitch is always rebuilt, capped at its limit, so the
			// final direction combines both.
			if (angle > pitchAngleLimit || constrainedRotation) {
				angle = (angle > pitchAngleLimit) ? pitchAngleLimit : angle;
				constrainedRotationQuaternion_ORG_FWD = constrainedRotationQuaternion_ORG_FWD * Quaternion.AngleAxis(angle * Mathf.Sign(Vector3.Dot(forwardDir, upDir)), rightDir);
				constrainedRotation = true;
			}
			
			if (constrainedRotation) {
				// The clamped direction is the emitter's original forward turned by the combined
				// yaw and pitch.
				forwardDir = constrainedRotationQuaternion_ORG_FWD * originalForwardDir;
				Debug.DrawRay(attackData.ProjectileEmitter.position, forwardDir, Color.magenta, 100.0f);
			}
		}
		// spherical clamping
		else if (attackData.AngleLimit > 0.0f) {
			// Spherical clamp: a target 50 degrees off with AngleLimit 30 is fired at 30 degrees
			// off, turned toward the target.
			forwardDir = toTarget.normalized;
			if (Vector3.Angle(originalForwardDir, forwardDir) > attackData.AngleLimit) {
				Vector3 rotationAxis = Vector3.Cross(originalForwardDir, forwardDir);
				forwardDir = Quaternion.AngleAxis(attackData.AngleLimit, rotationAxis) * originalForwardDir;
			}
		}

		
		// find a position between the two, and cast a ray to see if something is in between
		// if so, start the emitter there
		Vector3 fromPos = Transform.position + Vector3.up * CharacterController.height;
		// The projectile spawns at the emitter unless a layer-0 collider lies between the top of
		// the enemy and the emitter; then it spawns 0.1 short of that hit, on the enemy's side.
		Vector3 toPos = attackData.ProjectileEmitter.position;
		Vector3 dirPos = toPos - fromPos;
		Ray ray = new Ray(fromPos, dirPos);
		RaycastHit hitInfo = new RaycastHit();
		
		if (Physics.Raycast(ray, out hitInfo, dirPos.magnitude, 1)) {
			toPos = hitInfo.point - dirPos.normalized * 0.1f;
		}

		// RocketArena swaps in the shared enemy rocket unless the prefab handles that mode itself;
		// the swap is written into attackData.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena && !PrefabHandlesRocketArena) {
			attackData.ProjectilePrefab = EnemyRocket;
		}

		if ((bool)attackData.ProjectilePrefab)
		{
			GameObject projectile = vp_Utility.Instantiate(attackData.ProjectilePrefab, toPos, Quaternion.LookRotation(forwardDir, Vector3.up)) as GameObject;

			// Optional interfaces on the projectile receive the owner, the target with a 0.3
			// upward offset, and this controller.
			if(projectile.GetComponent<IBulletOwner>() != null) { //inject the owner
				projectile.GetComponent<IBulletOwner>().owner = gameObject;
			}
			if(projectile.GetComponent<ITransientBulletData>() != null) {
				var transientData = projectile.GetComponent<ITransientBulletData>();
				transientData.BulletTarget = currentRangedAttackTarget;
				transientData.BulletTargetOffset = Vector3.up * 0.3f;
			}
			if(projectile.GetComponent<IRangedEnemyProjectile>() != null) {
				projectile.GetComponent<IRangedEnemyProjectile>().InitProjectile(this, currentRangedAttackTarget);
			}
		}
		else {
			Debug.LogError("No projectile prefab! Did you forget to assign one?", this);
		}

		// Attacks flagged UseOnRangedAttackEnd fire the callback from AE_OnRangedAttackEnd
		// instead.
		if (OnRangedAttack != null && !attackData.UseOnRangedAttackEnd) {
			OnRangedAttack();
		}
		else if (OnRangedAttack == null && !attackData.UseOnRangedAttackEnd) {
			Debug.LogError("OnRangedAttack is null!", this);
		}

		// True means a shot was attempted, even when no prefab was assigned.
		return true;
	}

	public void AE_OnRangedAttackEnd(int attackType) {
		// Like the hit-confirm handler, this returns early only when both the target and the type
		// are unset.
		if (currentRangedAttackTarget == null && currentRangedAttackType == -1) {
			return;
		}
		RangedAttackData attackData = RangedAttacks[currentRangedAttackType];
		if (OnRangedAttack != null && attackData.UseOnRangedAttackEnd) {
			OnRangedAttack();
		}
		else if (OnRangedAttack == null && attackData.UseOnRangedAttackEnd) {
			Debug.LogError("OnRangedAttack is null!", this);
		}
	}

	#endregion

	#region Melee/Ranged Attack Sounds

	/// <summary>
	/// Indexes MeleeAttacks by the event's own attackType, not by the running attack. A random clip
	/// from AttackSounds takes priority over the single AttackSound; it plays at the enemy's
	/// position through the mixer group of its own AudioSource when it has one.
	/// </summary>
	public void AE_PlayMeleeAttackSound(int attackType) {
		MeleeAttackData attackData = MeleeAttacks[attackType];
		
		if (attackData.AttackSounds != null && attackData.AttackSounds.Length > 0) {
			AudioSource source = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(
				attackData.AttackSounds[UnityEngine.Random.Range(0, attackData.AttackSounds.Length)], 
				Transform.position, 1f, 1f, 0f, source ? source.outputAudioMixerGroup : null);
		}
		else if (attackData.AttackSound != null) {
			AudioSource source = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(
				attackData.AttackSound, 
				Transform.position, 1f, 1f, 0f, source ? source.outputAudioMixerGroup : null);
		}
	}


	/// <summary>
	/// Same choice as the melee version, made from RangedAttacks.
	/// </summary>
	public void AE_PlayRangedAttackSound(int attackType) {
		RangedAttackData attackData = RangedAttacks[attackType];
		
		if (attackData.AttackSounds != null && attackData.AttackSounds.Length > 0) {
			AudioSource source = GetComponent<AudioSource>();
			Strafe_Utils.PlayAudioAt(
				attackData.AttackSounds[UnityEngine.Random.Range(0, attackData.AttackSounds.Length)], 
				Transform.position, 1f, 6f, 0f, source ? source.outputAudioMixerGroup : null);
		}
		else if (attackData.AttackSound != null) {
			AudioSource source = GetComponent<AudioSource>();
			
			Strafe_Utils.PlayAudioAt(
				attackData.AttackSound, 
				Transform.position, 1f, 1f, 0f, source ? source.outputAudioMixerGroup : null);
		}
	}

	#endregion

	#region Other Animation Events


	/// <summary>
	/// Ends the seek as successful; OnEndSeek resolves MAX to the current seek type.
	/// </summary>
	public void AE_StopSeek() {
		OnEndSeek(SeekType.MAX, true);
	}

	public void AE_SetBoolIfFalse(string boolName) {
		// When the key exists, the value only turns false to true. The first call for a new key
		// stores true.
		if (transientBools.ContainsKey(boolName)) {
			if (transientBools[boolName] == false)
				transientBools[boolName] = true;
		}
		else {
			transientBools.Add(boolName, true);
		}
	}

	public void AE_SetBool(string boolName) {
		if (transientBools.ContainsKey(boolName)) {
			transientBools[boolName] = true;
		}
		else {
			transientBools.Add(boolName, true);
		}
	}

	/// <summary>
	/// Unknown names stay absent, and GetTransientBool reports them as false.
	/// </summary>
	public void AE_ResetBool(string boolName) {
		if (transientBools.ContainsKey(boolName)) {
			transientBools[boolName] = false;
		}
	}

	public bool GetTransientBool(string boolName) {
		bool result = false;
		transientBools.TryGetValue(boolName, out result);
		return result;
	}

	/// <summary>
	/// Named flags for each enemy, raised and cleared by animation events and read through
	/// GetTransientBool.
	/// </summary>
	protected Dictionary<string, bool> transientBools = new Dictionary<string, bool>();

	/// <summary>
	/// Listeners for each name, combined into one multicast delegate.
	/// </summary>
	protected Dictionary<string, TransientSetBoolCallback> transientBoolSetCallbacks = new Dictionary<string, TransientSetBoolCallback>();
	/// <summary>
	/// Adding to a missing entry starts from null, and the combined delegate is stored under the
	/// name either way.
	/// </summary>
	public void SetListenerForTransientBool(string boolName, TransientSetBoolCallback callback) {
		TransientSetBoolCallback foundCallback = null;

		bool valueExists = transientBoolSetCallbacks.TryGetValue(boolName, out foundCallback);

		foundCallback += callback;

		if (valueExists) {
			transientBoolSetCallbacks[boolName] = foundCallback;
		}
		else {
			transientBoolSetCallbacks.Add(boolName, foundCallback);
		}
	}

	public delegate void TransientSetBoolCallback(bool val);

	/// <summary>
	/// Removing the last listener leaves a null delegate stored under the name, and a name that was
	/// never registered gets such an entry as well.
	/// </summary>
	public void RemoveListenerForTransientBool(string boolName, TransientSetBoolCallback callback) {
		TransientSetBoolCallback foundCallback = null;
		
		bool valueExists = transientBoolSetCallbacks.TryGetValue(boolName, out foundCallback);
		
		foundCallback -= callback;
		
		if (valueExists) {
			transientBoolSetCallbacks[boolName] = foundCallback;
		}
		else {
			transientBoolSetCallbacks.Add(boolName, foundCallback);
		}
	}

	#endregion

	#region Move Alt

	public virtual void MoveAlt(Vector3 MoveDelta) {
		// The mask comes from the physics collision matrix for this object's layer and is cached
		// statically for all enemies on first use.
		if (Enemy_controllerCollisionMask == -1) {
			Enemy_controllerCollisionMask = Strafe_Utils.CollisionSetFromMatrix(gameObject.layer);
		}
		
		// HorizontalMove either performs the whole move itself and zeroes the delta, or leaves it
		// for the vertical step and the direct position change below.
		Vector3 XZMove = MoveDelta ;
		
		HorizontalMove(ref XZMove);
		
		if (XZMove != Vector3.zero) {
			VerticalMove(ref XZMove);
		}
		transform.position += XZMove;
	}
	
	protected virtual void HorizontalMove(ref Vector3 MoveDelta) {
		
		
		Vector3 center = CharacterController.center;
		float radius = CharacterController.radius;
		
		Vector3 nonY = MoveDelta;
		nonY.y = 0;
		Vector3 XZMove = nonY.normalized;
		
		RaycastHit slopeHitInfo;
		
		// A sphere of the controller's radius is swept horizontally from its center. If anything
		// on the mask is in the way, CharacterController.Move handles the full delta, including
		// its vertical part, with collision.
		if (Physics.SphereCast(transform.position + center, radius, XZMove, out slopeHitInfo,nonY.magnitude, Enemy_controllerCollisionMask)) {
			CharacterController.Move(MoveDelta);
			MoveDelta = Vector3.zero;
		}
		else {
			MoveDelta.x = nonY.x;
			MoveDelta.z = nonY.z;
		}
	}
	
	protected virtual void VerticalMove(ref Vector3 MoveDelta) {
		Vector3 center = CharacterController.center;
		float height = CharacterController.height;
		
		Vector3 yOnly = MoveDelta;
		yOnly.y = 0;
		
		Vector3 heightOnly = MoveDelta;
		heightOnly.z = 0;
		heightOnly.x = 0;
		
		RaycastHit slopeHitInfo;
		// A 0.1 sphere is cast from the center, shifted by the horizontal move, along the vertical
		// direction, up to the vertical distance plus half the height. A hit caps the move at the
		// hit distance minus half the height. Example: height 2, moving down 0.5, a hit at 1.2
		// gives 0.2 down, while a hit at 0.8 gives -0.2, which lifts the body by 0.2.
		if (Physics.SphereCast(transform.position + center + yOnly, 0.1f, heightOnly.normalized, out slopeHitInfo, heightOnly.magnitude + height / 2, Enemy_controllerCollisionMask)) {
			float newMag = slopeHitInfo.distance - height / 2;
			heightOnly = heightOnly.normalized * newMag;
		}
		
		MoveDelta.y = heightOnly.y;
	}
	#endregion

	#region Meta
	public virtual void StartSplineRide(string message) {
		
		float rand = UnityEngine.Random.Range(0.0f, 1.0f);
	}

	public virtual void StopSplineRide(string message) {
		
	}
	#endregion

	#region Statics
	public static bool simpleFOVCheck(Transform target,  Transform fovReferenceTransform, float visionDistance, int fovChecks, int fov) {
		// Only targets nearer than visionDistance are tested. The reference transform is turned
		// through a fan of fovChecks rays and set back before returning. Example: fov 60 with 5
		// checks gives a step of 12 (integer division) and rays at -18, -6, 6, 18 and 30 degrees
		// of yaw.
		if (Vector3.Distance(fovReferenceTransform.position, target.position) < visionDistance) {
			int skip = fov / fovChecks;
			Quaternion orgRot = fovReferenceTransform.rotation;
			Vector3 rot = fovReferenceTransform.rotation.eulerAngles;
			rot = new Vector3(rot.x, rot.y - fov/2, rot.z);
			for(int i = 0; i < fovChecks; i++) {
				rot = new Vector3(rot.x, rot.y + skip, rot.z);
				fovReferenceTransform.rotation = Quaternion.Euler(rot);
				Ray ray = new Ray(fovReferenceTransform.position, fovReferenceTransform.forward);
				RaycastHit rayHit;
				// Rays use the default raycast layers, so the first collider hit must be on the
				// Player layer, and anything nearer blocks sight.
				if (Physics.Raycast(ray, out rayHit, visionDistance)) {
					if (rayHit.collider.gameObject.layer == LayerNumber.Player) {
						fovReferenceTransform.rotation = orgRot;
						return true;
					}
				}
			}
		fovReferenceTransform.rotation = orgRot;
		}
		return false;
	}
	#endregion

	#region Body Part Health

	protected Dictionary<GameObject, string> bodyParts = new Dictionary<GameObject, string>();
	protected Dictionary<string, GameObject> bodyPartsInverse = new Dictionary<string, GameObject>();

	protected virtual void indexBodyPartIds() {
		bodyParts = new Dictionary<GameObject, string>();
		bodyPartsInverse = new Dictionary<string, GameObject>();
		bph = GetComponentsInChildren<BodyPartHealth>();
		foreach (BodyPartHealth health in bph) {
			// Parts with an empty ID are skipped, and every other part goes into bodyParts. misc
			// parts are left out of the inverse map, so many parts can share that ID; any other
			// repeated ID would make Add throw.
			if (health.bodyPartID.Length > 0) {
				bodyParts.Add(health.gameObject, health.bodyPartID);
				if (health.bodyPartID != "misc") {
					bodyPartsInverse.Add(health.bodyPartID, health.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Returns null for unknown IDs.
	/// </summary>
	public GameObject getBodyPartById(string s) {
		GameObject g;
		bodyPartsInverse.TryGetValue(s, out g);
		return g;
	}

	/// <summary>
	/// Throws for objects that were not indexed.
	/// </summary>
	public string getBodyPartByGO(GameObject go) {
		return bodyParts[go];
	}

	#endregion

	public static GameObject getPlayer() {
		return StrafePlayer;
	}

	/// <summary>
	/// Looks up the root of the given object, so a child collider resolves to its enemy; anything
	/// else returns null.
	/// </summary>
	public static Enemy_Controller GetEnemyController(GameObject g) {
		if (enemies.ContainsKey(g.transform.root.gameObject)) {
			return enemies[g.transform.root.gameObject];
		}
		return null;
	}

	/// <summary>
	/// DamageTaken and HealthReceived are subscribed in OnEnable. They are empty here and virtual,
	/// so derived enemies can react to damage and healing.
	/// </summary>
	protected virtual void DamageTaken(ref HealthHandler.DamageInfo info) {
	}

	protected virtual void HealthReceived(float heal) {
	}
	
	public bool HasBeenAudioAggrod {
		get {
			return AggroFromAudio;
		}
	}

	public virtual bool DisableByDistance(float distance) {
		return false;
	}

	#region Event Handling
	/// <summary>
	/// Shared by every enemy and set by the first Start that finds it unset.
	/// </summary>
	protected static GameObject StrafePlayer = null;
	#endregion
	#region moved
	public Vector3 getMotorThrottle() {
		return m_MotorThrottle;
	}
	
	public virtual void setMotorThrottle(Vector3 v) {
		m_MotorThrottle = v;
	}
	
	
	
	#region Event Subscribers
	
	public virtual bool sendAudioAggro(float volume, GameObject target = null, string source = "Default") {		
		// The path target is changed before any check, so it changes even when the sound is too
		// quiet or the door is closed.
		if (target != null) {
			m_EnemyPath.target = target.transform;
		}
		if (CanyonLoader.doorClosed) {
			return false;
		}
		
		// Example: with Enemy_Hearing 1, volume 0.6 gives 1.2 and aggroes, while 0.5 gives exactly
		// 1 and does not.
		if (volume * 2 > Enemy_Hearing) {
			AggroFromAudio = true;
			return true;
		}
		
		return false;
	}
	
	#endregion
	
	public void OnDrawGizmos() {

	}
	
	/// <summary>
	/// Same fan test as the static version, aimed at the shared player, except that zero checks
	/// return false before the division.
	/// </summary>
	public bool simpleFOVCheck() {
		if (fovChecks == 0) {
			return false;
		}
		if (Vector3.Distance(fovReferenceTransform.position, StrafePlayer.transform.position) < visionDistance) {
			int skip = fov / fovChecks;
			Quaternion orgRot = fovReferenceTransform.rotation;
			Vector3 rot = fovReferenceTransform.rotation.eulerAngles;
			rot = new Vector3(rot.x, rot.y - fov/2, rot.z);
			for(int i = 0; i < fovChecks; i++) {
				rot = new Vector3(rot.x, rot.y + skip, rot.z);
				fovReferenceTransform.rotation = Quaternion.Euler(rot);
				Ray ray = new Ray(fovReferenceTransform.position, fovReferenceTransform.forward);
				RaycastHit rayHit;
				if (Physics.Raycast(ray, out rayHit, visionDistance)) {
					if (rayHit.collider.gameObject.layer == LayerNumber.Player) {
						fovReferenceTransform.rotation = orgRot;
						return true;
					}
				}
			}
			fovReferenceTransform.rotation = orgRot;
		}
		return false;
	}
	
	#region Seek And Attack
	protected virtual UnityEngine.Vector3 OnValue_Forward {
		get {
			return base.transform.forward;
		}
	}

	/// <summary>
	/// Fetched again whenever the cached reference is null.
	/// </summary>
	public Enemy_Path Pathing {
		get {
			if (m_EnemyPath == null) {
				m_EnemyPath = GetComponent<Enemy_Path>();
			}
			return m_EnemyPath;
		}
	}

	public Transform CurrentTarget {
		get;
		set;
	}

	public Vector2 MoveVector { 
		get {
			return m_MoveVector;
		}
		set {
			m_MoveVector = value;
		}
	}

	#endregion
		
	/// <summary>
	/// One freeze flag for all enemies, set by Freeze and UnFreeze; enemies with IgnoreFreeze keep
	/// running.
	/// </summary>
	private static bool m_Frozen = false;
		
	public static bool _Frozen {
		get {
			return m_Frozen;
		}
		protected set {
			m_Frozen = value;
		}
	}

	public bool isDead {
		get {
			return dead;
		}
	}

	/// <summary>
	/// Casts the base EventHandler once and caches the result in m_Player, and the setter discards
	/// its value. After die clears EventHandler, a value cached earlier is still returned.
	/// </summary>
	protected Enemy_EventHandler Mob {
		get {
			if (m_Player == null && EventHandler != null) {
				m_Player = (Enemy_EventHandler)EventHandler;
			}
			return (Enemy_EventHandler)m_Player;
		}
		set {
		}
	}
		
	#region members

	public BehaviorDesigner.Runtime.BehaviorTree getTree {
		get {
			return myBehaviorTree;
		}

	}
		
	public static GameObject CurrentStrafePlayer {
		get {
			return StrafePlayer;
		}
	}
		
	#endregion

		
	#region addforce
	public static void Freeze() {
		_Frozen = true;
	}
	
	public static void UnFreeze() {
		_Frozen = false;
	}

	/// <summary>
	/// Hits recorded by AttemptAddForce. die replays only those from the last 0.2 seconds onto the
	/// ragdoll and empties the queue.
	/// </summary>
	public Queue<ForceOnEnemy> ActiveForces = new Queue<ForceOnEnemy>();

	/// <summary>
	/// Queues the force on the Enemy_Controller at the hit transform's root, storing the point in
	/// that transform's local space so it maps onto the matching ragdoll bone; roots without one
	/// are ignored.
	/// </summary>
	public static void AttemptAddForce(Vector3 ForceDir, Vector3 WorldPos, Transform trans, Collider Col) {
		Enemy_Controller tryRootController = trans.root.GetComponent<Enemy_Controller>();
		if (tryRootController != null) {
			tryRootController.ActiveForces.Enqueue(new ForceOnEnemy (trans, Time.time, trans.InverseTransformPoint(WorldPos), ForceDir, Col));
		}
	}

	/// <summary>
	/// Same as above, with an explicit ForceMode.
	/// </summary>
	public static void AttemptAddForce(Vector3 ForceDir, Vector3 WorldPos, Transform trans, Collider Col, ForceMode forceMode) {
		Enemy_Controller tryRootController = trans.root.GetComponent<Enemy_Controller>();
		if (tryRootController != null) {
			tryRootController.ActiveForces.Enqueue(new ForceOnEnemy (trans, Time.time, trans.InverseTransformPoint(WorldPos), ForceDir, Col, forceMode));
		}
	}

	#endregion
	#endregion
}
