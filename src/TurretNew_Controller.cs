/*
 * A walking turret enemy driven by a behaviour tree, whose "Target" variable sets both the head's
 * yaw and the firing direction Dir used by Shoot2. Animation-driven speed changes set its motor
 * acceleration, which also starts and stops the walking sound. When the merchant is angry it
 * becomes a tougher, faster variant. It also tells the level generator where it may spawn: on
 * fairly level ground with headroom, and away from other turrets and gluttons.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using DarkTonic.MasterAudio;

public class TurretNew_Controller : Enemy_Controller, IHandlesHealth, ISpawnable {

	public GameObject myBullet;

	public Transform MuzzleTransform;
	public Transform HeadTransform;
	protected Quaternion headDirection;

	protected float lastFireTime = -1;				//last time the turret fired...used to enforce the rate of fire.

	public GameObject myMuzzleFlash;

	public AudioSource WalkingSource;
	
	public GameObject[] DeathPrefabs;


	public TurretHeadBlast shootingAnimComponent;

	protected Vector3 DefaultLocalHeadPos = new Vector3(1.885178e-07f,  -0.01754784f,  0.8501f);

	public bool DeactivateOnDeath;
	protected bool Deactivated;
	
	public float minFireTimeLength = 0.5f;

	public bool turretBud = false;

	protected float defaultDamping;

	public Vector3 Dir;

	public GameObject MerchantBullet;

	public float MerchantSpeedMutliplier = 2;
	public float MerchantHealthMultiplier = 3;

	public bool DebugSetSkin = false;

	protected override void Start () {
		// Damping is saved before base.Start so AE_SpeedChange can restore it after setting it to
		// 1000 to stop.
		defaultDamping = MotorDamping;
		base.Start();
		// Starting the fire clock at spawn makes the first shot wait minFireTimeLength.
		lastFireTime = Time.time;
		// Since && binds before ||, this reads (angry and not a buddy) or DebugSetSkin.
		if (Merchant_Controller.Angry && !turretBud || DebugSetSkin) {
			SetSkin();
			myBullet = MerchantBullet;
			if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena) {
				myBullet =  EnemyRocket;
			}
			myHealth.health *= MerchantHealthMultiplier;
		}
		myHealth.declareInterest (this);

	}

	protected override void OnEnable() {
		base.OnEnable();
		// Rocket arena swaps the bullet again on each enable.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena) {
			myBullet =  EnemyRocket;
		}
	}

	
	public void Shoot2() {
		if (Deactivated) {
			return;
		}
		// Shots closer together than minFireTimeLength are dropped.
		if (Time.time - lastFireTime < minFireTimeLength) {
			return;
		}
		shootingAnimComponent.Fire();
		// Fires along Dir, which RotateHead aims at the target, not along the head's facing.
		GameObject x = vp_Utility.Instantiate(myBullet, MuzzleTransform.position, Quaternion.LookRotation(Dir)) as GameObject;
		if (x.GetComponent<IBulletOwner>() != null) {
			x.GetComponent<IBulletOwner>().owner = this.gameObject;
		}
		myMuzzleFlash.SetActive(true);
		Invoke ("turnOffMuzzle", 0.1f);
		lastFireTime = Time.time;
	}

	public void AE_SpeedChange(float f) {
		// With no current path, any requested speed becomes zero.
		if (GetComponent<Seeker>().GetCurrentPath() == null) {
			f = 0;
		}
		if (!turretBud) {
			// For example, f = 4 on an angry non-buddy turret is halved to 2 and doubled back to 4
			// by the default multiplier.
			f/=2;
		}
		if (Merchant_Controller.Angry && !turretBud || DebugSetSkin) {
			f *= MerchantSpeedMutliplier;
		}
		if (f == 0) {
			// Very high damping makes a zero-speed turret stop at once.
			MotorDamping = 1000;
		} else {
			MotorDamping = defaultDamping;
		}
		this.MotorAcceleration = f;
	}

	// Update is called once per frame
	protected override void LateUpdate () {
		RotateHead ();
		// The walking sound follows MotorAcceleration: it starts when the turret moves and stops
		// when it halts.
		if (MotorAcceleration > 0 && !WalkingSource.isPlaying) {
			WalkingSource.Play();
		}
		if (MotorAcceleration == 0 && WalkingSource.isPlaying) {
			WalkingSource.Stop();
		}
	}
	
	//This rotates the HEAD only, based upon the the blackboard "Target" object.
	private void RotateHead() {
		if (Deactivated) {
			return;
		}
		SharedTransform target = (SharedTransform)this.myBehaviorTree.GetVariable("Target");
		
		Transform myTarget = target.Value;
		if (myTarget != null) {
			Vector3 posOffset = HeadTransform.localPosition - DefaultLocalHeadPos;
			
			Quaternion headRot = HeadTransform.rotation;
			Vector3 originalRot = headRot.eulerAngles;
			
			Vector3 desiredDir = (myTarget.position - this.transform.position).normalized;
			float ymodifier = 0;
			CharacterController controller;
			if ((controller = myTarget.GetComponent<CharacterController>())) {
				// Aims a sixth of a CharacterController's height above its position, or a twelfth
				// in IAmJoby mode when the player is the original one.
				ymodifier = controller.height/6;
				if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby && StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman) {
					ymodifier = controller.height/12;
				}
			}
			Dir = (myTarget.position+Vector3.up*ymodifier - this.transform.position).normalized;
			
			Quaternion worldTarget = Quaternion.LookRotation(desiredDir);
			
			// Only the yaw of the look direction is kept, so the head turns about its vertical
			// axis only.
			desiredDir = worldTarget.eulerAngles;
			desiredDir.x = 0;
			desiredDir.z = 0;
			
			
			//last transform based on above.
			
			float newYRot = desiredDir.y - originalRot.y;
			
			HeadTransform.rotation  *= Quaternion.AngleAxis(newYRot, Vector3.up);
			
		}
	}
	
	protected void turnOffMuzzle() {
		myMuzzleFlash.SetActive(false);
	}

	protected override void die () {

		// A turret that deactivates on death stays in the scene, stopped and unable to aim or
		// fire, and plays its Dead animation.
		if (this.DeactivateOnDeath) {
			MotorAcceleration = 0;
			Deactivated = true;
			m_animator.SetBool ("Dead", true);
		} else {
			for (int i =0; i < DeathPrefabs.Length; i++) {
				GameObject DeadMan = Instantiate(DeathPrefabs[i], transform.position, transform.rotation) as GameObject;
				Rigidbody[] bodies = DeadMan.GetComponentsInChildren<Rigidbody>();

				for (int j =0; j < bodies.Length; j++) {
					bodies[j].transform.parent = null;
					// Each debris piece is detached and sent in a random direction with up to 12
					// units of upward speed.
					bodies[j].velocity = UnityEngine.Random.onUnitSphere*2 + Vector3.up*(UnityEngine.Random.value*12);
					bodies[j].angularVelocity = UnityEngine.Random.onUnitSphere*5;
					if (LevelGenManager.lowPerf) {
						// In low-performance mode debris is removed after 5 to 9 whole seconds,
						// since integer Random.Range excludes its upper bound.
						Destroy(bodies[j].gameObject, UnityEngine.Random.Range(5, 10));
					}
				}
			}

			if (EnemiesInLevel.Contains(this)) {
				EnemiesInLevel.Remove(this);
			}

			// The death callback runs only if the turret was not already marked dead.
			if (!dead && DeathCallback != null) {
				this.DeathCallback.Invoke(this);
			}
			
			Destroy (gameObject);
		}

		
	}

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
		if (type == SpawnType.Ground) {
			return true;
		}
		return false;
	}
	
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner) {
		
		// Spawn spots are rejected on uneven ground or when a 1.5-radius sphere 1.7 units above
		// the hit point touches anything.
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.5f)) {
			return null;
		}
		
		bool HeadInGeometry = Physics.CheckSphere(Hit.point + new Vector3(0,1.7f,0),1.5f);
		
		if (HeadInGeometry) {
			return null;
		}
		// Accepted spawns get a random yaw and sit 0.3 units above the surface.
		return new ValidSpawn(this.gameObject, Quaternion.Euler(0,360*UnityEngine.Random.value,0), Hit.point + new Vector3(0,0.3f,0), Node, Spawner);
	}
	
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
		PointOctree <GameObject> MyOctree = Spawn.Owner.myOctree;
		Vector3 Pos = Spawn.GetPositionInRoom(G);
		
		// When the room has an octree, the spot needs room from gluttons (3) and turrets (8);
		// without one it always passes.
		if (MyOctree!=null && !Spawn.Owner.HasSufficientSpace(Pos,new Type[]{typeof (Glutton_Controller),typeof (Turret_Controller)}, new float[]{3,8}))
			return false;
		
		
		return true;
		
	}
	
	public void StoreBakedData(List <ValidSpawn> spawns) {
		
	}
	
	public void PlacedByGeneration(ValidSpawn VS) {
		
	}
	
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		return null;
	}

	
	public void handleDamage(ref HealthHandler.DamageInfo damageInfo) {
		// A turret whose behaviour tree is disabled takes no damage.
		if ((this.myBehaviorTree != null) && (!this.myBehaviorTree.enabled)) {
			damageInfo.Damage = 0;
		}
	}
}
