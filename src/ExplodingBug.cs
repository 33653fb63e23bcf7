/*
 * Drives a bug that crawls over surfaces near where it was placed, can be picked up as a throwable
 * item, and explodes on death. Placement goes through the ISpawnable members. PlacedByGeneration,
 * or Start when there is no level generator, runs _internalStart to snap the bug onto a World
 * surface. Each frame, Update either turns the bug toward a new heading (todir) while
 * checkCoolDown counts down, or steps it along its local down axis by Speed and re-snaps it with a
 * raycast; FixedUpdate starts random pauses through the same cooldown. A thrown copy skips all
 * crawling and damages itself on its first collision with anything outside the player.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ExplodingBug : MonoBehaviour, ISpawnable {
	public float Speed = 0.001f;
	/// <summary>
	/// A negative value means no turn or pause is running. Update and FixedUpdate set it to start
	/// one, and Update counts it down in seconds.
	/// </summary>
	float checkCoolDown = -1;
	public float tweenRotationSpeed = 1;
	/// <summary>
	/// Radius around StartingPos, measured at the probe point ahead of the bug; once the probe is
	/// past it, Update picks a new heading.
	/// </summary>
	public float MaxDistanceFromSpawn = 1;
	public float TurnSpeed = 1;
	/// <summary>
	/// Chance per FixedUpdate step of starting a pause, which lasts between 0 and
	/// randomStopMaxLength seconds.
	/// </summary>
	public float randomStopChance = 0.01f;
	public float randomStopMaxLength = 1;
	public float ExplosionRadius = 2;
	public float ExplosionDamage = 30;
	public float ExplosionForce = 100;
	public float ExplosionUpForce = 1;
	public AudioClip[] throwSounds;
	public AudioMixerGroup group;
	public float ThrowForce = 100;

	Vector3 StartingPos;

	public Transform Body;

	/// <summary>
	/// Heading as the local z Euler angle. Update re-applies it after every surface snap, so
	/// turning toward the normal cannot change it.
	/// </summary>
	public float Dir;

	public GameObject DeathPrefab;
	/// <summary>
	/// When true, Start launches the bug from the player's camera, and Update does nothing after
	/// clearing the animator flag.
	/// </summary>
	public bool Thrown;
	void Start ()
	{
		// Level generation calls _internalStart through PlacedByGeneration after placement, so it
		// only runs here when there is no generator and the bug was not thrown.
		if (!LevelGenManager.TheLevelGenManager && !Thrown) _internalStart();
		// This is fetched after the possible _internalStart call above, so _internalStart has to
		// null-check myanim.
		myanim = gameObject.GetComponentInChildren<Animator>();
		myHealthHandler = GetComponent<HealthHandler>();
		myHealthHandler.DamageCallbacks += Damage;
		if (Thrown)
		{
			// The bug is launched along the camera's forward at ThrowForce and then moved 0.4
			// ahead and 0.2 to the right of its spawn point.
			gameObject.GetComponent<Rigidbody>().velocity = StrafeMan_Controller.playerComponent.myCamera.transform.forward * ThrowForce;
			gameObject.layer = LayerNumber.Bullets;
			Vector3 vec = gameObject.transform.position;
			vec += StrafeMan_Controller.playerComponent.myCamera.transform.forward * 0.4f;
			vec += StrafeMan_Controller.playerComponent.myCamera.transform.right * 0.2f;
			gameObject.transform.position = vec;
			// Plays a random throw clip and parents the audio source to the bug, so the sound
			// follows it.
			AudioSource AS = Strafe_Utils.PlayAudioAt(throwSounds[UnityEngine.Random.Range(0, throwSounds.Length)],
													  transform.position, 1, 10, 0, group, true);
			AS.spatialBlend = 0.4f;
			AS.gameObject.transform.parent = gameObject.transform;
		}
	}

	// Use this for initialization
	void _internalStart() {
		Dir = transform.rotation.eulerAngles.z;
		// StartingPos becomes the centre of the wander radius that CheckOutOfRange tests.
		StartingPos = transform.position;
		// Sets the vp_Switch to target this object with the message GiveBug, the name of the
		// pickup method below.
		mySwitch = GetComponent<vp_Switch>();
		mySwitch.Target = gameObject;
		mySwitch.TargetMessage = "GiveBug";
		// The ray starts 0.1 along forward (position minus negative forward) and Speed along local
		// down, and is cast back along -forward to find the surface one step ahead. Only the World
		// layer counts, and a miss within 2 units destroys the bug.
		myRay = new Ray(transform.position - -transform.forward * 0.1f - transform.up * Speed, 
		                -transform.forward);
		if (Physics.Raycast(myRay, out Hit, 2, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
		{
			transform.position = Hit.point;
			if (myanim != null) myanim.SetBool("Moving", true);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Hit.normal), tweenRotationSpeed);
		}
		else
		{
			GameObject.Destroy(gameObject);
		}
	}
	Ray myRay;
	RaycastHit Hit;
	HealthHandler myHealthHandler;
	Animator myanim;
	float todir;
	bool forcedStop;
	vp_Switch mySwitch;
	// Update is called once per frame
	void Update ()
	{
		// Cleared every frame; only a successful movement snap sets it again, so the walk
		// animation plays only while the bug moves.
		if (myanim != null) myanim.SetBool("Moving", false);
		if (Thrown) return;
		// Once parented, the rigidbody switches to physics with gravity, which also lets
		// OnCollisionEnter act, since that method ignores kinematic bodies.
		if (transform.parent != null)
		{
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<Rigidbody>().useGravity = true;

		}
		// The heading before any range correction; it is restored after the search, so the bug
		// turns to the new heading gradually.
		Vector3 rot = transform.rotation.eulerAngles;
		// CheckOutOfRange has already picked one random heading; the loop tries up to 200 more
		// until the probe is back in range, keeping the last try if none fits.
		if (checkCoolDown < 0 && CheckOutOfRange(true))
		{
			for (int i = 0; i < 200; i++)
			{
				if (!CheckOutOfRange(true))
					break;
			}
			// todir takes the heading that was found, the rotation goes back to rot, and a
			// cooldown of 50 caps the turn at 50 seconds.
			todir = transform.rotation.eulerAngles.z;
			transform.rotation = Quaternion.Euler(rot.x, rot.y, rot.z);
			checkCoolDown = 50;
			
		}
		if (checkCoolDown >= 0)
		{
			// While counting down, the bug does not move and turns toward todir by up to TurnSpeed
			// degrees per frame. A turn ends early once the rounded angles match (179.6 and 180.4
			// both round to 180). A random pause (forcedStop) ignores this check and runs its full
			// time; because todir equals Dir, the bug does not turn during it.
			checkCoolDown -= Time.deltaTime;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, todir), TurnSpeed);
			if (Mathf.Round(transform.rotation.eulerAngles.z) == Mathf.Round(todir) && !forcedStop) checkCoolDown = -1;
			Dir = transform.rotation.eulerAngles.z;
			return;
		}
		// Reached only when no turn or pause is active, so any forced stop is over.
		forcedStop = false;
		// The same probe as _internalStart but against all layers: a hit moves the bug one step,
		// and a miss leaves it where it is.
		myRay = new Ray(transform.position - -transform.forward*0.1f - transform.up*Speed, 
		                -transform.forward);
		if (Physics.Raycast(myRay, out Hit, 2))
		{
			transform.position = Hit.point;
			if (myanim != null) myanim.SetBool("Moving", true);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Hit.normal), tweenRotationSpeed);
		}
		// Restores the heading, since the LookRotation toward the normal may have changed the z
		// angle.
		transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, Dir);
	}

	bool CheckOutOfRange(bool checkDirection)
	{
		// The probe point is the same one the movement ray uses. With checkDirection set, an
		// out-of-range result also turns the bug to a new random heading at once.
		if (Vector3.Distance(transform.position - -transform.forward*0.1f - transform.up*Speed, StartingPos) > MaxDistanceFromSpawn)
		{
			if (checkDirection) NextDirection();
			return true;
		}
		return false;
	}

	void FixedUpdate()
	{
		// A pause can only start when no turn or pause is running; setting todir to Dir keeps the
		// heading during the pause.
		if (checkCoolDown < 0 && UnityEngine.Random.value < randomStopChance)
		{
			checkCoolDown = UnityEngine.Random.value*randomStopMaxLength;
			todir = Dir;
			forcedStop = true;
		}
	}

	void NextDirection()
	{
		// A random heading between 0 and 360 degrees, applied to z straight away.
		Dir = UnityEngine.Random.value*360;
		transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, Dir);
	}

	void Damage (ref HealthHandler.DamageInfo info)
	{
		// Acts only when this hit would take health to zero or below: it unsubscribes first,
		// spawns DeathPrefab, fires an attached Exploder if there is one, and then destroys the
		// bug.
		if (myHealthHandler.health - info.Damage <= 0)
		{
			myHealthHandler.DamageCallbacks -= Damage;
			Instantiate(DeathPrefab, transform.position, transform.rotation);
			Exploder exp = GetComponent<Exploder>();
			if (exp != null) exp.Explode();
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter (Collision c)
	{
		// Only a physics-driven bug (thrown or dropped) reacts. Anything under the player's root
		// is ignored, so touching the player never sets it off.
		if (!GetComponent<Rigidbody>().isKinematic)
		{
			if (c.gameObject.transform.root == StrafeMan_Controller.playerGameObject.transform) return;
			// Sends 1000 damage to its own HealthHandler, which reaches Damage through the
			// callback.
			myHealthHandler.sendDamage(gameObject, myHealthHandler, "Bug", 1000, false);
		}
	}

	public void GiveBug ()
	{
		// Adds one BugPickUp item and then tries to equip it. Only if equipping succeeds is one
		// round loaded and the crawling bug removed; otherwise the item stays added and the bug
		// remains.
		vp_FPPlayerEventHandler FPeventHandler = StrafeMan_Controller.playerComponent.myEventHandler;
		FPeventHandler.AddItem.Try("BugPickUp", 1);
		bool gotIT = FPeventHandler.SetWeaponByName.Try("BugPickUp");
		if (gotIT)
		{
			FPeventHandler.SetLoadedAmmo.Try("BugPickUp", 1);
			GameObject.Destroy(gameObject);
		}
	}

	#region ISpawnable implementation
	public GameObject SpawnableType {
		get {
			return this.gameObject;
		}
	}
	public string SpawnID {
		get {
			return this.gameObject.name;
		}
	}
	public bool AcceptableSpawntype (SpawnType type)
	{
		// Only wall spawn points are accepted.
		if (type == SpawnType.Wall) return true;
		return false;
	}

	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		// Rejects a wall that fails the height variance test and any spot where a 1-unit sphere
		// 1.2 out from the wall touches something. The floor straight below a point 1 unit out
		// must be between 2.5 and 6 units down; for example, a floor 4 units down passes.
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.3f)) return null;
		if (Physics.CheckSphere(Hit.point + Hit.normal*1.2f, 1)) return null;
		Ray BelowTest = new Ray(Hit.point + Hit.normal, Vector3.down);
		RaycastHit belowhit;
		if (Physics.Raycast(BelowTest, out belowhit, 30))
		{
			if (belowhit.distance > 6 || belowhit.distance < 2.5)
			{
				return null;
			}
		}
		else return null;
		return new ValidSpawn(gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, Node, Spawner);
	}

	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		// Every runtime spawn is accepted.
		return true;
	}

	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> Spawns)
	{
	}

	public void PlacedByGeneration (ValidSpawn VS)
	{
		// Runs the surface snap that Start skips when a level generator exists.
		_internalStart();
	}

	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		// Never suggests a spawn of its own.
		return null;
	}
	#endregion
}
