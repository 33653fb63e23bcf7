/*
 * Drives a scientist enemy on top of Enemy_Controller and places it through ISpawnable. Start
 * randomizes mask and skin, then, if an end-sequence type is set, passes it to the behavior tree
 * as "Shooter Type" and shows the matching gun from EndGuns. The AE_ methods move the gun between
 * holster and hand, toggle the grenade and play anger or panic audio. Update keeps the panic loop
 * on the scientist and ends it once its timer runs out; die ends it at once.
 */
using UnityEngine;

public class Scientist_Controller: Enemy_Controller, ISpawnable
{
	/// <summary>
	/// Values are used directly as indexes into EndGuns, so index 1 is never chosen and Pistol
	/// needs EndGuns to hold at least five entries.
	/// </summary>
	public enum FinalScientistType { DontUse = -1, Shotgun=0, Machinegun = 2, Railgun = 3, Pistol=4}

	[SerializeField] private Transform gunMesh;
	[SerializeField] private Transform gunHolsterPos;
	[SerializeField] private Transform gunWieldPos;
	[SerializeField] private Transform grenadeMesh;
	[SerializeField] private SkinnedMeshRenderer ScientistRenderer;
	[SerializeField] private Material[] Skins;
	[SerializeField] private GameObject Mask;
	/// <summary>
	/// The mask stays active only when Random.value is at or below this value, so 0.5 keeps it on
	/// about half the time.
	/// </summary>
	[SerializeField] private float SpawnMaskChance = 0.5f;

	private bool currentlyWieldingGun;
	private bool currentlyHoldingGrenade;
	private string[] Angry = new string[] 
	{"Scientist_Anger_01","Scientist_Anger_02","Scientist_Anger_03"};
	private string[] Scared = new string[] 
	{"Scientist_PanicRunLoop_01","Scientist_PanicRunLoop_02","Scientist_PanicRunLoop_03"};
	private AudioSource ScaredLoop;
	/// <summary>
	/// Seconds left before the panic loop is destroyed; each AE_Scared call puts it back to 0.75.
	/// </summary>
	private float ScaredReset;

	public GameObject[] EndGuns;
	public FinalScientistType EndSequenceScientistType = FinalScientistType.DontUse;

	/// <summary>
	/// The mask and skin are set before base.Start, and the end-sequence gun after it.
	/// </summary>
	protected override void Start()
	{
		if(Random.value > SpawnMaskChance)
		{
			Mask.SetActive(false);
		}
		if(Skins != null && Skins.Length > 0)
		{
			Material mat = Skins[Random.Range(0, Skins.Length)];
			ScientistRenderer.sharedMaterial = mat;
		}
		
		base.Start();

		if(EndSequenceScientistType != FinalScientistType.DontUse)
		{
			myBehaviorTree.SetVariable("Shooter Type", (BehaviorDesigner.Runtime.SharedInt)((int)EndSequenceScientistType));
			EndGuns[(int)EndSequenceScientistType].SetActive(true);
		}
	}

	/// <summary>
	/// Hides every non-null gun first, so at most one stays shown; -1 leaves all hidden and keeps
	/// the current type.
	/// </summary>
	public void setEndLevelWeapons(int i)
	{
		for(int j = 0; j < EndGuns.Length; j++)
		{
			if(EndGuns[j] != null)
			{
				EndGuns[j].SetActive(false);
			}
		}
		if(i != -1)
		{
			EndSequenceScientistType = (FinalScientistType)i;
			EndGuns[i].SetActive(true);
		}
	}

	void AE_WieldGun()
	{
		currentlyWieldingGun = true;
		// With worldPositionStays false the mesh keeps its local offsets, so it snaps to the new
		// mount point.
		gunMesh.SetParent(gunWieldPos,false);
	}


     protected override void FixedUpdate()
     {
          removeRBForces();
          base.FixedUpdate();
     }

