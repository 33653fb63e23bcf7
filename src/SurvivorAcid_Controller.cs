/*
 * Acid survivor enemy driven by animation events: one marks its anger as ended and loops a run
 * sound, and others lunge forward or detonate when the target is within range. The detonation
 * hides the body, detaches the legs with the enemy's velocity, plays a sound and calls die. die
 * also disables child lights, pushes each rigidbody forward and stops looping audio. The spawn
 * members accept clear ground spots.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class SurvivorAcid_Controller : Enemy_Controller, ISpawnable {

	[SerializeField]
	private AudioClip SuicideExplosionSound;

	[SerializeField]
	private Exploder SuicideExploder;
	[SerializeField]
	private float SuicideExplosionRange;

	[SerializeField]
	private float SuicideLungeSpeed = 1f;

	[SerializeField]
	private GameObject ExplodedLegs;
	[SerializeField]
	private AudioClip AngryRunLoopSound;

	[SerializeField]
	private GameObject BaseArmature;
	[SerializeField]
	private GameObject MeshObject;

	// The kind of Anger that leads Survivors to this suicide explosion
	// Should not be serialized, but set with a failsafe anim event.
	private bool angerEnded;
	/// <summary>
	/// Read by the WaitForAngerToEnd task; only AE_AngerEnd sets it, and nothing here clears it.
	/// </summary>
	public bool AngerHasEnded { get { return angerEnded; } }

	// For calculation purposes only
	protected float explosionRangeSq;

	private Vector3 velocity;

	protected override void Start() {
		base.Start();

		// Cached square so AE_ExplodeTooClose can compare sqrMagnitude without a square root: a
		// range of 3 gives 9, so a target 2.5 away (6.25) detonates.
		explosionRangeSq = SuicideExplosionRange * SuicideExplosionRange;
	}

	/// <summary>
	/// Animation event that marks anger as over and, if an AudioSource exists, loops the angry run
	/// sound audible between 4 and 40 units.
	/// </summary>
	public void AE_AngerEnd()
	{
		angerEnded = true;

		var audioPlayer = GetComponent<AudioSource>();

		if (audioPlayer != null)
		{
			audioPlayer.clip = AngryRunLoopSound;
			audioPlayer.minDistance = 4f;
			audioPlayer.maxDistance = 40f;
			audioPlayer.loop = true;
			audioPlayer.Play();
		}
	}

	public void AE_ExplodeTooClose() {
		if (CurrentTarget != null) {
			if ((this.Transform.position - CurrentTarget.position).sqrMagnitude < explosionRangeSq) {
				AE_AcidSuicide();
			}
		}
	}

	public void AE_StartLeap() {
		// Sets a constant move vector of SuicideLungeSpeed and turns off path rotation so the
		// lunge keeps its heading.
		m_MoveVector = new Vector2(0, SuicideLungeSpeed);
		
		Pathing.Rotate = false;
	}

	public void AE_AcidSuicide() {
		// We can do the damage ourselves
		MurderzoneValue = 0f;

		if (SuicideExploder != null)
			SuicideExploder.Explode();

		BaseArmature.SetActive(false);
		MeshObject.SetActive(false);

		this.velocity = Velocity;
		// The velocity was captured before die; unparenting with worldPositionStays leaves the
		// legs in place while the rest of the body is hidden and dies.
		ExplodedLegs.transform.SetParent(null, true);
		ExplodedLegs.GetComponent<CopyPhysicsStates>().AddedVelocity = velocity;
		ExplodedLegs.SetActive(true);

		var audio = GetComponent<AudioSource>();
		Strafe_Utils.PlayAudioAt(SuicideExplosionSound, transform.position, 1f, 2f, 0f, audio.outputAudioMixerGroup, true, 1f, 1.01f);

		m_MoveVector = Vector2.zero;

		die();
	}

	public void AE_SuicideAggro() {
		var audioPlayer = GetComponent<AudioSource>();

		// Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
		// picked.
		audioPlayer.PlayOneShot(this.AggroSounds[Random.Range(0, AggroSounds.Count)]);
	}

	protected override void die() {
		base.die();

		Light[] lights = GetComponentsInChildren<Light>();
		for(int i = 0; i < lights.Length; ++i) {
			lights[i].enabled = false;
		}

		DeferredDeathRagdollForce();

		var audio = GetComponent<AudioSource>();
		// Only a looping clip, such as the angry run loop, is stopped; one-shots are left to
		// finish.
		if (audio.loop) {
			audio.Stop();
		}
	}

	protected override void FixedUpdate() {
		this.removeRBForces();
		base.FixedUpdate();
	}

	private void DeferredDeathRagdollForce() {
		Vector3 dir = Transform.forward;
		for (int i = 0; i < myRBs.Length; ++i) {
			Rigidbody rb = myRBs[i];

			if (rb == null) continue;

			// Integer Random.Range(6, 10) gives an impulse of 6 to 9 along the facing direction
			// for each rigidbody.
			AttemptAddForce(dir * Random.Range(6, 10), rb.position, rb.transform, rb.GetComponent<Collider>(), ForceMode.Impulse);
		}
	}

	#region ISpawnable
	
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
		switch (type) {
			case SpawnType.Ground:
				return true;
		}
		return false;
	}
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner) {
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))
			return null;

		// Make sure there's no obstructions.
		// Plus some leeway for centering.
		bool overlaps = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
		if (overlaps)
			return null;
		else
			return new ValidSpawn(this.gameObject, Quaternion.Euler(0f, 360f * UnityEngine.Random.value, 0f), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
		var octree = Spawn.Owner.myOctree;
		Vector3 startLoc = G.transform.position;
		Vector3 testLoc = Spawn.GetPositionInRoom(G);

		if (octree != null)
			if (!Spawn.Owner.HasSufficientSpace(testLoc,
				new System.Type[] { typeof(Glutton2_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire), typeof(Stalker2_Controller), typeof(SurvivorAcid_Controller), typeof(SurvivorRanged_Controller), typeof(SurvivorRifle_Controller) },
				new float[] { 3f, 3f, 3f, 4f, 5f, 15f, 15f, 15f })) {
				return false;
			}

		return true;
	}

	public void StoreBakedData(List<ValidSpawn> spawns) {
		
	}

	public void PlacedByGeneration(ValidSpawn VS) {
		BehaviorTree baby = this.GetComponent<BehaviorTree>();
		BehaviorManager.instance.RestartBehavior(baby);
	}

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		// Survivors.....should never be maelstrom spawned
		return null;
	}

	#endregion
}
