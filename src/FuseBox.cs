/*
 * Wall fuse box that, once its health reaches zero, swaps to a broken model with brief sparks,
 * smoke and light, then either breaks the breakable lights under its root or reveals its linked
 * monster closet as a secret. During generation BakedPlacementTest finds exactly vertical wall
 * spots with a long drop below and a low ceiling above. RuntimeSpawnTest then enforces spacing,
 * picks the secret closet, parents the box and reseeds the shared random. It calls
 * waitToMaybeDestroy last, because that coroutine needs the random; once generation ends, the box
 * may be removed depending on the loop count.
 */
using UnityEngine;
using System.Collections;
using System;
using SharpNeat.Utility;
using System.Collections.Generic;

public class FuseBox : MonoBehaviour, ISpawnable {
	
	HealthHandler hH;
	Ray ray;
	RaycastHit hit;

	public GameObject notBroken;
	public GameObject broken;
	public GameObject door;
	public GameObject sparks;
	public GameObject myLight;
	public GameObject smoke;
	public GameObject secretToActivate;
	public AudioSource exploderSound;
	
	public bool prank;
	public bool speedZoneDebug;
	
	/// <summary>
	/// Level for which myRandom was last seeded.
	/// </summary>
	public static int lastLevel;
	
	/// <summary>
	/// Shared across all fuse boxes and reseeded once per level generation in RuntimeSpawnTest; it
	/// must be set before waitToMaybeDestroy runs.
	/// </summary>
	public static FastRandom myRandom;
	
	/// <summary>
	/// Set when any box's removal coroutine runs, so the next RuntimeSpawnTest builds a fresh
	/// FastRandom.
	/// </summary>
	static bool needsReseed;
	
	float activateDistance = 2f;
	// Use this for initialization
	void Start()
	{
		broken.SetActive(false);
		Vector3 vect = UnityEngine.Random.insideUnitSphere*400;
		// The door's health link is removed first, then it is thrown with one random vector up to
		// 400 long used as both force and torque.
		if (door != null){
			HealthHandler.RemoveHandlerLink(door);
			door.GetComponent<Rigidbody>().AddForce(vect);
			door.GetComponent<Rigidbody>().AddTorque(vect);
		}
		
		if (secretToActivate != null){
			secretToActivate.GetComponent<ActivateMovement>().setConnected();
		}
		
		hH = gameObject.GetComponent<HealthHandler>() ;
	}
	
	protected bool checkForLevelDoneGenerating(){
		return (!LevelGenManager.TheLevelGenManager.isGenerating);
	}
	
	public void waitToMaybeDestroy(){
		StartCoroutine(_waitToMaybeDestroy());
	}
	
	IEnumerator _waitToMaybeDestroy(){
		yield return new WaitUntil(checkForLevelDoneGenerating);
		needsReseed = true;
		// One coin flip per loop: with loops 0 the box always stays, and with loops 2 it is
		// removed with probability 3/4.
		for (int i = 0; i < LevelGenManager.TheLevelGenManager.loops; i++){
			if (myRandom.NextBool()){
				Destroy(this.gameObject);
				break;
			}
		}
	
	}

	// Update is called once per frame
	void Update () {
		// Breaks only when health is exactly zero.
		if (hH != null && hH.health == 0f)
			breakIt();
	}
	
	public void breakIt () {
	
		// An active broken model marks the box as already broken, so the effects run once.
		if (!broken.activeSelf){
			notBroken.SetActive(false);
			broken.SetActive(true);
			if (sparks != null)
				sparks.GetComponent<ParticleEmitter>().emit = true;
			if (myLight != null)
				myLight.SetActive(true);
			if (smoke != null)
				smoke.GetComponent<ParticleEmitter>().emit = true;
			if (sparks != null)
				Invoke("stopSparks",1f);
			if (myLight != null)
				Invoke("stopLights",0.3f);
			// Plays after a delay of 2000 samples.
			if (exploderSound != null)
				exploderSound.Play(2000);
			
			if (prank){
				// Breaks each Light under the root whose parent carries an IBreakableLight.
				Light[] lights = transform.root.GetComponentsInChildren<Light>();
				for (int i = 0; i < lights.Length; i++) {
					Transform parent = lights[i].transform.parent;
					if (parent != null){
						IBreakableLight bLight = parent.GetComponent(typeof(IBreakableLight)) as IBreakableLight;
						if (bLight != null){
							bLight.Break();
						}
					}
				}
				
			}
			else if (secretToActivate != null){
				// Counts the secret as found and opens its closet.
				LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;
				secretToActivate.GetComponent<MonsterCloset>().SwapTexs();
				secretToActivate.GetComponent<MonsterCloset>().ForceActivate();
			}
		}
	}
	
	void stopLights () {
		myLight.SetActive(false);
	}
	
	void stopSparks () {
		sparks.GetComponent<ParticleEmitter>().emit = false;
	}
	
	#region ISpawnable implementation
	public GameObject SpawnableType {
		get {return gameObject;}
	}

	public string SpawnID {
		get {
			return "fusebox.prefab";}
	}

