/*
 * Door prop for level generation: it accepts only wall spawns, places itself at a nearby 4 by 4
 * doorway, and rejects a runtime spot blocked by colliders. After it appears, it counts Update
 * calls and steps back.
 */
using UnityEngine;

public class IcarusDoors : MonoBehaviour, ISpawnable
{
	protected Animator anim;
	protected int countDown = 100;
	
	protected void Start()
	{
		anim = GetComponent<Animator>();
	}
	
	public void anim_Open()
	{
		// Both animation events freeze the animator by setting Speed to 0.
		anim.SetFloat("Speed",0);
	}
	
	public void anim_Closed()
	{
		anim.SetFloat("Speed",0);
	}
	
	private void Update()
	{
		// On the 100th Update, the door moves one unit against its forward; after that countDown
		// drops below zero.
		countDown--;
		
		if(countDown==0)
		{
			transform.position-=transform.forward;
		}
	}
	
	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}
	
	public string SpawnID {
		get {
			return gameObject.name;
		}
	}
	
	public bool AcceptableSpawntype(SpawnType type)
	{
		if(type==SpawnType.Wall)
		{
			return true;
		}
		
		return false;
	}
	
	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		
		if(!Node.isIndexed)
		{
			Node.indexSelf();
		}
		
		// Returns a spawn at the first doorway within 2 units that measures 4 by 4, facing back
		// through it and placed 2 below and 1 behind its centre.
		foreach(DoorWay1 D in Node.readonlyDoors)
		{
			if(Vector3.Distance(Position,D.transform.position)<2)
			{
				if(D.Dimension.x==4 &&D.Dimension.y==4)
				return new ValidSpawn(
					gameObject,
					Quaternion.LookRotation(-D.transform.forward, Vector3.up),
					D.transform.position +Vector3.down*2 -D.transform.forward,
					Node,
					Spawner);
			}
		}
		
		
		return null;
		
	}
	
	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		Vector3 Pos = Spawn.GetPositionInRoom( G );
		
		// Any collider within 1.7 of the point 2 units above the placement rejects the spawn.
		Pos+=Vector3.up*2;
			if(Physics.CheckSphere(Pos,1.7f))
			{
				return false;
			}
		
		
		return true;
	}
	
	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> spawns)
	{
	}
	
	public void PlacedByGeneration (ValidSpawn VS)
	{
	}
	

	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
}
