/*
 * Runs a wall-mounted spawner that emits jellyfish, or homing rockets in the rocket arena mode,
 * plus optional bloodbags while the player is within 30 units. Update prunes the tracked spawns,
 * replaces the hive with its dead version once health reaches 0, and in the rocket arena drains
 * health while the player stands close. FixedUpdate starts the spawnEnemy coroutine, which for
 * spawnLength seconds of fixed steps rolls a small chance each step to spawn. Only jellies and
 * rockets are tracked against maxSpawnedAtOnce. The placement tests accept vertical walls with
 * floor and ceiling clearance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hive : MonoBehaviour, ISpawnable {

	public bool spawnsJelly;
	public bool spawnsBloodbag;

	public GameObject bloodbag;
	public GameObject jelly;

	public GameObject deadHive;

	public float spawnLength = 2;

	public Transform spawnLocation;

	private bool isSpawning;
	/// <summary>
	/// Gates only the start of a new spawning burst, not one already running.
	/// </summary>
	public bool canSpawn = true;

	Animator anim;
	HealthHandler myHealth;
	vp_FPController player;


	public float bakedSpawnHeight = 4;

	/// <summary>
	/// Holds jellies or rockets only; bloodbags are never added, so they do not count toward
	/// maxSpawnedAtOnce.
	/// </summary>
	List<GameObject> myspawns = new List<GameObject>();

	public int maxSpawnedAtOnce = 10;

//END OF INIT

	// Use this for initialization
	void Start () {
		anim = gameObject.GetComponent<Animator>();
		myHealth = gameObject.GetComponent<HealthHandler>();
		player = FindObjectOfType<vp_FPController>();
	}

	// Update is called once per frame
	void Update () {
		// Destroyed objects compare equal to null through Unity's overload, and inactive ones are
		// also dropped. Indices are removed in reverse order so each removal leaves the earlier
		// indices valid.
		List<int> removeTheseShits = new List<int>();
		for (var h = 0; h<myspawns.Count; h++) {
			if(myspawns[h] == null)
				removeTheseShits.Add(h);
			else if(!myspawns[h].activeSelf)
				removeTheseShits.Add(h);
		}

		removeTheseShits.Reverse();
		foreach (int i in removeTheseShits) {
			myspawns.RemoveAt(i);
		}

		// Destroy takes effect at the end of the frame, so Instantiate can still read this
		// transform.
		if (myHealth.health <= 0) {
			Destroy(gameObject);
			Instantiate(deadHive, transform.position, transform.rotation);
		}
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena) {
			player = FindObjectOfType<vp_FPController>();
			// In the rocket arena the hive loses 2 health per second while the player is within 5
			// units.
			if (Vector3.Distance(transform.position, player.transform.position) < 5) {
				myHealth.health -= Time.deltaTime * 2;
			}
		}
	}

	void FixedUpdate () {
		anim.SetBool("spawning", isSpawning);


		// Random.value > .1 gives about a 90% chance each fixed step once the other conditions
		// hold.
		if ((Vector3.Distance(transform.position, StrafeMan_Controller.playerGameObject.transform.position) < 30) && !isSpawning && myspawns.Count < maxSpawnedAtOnce && Random.value > .1f) {
			if (!canSpawn) { return; }
			StartCoroutine(spawnEnemy());
		}


	}


	IEnumerator spawnEnemy () {
		float time = 0;
		isSpawning = true;
		// Time only advances while under the cap; reaching the cap clears isSpawning and ends the
		// burst early.
		while(time < spawnLength && isSpawning){
			cleanUpSpawnList();
			if(myspawns.Count < maxSpawnedAtOnce){
				time += Time.fixedDeltaTime;
				// A 3% chance per step. For example, with a 0.02 s fixed step a 2 s burst has 100
				// steps and about three spawns.
				if (Random.value > 0.97) {
					// With both kinds enabled a coin flip picks one; with one kind enabled that
					// kind spawns; with neither, nothing spawns.
					if (spawnsJelly && spawnsBloodbag) {
						if (Random.value >= 0.5f) {
							spawnJelly();
						} else {
							spawnBloodbag();
						}
					} else {
						if (spawnsJelly) {
							spawnJelly();
						}
						if (spawnsBloodbag) {
							spawnBloodbag();
						}
					}
				}
			} else {
				isSpawning = false;
			}
			yield return new WaitForFixedUpdate();
			
		}
		isSpawning = false;
	}

	protected void cleanUpSpawnList () {
		List<int> removeTheseShits = new List<int>();
		for (int h = 0; h<myspawns.Count; h++) {
			if(myspawns[h] == null)
				removeTheseShits.Add(h);
			else if(!myspawns[h].activeSelf)
				removeTheseShits.Add(h);
		}
		
		removeTheseShits.Reverse();
		foreach (int i in removeTheseShits) {
			myspawns.RemoveAt(i);
		}
	}

	protected void spawnBloodbag () {
		GameObject bb = (GameObject)Instantiate(bloodbag, spawnLocation.position, Quaternion.LookRotation(this.transform.forward));
	}

	protected void spawnJelly () {
		GameObject jellyspawn;

		// The rocket arena spawns a homing rocket loaded from Resources in place of a jelly.
		if (LevelGenManager.CurrentMod != LevelGenManager.RunMod.RocketArena) {
			jellyspawn = (GameObject) Instantiate(jelly, spawnLocation.position, Quaternion.LookRotation(this.transform.forward));
			JellyFishAi jf = jellyspawn.GetComponent<JellyFishAi>();
			// The jelly reads this flag on its next Update and starts seeking.
			jf.startseek = true;
		} else {
			jellyspawn = (GameObject)Instantiate(Resources.Load("RocketHoming"), spawnLocation.position, Quaternion.LookRotation(transform.forward));
		}


		myspawns.Add(jellyspawn);
	}



//SPAWNABLE
	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}
	
	public string SpawnID {
		get {
			return name;
		}
	}
	
	public bool AcceptableSpawntype (SpawnType type) {
		if (type == SpawnType.Wall) {
			return true;
		}
		return false;
	}
	
	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner) {
		// Any nonzero vertical component in the normal rejects the surface, so only strictly
		// vertical walls qualify.
		if (Mathf.Abs(Hit.normal.y) > 0) {
			return null;
		}
		
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, .01f)) {
			return null;
		}
		
		// Checks for a 1-unit sphere of free space just in front of the wall.
		bool overlap = Physics.CheckSphere(Hit.point + Hit.normal * 1.01f, 1f);
		if (overlap) {
			return null;
		}
		
		Ray ray = new Ray(Hit.point + Hit.normal * .1f, Vector3.down);
		RaycastHit hit = new RaycastHit();
		
		// Requires a floor 5 to 30 units below; no hit within 30 units also rejects the spot.
		if (Physics.Raycast(ray, out hit, 30f)) {
			if (hit.distance < 5f) {
				return null;
			}
		} else {
			return null;
		}
		
		// Requires a ceiling 2.5 to 30 units above, on the same terms.
		ray = new Ray(Hit.point + Hit.normal * .1f, Vector3.up);
		if (Physics.Raycast(ray, out hit, 30f)) {
			if (hit.distance < 2.5f) {
				return null;
			}
		} else {
			return null;
		}
		
		// The hive faces outward along the wall normal.
		return new ValidSpawn(gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, owner, Spawner);
	}
	
	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G) {
		Vector3 forward = Spawn.GetRotationInRoom() * Vector3.forward;
		Vector3 position = Spawn.GetPositionInRoom(G);
		
		Ray ray = new Ray(position + forward * .1f, -forward);
		RaycastHit hit = new RaycastHit();
		
		// Casts 0.5 units back into the wall and parents the hive to whatever it hits, so it moves
		// with that object; a miss rejects the spawn.
		if (Physics.Raycast(ray, out hit, 0.5f, Strafe_Utils.AllLayersExcept(new int[]{LayerNumber.IgnorePlayerWeapons,LayerNumber.Items}))) {
			G.transform.parent = hit.collider.transform;
			return true;
		} else {
			return false;
		}
	}
	
	public void StoreBakedData (List<ValidSpawn> spawn) {}
	

	public void PlacedByGeneration (ValidSpawn VS) {
		
	}
	
	public ValidSpawn SuggestSpawn (List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		return null;
	}
}
