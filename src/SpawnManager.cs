using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.SerializableAttribute]
public class SpawnManager : MonoBehaviour {
	
	public List<GameObject> foundSpawnables;
	
	public List<SpawnStats> savedStats= new List<SpawnStats>();

	// Use this for initialization
	void Start () {
		indexScene();
		spawn();
	}
	void spawn()
	{
		for(int i =0;i<savedStats.Count;i++)
		{
			int trys=0;
		
			
			SpawnStats thisSS= savedStats[i];
			// Random.Range on ints excludes max, so the count falls between min and max-1; with
			// min equal to max it is exactly min.
			int n =Mathf.RoundToInt( Random.Range(thisSS.min, thisSS.max));
			// At most 10 tries per entry, whatever the count; n is never decreased, so the loop
			// runs those 10 tries when n is above zero and the entry has spawn references.
			while(n >0 && trys<10)
			{
				trys++;
				// An entry with no spawn references has nothing to pick from, so it is skipped.
				if(thisSS.spawnReferences.Count == 0)
					break;
				int whichRef = Random.Range(0, thisSS.spawnReferences.Count);
				Spawner thisOsp =thisSS.spawnReferences[whichRef];
				
			}
			
		}
	}
	
	public void getSpawnables()
	{
		// FindObjectsOfTypeAll also returns prefabs and inactive objects, not just scene
		// instances.
		UnityEngine.Object [] spawnables= UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject));
		foundSpawnables= new List<GameObject>();
		
	
		
		//only get spwanables
		
		foreach(Object o in spawnables)
		{
			GameObject ga = (GameObject)o;
			if(ga.GetComponent(typeof(ISpawnable))!=null)
			{
				bool doesExist =false;
				
				//note that we loop the saved stats here, not the found spawnables
				
				foreach(SpawnStats ss in savedStats)
				{
						// Matching is by name only, so two different objects with the same name
						// count as one.
						if(  ga.name == ss.gO.name)
						{
							//if its in the list,note it, and break;
							doesExist=true;
							break;
						
						}
					
				}
				
			}
		}
	}
	
	
	
	void indexScene()
	{
		//first wipe any current lists to refresh from scene.
		
		Object [] things =UnityEngine.Object.FindObjectsOfType(typeof(Spawner));
		// References are cleared first so spawners that no longer list an object drop out before
		// re-registering.
		foreach(SpawnStats ss in savedStats)
		{
			ss.spawnReferences.Clear();
		}
		
		//now index all spawners in the scene;
		foreach(Object o in things)
		{
			Spawner os = (Spawner)o;
			// Each spawner adds itself back to the manager's stats through refreshWithManager.
			os.refreshWithManager();
			Debug.Log (os.gameObject.name);			
		}
		if(savedStats.Count > 0)
		Debug.Log (savedStats[0].spawnReferences.Count	+"    ref count"		);
	}
	
	public void resetSpawnables()
	{
		savedStats.Clear();
		// Throws if getSpawnables has never run, since foundSpawnables starts unset.
		foundSpawnables.Clear();
	}
	
	
	
}
