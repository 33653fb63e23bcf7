using UnityEngine;
using System.Collections.Generic;

[System.SerializableAttribute]
public class SpawnStats
{
	public GameObject gO;
	public int min;
	public int max;
	
	
	public List<Spawner> spawnReferences= new List<Spawner>();
	
	public SpawnStats()
	{
		gO =null;
		min=0;
		max=0;
	}
	
	public SpawnStats(GameObject g, int mi, int ma)
	{
		gO=g;
		min =mi;
		max=ma;
		
	}
}





[System.SerializableAttribute]
public class Spawner : MonoBehaviour {
	
	public List< SpawnData> spawnData;

	protected  Ray ray;
	protected RaycastHit hit;
	
	public GameObject whatToSpawn;
	protected Vector3 random ;
	
	public GameObject myManager;
	
	protected GameObject ourSpawned;
	
	public int tempCount =1;
	
	public string SpecificManager=string.Empty ;
	
	// Use this for initialization
	protected virtual void  Awake () {
		findManager();
	
	}
	
	protected virtual void  Start () {
	}
	
	public virtual void findManager()
	{
		// Names shorter than two characters, including empty, fall back to the object named
		// SpawnManager.
		if(SpecificManager.Length<2)//no specific one assigned
		{
			myManager = GameObject.Find ("SpawnManager");
		}
		else{
			myManager =GameObject.Find(SpecificManager);
		}
	}
	
	/// <summary>
	/// Depends on findManager having run in Awake; this is called from the manager's Start, which
	/// comes after every Awake.
	/// </summary>
	public void refreshWithManager()
	{
		//check if manager exist
		if(myManager ==null)
		{
			Debug.Log ("Hey Add SpawnManager to this scene");
			return;
		}
		
		//first, we need to get a list of spawnables that match
		//go through all the things the manager knows about 
		//refresh the object with all the spawnables without duplecating
		
		foreach(SpawnStats ss in myManager.GetComponent<SpawnManager>().savedStats)
		{
			//we know them by their names
			
			foreach(SpawnData sd in spawnData)
			{
				// Throws if a saved entry has no gO, because its name is read without a check.
				if(ss.gO.name ==sd.getName())
				{
						//if its supposed to be spawning from here, add it to the list
					
						if(sd.getShouldSpawn())
						{
							
							// Contains guards against registering the same spawner twice when
							// refresh runs more than once.
							if(ss.spawnReferences.Contains(this)==false)
							ss.spawnReferences.Add(this);
							
						}
				
						//if its not supposed to be spawning from here,
						//make sure its not in the list
					
						if(!sd.getShouldSpawn())
						{
							if(ss.spawnReferences.Contains(this))
							{
								// A spawner that turns spawning off for an object is removed, so
								// repeated refreshes keep the list in step with spawnData.
								ss.spawnReferences.Remove(this);
							}//if in list
						}//if should
						
				}
				//if the manager knows it
				
				
			}//forearch spawnData
		
		
			//refreshed
			
		}//foreach savedStats
		
	}//refreshWitmManger
	
	
	
	
	public virtual bool trySpawn(GameObject gO)
	{
		bool spwaned=false;
		int i=0;
		while(i < 50)
		{
			
			// The first pass returns, so this spawns once at the world origin with no rotation and
			// returns true.
			ourSpawned = Instantiate(gO,Vector3.zero,Quaternion.identity) as GameObject;
			return true;
		
		}//temp loop
		
		
		
		return spwaned;
	}
	
	
}
