/*
 * Wall-mounted dispenser that hands out up to five food items, one per Interact press while the
 * player's camera ray hits its own collider within activateDistance. Start records the zone level
 * and caches the audio clip length and the animation clip names, then a coroutine waits for level
 * generation to go idle before choosing the stock from a level-seeded random. Update removes the
 * dispenser on later loops, splits the shared audio clip into a dispense half and an empty half,
 * and handles interaction. The ISpawnable members place it on walls during generation, and
 * PlacedByGeneration shifts it afterwards.
 */
using UnityEngine;
using System.Collections;
using SharpNeat.Utility;

public class FoodDispenser : MonoBehaviour, ISpawnable
{

	Ray ray;
	RaycastHit _hit;
	Camera playerCam;
	/// <summary>
	/// Animation state names in the Animation component's enumeration order; the stock logic
	/// indexes them as clips[5-count], so at least five are needed.
	/// </summary>
	string[] clips;

	public Transform foodSpawnPoint;
	public GameObject food;
	public AudioSource soundToPlay;
	
	public float activateDistance = 1.5f;
	/// <summary>
	/// -1 means unset and lets waitToSetCount choose the count; any other value is kept but clamped
	/// into 1..5.
	/// </summary>
	public int startCount = -1;
	/// <summary>
	/// Sample margin before the clip's midpoint where the empty sound starts and where the last
	/// dispense sound is cut.
	/// </summary>
	public int buffer = 1000;
	
	int playbackPos;
	int soundLength;
	
	/// <summary>
	/// Captured in Start, so the loop-based removal in Update uses the zone the dispenser was
	/// loaded in, not the current one.
	/// </summary>
	int zoneLevelOnLoad = -1;
	void Start(){
		zoneLevelOnLoad = LevelGenManager.zoneLevel;
		soundToPlay = gameObject.GetComponent<AudioSource>();
		soundLength = soundToPlay.clip.samples;
		playerCam = Camera.main;
		clips = new string[GetComponent<Animation>().GetClipCount()];
		int i = 0;
		foreach (AnimationState state in GetComponent<Animation>()){
			clips[i] = state.name;
			i++;
		}
		StartCoroutine(waitToSetCount());
	}
	
	protected bool noGeneratorOrNotGenerating (){
		if (LevelGenManager.TheLevelGenManager == null)
			return true;
		return ( !LevelGenManager.TheLevelGenManager.isGenerating);
	}
	
	/// <summary>
	/// Runs only once generation is idle, so the seed reads settled InUseSeed, CurrentLevel and
	/// loops values.
	/// </summary>
	IEnumerator waitToSetCount(){
		yield return new WaitUntil(noGeneratorOrNotGenerating);
		// Example: InUseSeed 100, CurrentLevel 3 and loops 1 give 100 + 3*2 = 106; with no
		// generator the random is unseeded.
		FastRandom newRandom = LevelGenManager.TheLevelGenManager == null ? new FastRandom() : new FastRandom(LevelGenManager.TheLevelGenManager.InUseSeed + LevelGenManager.CurrentLevel * (LevelGenManager.TheLevelGenManager.loops+1));
		if (startCount == -1){
			if (StartFull){
				startCount = 5;
			}
			else{
				// NextDouble lies in [0,1), so zone 1 yields 2..5 and other zones 1..4 before the
				// bonus is added.
				if (LevelGenManager.zoneLevel == 1)
					startCount = (int)(newRandom.NextDouble()*4) + 2;
				
				else
					startCount = (int)(newRandom.NextDouble()*4) + 1;
					
				startCount += StrafeMan_Controller.foodDispenserBonus;
				if (startCount > 5) startCount = 5;
			}
		}
		// Also catches hand-set zero or negative counts other than -1.
		if (startCount <= 0)
			startCount = 1;
		if (startCount > 5)
			startCount = 5;
		// Puts the model in the pose for the current stock: startCount 3 plays clips[1], and the
		// next dispense continues with clips[2].
		if (startCount < 5)
			GetComponent<Animation>().Play(clips[5-startCount-1]);
	}
	
	/// <summary>
	/// Box-Muller transform giving a normal sample with mean 3 and standard deviation 1.
	/// </summary>
	double guasianRand(){
            float u1 = UnityEngine.Random.value;
            float u2 = UnityEngine.Random.value;
            float gausrand = Mathf.Sqrt(-2.0f * Mathf.Log(u1)) * Mathf.Sin(2.0f * Mathf.PI * u2);
            float randNormal = 3.0f + 1 * gausrand; //random normal(mean,stdDev^2)
            return randNormal;
	}
	
