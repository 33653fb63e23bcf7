/*
 * A hive that waits until it can see the player, warms up with a sound and a shaking rumble, and
 * then spawns one JellyFish, or one RocketHoming in the RocketArena mod, at every spawn location.
 * The cycle then goes back to waiting for sight of the player. At zero health it leaves a broken
 * hive behind and destroys itself. The ISpawnable methods let level generation place it on walls
 * or on the ground and check that the spot has room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class InsectHive : Hive1, IHandlesHealth, ISpawnable {

	public Transform[] SpawnLocationSet;

	public Transform VisionPos;
	public float damageRumbleLength;
	public Vector3 damageRumbleAmplitude;
	public float damageRumbleFrequency;

	public float warmRumbleLength;
	public Vector3 warmRumbleAmplitude;
	public float warmRumbleFrequencyStart;
	public float warmRumbleFrequencyEnd;

	public Vector3 LocalPosForBrokenHive = Vector3.zero;
	public Vector3 LocalRotForBrokenHive = Vector3.zero;

	/// <summary>
	/// Set once a warm-up has begun in the current cycle, so the rumble and sound start only once.
	/// </summary>
	public bool warming;

	public AudioMixerGroup Mixer;
	public AudioClip warmToLaunchSFX;
	public AudioClip hiveDeath;
	/// <summary>
	/// Base point for both rumbles. It is set in Start when there is no level generation manager,
	/// or in PlacedByGeneration otherwise.
	/// </summary>
	protected Vector3 originalPosition;
	/// <summary>
	/// In the first cycle the spawn delay equals warmRumbleLength, so the warm-up begins as soon as
	/// the player is seen.
	/// </summary>
	protected bool _firstSpawn = true;

	public bool Ground;

	protected override void spawnJelly(){
		// The limits are checked once per wave; after that, every location gets an object and each
		// one reduces totalInside.
		if( totalInside > 0 && mySpawns.Count < maxSpawnedAtOnce ){
			for( int i = 0 ; i< SpawnLocationSet.Length; i++ ){
				GameObject enemyOrb;
				if ( LevelGenManager.CurrentMod != LevelGenManager.RunMod.RocketArena )
					enemyOrb= Instantiate( JellyFish, SpawnLocationSet[i].position, Quaternion.LookRotation( transform.forward )) as GameObject;
				else
					enemyOrb = Instantiate( Resources.Load( "RocketHoming"), SpawnLocationSet[i].position, Quaternion.LookRotation( transform.forward )) as GameObject;

				mySpawns.Add( enemyOrb );
				totalInside--;
			}
		}
	}

	// Use this for initialization
	protected override void Start () {
		// currentTime 0 marks the idle state in which Update looks for the player.
		currentTime = 0;
		anim = GetComponent<Animator>();
		// Health is read from the first child, not from this object.
		myHealth = HealthHandler.getHandler(gameObject.transform.GetChild(0).gameObject);
		if( LevelGenManager.TheLevelGenManager == null )
		{
			originalPosition = transform.position;
		}
        myHealth.declareInterest(this);
	}
	
	// Update is called once per frame
	protected override void Update () {
		cleanUpSpawnList();

		if (myHealth.health <= 0) {
			// Unity destroys objects at the end of the frame, so the rest of this Update still
			// runs after SpawnBroken.
			SpawnBroken();
		}

		// Seeing the player moves currentTime just above zero so the cycle starts counting next
		// frame.
		if (currentTime == 0)
			if (CheckVision ()) {
				currentTime += 0.001f;
				if( _firstSpawn ){
					timeBetweenSpawns = warmRumbleLength;
					_firstSpawn = false;
				}
				else{
					timeBetweenSpawns = GetNewTimeBetweenSpawns();
				}
				warming = false;
			}

		if( currentTime == 0 ) return;

		currentTime += Time.deltaTime;

		// The warm-up starts warmRumbleLength before the spawn. For example, with
		// timeBetweenSpawns 5 and warmRumbleLength 2, it starts once currentTime passes 3. In the
		// first cycle the threshold is 0, so it starts at once.
		if ( ( timeBetweenSpawns - warmRumbleLength ) < currentTime && !warming){
			// No warm-up is played when the wave could not spawn anything.
			if( totalInside > 0 && mySpawns.Count < maxSpawnedAtOnce ){
				warming = true;
				Strafe_Utils.PlayAudioAt(warmToLaunchSFX, transform.position, 1.0f, 4.0f, 0.0f, Mixer, true, 1.0f, 1.01f);
				StartCoroutine(PreFireRumble());
			}
		}

		if (currentTime > timeBetweenSpawns) {
			spawnJelly();
			// Resetting to 0 sends the hive back to idle, so the player must be seen again before
			// the next cycle.
			currentTime = 0;
		}

	}

	protected override void SpawnBroken(){
		GameObject g = Instantiate( DeadHive, transform.position, transform.rotation) as GameObject;

		Strafe_Utils.PlayAudioAt(hiveDeath, transform.position, 1.0f, 4.0f, 0.0f, Mixer, true, 1.0f, 1.01f);
		// The broken hive is briefly parented to apply the local offsets, then unparented so it
		// keeps its world pose and survives when this hive is destroyed.
		g.transform.parent = transform;
		g.transform.localPosition = LocalPosForBrokenHive;
		g.transform.localRotation = Quaternion.Euler(LocalRotForBrokenHive);
		g.transform.localScale = Vector3.one;
		g.transform.parent = null;

		Destroy(gameObject);

		if( DeathCallback != null ) {
			// The callback is given null.
			DeathCallback (null);
		}

	}

	protected override bool CheckVision(){
		// Beyond 35 units the hive never sees the player, whatever visionDistance is.
		if( Vector3.Distance( transform.position, StrafeMan_Controller.playerGameObject.transform.position) > 35){
			return false;
		}
		// The ray starts 1 unit in front of VisionPos and aims 1.5 units above the player's pivot,
		// ignoring enemy layers. It counts as sight only when the first thing hit belongs to the
		// player's root object.
		Ray ray = new Ray (VisionPos.position + VisionPos.transform.forward * 1.0f, ((StrafeMan_Controller.playerGameObject.transform.position + (Vector3.up * 1.5f)) - (VisionPos.position + VisionPos.transform.forward * 1.0f)).normalized );
		RaycastHit hit;
		if (Physics.Raycast( ray , out hit, visionDistance, Strafe_Utils.AllLayersExcept(LayerNumber.Enemies, LayerNumber.EnemiesFlying))) {
			if( hit.collider.transform.root == StrafeMan_Controller.playerGameObject.transform ) {
				return true;
			}
		}
		return false;
	}

	public IEnumerator DamageRumble(){
		float t = 0;
		while( t < damageRumbleLength ){
			// Each step places the hive at a random offset from originalPosition, scaled per axis
			// by the amplitude, instead of adding to its last offset.
			transform.position = originalPosition + Vector3.Scale( Random.onUnitSphere, damageRumbleAmplitude);
			yield return new WaitForSeconds(damageRumbleFrequency);
			t += damageRumbleFrequency;
		}
		// The hive ends the rumble back at its base point.
		transform.position = originalPosition;
	}

	public IEnumerator PreFireRumble(){
		float warmRumbleFrequency = warmRumbleFrequencyStart;
		float t = 0;
		while( t < warmRumbleLength ){
			// The step interval slides from the start value to the end value over the warm-up. For
			// example, with start 0.2, end 0.05 and length 2, the interval is 0.125 at t = 1.
			warmRumbleFrequency = Mathf.Lerp( warmRumbleFrequencyStart, warmRumbleFrequencyEnd, t / warmRumbleLength);
			transform.position = originalPosition + Vector3.Scale( Random.onUnitSphere, warmRumbleAmplitude);
			yield return new WaitForSeconds(warmRumbleFrequency);
			t += warmRumbleFrequency;
		}
		transform.position = originalPosition;
	}
	#region ISpawnable implementation

	public override bool AcceptableSpawntype (SpawnType type)
	{
		// Ground hives accept only ground spawns and wall hives only wall spawns.
		if( Ground && type == SpawnType.Ground )
			return true;

		if( !Ground && type == SpawnType.Wall )
			return true;

		return false;
	}

	public override ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 spawner)
	{
		if( !Ground ){
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 2.0f, 0.01f))
                return null;


			// For walls, a sphere 1.5 units out along the normal must be clear.
			if (Physics.CheckSphere(Hit.point + Hit.normal * 1.5f, 1.0f)) {
				return null;
			}

			Ray ray = new Ray( Hit.point + Hit.normal * 0.1f, Vector3.down);
			RaycastHit hit;

			if( Physics.Raycast( ray , out hit, 30)){
				// A floor must lie between 8 and 25 units below the spot, and it must be nearly
				// flat (normal y of at least 0.8).
				if( ( hit.distance < 8f || hit.distance > 25f ) || ( hit.normal.y < 0.8f ) ){
					return null;
				}
			}
			else{
				return null;
			}

			ray = new Ray( Hit.point + Hit.normal * 0.1f, Vector3.up);

			if( Physics.Raycast( ray , out hit, 30)){
				// Something must be found above within 30 units, and it must be at least 5 units
				// away.
				if( (hit.distance < 5f ) ){
					return null;
				}

			}
			else{
				return null;
			}

			// The hive faces along the wall normal.
			return new ValidSpawn( gameObject, Quaternion.LookRotation( Hit.normal ), Hit.point, owner, spawner);
		}
		else if( Ground ){
			//Ground
			ValidSpawn VS = new ValidSpawn( gameObject, Quaternion.Euler( -90, 0, 360 * Random.value), Hit.point, owner, spawner);

			if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 4.0f, 1.0f))
                return null;

			bool overlap = Physics.CheckSphere(Hit.point + new Vector3(0,3.5f,0), 3.0f);
			if (overlap) return null;

			//Make sure there's not a big thing that'll block this
			Ray upRay = new Ray(VS.Position + (Vector3.up * 3), Vector3.up);
			RaycastHit upHit;
			// A 3-unit sphere 3.5 units above the point must be clear, and so must 8 units of
			// World geometry straight up from 3 units above it.
			if (Physics.Raycast(upRay, out upHit, 8.0f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
			{
				return null;
			}
			else
			{
				//Cast forward
				Ray forwardCast = new Ray(VS.Position + (Vector3.up * 3), Vector3.up + (Vector3.left * 2));
				RaycastHit forwardHit;
				bool hasHit = false;

				// Six tilted rays, turned 60 degrees apart, sweep around the spot. The spot fails
				// if two of them hit World geometry within 10 units, or if any hit is nearer than
				// 6 units.
				for (int i = 0; i < 360; i += 60)
				{
					forwardCast.direction = Quaternion.AngleAxis(60, Vector3.up) * forwardCast.direction;
					if (Physics.Raycast(forwardCast, out forwardHit, 10.0f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
					{
						if (hasHit)
						{
							return null;
						}
						else
						{
							hasHit = true;
						}

						if (forwardHit.distance < 6.0f)
						{
							return null;
						}
					}
				}
				//Passes ground check
				return VS;
			}
		}
		return null;
	}

	public override bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		// Nodes of class B never take this hive.
		if( Spawn.Owner.nodeClass == LevelNode1.NodeClass.B ) return false;

		PointOctree<GameObject> octree = Spawn.Owner.myOctree;

		Vector3 pos = Spawn.GetPositionInRoom(G);
		// When the node has an octree, the spot must keep 30 units from other hives and 15 from
		// rocks and bricks.
		if (octree != null && !Spawn.Owner.HasSufficientSpace(pos, new System.Type[] { typeof(InsectHive), typeof(RockSpawnable), typeof(Brick_Controller)}, new float[] { 30.0f, 15.0f, 15.0f}))
		{
			return false;
		}

		//Must be right against the wall
		Vector3 norm = Spawn.GetRotationInRoom() * Vector3.forward;
		// A short ray back along the facing direction must meet a surface within 0.5 units that
		// has no ScriptedMovement.
		Ray ray = new Ray (Spawn.GetPositionInRoom(G) + norm * 0.1f, -norm);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 0.5f, Strafe_Utils.AllLayersExcept(LayerNumber.IgnorePlayerWeapons, LayerNumber.Items))) {
			if(hit.collider.gameObject.GetComponent<ScriptedMovement>() == null)
				return true;
		}

		return false;
	}

	public override void PlacedByGeneration (ValidSpawn VS)
	{
		// The generated position becomes the base point for the rumbles.
		originalPosition = transform.position;
	}

    #endregion

    public void handleDamage( ref HealthHandler.DamageInfo damageInfo )
    {
        // Each hit starts its own rumble coroutine, so rapid hits run several at once.
        StartCoroutine( DamageRumble() );
    }
}