	public bool AcceptableSpawntype (SpawnType type)
	{
		return type == SpawnType.Wall;
	}

	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		// can we spawn here at all? we can't just have a single check because the raycast itself would hit ourselves if we were already placed
		// so we check the normal
		if (Mathf.Abs(Hit.normal.y) > 0f)
			return null;
		
		// check the heights of the collisions
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 0.4f, 0.01f)){
			return null;
		}
		
		//now see if we have enough of a gap above us to put this thing
		Ray seeIfClear = new Ray(Hit.point + Hit.normal * 0.3f, Vector3.down);
		// Rejects the spot if anything overlaps a 1-unit sphere 1.1 units out from the wall.
		if (Physics.CheckSphere(Hit.point + Hit.normal * 1.1f, 1f))
			return null;
		RaycastHit downhit;
		// The downward ray must hit within 30 units but no closer than 10, so the box sits high
		// above the floor below.
		if ( Physics.Raycast(seeIfClear , out downhit, 30f) ){
			if (downhit.distance < 10)
				return null;
		}
		else
			return null;
		
			
		// The upward ray must hit a ceiling between 1.5 and 3 units above the hit point.
		seeIfClear = new Ray(Hit.point + Hit.normal * 0.1f, Vector3.up);
		if ( Physics.Raycast(seeIfClear , out downhit, 30f) ){
			if (downhit.distance < 1.5f || downhit.distance > 3f)
				return null;
		}
		else
			return null;
		
		return new ValidSpawn(gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, owner, Spawner);
	}

	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
	
		Vector3 Forward = Spawn.GetRotationInRoom() * Vector3.forward;
		Vector3 Position = Spawn.GetPositionInRoom(G);

		// do we have room
		PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
		// No other FuseBox may be within 45 units; checked only when the room has an octree.
		if (Octree != null && !Spawn.Owner.HasSufficientSpace(Position, new System.Type[]{typeof(FuseBox)},
			new float[]{45.0f})){
			return false;
		}
		// A short backward ray, 0.5 units from 0.1 in front, ignoring the static and
		// no-bullet-collide layers, finds the wall the box is mounted on.
		Ray backRay = new Ray(Position + Forward * 0.1f, -Forward);
		RaycastHit backHit;

		if (Physics.Raycast(backRay, out backHit, 0.5f, Strafe_Utils.AllLayersExcept (new int[]{Strafe_Utils.LayerStatic, Strafe_Utils.LayerNoBulletCollide}))){
			LevelNode1 node = backHit.collider.transform.root.GetComponent<LevelNode1>();
			if (node != null){
				LevelNodeSectionBuilder secB = node.mySectionBuilder;
				if (secB != null){
					List<MonsterCloset> Secrets = new List<MonsterCloset>();
					// Candidates are closet sections whose contingent object has a MonsterCloset
					// that CanBeSecret.
					foreach (LevelSection sec in secB.Sections){
						if (sec.MyType == LevelSection.SectionType.MonsterCloset){
							if (sec.contingentObject != null){
								MonsterCloset mCloset = sec.contingentObject.GetComponent<MonsterCloset>();
								if (mCloset != null && mCloset.CanBeSecret()){
									Secrets.Add(mCloset);
								}
							}
						}
					}
					if (Secrets.Count == 0)
						return false;
					FuseBox FB = G.GetComponent<FuseBox>();
					// Chosen with the level generator's random; the closet is then marked, counted
					// as a secret and moved to the monsters layer.
					FB.secretToActivate = SeededRandom.GetSeededRandom<MonsterCloset>(Secrets, LevelGenManager.Random.NextDouble()).gameObject;
					FB.secretToActivate.GetComponent<MonsterCloset>().MarkAsSecret = true;
					LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
					FB.secretToActivate.gameObject.layer = Strafe_Utils.LayerMonsters;
				}
			}
			
			
			// Without a level node or section builder no closet is chosen, and the box is refused.
			if (G.GetComponent<FuseBox>().secretToActivate == null)
				return false;
			
			G.transform.parent = backHit.collider.transform;
			
			// Reseeds on a new level, on first use, or after a removal coroutine has run; seed
			// 100, level 3 and loops 1 give 100 + 3*2 = 106, the same formula the food dispenser
			// uses.
			if (LevelGenManager.CurrentLevel != lastLevel || myRandom == null || needsReseed){
				needsReseed = false;
				lastLevel = LevelGenManager.CurrentLevel;
				myRandom = new FastRandom(LevelGenManager.TheLevelGenManager.InUseSeed + LevelGenManager.CurrentLevel * (LevelGenManager.TheLevelGenManager.loops+1));
			}
			

			G.GetComponent<FuseBox>().waitToMaybeDestroy();
			
			
			return true;
			
		}
		return false;
	}

	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> spawn)
	{
		// we don't have any data to store for this type
	}

	public void PlacedByGeneration (ValidSpawn VS)
	{
		// this doesn't make sense for this type
	}

	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		// this doesn't make sense for this type
		return null;
	}
	#endregion
}
