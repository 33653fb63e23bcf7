/*
 * Breakable crate that, once its health reaches zero, detaches and launches its lid and spawns an
 * item chosen at generation time (or again by weighted luck in RPG runs). It also acts as an
 * ISpawnable so level generation can place it on ground spots with enough free space. After
 * placement it watches the player's primary weapon once, swapping in the melee item for Wrench or
 * Fists. FixedUpdate keeps pulling the loose lid with scaled gravity and removes this component
 * when the lid sleeps or is gone.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class PowerUpCrate : MonoBehaviour, ISpawnable {

	public GameObject Top;
	public GameObject[] effectsToSpawn;
	public GameObject PowerUpToSpawn;
	public GameObject MeleeSpawn;
	public float randomAngleSpread;
	// Extra force, added or subtracted on start, up to this range
	public AudioSource topOpen;
	public float PlusOrMinusRandomRangeF;
	public MonsterCloset[] triggerFromWhatsInside;
	// Extra torque, added or subtracted on start, up to this range
	public float PlusOrMinusRandomRangeT;
	public float foodPickupDelay;
	public float gravityModifier = 1;
	private bool broken;
	public float UPForce = 10;
	public float Torque = 1;
	public float powerUpUpForce = 10;
	public float powerUpFoodForce = 5;
	private HealthHandler health;
	public bool randomizeOnStartNoSeed;
	private bool stopCheckingWeapon;
	protected Rigidbody topRigid;
	protected bool hasBeenPlaced;

	void Start(){
		health = this.gameObject.GetComponent<HealthHandler>();
		topRigid = Top.GetComponent<Rigidbody>();

	}

	void Update(){
		// The broken flag makes the break run only once.
		if (health.health <= 0 && !broken) {
			breakIt ();
		}
		// Waits until a primary weapon is chosen, then decides once.
		if (!stopCheckingWeapon && hasBeenPlaced) {
			if(StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.UnChoosen){
			
			if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Wrench ||
				StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists)
				PowerUpToSpawn = MeleeSpawn;
			
			stopCheckingWeapon = true;
			}
		}


	}

	void FixedUpdate() {
		// A missing lid body means the object is gone, so only this component is removed.
		if (topRigid == null) {
			//gameObject is dead already
			Destroy (this);
			return;
		}

		if (broken) {
			if (topRigid.IsSleeping()) {
				Destroy(this);
			}

			// Compensate for physics timestep
			float timescale = 1.0f + (Time.fixedDeltaTime - 0.02f) / 0.02f;
			topRigid.AddForce(Physics.gravity * gravityModifier * timescale);
		}
	}

	private void breakIt(){
		
		broken = true;
		//Destroy the joint because we don't want the top to move with the box anymore
		FixedJoint joint = Top.GetComponent<FixedJoint>();
		Destroy (joint);
		

		// The lid is turned randomly about z, then tilted up to randomAngleSpread about y, so its
		// forward gives a random launch direction; the saved rotation is restored after the force.
		Quaternion rotationTemp = Top.transform.rotation;

		Top.transform.Rotate(0, 0, Random.Range(0, 360));
		Top.transform.Rotate(0, Random.Range(-randomAngleSpread, randomAngleSpread), 0);


		topOpen.Play ();
		// Extra force, added or subtracted on start
		float randVal = Random.value * PlusOrMinusRandomRangeF * 2f - PlusOrMinusRandomRangeF;
		
		// Compensate for physics timestep
		float timescale = 1.0f + (Time.fixedDeltaTime - 0.02f) / 0.02f;
		
		// randVal lies in [-PlusOrMinusRandomRangeF, PlusOrMinusRandomRangeF]; dividing by
		// timescale doubles the force at a 0.01 step.
		topRigid.AddForce (Top.transform.forward * (UPForce + randVal) / timescale);
		Top.transform.rotation = rotationTemp;

		//Add torque
		randVal = Random.value * PlusOrMinusRandomRangeT * 2f - PlusOrMinusRandomRangeT;
		// insideUnitCircle is two-dimensional, so the torque has no z part.
		topRigid.AddTorque (Random.insideUnitCircle * (Torque + randVal) );
		Top.transform.parent = null;

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG)
		{
			WeightedRandom weighted = GetComponent<WeightedRandom>();
			// Raises the fifth entry's weight with Luck: Luck 0.5 gives weight 3.
			weighted.PossibleObjects[4].Weight = 1 + 4 * StrafeMan_Controller.playerComponent.Luck;
			PowerUpToSpawn = weighted.RandomObject(LevelGenManager.Random.NextDouble()) as GameObject;

		}
		//spawn new thing
		GameObject newSpawn = Instantiate(PowerUpToSpawn, Top.transform.position - Vector3.up*.4f, Quaternion.identity) as GameObject;
		newSpawn.layer = LayerNumber.Static;
		//the melee launches with the food force
		if(PowerUpToSpawn == MeleeSpawn){
			powerUpUpForce = powerUpFoodForce;
			newSpawn.GetComponent<FoodPickUp>().pickupDelay = foodPickupDelay;
		}
		powerUpUpForce/=timescale;
		newSpawn.GetComponentInChildren<Rigidbody>().AddForce(Top.transform.forward*powerUpUpForce);
		// Closets are told about the spawned item; empty slots are skipped.
		foreach(MonsterCloset mC in this.triggerFromWhatsInside){
			if(mC == null)
				continue;
			mC.DieOrPickup.Add (newSpawn);
		}
	}

	#region ISpawnable implementation

	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}

	public string SpawnID {
		get {
			return this.gameObject.name;
		}
	}

	public bool AcceptableSpawntype (SpawnType type)
	{
		// Only ground spots are accepted.
		if (type == SpawnType.Ground)
			return true;
		return false;
	}
	
	/// <summary>
	/// Rejects uneven ground, any collider within 2.5 units of a point 2.6 above the hit, or a
	/// trigger below that carries PainTouch or DynamicWater; otherwise places the crate 0.1 above
	/// the hit.
	/// </summary>
	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		
		Vector3 center = Hit.point + Vector3.up * 2.6f;
		if (Spawner1.DoesSurfaceBreakHeightVariance (Hit, Position, 2f, 0.1f))
			return null;
		
		if (Physics.CheckSphere (center, 2.5f))
			return null;
		
		Ray ray = new Ray (Hit.point + Hit.normal + Vector3.up * 3, Vector3.down);
		RaycastHit ignore;
		if (Physics.Raycast (ray, out ignore, 10, Strafe_Utils.AllLayersExcept (), QueryTriggerInteraction.Collide) && ignore.collider.isTrigger) {
			if (ignore.collider.GetComponent<PainTouch> () != null)
				return null;
			if (ignore.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
				return null;
		}
		
		return new ValidSpawn (SpawnableType, Quaternion.identity, Hit.point + Vector3.up * 0.1f, Node, Spawner){savedParams = new float[]{3f}};}
	
	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		
		Vector3 center = Spawn.GetPositionInRoom (G);
		// Each listed type needs its own clearance radius, matched by position in the two arrays;
		// skipped when the room has no octree.
		if (Spawn.Owner.myOctree != null && !Spawn.Owner.HasSufficientSpace (center, new Type[] { typeof(Bench), typeof(UpgradeSpawnable), typeof(ServerSpawner), typeof(FoodDispenser), typeof(PowerUpCrate), typeof(BigFire) }, new float[]{3f, 3f, 3f, 3f, 10, 5}))
			return false;
		
		return true;
	}

	#endregion

	#region ISpawnable baked spawning

	public void StoreBakedData (List<ValidSpawn> spawn)
	{}
	
	public void PlacedByGeneration (ValidSpawn VS)
	{
		// Picks the contained item at placement and enables the weapon check in Update.
		PowerUpToSpawn = GetComponent<WeightedRandom>().RandomObject(LevelGenManager.Random.NextDouble()) as GameObject;
		hasBeenPlaced = true;
	}

	#endregion

	#region ISpawnable runtime Spawning

	/// <summary>
	/// Never proposes runtime spawns.
	/// </summary>
	public ValidSpawn SuggestSpawn (List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{ return null; }

	#endregion
}