	// Update is called once per frame
	void Update () {	
		
		// Once generation is idle: zone 2 dispensers go from loop 1, zone 1 from loop 2, zone 3
		// from loop 3, and every zone after loop 3.
		int loops = LevelGenManager.TheLevelGenManager.loops;
		if(loops > 0 && !LevelGenManager.TheLevelGenManager.isGenerating) {
			if (loops >= 1 && zoneLevelOnLoad == 2) {
				Destroy(gameObject);
				return;
			}
			if (loops >= 2 && zoneLevelOnLoad == 1) {
				Destroy(gameObject);
				return;
			}
			if (loops >= 3 && zoneLevelOnLoad == 3) {
				Destroy(gameObject);
				return;
			}
			if (loops > 3){
				Destroy(gameObject);
				return;
			}
		}
	
		// The clip holds the dispense sound in its first half and the empty sound from
		// soundLength/2 - buffer on; with 88200 samples and buffer 1000, a dispense stops past
		// sample 44100 and the empty sound starts at 43100.
		playbackPos = soundToPlay.timeSamples;
		if (playbackPos > soundLength/2 && startCount > 0){
			soundToPlay.Stop();
		}
		else if (startCount == 0 && !outOfFood && playbackPos > soundLength/2 - buffer){
			soundToPlay.Stop();
			outOfFood = true;
		}
		float x = StrafeMan_Controller.playerComponent.myInput.AllowInteract ? 1f : 0 ;
		if (x == 1 && Input.GetButtonDown("Interact")){
			ray = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward);
					
			if (Physics.Raycast(ray, out _hit, activateDistance)){
				// Only a hit on this dispenser's own collider counts, so any collider in front of
				// it blocks the press.
				if (_hit.collider == gameObject.GetComponent<Collider>()){	
					if (startCount > 0){
						// Queued behind any playing step; startCount 5 plays clips[0] and
						// startCount 1 plays clips[4].
						GetComponent<Animation>().PlayQueued(clips[5-startCount]);
						Instantiate(food, foodSpawnPoint.position, foodSpawnPoint.transform.rotation);
						startCount -= 1;
						// Restarting from sample 0 lets Update cut the sound at the midpoint.
						soundToPlay.timeSamples = 0;
						soundToPlay.Play();
						if (FoodDispensedCallback != null)
							FoodDispensedCallback();
					}
					else{
						// Empty press: jump straight to the empty half of the clip.
						soundToPlay.timeSamples = soundLength/2 - buffer;
						soundToPlay.Play();
					}
				}
			}
		}
	}
	bool outOfFood = false;
	/// <summary>
	/// When set and startCount is -1, the dispenser starts with five items regardless of zone or
	/// bonus.
	/// </summary>
	[SerializeField] bool StartFull;

	public delegate void FoodDispensed();

	/// <summary>
	/// Invoked after each successful dispense, once the food is spawned and the count decremented.
	/// </summary>
	public FoodDispensed FoodDispensedCallback;
	

	public GameObject SpawnableType
	{
		get {return gameObject;}
	}

	public bool AcceptableSpawntype (SpawnType type)
	{
		return type == SpawnType.Wall;
	}

	public string SpawnID
	{
		get { return gameObject.name; }
	}

	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		// Rejects surfaces whose normal has a vertical component above 0.2, keeping near-vertical
		// walls.
		if (Mathf.Abs(Hit.normal.y) > 0.2f)
			return null;
		
		Vector3 EdgePos = Vector3.zero;
		
		// The probe starts half a unit off the wall along this direction derived from the normal
		// and must hit within 2 units; its hit point becomes EdgePos.
		Vector3 toEdge = Spawner1.RotateVectorLocal(Hit.normal, Vector3.up, 90f, Vector3.right);
		Ray HitEdgeRay = new Ray(Hit.point + Hit.normal * 0.5f, toEdge );
		RaycastHit hit;
		
		if (Physics.Raycast(HitEdgeRay, out hit, 2f))
			EdgePos = hit.point;
			
		else
			return null;
		
		if (Spawner1.DoesSurfaceBreakHeightVariance(hit, HitEdgeRay.origin, 0.23f, 0.4f)){
			return null;
		}
		// The surface the probe lands on must face mostly upward, normal y at least 0.8.
		if (hit.normal.y < 0.8f){
			return null;
		}
		
		//now see if we have enough of a gap above us to put this thing
		Ray seeIfClear = new Ray(EdgePos + Hit.normal * 0.3f + Vector3.up * 2.5f, (Hit.point - Position).normalized);
		// Any collider overlapping a 1-unit sphere above EdgePos and out from the wall rejects the
		// spot.
		if (Physics.CheckSphere(seeIfClear.origin + Hit.normal * 1.3f, 1f))
			return null;
		// Cast from 2.5 units above EdgePos in the direction from Position to Hit.point; this
		// hit's normal sets the spawn's facing.
		if ( Physics.Raycast(seeIfClear , out hit, 4f) ){
			if (Spawner1.DoesSurfaceBreakHeightVariance(hit, seeIfClear.origin, 1.3f, 0.1f)){
				return null;
			}
			
			Ray floorRay = new Ray(EdgePos + Vector3.up * 4f, Vector3.down);
			RaycastHit floorHit;
			// Triggers are included; if the first thing under EdgePos is a trigger carrying
			// PainTouch or DynamicWater, the spot is rejected.
			if (Physics.Raycast(floorRay, out floorHit, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && floorHit.collider.isTrigger){
				if (floorHit.collider.GetComponent<PainTouch>() != null)
					return null;
				
				if (floorHit.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
					return null;
			}
			
			
			// Placed 0.2 units out from EdgePos along the original wall normal.
			return new ValidSpawn(gameObject, Quaternion.LookRotation(hit.normal, Vector3.up), EdgePos + Hit.normal * 0.2f, Node, Spawner);
		}
		return null;		
	}

	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
		Vector3 OldPos = G.transform.position;
		Vector3 Position = Spawn.GetPositionInRoom(G);

		
		// do we have room
		if (Octree != null && !Spawn.Owner.HasSufficientSpace(Position, new System.Type[]{typeof(Bench), typeof(Hive1), typeof(BigFire)},
			new float[]{5f,5f,4f})){
			return false;
		}
		
		Vector3 Forward = Spawn.GetRotationInRoom() * Vector3.forward;
		Vector3 Right = Spawn.GetRotationInRoom() * Vector3.right;
		
		// is there a wall behind us?
		Ray backRay = new Ray(Position + Forward * 0.2f + Vector3.up * 1.5f, -Forward);
		RaycastHit backHit;

		if (Physics.Raycast(backRay, out backHit, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World}))){
			if (backHit.collider.gameObject.GetComponent<ScriptedMovement>())
				return false;
			if (backHit.collider.GetComponentInParent<HealthHandler>() != null)
				return false;
			MonsterCloset mCloset = backHit.collider.gameObject.GetComponent<MonsterCloset>();
			if (mCloset != null && mCloset.myInsides.Count > 0)
				return false;
			GenericBreakable genericBreakable = backHit.collider.gameObject.GetComponent<GenericBreakable>();
			if(genericBreakable != null)
				return false;
			// Attached to the wall it was found on, keeping its world position, so it moves with
			// that wall.
			G.transform.SetParent(backHit.collider.transform, true);
		}
		else
			return false;
		
		// is there a wall on our left
		backRay = new Ray(Position + Forward * 0.2f + Vector3.up * 1.5f + Right * 0.75f, -Forward);
		if (Physics.Raycast(backRay, out backHit, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World}))){
			if (backHit.collider.gameObject.GetComponent<ScriptedMovement>())
				return false;
			MonsterCloset mCloset = backHit.collider.gameObject.GetComponent<MonsterCloset>();
			if (mCloset != null && mCloset.myInsides.Count > 0)
				return false;
		}
		else
			return false;
		
		// is there a wall on our right
		backRay = new Ray(Position + Forward * 0.2f + Vector3.up * 1.5f + - Right * 0.75f, -Forward);
		if (Physics.Raycast(backRay, out backHit, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World}))){
			if (backHit.collider.gameObject.GetComponent<ScriptedMovement>())
				return false;
			MonsterCloset mCloset = backHit.collider.gameObject.GetComponent<MonsterCloset>();
			if (mCloset != null && mCloset.myInsides.Count > 0)
				return false;
		}
		else
			return false;

		return true;
	}

	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> spawns)
	{
		// do nothing because we didn't do anything at baked time
	}

	public void PlacedByGeneration (ValidSpawn VS)
	{
		// Moves it 0.7 units opposite its forward axis once generation has placed it.
		transform.position -= transform.forward * 0.7f;
	}

	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
}
