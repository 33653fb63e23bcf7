using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Level-generation spawnable for the weapon upgrade machine, which also runs the hand-over, rumble
/// and return of the player's gun at play time.
/// </summary>
public class UpgradeSpawnable : MonoBehaviour, ISpawnable
{

	public Transform[] GunPoints;

	/// <summary>
	/// Fire-mode indices: primaries use 1..3 and secondaries are shifted by 4 into 5..7, so both
	/// share one 0..7 child index space in ReplicateGun. -1 means unset.
	/// </summary>
	protected int IncomingPrimary = -1, IncompingSecondary = -1, OutPrimary = -1, OutSecondary = -1;

	protected UpgradeWeaponTypes Upgrader;

	protected bool routineDone;

	protected bool givenFists;

	/// <summary>
	/// Static, so it is shared by every machine in the scene; ResetRNG clears it between levels.
	/// </summary>
	public static bool hasGun = false;

	public bool Luftenstein;

	public GameObject arcadeMachine;

	public Renderer[] Signs;

	public Texture2D[] PrimaryTexShotgun;
	public Texture2D[] PrimaryTexMachinegun;
	public Texture2D[] PrimaryTexRailun;

	public Texture2D[] SecondaryTexShotgun;
	public Texture2D[] SecondaryTexMachinegun;
	public Texture2D[] SecondaryTexRailgun;

	private Vector3 AudioCenter;

	protected bool _SignSet;

	private AudioSource InnerWorkings, Drumroll;
	private bool TadaPlayed;

	// Four tests for whether we should spawn an object, each implement one of these depending on the spawn rules

	// AT LEAST ONE OF THESE FOUR TEST METHODS MUST BE IMPLEMENTED!! OTHERWISE THIS IS BASICALLY USELESS
	// You really only need to implement the tests you intend to use---others can just return the default value here