	void AE_HolsterGun()
	{
		currentlyWieldingGun = false;
		gunMesh.SetParent(gunHolsterPos,false);
	}
	void AE_ShowGrenade()
	{
		currentlyHoldingGrenade = true;
		grenadeMesh.gameObject.SetActive(true);
	}
	void AE_Anger()
	{
		if(Angry != null && Angry.Length > 0) {
			AudioSource angry;
			angry = Strafe_Utils.PlayAudioAt(Angry[UnityEngine.Random.Range(0,Angry.Length)], transform.position,1f,2f,0f,StrafeMan_Controller.playerComponent.sounds.EnemiesMixer);
			if(angry != null) {
				angry.maxDistance = 40f;
			}
		}
	}
	void AE_HideGrenade()
	{
		currentlyHoldingGrenade = false;
		grenadeMesh.gameObject.SetActive(false);
	}
	void AE_Scared()
	{
		// Only one panic loop plays at a time; repeated calls just extend it, e.g. calls at 0 s
		// and 0.5 s end it about 1.25 s in.
		ScaredReset = 0.75f;
		if(ScaredLoop == null && Scared != null && Scared.Length > 0) {
			ScaredLoop = Strafe_Utils.PlayAudioAt(Scared[UnityEngine.Random.Range(0,Scared.Length)], transform.position,1f,2f,0f,StrafeMan_Controller.playerComponent.sounds.EnemiesMixer,false);
			if(ScaredLoop != null) {
				ScaredLoop.loop = true;
				ScaredLoop.maxDistance = 40f;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		if(ScaredLoop != null) {
			// The looping source is moved to the scientist every frame so the sound follows it.
			ScaredLoop.transform.position = transform.position;
			ScaredReset -= Time.deltaTime;
			if(ScaredReset <= 0) {
				// A destroyed component compares equal to null afterwards, so the next AE_Scared
				// can start a new loop.
				Destroy(ScaredLoop);
			}
		}
	}

	protected override void die()
	{
		if(ScaredLoop != null) {
			Destroy(ScaredLoop);
		}
		base.die();
	}


	public GameObject SpawnableType{
		get
		{
			return this.gameObject;
		}
	}
	public virtual string SpawnID{
		get{return "Standard-Biped";}
	}
	public virtual bool AcceptableSpawntype(SpawnType type)
	{
		return type == SpawnType.Ground;
	}
	public virtual ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		if(Spawner1.DoesSurfaceBreakHeightVariance(Hit,Position,1f,0.5f)){
			return null;
		}
		// Rejects the spot if a 1.5-radius sphere centred 1.7 above the hit overlaps any collider.
		bool Occupied = Physics.CheckSphere(Hit.point + new Vector3(0,1.7f,0),1.5f);
		if(Occupied) {
			return null;
		}
		// Spawns 0.3 above the surface with a random yaw between 0 and 360 degrees.
		return new ValidSpawn(gameObject,Quaternion.Euler(0,360*UnityEngine.Random.value,0),Hit.point + new Vector3(0,.3f,0),owner,Spawner);
	}
	public virtual bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> allRoomObjects = Spawn.Owner.myOctree;
		Vector3 WorldPosition = G.transform.position;
		Vector3 WorldPositionInSpotRef = Spawn.GetPositionInRoom(G);
		// Types and radii pair by index, e.g. SurvivorRanged_Controller needs 10 and
		// SoldierRifle_Controller 7; a room with no octree always passes.
		if(allRoomObjects != null && !Spawn.Owner.HasSufficientSpace(WorldPositionInSpotRef,
																	 new System.Type[] {typeof(Glutton_Controller),
																		typeof(Turret_Controller),typeof(Hive1),
																		typeof(BigFire),typeof(Stalker2_Controller),
																		typeof(SurvivorAcid_Controller),typeof(SurvivorRanged_Controller),
																		typeof(SoldierRifle_Controller),typeof(Mitch_Controller),
																		typeof(BioZombie_Controller)},
																	new float[] {3f,3f,3,4f,5f,7f,10f,7f,7,7}))
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	public virtual void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
	{

	}
	/// <summary>
	/// Restarts this object's behavior tree once generation has placed it.
	/// </summary>
	public virtual void PlacedByGeneration(ValidSpawn VS)
	{
		// RESTART BEHAVIOR TREE!
		BehaviorDesigner.Runtime.BehaviorTree restart = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(restart);
	}
	public virtual ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
}
