/*
 * Drives a ground enemy that reads the floor under it, switches its behavior tree between cave and
 * open modes, leaps at the player, and bursts apart when it dies. Start caches the "In Cave" tree
 * variable and arms the leap timer. FixedUpdate then runs three independent loops: a throttled
 * cave check, a throttled two-ray floor-normal sample, and a random leap trigger. The AE_ methods
 * are animation events that pause, boost and then restore motor speed and turning around a leap.
 * The spawnable members accept only ground placement and keep other large enemies at a distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Harvester_Controller : Enemy_Controller, IHandlesHealth, ISpawnable {

	[SerializeField]
	private Transform CastDownPoint1;
	[SerializeField]
	private Transform CastDownPoint2;
	[SerializeField]
	private Transform ModelTransform;
	[SerializeField]
	private GameObject PopUpParticleFX;
	[SerializeField]
	private AudioClip SeekSound;

	[SerializeField]
	private Transform TailTransformForFX;
	[SerializeField]
	private GameObject TailStruckGroundFX;
	[SerializeField]
	private GameObject TailPullOutGroundFX;

	[SerializeField]
	private int SunlightCheckFramerate = 15;
	/// <summary>
	/// Stays 0 unless Leaps is set, and FixedUpdate requires it to be above 0, so harvesters that
	/// do not leap never trigger a leap.
	/// </summary>
	private float nextStumbleTime;
	[SerializeField]
	private bool Leaps;

	[SerializeField]
	private float MinTimeInMode = 1.5f;
	private BehaviorDesigner.Runtime.SharedBool inCaveBTreeBool; 
	/// <summary>
	/// Floor normal built from two downward rays; it keeps its previous value whenever either ray
	/// misses.
	/// </summary>
	private Vector3 normalToSlerpTo = Vector3.up;
	private Vector3 prevNormalToSlerpTo = Vector3.up;
	private int sunlightCheckFrameCount = 0;
	private float lastModeChange = 0;

	[SerializeField]
	private int FloorOrientationCastsFramerate = 15;
	private int floorOrientationCheckFrameCount = 0;
	[SerializeField]
	private float ReorientationTime = 0.35f;

	[SerializeField]
	private float MinDeathPopUpForce = 3f;
	[SerializeField]
	private float MaxDeathPopUpForce = 7f;
	[SerializeField]
	private float PopUpForceVectorAngle = 35f;

	[SerializeField]
	private int NumGibsToPopOff = 2;
	[SerializeField]
	private float GibPopOffForce = 7.5f;

	[SerializeField]
	private float MinStumbleRate = 0.6f;
	[SerializeField]
	private float MaxStumbleRate = 1.5f;

	[SerializeField]
	private float LeapSpeedMultiplier = 1.5f;

//END OF INIT


	protected override void Start () {
		base.Start();
		GetComponent<HealthHandler>().declareInterest(this, 0);
		BehaviorDesigner.Runtime.BehaviorTree bt = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		// The `as` cast yields null when the tree has no SharedBool variable of that name.
		inCaveBTreeBool = bt.GetVariable("In Cave") as BehaviorDesigner.Runtime.SharedBool;
		bt.enabled = false;
		if (Leaps) {
			// With the defaults, the first leap attempt comes 0.6 to 1.5 seconds after Start.
			nextStumbleTime = Time.time + Random.Range(MinStumbleRate, MaxStumbleRate);
		}
	}

	protected override void LateUpdate() {
		base.LateUpdate();

		Vector3 targetRight = this.Transform.forward;
		// Removes the component of forward that lies along the floor normal. For example, forward
		// (0,0,1) and normal (0,0.707,0.707) give a dot of 0.707, leaving (0,-0.5,0.5), which
		// normalizes to (0,-0.707,0.707).
		targetRight -= normalToSlerpTo * Vector3.Dot(targetRight, normalToSlerpTo);
		targetRight.Normalize();

		prevNormalToSlerpTo = normalToSlerpTo;
	}

	protected override void FixedUpdate () {
		base.FixedUpdate();

		// With a rate of 15, the check runs on one call and then counts down 15 calls, so it runs
		// once every 16 fixed steps.
		if (sunlightCheckFrameCount <= 0 && SunlightCheckFramerate >= 0) {
			sunlightCheckFrameCount = SunlightCheckFramerate;

			// Even when a check is due, the tree variable is only written once MinTimeInMode has
			// passed since the last write.
			if (Time.time > lastModeChange) {
				inCaveBTreeBool.Value = CanyonUtils.Canyon_Utils.InCave(gameObject);
				lastModeChange = Time.time + MinTimeInMode;
			}

		} else {
			sunlightCheckFrameCount--;
		}

		if (floorOrientationCheckFrameCount <= 0) {
			floorOrientationCheckFrameCount = FloorOrientationCastsFramerate;

			RaycastHit hit1, hit2;
			// Layer mask 1 covers only layer 0, Default. Each ray looks at most 2 units down from
			// its cast point.
			bool success1 = Physics.Raycast(CastDownPoint1.position, Vector3.down, out hit1, 2f, 1);
			bool success2 = Physics.Raycast(CastDownPoint2.position, Vector3.down, out hit2, 2f, 1);
			
			if (success1 && success2) {
				// The sum of the two normals, normalized, bisects them. For example, (0,1,0) and
				// (0.6,0.8,0) sum to (0.6,1.8,0), which normalizes to about (0.316,0.949,0).
				normalToSlerpTo = hit1.normal + hit2.normal;
				normalToSlerpTo.Normalize();
			}

		} else {
			floorOrientationCheckFrameCount--;
		}


		// The timer is re-armed whether or not the trigger fires. The trigger needs the player
		// more than 5 units away and the leap state not already playing.
		if (m_EnemyPath.isSeeking && nextStumbleTime > 0f && Time.time > nextStumbleTime) {
			float distance = Vector3.Distance(transform.position, StrafeMan_Controller.playerGameObject.transform.position);

			if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Harvester Leap") && distance > 5f) 
				m_animator.SetTrigger("Leap");

			nextStumbleTime = Time.time + Random.Range(MinStumbleRate, MaxStumbleRate);
		}
	}
	
	public void handleDamage (ref HealthHandler.DamageInfo damageInfo) {
		if (damageInfo.Source == "falling") {
			damageInfo.Damage = 0f;
		}
	}


	/// <summary>
	/// Leap animation event. It boosts acceleration to RunSpeed times LeapSpeedMultiplier with
	/// turning locked, then restores both after 0.3 s. For example, RunSpeed 10 becomes 15 for 0.3
	/// s and then returns to 10, with turning speed set to 2 and the seek sound looping again.
	/// </summary>
	protected void AE_Leap() {

		vp_Timer.In(0.3f, delegate {
			// Unity's overloaded equality makes `this != null` false once the object is destroyed,
			// so the delayed callback leaves a dead harvester alone.
			if (this != null)
				MotorAcceleration = RunSpeed;
			if (this != null && this.m_EnemyPath != null) 
				this.m_EnemyPath.turningSpeed = 2f;

			if (this != null && SeekSound) {
				AudioSource source = GetComponent<AudioSource>();
				if (source != null) {
					source.loop = true;
					source.clip = SeekSound;
					source.Play();
				}
			}
		});
		if (this != null)
			MotorAcceleration = RunSpeed * LeapSpeedMultiplier;
		if (this != null && this.m_EnemyPath != null) 
			this.m_EnemyPath.turningSpeed = 0f;
	}

	/// <summary>
	/// Animation event ahead of the leap. It stops the motor and turning and silences the looping
	/// seek sound until AE_Leap's delayed callback restarts it.
	/// </summary>
	protected void AE_StopBeforeLeap() {
		if (this != null)
			MotorAcceleration = 0f;
		if (this != null && this.m_EnemyPath != null) 
			this.m_EnemyPath.turningSpeed = 0f;

		if (SeekSound) {
			AudioSource source = GetComponent<AudioSource>();
			source.Stop();
		}
	}


	protected override void die () {
		DeathPopUp();
		
		base.die();

		// Every AudioSource is removed. The mixer group of the last one is kept so the death cry
		// still goes through the same group; it stays null when there are none.
		AudioSource[] sources = GetComponents<AudioSource>();
		UnityEngine.Audio.AudioMixerGroup grp = null;
		foreach (AudioSource source in sources) {
			grp = source.outputAudioMixerGroup;
			Destroy(source);
		}
		// Integer Random.Range excludes its upper bound, so any index of Hurt_Large can be picked.
		// The cry is played through a helper at this position instead of a component on the
		// harvester.
		AudioSource sorces = Strafe_Utils.PlayAudioAt(Hurt_Large[Random.Range(0, Hurt_Large.Count)], transform.position, ForcedVolume, 5f, 0f, grp, true);
		sorces.spatialBlend = ForcedBlend;
	}


	private void DeathPopUp () {
		StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
		Vector3 direction = this.Transform.position - player.Transform.position;
		direction.Normalize();
		
		// The axis is horizontal and perpendicular to the player-to-harvester line. Rotating up by
		// a positive PopUpForceVectorAngle about it tilts the force away from the player, for
		// example 35° off vertical.
		Vector3 AxisOfForce = Vector3.Cross(Vector3.up, direction).normalized;
		Vector3 forceDirection = Quaternion.AngleAxis(PopUpForceVectorAngle, AxisOfForce) * Vector3.up;
		forceDirection.Normalize();
		Debug.DrawLine(Transform.position, Transform.position + forceDirection * 5f, Color.red, 1000f);
		
		// Each original transform gets its own impulse with a random magnitude between
		// MinDeathPopUpForce and MaxDeathPopUpForce.
		for (int i = 0; i < OriginalTransforms.Count; i++) {
			Transform t = OriginalTransforms[i];
			AttemptAddForce(forceDirection * Random.Range(MinDeathPopUpForce, MaxDeathPopUpForce), t.position, t, t.GetComponent<Collider>(), ForceMode.Impulse);
		}
		
		
		GameObject fx = Instantiate(PopUpParticleFX, Transform.position, Quaternion.LookRotation(forceDirection)) as GameObject;
		
		
		// Only spawners not yet gibbed are eligible.
		List<GibSpawner> gibsToPop = new List<GibSpawner>(gibSpawners.Length);
		for (int i = 0; i < gibSpawners.Length; i++) {
			GibSpawner gib = gibSpawners[i];
			if (!gib.Gibed) {
				gibsToPop.Add(gib);
			}
		}

		// For example, 5 eligible spawners with NumGibsToPopOff 2 give two random picks, while 1
		// eligible spawner gives one.
		int gibsToPopOff = Mathf.Min(gibsToPop.Count, NumGibsToPopOff);
		while (gibsToPop.Count > 0 && gibsToPopOff-- > 0) {
			GibSpawner gibToPop = gibsToPop[Random.Range(0, gibsToPop.Count)];
			gibToPop.SpawnForce = GibPopOffForce;
			gibToPop.LocalSpawnForceAxis = SpawnForceAxis.Y;
			gibToPop.Spawn();

			// The list is re-filtered after every Spawn, so a gib already spawned (Gibed is only set on
			// its next LateUpdate) is never picked again.
			for (int i = gibsToPop.Count - 1; gibsToPop.Count != 0 && i >= 0; i--) {
				if (gibsToPop[i].Gibed || gibsToPop[i].isSpawned) {
					gibsToPop.RemoveAt(i);
				}
			}
		}
		
	}

	

	/// <summary>
	/// Starts the seek clip looping on the first AudioSource on this object.
	/// </summary>
	public override void OnStartSeek (SeekType seekType) {
		base.OnStartSeek(seekType);

		if (SeekSound) {
			AudioSource source = GetComponent<AudioSource>();
			source.loop = true;
			source.clip = SeekSound;
			source.Play();
		}
	}


	/// <summary>
	/// Stops the source only while it is playing the seek clip, so other clips are left running.
	/// </summary>
	public override void OnEndSeek (SeekType seekType, bool success) {
		base.OnEndSeek (seekType, success);

		AudioSource source = GetComponent<AudioSource>();
		if (SeekSound != null) {
			if (source.isPlaying && source.clip == SeekSound) {
				source.Stop();
			}
		}
	}


	/// <summary>
	/// The ray starts 1 unit above the tail and reaches 1.5 units down on the Default layer, so it
	/// finds ground up to 0.5 units below the tail. The effect is aligned to the surface normal.
	/// </summary>
	public void AE_TailStruckGround () {
		if (TailTransformForFX == null || TailStruckGroundFX == null) {
			return;
		}

		Vector3 startPos = TailTransformForFX.position;
		Ray ray = new Ray(startPos + Vector3.up * 1f, Vector3.down);
		RaycastHit hit = new RaycastHit();

		if (Physics.Raycast(ray, out hit, 1.5f, 1)) {
			Vector3 position = hit.point;
			Vector3 normal = hit.normal;

			GameObject struckGround = Instantiate(TailStruckGroundFX, position, Quaternion.identity) as GameObject;
			struckGround.transform.up = normal;

		}
	}

	/// <summary>
	/// Spawns the struck-ground effect at the hit point and the pull-out effect 5 units above it,
	/// both aligned to the hit normal.
	/// </summary>
	public void AE_TailPullOutGround () {
		if (TailTransformForFX == null || TailStruckGroundFX == null || TailPullOutGroundFX == null) {
			return;
		}
		
		Vector3 startPos = TailTransformForFX.position;
		Ray ray = new Ray(startPos + Vector3.up * 1f, Vector3.down);
		RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(ray, out hit, 1.5f, 1)) {
			Vector3 position = hit.point;
			Vector3 normal = hit.normal;
			
			GameObject struckGround = Instantiate(TailStruckGroundFX, position, Quaternion.identity) as GameObject;
			struckGround.transform.up = normal;


			GameObject pullOutGround = Instantiate(TailPullOutGroundFX, position+Vector3.up*5f, Quaternion.identity) as GameObject;
			pullOutGround.transform.up = normal;
		}
	}


//SPAWNABLE
	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}

	public string SpawnID {
		get {
			// A fixed ID, not the object's name.
			return "Standard-Biped";
		}
	}

	public bool AcceptableSpawntype (SpawnType type) {
		if (type == SpawnType.Ground) {
			return true;
		}
		return false;
	}

	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner) {

		// The candidate gets a random yaw and sits 0.3 units above the hit point.
		ValidSpawn vs = new ValidSpawn(gameObject, Quaternion.Euler(0, 360f*Random.value, 0), Hit.point+new Vector3(0f, 0.3f, 0f), owner, Spawner);



		// Monster closets use a tighter height tolerance and a smaller clearance sphere (radius
		// 0.6 at 0.7 up) than other sections (radius 1.5 at 1.7 up). The sphere tests all layers.
		if (Spawner1.GetSectionType(owner, vs) == LevelSection.SectionType.MonsterCloset) {
			if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 0.3f, 0.5f)) {
				return null;
			}
			if (Physics.CheckSphere(Hit.point + new Vector3(0,0.7f,0), 0.6f)) {
				return null;
			}
			
			return vs;
		} else {
			if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f)) {
				return null;
			}
			
			bool overlap = Physics.CheckSphere(Hit.point + new Vector3(0,1.7f,0), 1.5f);
			if (overlap) {
				return null;
			}
			
			return vs;
		}


	}

	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G) {
		PointOctree<GameObject> octree = Spawn.Owner.myOctree;
		Vector3 oldPos = G.transform.position;
		Vector3 newPos = Spawn.GetPositionInRoom(G);
		
		// Each type pairs with the distance at the same index, for example another Harvester with
		// 20 and BigFire with 4. When the owner has no octree the test always passes.
		if (octree != null && !Spawn.Owner.HasSufficientSpace(newPos, 
		                                                      new System.Type[]{typeof(Glutton2_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire), 
			typeof(Harvester_Controller)}, 
		                                                      new float[]{10f, 10f, 6f, 4f, 20f})) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Baking and generation hooks that do nothing. SuggestSpawn always returns null.
	/// </summary>
	public void StoreBakedData (List<ValidSpawn> spawns) {
		
	}

	public void PlacedByGeneration (ValidSpawn VS) {
		
	}

	public ValidSpawn SuggestSpawn (List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		return null;
	}
}