	// Whether we should spawn this during baked placement.  We're given the center of the sphere test, the hit it came from (where you check the surface normal)
	// the LevelNode1 it's in, and the Spawner1 it came from, since these are likely to be useful.  To place this object in games, return a ValidSpawn
	// whose GameObject is the same object being passed here, but with a rotation and position that do not conflict with other objects, usually based off the position 
	// in the hit.  The invariant to hold here is that only a valid spawn for THIS spawngroup should be returned.  Return null otherwise.
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner) {
		Quaternion rot = Quaternion.LookRotation(Hit.normal);
		Vector3 up = rot * Vector3.up;
		Vector3 down = rot * Vector3.down;

		bool HitWallBelow = false;
		if (canyonSpawnRules) {
			// Cast forward to see if we have the right surface
			Vector3 hitNormal = Hit.point - Position;
			hitNormal = hitNormal.normalized;
			// On canyon rules a wall hit must have cliff material within 3 units below it to
			// count; otherwise the machine is placed on open ground away from cliffs.
			if (Spawner1.ConvertToSpawnType(hitNormal) == SpawnType.Wall) {
				// Raycast down by three instead, and see if we hit a cliff material
				RaycastHit sideHit;
				if (Physics.Raycast(new Ray(Position, down), out sideHit, 3f)) {
					if (!CanyonSpawnHelper.DoesRayHitUseMaterial(sideHit, canyonMatsToSpawnAsIcarus))
						return null;
					HitWallBelow = true;
				} else {
					// We didn't spawn on a back wall with cliff material. Return null.
					return null;
				}
			} else {
				// We didn't even hit a cliff face. Check if we hit a cliff material and if so, you shouldn't spawn here.
				if (CanyonSpawnHelper.DoesRayHitUseMaterial(Hit, canyonMatsToSpawnAsIcarus))
					return null;

				// Give 2.5 units above us a little bit of leeway to make sure the upgrade machine isn't spawning QUITE on the wall above it
				if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 5f, 0.5f))
					return null;

				// This object is big and will clip into the ground if it's not flat. We can just do a sphere to test for it instead.
				var isClipping = Physics.CheckSphere(Hit.point + new Vector3(0f, 2.7f, 0f), 2.5f);
				if (isClipping)
					return null;

				// Ground placements return at once with no savedParams, which PlacedByGeneration
				// reads as the cue to tilt and sink the machine.
				var hitWallRot = Quaternion.LookRotation(down, Hit.normal);

				// We successfully identified the volume of space as valid. Now we need the object's position once it spawns in IRL.
				// That happens in PlacedByGen()
				return new ValidSpawn(this.gameObject, hitWallRot, Hit.point, Node, Spawner);
			}
		}

		// If it's not a wall, check if it's a ground
		if (!canyonSpawnRules || HitWallBelow) {
			RaycastHit wallHit;
			// Starts 1.1 units off the surface along its normal and casts 3 units down in
			// hit-local space to find the floor in front of the wall.
			Ray backToFrontRay = new Ray(Hit.point + Hit.normal * 1.1f, rot * Vector3.down);
			if (Physics.Raycast(backToFrontRay, out wallHit, 3f)) {
				if (Physics.CheckSphere(wallHit.point + up * 1.6f + Hit.normal * 0.5f, 1.5f))
					return null;

				// We need to build a space that's still kind of cramped in front of where the floor will be
				// because the room is highly variable in terms of how close we can spawn in front of a wall
				if (Spawner1.DoesSurfaceBreakHeightVariance(wallHit.normal, wallHit.point + Hit.normal * 0.5f, backToFrontRay.origin + Hit.normal * 0.5f, 1.5f, 0.1f))
					return null;

				if (Spawner1.DoesSurfaceBreakHeightVariance(wallHit.normal, wallHit.point + Hit.normal * 2.5f, backToFrontRay.origin + Hit.normal * 2.5f, 1.5f, 0.1f))
					return null;

				// Check that we hit floor in front of it
				Ray frontToBackRay = new Ray(wallHit.point + up * 1.6f, -Hit.normal); // This will shoot TOWARDS the open playable area of the room
																					  // We'll use this to confirm we landed on the floor

				RaycastHit floorHit;
				if (Physics.Raycast(frontToBackRay, out floorHit, 2f)) {
					if (Spawner1.DoesSurfaceBreakHeightVariance(floorHit, frontToBackRay.origin, 1.5f, 0.1f)) {
						return null; // This test doesn't really work if you're at all above the floor---like if you're up on a HIGHWALL
					}
				} else {
					return null;
				}

				// The capsule runs from 0.5 to 4 units out from the wall at 1.6 height, keeping
				// the player's approach clear.
				if (Physics.CheckCapsule(wallHit.point + up * 1.6f + Hit.normal * 0.5f, wallHit.point + up * 1.6f + Hit.normal * 4f, 1.5f)) {
					return null;
				}

				bool allowRight = false, allowLeft = false;

				Ray rightOut = new Ray(wallHit.point + Vector3.up * 0.1f, Quaternion.AngleAxis(90f, Vector3.up) * Hit.normal);
				Ray leftOut = new Ray(wallHit.point + Vector3.up * 0.1f, Quaternion.AngleAxis(-90f, Vector3.up) * Hit.normal);

				RaycastHit rightSide;
				if (Physics.Raycast(rightOut, out rightSide, 3)) {
					// A convex MeshCollider hit marks the side as blocked. A non-mesh collider
					// throws on the cast, is swallowed, and counts as open.
					bool isNonConvexIntruder = false;
					try {
						if (rightSide.collider.gameObject.GetComponent<ScriptedMovement>() != null) {
							return null;
						}
						MeshCollider m = (MeshCollider)rightSide.collider;
						if (m.convex) { //we'll call a regular collider nonConvex. Also, accidentally hitting yourself
							isNonConvexIntruder = true;
						}
					} catch { }//whatever

					if (!isNonConvexIntruder) {
						allowRight = true;
					}
				}
				// Check everywhere the raycast info overflows and wouldn't hit
				if (!allowRight) {
					// If the side is blocked, it is still allowed when the point 3 units out has
					// no ground within 1 unit below, meaning the side cast ran off an edge.
					if (!Physics.Raycast(rightOut.GetPoint(3), down, 1)) {
						allowRight = true;
					}
				}

				RaycastHit leftSide;
				if (Physics.Raycast(leftOut, out leftSide, 3)) {
					bool isNonConvexIntruder = false;
					try {
						ScriptedMovement SM = leftSide.collider.gameObject.GetComponent<ScriptedMovement>();
						if (SM != null)
							return null;

						MeshCollider m = (MeshCollider)leftSide.collider;
						if (m.convex) { //we'll call a regular collider nonConvex. Also, accidentally hitting yourself
							isNonConvexIntruder = true;
						}
					} catch { }//whatever

					if (!isNonConvexIntruder) {
						allowLeft = true;
					}
				}
				if (!allowLeft) {
					if (!Physics.Raycast(leftOut.GetPoint(3), down, 1)) {
						allowLeft = true;
					}
				}

				Ray rightOutDiag = new Ray(wallHit.point + up * 0.1f, Quaternion.AngleAxis(35f, Vector3.up) * Hit.normal);
				Ray leftOutDiag = new Ray(wallHit.point + up * 0.1f, Quaternion.AngleAxis(-35f, Vector3.up) * Hit.normal);

				// A side still blocked needs the 35 degree diagonal clear for 6 units and ground
				// within 1.5 units below its end, or the spot is rejected.
				if (!allowRight) {
					if (Physics.Raycast(rightOutDiag, 6)) {
						return null;
					}
					if (!Physics.Raycast(rightOutDiag.GetPoint(6), down, 1.5f)) {
						return null;
					}
				}
				if (!allowLeft) {
					if (Physics.Raycast(leftOutDiag, 6)) {
						return null;
					}
					if (!Physics.Raycast(leftOutDiag.GetPoint(6), down, 1.5f)) {
						return null;
					}
				}

				RaycastHit[] allHits = Physics.SphereCastAll(new Ray(wallHit.point + up, -Hit.normal), 1.5f, 1);
				for (int i = 0; i < allHits.Length; i++) {
					// Scripted-movement objects reject the spot unless they are also monster
					// closets.
					if (allHits[i].collider.gameObject.GetComponent<ScriptedMovement>() != null && allHits[i].collider.gameObject.GetComponent<MonsterCloset>() == null) {
						return null;
					}
				}

				// Make sure we're standing on legit terrain, and not, for instance, lava---this was making bad spawns before
				RaycastHit floorCheck;
				if (!Physics.Raycast(new Ray(wallHit.point + up, down), out floorCheck, 3f)) {
					// We didn't find any ground, so don't spawn
					return null;
				}

				// Check for world boundary
				Ray surfaceCheck = new Ray(wallHit.point + Hit.normal + Vector3.up * 4.0f, Vector3.down);
				RaycastHit surfaceCheckHit;
				// Triggers are included here so that water volumes are hit by the cast.
				if (Physics.Raycast(surfaceCheck, out surfaceCheckHit, 10.0f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide)) {
					if (surfaceCheckHit.collider.isTrigger) {
						// Check for Pain Water, and don't spawn if necessary
						var paintBrush = surfaceCheckHit.collider.GetComponent<PainTouch>();
						if (paintBrush != null) {
							return null;
						}
						// Also sanity-check for deep acid water
						var reallyRealWater = surfaceCheckHit.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>();
						if (reallyRealWater != null) {
							return null;
						}
					}
				}

				// This will be fun here, because we'll use a different axis (based on the natural room height) for the up vector

				ValidSpawn arcadeMachineSpawn = new ValidSpawn(this.gameObject, Quaternion.LookRotation(Hit.normal, floorCheck.normal), wallHit.point, Node, Spawner); // pointing this inward from the wall, i'm pretty sure this is it
				// With canyon rules, the wall spawn carries a non-null savedParams. SuggestSpawn
				// only picks such spawns, and PlacedByGeneration skips the random tilt for them.
				if (canyonSpawnRules) {
					// Give this the saved params array as default
					arcadeMachineSpawn.savedParams = new float[1];
				}
				return arcadeMachineSpawn;
			}
		}

		return null;
	}

	public void ManuallyPlaced() {
		// Passing null is only valid while canyonSpawnRules is off, because PlacedByGeneration
		// reads VS.savedParams when it is on.
		PlacedByGeneration(null);
	}

	// Whether we should spawn this during gameplay.  We're given the ValidSpawn from a bunch of game-time checks (objects within range, is it on a player's
	// screen, etc) and the position in the room that it would spawn.  The invariant to hold here is that RuntimeSpawnTest should return true if we pass
	// additional tests.  Remember, this Spawn might have been from a totally different room!
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
		Vector3 Forward = Spawn.GetRotationInRoom() * Vector3.forward;
		Vector3 Right = Spawn.GetRotationInRoom() * Vector3.right;
		Vector3 FloorPos = Spawn.GetPositionInRoom(G);
		FloorPos += Vector3.up;

		PointOctree<GameObject> spawnTree = (Spawn.Owner).myOctree;
		if (spawnTree != null) {
			// The two arrays pair up by index: benches need 10 units of space and every other
			// listed type needs 5.
			if (!Spawn.Owner.HasSufficientSpace(FloorPos, new[] { typeof(Bench), typeof(ScrapCrate), typeof(TestKeyCard), typeof(BigFire), typeof(SparkSpawnable), typeof(UpgradeSpawnable) }, new[] { 10.0f, 5f, 5f, 5f, 5f, 5f }))
				return false;
		}

		// Three rays, 1 unit apart across the face, must each hit something behind within 1.5
		// units, so the machine backs onto a solid wall that is not a key door.
		Ray rayOne = new Ray(FloorPos - Right, -Forward);
		Ray rayTwo = new Ray(FloorPos, -Forward);
		Ray rayThree = new Ray(FloorPos + Right, -Forward);

		RaycastHit hit;
		if (Physics.Raycast(rayOne, out hit, 1.5f)) {
			// We hit something; don't spawn in front of a key door
			if ((hit.collider.transform.root).GetComponent<KeyDoor>() != null)
				return false;
		} else {
			return false;
		}

		if (Physics.Raycast(rayTwo, out hit, 1.5f)) {
			// We hit something; don't spawn in front of a key door
			if ((hit.collider.transform.root).GetComponent<KeyDoor>() != null)
				return false;
		} else {
			return false;
		}

		if (Physics.Raycast(rayThree, out hit, 1.5f)) {
			// We hit something; don't spawn in front of a key door
			if ((hit.collider.transform.root).GetComponent<KeyDoor>() != null)
				return false;
		} else {
			return false;
		}

		Ray rayFour = new Ray(FloorPos, Vector3.down);

		if (Physics.Raycast(rayFour, out hit, 4f)) {
			// The machine is parented to whatever lies below so that it moves with that object.
			G.transform.parent = hit.collider.transform;
		}
		return true;
	}

	public void StoreBakedData(List<ValidSpawn> Spawns) { }

	// With canyon spawn rules, pick one of the remembered spawns that carries saved params.
	// Otherwise, just return null
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		if (canyonSpawnRules) {
			var chosenRoom = SeededRandom.GetSeededRandom(RoomsAndSpawners, LevelGenManager.Random.NextDouble());
			// Throws if the chosen room has no spawner for this object; First has no fallback.
			var spawnerWithUpgradeSpawnable = chosenRoom.MySpawns.Where(s => s.ObjectToSpawn == this.gameObject).First();
			// Sector zero is used because manual spawns carry no sector.
			Serializable.SerializableList sectorZeroList = spawnerWithUpgradeSpawnable.spawnsBySector[0]; // Use sector zero because manual spawns don't need a sector, see Spawner1.PlacedObject().
			var withSavedParams = sectorZeroList.myList.Where(vs => vs.savedParams != null);
			if (withSavedParams != null) {
				var validSavedParamSpawns = withSavedParams.ToList();
				if (validSavedParamSpawns.Count > 0)
					return SeededRandom.GetSeededRandom(validSavedParamSpawns, LevelGenManager.Random.NextDouble());
			}
		}
		return null;
	}

	#region My Supplementary Methods
	/// <summary>
	/// Static state alternates machines between primary (1) and secondary (-1) offers, and prevPick
	/// stops a mode being offered twice in a level until ResetRNG.
	/// </summary>
	protected static int PrevMachine = 0;
	protected static List<int> prevPick = new List<int>();

	private float rumble = 0.02f;
	private bool Rumbling = true;

	//Start
	protected Vector3 StartPos = Vector3.zero;

	private void Start() {
		// StartPos is kept when PlacedByGeneration already set it before Start runs.
		if (StartPos == Vector3.zero) {
			StartPos = transform.position;
		}
	}

	private string WeaponTaken = string.Empty;
	private void TryUseMachine() {
		string currentName = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();
		bool hasWeapon = false;
		// Only these four primary weapon names can be inserted; anything else is ignored.
		if (currentName == "StrafeMachineGun" || currentName == "StrafeShotgun" || currentName == "StrafeRailgun" || currentName == "StrafePrimaryNoAmmo") {
			hasWeapon = true;
		}
		if (hasWeapon == false) {
			return;
		}
		AudioCenter = Signs[0].transform.position; // HACK: Hardcoding the upgrade machine sign since it's now the same object level generation uses.

		Strafe_Utils.PlayAudioAt("GunUpgrade_Insert01", AudioCenter + transform.up * -0.5f + transform.forward * 0.25f, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);

		UpgradeWeaponTypes Upgrade = StrafeMan_Controller.playerComponent.UpgradeWeaponType;

		vp_FPWeapon wep = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get();

		WeaponTaken = currentName;
		// All four primaries are removed, so the player ends with none whichever was held.
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "StrafeMachineGun", 1 });
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "StrafeRailgun", 1 });
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "StrafeShotgun", 1 });
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "StrafePrimaryNoAmmo", 1 });

		IncomingPrimary = Upgrade.currentPrimaryFire;
		// The stored secondary is kept in the +4 shifted form.
		IncompingSecondary = Upgrade.currentSecondaryFire + 4;
		wep.Wield(false);
		if (wep.transform.parent.gameObject.activeSelf) {
			vp_Timer.In(.2f, () => { wep.transform.parent.gameObject.SetActive(false); }, null);
		}
		StrafeMan_Controller.playerGameObject.GetComponentInChildren<vp_FPWeaponHandler>().forceOffCurrentWeaponID();
		UpgradeSpawnable.hasGun = true;
		Upgrader = Upgrade;
		ReplicateGun(IncomingPrimary, IncompingSecondary);
		// randI is 0 or 1, and randW is one of 0.25, 0.5, 0.75 or 1, because Random.Range with
		// ints excludes the upper bound.
		float randI = Random.Range(0, 2) / (1f);
		GetComponentInChildren<Animator>().SetFloat("RandomInsert", randI);
		float randW = Random.Range(1, 5) / (4f);
		GetComponentInChildren<Animator>().SetFloat("RandomWait", randW);
		vp_Timer.In(0.3f, () => { GetComponentInChildren<Animator>().SetTrigger("PutGunAway"); });
		vp_Timer.In(5f, () => { GetComponentInChildren<Animator>().SetTrigger("GetUpgradedGun"); });
	}

	//Animation Events
	public void AE_OpenTrap() {
		Debug.Log("Open Trap Door");
		Strafe_Utils.PlayAudioAt("GunUpgrade_TrapOpen", AudioCenter + transform.up * -0.5f + transform.forward * 0.25f, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);

	}
	public void AE_CloseTrap() {
		Debug.Log("Close Trap Door");
		Strafe_Utils.PlayAudioAt("GunUpgrade_TrapClose", AudioCenter + transform.up * -0.5f + transform.forward * 0.25f, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);

	}

	private void Update() {
		// The sign is set only once a primary is chosen and this machine has an offer; the player
		// may choose a primary after the machine spawns.
		if (!_SignSet) { //re-check to see if the gun the player has is no longer choosen
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.UnChoosen) {
				if (OutPrimary != -1 || OutSecondary != -1) {
					_SignSet = true;
					SetSign();

				}
			}
		}

		// IncomingPrimary stays non -1 after a use, so each machine takes a gun only once.
		if (Input.GetButtonDown("Interact") && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 2.5f && IncomingPrimary == -1)
		{
			TryUseMachine();
		}

		if (hasGun && routineDone) {
			if (!TadaPlayed) {
				TadaPlayed = true;
				Destroy(Drumroll);
				Strafe_Utils.PlayAudioAt("GunUpgrade_TaDaa", AudioCenter, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);
			}
		}
		// The gun returns only while the player stands within 2.5 units after the routine ends.
		if (hasGun && routineDone && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 2.5f) {
			hasGun = false;
			StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { WeaponTaken, 1 });
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(WeaponTaken);
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "MeleeFists", 1 });
			TurnOffGuns();
		}
		// Fists are handed over once, by the machine that took the gun, on the first frame after.
		if (hasGun && !givenFists && IncomingPrimary != -1) {
			givenFists = true;
			StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "MeleeFists", 1 });
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("MeleeFists");
		}
	}
	//vibrating

	public void AE_StartRumble() {
		vp_Timer.In(0.3f, () => { StartCoroutine(Rumble()); });
	}

	public void AE_DoneWait() {
		Rumbling = false;
		// Only one of OutPrimary and OutSecondary is ever set, so the gun gets the offered mode
		// and keeps its other one. The -4 converts a secondary back to its 1..3 form.
		if (OutSecondary != -1) //prev Primary
		{
			Upgrader.SetPrimary(IncomingPrimary);
			Upgrader.SetSecondary(OutSecondary - 4);
			ReplicateGun(IncomingPrimary, OutSecondary);
		}
		if (OutPrimary != -1) {
			Upgrader.SetPrimary(OutPrimary);
			Upgrader.SetSecondary(IncompingSecondary - 4);
			ReplicateGun(OutPrimary, IncompingSecondary);
		}
		// The 2 second delay holds the return until the upgraded gun is shown.
		vp_Timer.In(2f, () => { routineDone = true; });
	}


	private void ReplicateGun(int primary, int secondary) {
		int CurrentGun = (int)StrafeMan_Controller.playerComponent.PrimaryWeapon;
		// Only primary weapon values 0..2 have a gun model; anything higher shows nothing.
		if (CurrentGun > 2) {
			return;
		}

		//left hand
		Transform leftHand = GunPoints[0];
		for (int i = 0; i < 3; i++) {
			if (i != CurrentGun)
				leftHand.GetChild(i).gameObject.SetActive(false);
			else {
				leftHand.GetChild(i).gameObject.SetActive(true);
				// Each gun model has 8 mode children, and only the primary and shifted secondary
				// indices stay visible.
				for (int j = 0; j < 8; j++) {
					if (j != primary && j != secondary)
						leftHand.GetChild(i).GetChild(j).gameObject.SetActive(false);
					else
						leftHand.GetChild(i).GetChild(j).gameObject.SetActive(true);
				}
			}
		}

		//right hand
		Transform rightHand = GunPoints[1];
		for (int i = 0; i < 3; i++) {
			if (i != CurrentGun)
				rightHand.GetChild(i).gameObject.SetActive(false);
			else {
				rightHand.GetChild(i).gameObject.SetActive(true);
				for (int j = 0; j < 8; j++) {
					if (j != primary && j != secondary)
						rightHand.GetChild(i).GetChild(j).gameObject.SetActive(false);
					else
						rightHand.GetChild(i).GetChild(j).gameObject.SetActive(true);
				}
			}
		}
	}

	private void TurnOffGuns() {
		Transform leftHand = GunPoints[0];
		Transform rightHand = GunPoints[1];
		for (int i = 0; i < 3; i++) {
			leftHand.GetChild(i).gameObject.SetActive(false);
			rightHand.GetChild(i).gameObject.SetActive(false);
		}
	}

	public static void ResetRNG() {
		PrevMachine = 0;
		prevPick.Clear();
		hasGun = false;
	}

	private void PickRandomOut() {
		if (Luftenstein) {
			GameObject go = Instantiate(arcadeMachine, transform.position, transform.rotation) as GameObject;
			// The secret counts only on the first loop; on later loops the spawned arcade machine
			// is removed.
			if (LevelGenManager.TheLevelGenManager.loops == 0) {
				LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;

			} else {
				Destroy(go);
			}
			Destroy(gameObject);
			return;
		}
		// These run modes fix the player's weapons, so no machine is offered.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.AllPrimariesNothingElse || LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena || LevelGenManager.CurrentMod == LevelGenManager.RunMod.GunGame) {
			Destroy(gameObject);
			return;
		}

		if (PrevMachine == 0) {
			if (LevelGenManager.Random.NextDouble() < .50) {
				// Next(1, 4) yields 1..3. Child 0 is the primary variant and child 1 the
				// secondary, and the other one is hidden.
				OutPrimary = LevelGenManager.Random.Next(1, 4);
				transform.GetChild(1).gameObject.SetActive(false);
				PrevMachine = 1;
				prevPick.Add(OutPrimary);
			} else {
				OutSecondary = LevelGenManager.Random.Next(1, 4);
				OutSecondary = OutSecondary + 4;
				transform.GetChild(0).gameObject.SetActive(false);
				PrevMachine = -1;
				prevPick.Add(OutSecondary);
			}
		} else if (PrevMachine == -1) {
			// Once all three modes of a side were offered, that side's picks start over, so the
			// fourth machine of a side in a level can still draw one.
			if (prevPick.Contains(1) && prevPick.Contains(2) && prevPick.Contains(3))
				prevPick.RemoveAll(p => p < 4);
			do {
				OutPrimary = LevelGenManager.Random.Next(1, 4);
			} while (prevPick.Contains(OutPrimary));
			prevPick.Add(OutPrimary);
			transform.GetChild(1).gameObject.SetActive(false);
			PrevMachine = 1;
		} else if (PrevMachine == 1) {
			if (prevPick.Contains(5) && prevPick.Contains(6) && prevPick.Contains(7))
				prevPick.RemoveAll(p => p > 4);
			do {
				OutSecondary = LevelGenManager.Random.Next(1, 4);
				OutSecondary = OutSecondary + 4;
			} while (prevPick.Contains(OutSecondary));
			prevPick.Add(OutSecondary);
			transform.GetChild(0).gameObject.SetActive(false);
			PrevMachine = -1;
		}
	}

	protected void SetSign() {
		//safety stuff
		int ToChange = -1;
		bool t = false;
		if (OutPrimary != -1) {
			// ToChange maps 1..3 and 5..7 to texture indices 0..2; if both are set, the secondary
			// wins.
			ToChange = OutPrimary - 1;
			t = true;
		}
		if (OutSecondary != -1) {
			ToChange = OutSecondary - 5;
			t = false;
		}

		for (int i = 0; i < Signs.Length; i++) {
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun) {
				if (t)//primary
				{
					Signs[i].material.mainTexture = PrimaryTexMachinegun[ToChange];
				} else//secondary
				  {
					Signs[i].material.mainTexture = SecondaryTexMachinegun[ToChange];
				}
			} else if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun) {
				if (t)//primary
				{
					Signs[i].material.mainTexture = PrimaryTexShotgun[ToChange];
				} else//secondary
				  {
					Signs[i].material.mainTexture = SecondaryTexShotgun[ToChange];
				}
			} else if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun) {
				if (t)//primary
				{
					Signs[i].material.mainTexture = PrimaryTexRailun[ToChange];
				} else//secondary
				  {
					Signs[i].material.mainTexture = SecondaryTexRailgun[ToChange];
				}
			} else {
				// With no matching primary weapon the machine removes itself, except in
				// Luftenstein mode.
				if (!Luftenstein) {
					Destroy(this.gameObject);
				}
			}
		}
	}
	protected IEnumerator Rumble() {
		float waitTime = 0.05f;
		InnerWorkings = Strafe_Utils.PlayAudioAt("GunUpgrade_InnerWorkings_Loopable", AudioCenter + transform.up * -1, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false);
		Drumroll = Strafe_Utils.PlayAudioAt("GunUpgrade_DrumRollwHarp", AudioCenter, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false);
		Drumroll.loop = true;
		InnerWorkings.loop = true;
		while (Rumbling) {
			yield return new WaitForSeconds(waitTime);
			Vector3 randRumble = Random.insideUnitSphere * rumble;
			// The shake is at most 0.02 units and moves only horizontally, every 0.05 seconds,
			// until AE_DoneWait clears Rumbling.
			randRumble.y = 0;//Turned off y so it is not protruding through the floor
			transform.position = StartPos + randRumble;
		}
		// Drumroll outlives the rumble and is destroyed when the fanfare plays in Update.
		Destroy(InnerWorkings);
		transform.position = StartPos;
	}
	#endregion

	#region ISpawnable
	public GameObject SpawnableType {
		get { return this.gameObject; }
	}

	public bool canyonSpawnRules;
	public Material[] canyonMatsToSpawnAsIcarus;



	public string SpawnID {
		// make this unique from other spawnables
		get { return "UpgradeMachineSpawnable"; }
	}

	// Whether we can generate this object on a given surface type in the baked placement test, an optimization so we can do Octree tests quicker
	public bool AcceptableSpawntype(SpawnType type) {
		// Canyon rules also accept ground, because BakedPlacementTest has a separate ground
		// branch.
		if (!canyonSpawnRules) {
			if (type == SpawnType.Wall) { return true; }
		} else {
			if (type == SpawnType.Wall || type == SpawnType.Ground) { return true; }
		}
		return false;
	}

	public void PlacedByGeneration(ValidSpawn VS) {
		PickRandomOut();

		// Non-canyon placements and saved wall spawns keep their exact pose. A canyon ground spawn
		// gets a random tilt of up to 20 degrees on two axes and sinks 0.8 units.
		if (canyonSpawnRules && VS.savedParams == null) {
			// Apply offset to upgrade machine placement
			transform.rotation *= Quaternion.AngleAxis(UnityEngine.Random.value * -20f, Vector3.right);
			transform.rotation *= Quaternion.AngleAxis(UnityEngine.Random.value * -20f + 20f, Vector3.forward);
			transform.position -= transform.up * 0.8f; // Sink down slightly
		}

		// Resets the rumble origin to the final placed pose.
		StartPos = transform.position;
	}
	#endregion
}
