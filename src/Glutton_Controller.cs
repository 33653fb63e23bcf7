/*
 * Drives a melee enemy through the Seek, Wander, Attack and JumpOff states held by its
 * Enemy_EventHandler. Update chooses the motor speed, starts Seek on sight or sound and Attack
 * within 2 units, and compares health with the last frame to play hurt sounds and spawn death
 * drops. The jump-off runs in order: TryJumpOff starts the state, OnStart_JumpOff resets it,
 * AE_JumpOff applies the launch, and FixedUpdate ends it on landing after lift-off.
 * superHackFixedUpdate moves base movement from Update into FixedUpdate for the airborne part. The
 * ISpawnable members decide where level generation may place it and may turn it into a Scientist
 * or Armor variant.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Audio;
using BehaviorDesigner.Runtime;

public class Glutton_Controller : Enemy_Controller, ISpawnable {
	
	public AudioMixerGroup group;

	private Vector3 pos;
	private Vector3 prevPos;
	private float prevHealth;
	private Enemy_EventHandler EHandler;
	private float myBaseSpeed;
	private bool shotOnFrame;
	private Animator myAnimator;

	private BodyPartHealth myHead;
	public GameObject eatingBlood; 
	public GameObject dropsParent;
	public GameObject bloodDrops;
	private Rigidbody[] rbs;

	public AudioClip[] meleeSounds;

	public GameObject sectrTest;
	protected SectrSpawner mySectrTest;

	/// <summary>
	/// Stored by TryJumpOff; Update turns toward it while grounded and not yet launched.
	/// </summary>
	private Vector3 jumpOffFacingDirection;
	private bool jumpedOff;
	public float JumpOffForceMultiplier = 0.2f;
	private bool liftOff;
	/// <summary>
	/// Holds float.MaxValue until AE_JumpOff sets it 0.5 s ahead, so FixedUpdate cannot mark
	/// lift-off before the launch.
	/// </summary>
	private float liftOffTime;
	private float jumpOffPreviousHeight;
	/// <summary>
	/// Makes scrap and credits spawn once, even if health stays at or below zero.
	/// </summary>
	private bool tempDeadFlag;

	/// <summary>
	/// True only while a launched jump-off is running; base.FixedUpdate and EnemyMovement then run
	/// in FixedUpdate instead of Update.
	/// </summary>
	protected bool superHackFixedUpdate;

	/// <summary>
	/// When set, Awake, OnEnable, OnDisable, Update and FixedUpdate do nothing, and Start only
	/// registers the enemy with LevelGenManager.
	/// </summary>
	public bool IgnoreAll;

	public enum GluttonType {
		Normal,
		Scientist,
		Armor,
		Infected,
		Royal,
	}

	public GluttonType myGluttonType = GluttonType.Normal;

	public GameObject[] ArmorPieces;
	public GameObject sparksForArmor;
	public AudioClip[] ArmorHitSFX;

	/// <summary>
	/// Indexed by level number starting at 1; reads slot CurrentLevel - 1 and returns 0 once
	/// CurrentLevel is past the array length.
	/// </summary>
	public float[] ArmorSpawnRatesByLevel;
	public float ArmorSpawnRate {
		get {
			if (ArmorSpawnRatesByLevel.Length < LevelGenManager.CurrentLevel) {
				return 0;
			}
			return ArmorSpawnRatesByLevel[LevelGenManager.CurrentLevel - 1];
		}
	}

	private bool on = true;

	private bool canOnlyDie = true;

	protected override void OnEnable() {
		if (IgnoreAll) {
			return;
		}
		base.OnEnable();
	}

	protected override void OnDisable() {
		if (IgnoreAll) {
			return;
		}

		base.OnDisable();

	}

	protected override void Awake() {
		if (IgnoreAll) {
			return;
		}

		base.Awake();
	}

	public List<GameObject> gluttonWeapons = new List<GameObject>();


	// Use this for initialization
	protected override void Start () {
			if (IgnoreAll) {
				LevelGenManager.AddEnemyToArray(this);
				return;
			}

		pickRandomWeapon();

		children = gameObject.GetComponentsInChildren<Transform>();

		rbs = gameObject.GetComponentsInChildren<Rigidbody>();

		base.Start();
		myAnimator = gameObject.GetComponent<Animator> ();
		myHealth = gameObject.GetComponent<HealthHandler> ();
		// Seeding the snapshot here keeps the first Update from treating the starting health as
		// damage.
		prevHealth = myHealth.health;
		
		EHandler = GetComponentInChildren<Enemy_EventHandler> ();
		// If several body parts have the ID "Head", the last one found is kept.
		foreach (BodyPartHealth bp in gameObject.GetComponentsInChildren<BodyPartHealth>()) {
			if (bp.bodyPartID == "Head") {
				myHead = bp;
			}
		}

		m_EnemyPath.setTargetToPlayer (null);

		if (startState == StartState.Lurking) {
			m_EnemyPath.canSearch = false;
		} else if (startState == StartState.Seeking) {
			EHandler.Seek.TryStart (true);
		} else if (startState == StartState.Wandering) {
			EHandler.Wander.TryStart (true);
		}
	}

	void pickRandomWeapon () {
		if (IgnoreAll) {
			return;
		}
		// A null first slot skips weapon selection; otherwise every weapon is hidden and one
		// random entry is shown.
		if (gluttonWeapons [0] == null) {
			return;
		}
		for (int i = 0; i < gluttonWeapons.Count; i++) {
			GameObject weapon = gluttonWeapons [i];
			weapon.SetActive (false);
		}
		vp_Utility.RandomObject<GameObject> (gluttonWeapons).SetActive (true);
	}

	public void eat () {
		if (eatingBlood != null) {
			Instantiate (eatingBlood, transform.position + transform.forward * 0.3f, Quaternion.LookRotation (Vector3.up));
		}
	}

	public void eat2 () {
		if (bloodDrops != null) {
			GameObject clone = Instantiate (bloodDrops, Vector3.zero, Quaternion.identity) as GameObject;
			clone.transform.parent = dropsParent.transform;
			clone.transform.localPosition = Vector3.zero;
		}
	}

	// Update is called once per frame
	protected override void Update () {
		if (IgnoreAll) {
			return;
		}

		// Nothing below runs while DisableByDistance(50) reports true.
		if (DisableByDistance(50)) {
			return;
		}

		// Any change since last frame, up or down, plays a random Hurt_Small clip.
		if (prevHealth != myHealth.health) {
			GetComponent<AudioSource>().clip = vp_Utility.RandomObject (Hurt_Small);
			GetComponent<AudioSource>().volume = ForcedVolume;
			GetComponent<AudioSource>().spatialBlend = ForcedBlend;
			GetComponent<AudioSource>().outputAudioMixerGroup = group;
			GetComponent<AudioSource>().Play ();
		}

		// Movement runs here or in FixedUpdate, never in both.
		if (!superHackFixedUpdate) {
			base.FixedUpdate ();
			EnemyMovement ();
		}

		if (dead) {
			prevHealth = myHealth.health;
			return;
		}

		m_EnemyPath.pointTowardsNextPointOnPath ();

		// Losing the head kills the whole body, because a head at zero sets the root health to
		// zero.
		if (myHead.health == 0) {
			HealthHandler.getHandler (gameObject).health = 0;
		}

		if (HealthHandler.getHandler (gameObject).health <= 0 && !tempDeadFlag) {
			tempDeadFlag = true;
			SpawnScrap ();
			SpawnCredits ();

			Debug.Log ("Spawning Stuff");

			die ();
		}

		if (dead && prevHealth != myHealth.health) {
			prevHealth = myHealth.health;
			GetComponent<AudioSource>().clip = vp_Utility.RandomObject (Hurt_Large);
			GetComponent<AudioSource>().volume = ForcedVolume;
			GetComponent<AudioSource> ().spatialBlend = ForcedBlend;
			GetComponent<AudioSource> ().outputAudioMixerGroup = group;
			GetComponent<AudioSource> ().Play ();
			return;
		}

		// A MaxHealth of -99 skips all AI below while still tracking health.
		if (myHealth.MaxHealth == -99) {
			prevHealth = myHealth.health;
			return;
		}

		updateAnimStates ();

		if (!EHandler.Seek.Active && !EHandler.Wander.Active) {
			MotorAcceleration = 0;
		} 

		// Seek starts on sight (within visionDistance + 1 and passing the FOV check) or on audio
		// aggro, but only when no jump-off, seek or attack is running.
		if (!EHandler.JumpOff.Active && !EHandler.Seek.Active && !EHandler.Attack.Active && !EHandler.Attack2.Active) {
			if ((Vector3.Distance (m_EnemyPath.target.position, gameObject.transform.position) < visionDistance + 1) && simpleFOVCheck()) {
				EHandler.Seek.TryStart (true);
			} 

			if (AggroFromAudio && !EHandler.Attack.Active && !EHandler.Attack2.Active) {
				EHandler.Seek.TryStart (true);
			}
		}

		if (EHandler.Seek.Active && !EHandler.JumpOff.Active) {
			MotorAcceleration = RunSpeed;
		}
		// This check comes after Seek, so WalkSpeed wins if both states are active.
		if (EHandler.Wander.Active) {
			MotorAcceleration = WalkSpeed;
		}
		if (EHandler.JumpOff.Active) {
			if (CharacterController.isGrounded && !jumpedOff) {
				RotateTowards (jumpOffFacingDirection);
			}
		}
		
		// Damage does not land here; it lands in OnStop_Attack.
		if (Vector3.Distance (transform.position, m_EnemyPath.target.position) < 2 && !EHandler.Attack.Active) {
			EHandler.Attack.TryStart();
		}

		prevHealth = myHealth.health;
	}

	public void updateAnimStates () {
		if (dead) {
			return;
		}
		// Errors from a mismatched animator are caught, and about one in a hundred (Random.value >
		// 0.99) is logged.
		try {
			myAnimator.SetBool("Attack1", EHandler.Attack.Active);
			myAnimator.SetBool("Attack2", EHandler.Attack2.Active);
			myAnimator.SetBool("Seek", EHandler.Seek.Active);
			myAnimator.SetBool("Wander", EHandler.Wander.Active);

			if (canOnlyDie) {
				myAnimator.SetBool("JumpOff", EHandler.JumpOff.Active);
				// FixedUpdate sets Falling during a jump, and it is cleared here once JumpOff
				// ends.
				if (!EHandler.JumpOff.Active) {
					myAnimator.SetBool ("Falling", false);
				}
			}
		}
		catch(UnityException e) {
			if (UnityEngine.Random.value > 0.99) {
				Debug.Log(gameObject.name + "  has the wrong animator I think?" + e);
			}
		}
	}

	protected override void PlayBulletHit(RaycastHit hit, GameObject prefab, Transform tobeParent = null) {
		// An armored glutton hit on a covered part gets sparks and an armor clip instead of the
		// normal effect: the head counts while ArmorPieces[2] exists, the core while
		// ArmorPieces[1] exists.
		if (myGluttonType == GluttonType.Armor) {
			HealthHandler hitPart = HealthHandler.getHandler (hit.collider.gameObject);
			if (hitPart == null) {
				return;
			}

			BodyPartHealth bph = hitPart as BodyPartHealth;
			if (bph == null) {
				return;
			}

			if (bph.bodyPartID == "Head") {
				if (ArmorPieces [2] != null) {
					base.PlayBulletHit (hit, sparksForArmor);
					Strafe_Utils.PlayAudioAt (ArmorHitSFX [UnityEngine.Random.Range (0, ArmorHitSFX.Length)], transform.position, 1, 1, 0, group, true, 0.95f, 1.05f, 0ul);
				} else {
					base.PlayBulletHit (hit, prefab, tobeParent);
				}
			}
			else if (bph.bodyPartID == "Core" && ArmorPieces [1] != null) {
				// The plane's normal is the core's right axis; hits on the far side from that axis
				// count as armored, and hits on the right side bleed normally.
				Plane chestPlane = new Plane (bph.transform.right, bph.transform.position);
				if (!chestPlane.GetSide (hit.point)) {
					base.PlayBulletHit (hit, sparksForArmor);
					Strafe_Utils.PlayAudioAt (ArmorHitSFX [UnityEngine.Random.Range (0, ArmorHitSFX.Length)], transform.position, 1, 1, 0, group, true, 0.95f, 1.05f, 0ul);
				} else {
					base.PlayBulletHit (hit, prefab, tobeParent);
				}
			}
			else {
				base.PlayBulletHit (hit, prefab, tobeParent);
			}

		}
		else {
			base.PlayBulletHit (hit, prefab, tobeParent);
		}
	}

	protected override void FixedUpdate () {
		if (IgnoreAll) {
			return;
		}

		if (superHackFixedUpdate) {
			base.FixedUpdate ();
			EnemyMovement ();
		}

		// Rigidbody forces are cleared on every physics step, jumping or not.
		removeRBForces ();
		if (EHandler.JumpOff.Active && jumpedOff) {
			superHackFixedUpdate = true;
			// Lift-off is marked 0.5 s after the launch, and landing only ends the jump after
			// that, so ground contact at takeoff does not stop it.
			if (!liftOff && Time.time >= liftOffTime) {
				liftOff = true;
			} else if (!CharacterController.isGrounded) {
				float currentHeight = m_Transform.position.y;
				// Falling starts on the first step where height is lower than on the previous
				// step.
				if (jumpOffPreviousHeight > currentHeight) {
					myAnimator.SetBool ("Falling", true);
				}
				jumpOffPreviousHeight = currentHeight;
			} else if (CharacterController.isGrounded && liftOff) {
				EHandler.JumpOff.Stop ();
			}
		} else {
			superHackFixedUpdate = false;
		}
	}

	public bool CanStart_Attack() {
		// A locked lurker never attacks; otherwise an attack is allowed while alive once
		// Attack.NextAllowedStartTime has passed.
		if(startState == StartState.Lurking && lockState) {
			return false;
		}

		if(dead) {
			return false;
		}

		if(Time.time > EHandler.Attack.NextAllowedStartTime) {
			return true;
		}

		return false;
	}
	
	public void OnStart_Attack() {
		// The attack lasts 0.5 s with at least 1 s before the next one, and the enemy stands still
		// during it.
		EHandler.Attack.AutoDuration = 0.5f;
		EHandler.Attack.MinPause = 1f;
		EHandler.Seek.Stop();
		EHandler.Wander.Stop();
		MotorAcceleration = 0;
	}
	
	public void OnStop_Attack() {
		EHandler.Seek.TryStart (true);
		MotorAcceleration = RunSpeed;

		// Damage is dealt when the attack ends, and only if the target is still close: at 3 units
		// it takes 20 melee damage, at 4 it takes none.
		if (Vector3.Distance (transform.position, m_EnemyPath.target.position) < 3.5f && !EHandler.Attack.Active) { 
			HealthHandler hand = HealthHandler.getHandler (m_EnemyPath.target.gameObject);
			if (hand != null) {
				hand.sendDamage (gameObject, hand, "MELEE-Glutton", 20f);
			}
			AudioSource source = global::Strafe_Utils.PlayAudioAt (meleeSounds [UnityEngine.Random.Range (0, meleeSounds.Length)], transform.position, 0.8f, 3, 0, group, true, 0.9f, 1.1f, 0ul);
			source.spatialBlend = 1;
		} 
	}

	public void TryJumpOff (Vector3 facingDirection) {
		// Requests during a running jump are ignored, so the stored facing stays fixed.
		if (!EHandler.JumpOff.Active) {
			EHandler.JumpOff.TryStart ();
			jumpOffFacingDirection = facingDirection;
		}
	}

	public bool CanStart_JumpOff () {
		return m_Grounded;
	}

	public void OnStart_JumpOff () {
		// Path rotation is turned off so Update's turn toward jumpOffFacingDirection controls the
		// facing.
		Pathing.Rotate = false;
		jumpedOff = false;
		liftOff = false;
		liftOffTime = float.MaxValue;
		jumpOffPreviousHeight = m_Transform.position.y;
		MotorAcceleration = WalkSpeed;
		// Zeroing the throttle keeps earlier motion from carrying into the jump.
		m_MotorThrottle = Vector3.zero;
	}

	public void OnStop_JumpOff() {
		Pathing.Rotate = true;
		EHandler.Seek.TryStart ();
		myAnimator.SetTrigger ("KickOut");
	}

	public void AE_JumpOff () {
		// Rotating forward by -30 degrees about the right axis tilts it 30 degrees up; with the
		// default multiplier of 0.2 the throttle's magnitude is 0.2.
		Vector3 jumpOffAngle = Quaternion.AngleAxis (-30f, m_Transform.right) * m_Transform.forward;
		Debug.DrawRay (m_Transform.position, jumpOffAngle, Color.red, 30f);
		Vector3 jumpOffVector = jumpOffAngle * JumpOffForceMultiplier;
		// Clearing fall speed starts the launch without any built-up downward speed.
		m_FallSpeed = 0f;
		m_MotorThrottle = jumpOffVector;
		jumpedOff = true;
		liftOffTime = Time.time + 0.5f;
	}

	public override Vector3 RotateTowards( Vector3 dir ) {
		
		if( dir == Vector3.zero )
			return Transform.forward;
		
		Quaternion rotation = Transform.rotation;
		Quaternion targetRotation = Quaternion.LookRotation (dir);
		
		// Each frame the slerp covers 3 × turningSpeed × deltaTime of the remaining turn, then
		// pitch and roll are dropped so only yaw changes.
		rotation = Quaternion.Slerp(rotation, targetRotation, Pathing.turningSpeed * Time.deltaTime * 3);
		
		Vector3 euler = rotation.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		rotation = Quaternion.Euler( euler );
		
		Transform.rotation = rotation;
		
		return Transform.forward;
	}

	public GameObject SpawnableType {
		get {
			if(name.Contains("Hungry")){
				return null;

			}
			return gameObject;

		}
	}

	public string SpawnID {
		get { return "Standard-Biped"; }
	}

	public bool AcceptableSpawntype(SpawnType type) {
		if (type == SpawnType.Ground) {
			return true;
		}
		return false;
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner) {
		// The candidate gets a random yaw and sits 0.3 units above the hit point.
		ValidSpawn vs = new ValidSpawn(gameObject, Quaternion.Euler(0, 360 * UnityEngine.Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);

		// Monster closets accept the candidate without the surface and overlap checks.
		if (Spawner1.GetSectionType(owner, vs) == LevelSection.SectionType.MonsterCloset) {
			return vs;
		}

		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.5f)) {
			return null;
		}

		// Rejects the spot if any collider overlaps a sphere of radius 1.5 centred 1.7 units above
		// the hit.
		bool sphereOverlap = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
		if (sphereOverlap) {
			return null;
		}

		return vs;
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
		PointOctree<GameObject> oct = Spawn.Owner.myOctree;
		Vector3 pos = Spawn.GetPositionInRoom(G);
		// Space is checked only when the room has an octree; distances pair with the types by
		// index: 10 for Glutton2_Controller and Turret_Controller, 6 for Hive1, 4 for BigFire.
		if (oct != null && !Spawn.Owner.HasSufficientSpace(pos, new Type[] {typeof(Glutton2_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire)}, new float [] {10, 10, 6, 4})) {
			return false;
		}

		return true;
	}

	public void StoreBakedData(List<ValidSpawn> spawns) {
		
	}

	public void PlacedByGeneration (ValidSpawn VS) {
		if (myGluttonType != GluttonType.Infected && LevelGenManager.Random != null) {
			// These are two separate draws. Above 0.8 on the first (about 20%) gives a Scientist;
			// otherwise the second gives Armor with probability ArmorSpawnRate, so a rate of 0.25
			// yields about 0.8 × 0.25 = 20% Armor overall.
			if (LevelGenManager.Random.NextDouble () > 0.8) {
				myGluttonType = GluttonType.Scientist;
				SetSkin ();
			}
			else if (LevelGenManager.Random.NextDouble () > 1 - ArmorSpawnRate) {
				myGluttonType = GluttonType.Armor;
				SetSkin ();
			}
		}
	}

	public override void SetSkin () {
		base.SetSkin ();
	}

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		return null;
	}
}
