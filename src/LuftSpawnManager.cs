using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Collects every scene object whose name contains "pSpawn" and an entry's name, shuffles them,
/// places a random count of each entry's prefab on them, then destroys all markers and this
/// manager.
/// </summary>
public class LuftSpawnManager : MonoBehaviour {
    //Should be attached to an object that has all the "pSpawn" pivot points to where you want objects to spawn
    //Type the roughly the name of the object you want to spawn and give it a min and a max
    //The object will spawn in between [min, max] times randomly in a random open location
    //The "Spawn Manager" deletes itself after it's done spawning buddies.

    [System.Serializable]
    public struct LuftSpawnables
    {
        public string name;
        public List<GameObject> spawners;
        public GameObject obj;
        public int min;
        public int max;
    }

    // whatever you want to spawn and in how many ranges
    public List<LuftSpawnables> luftSpawn;

    // these two lists match objects to the spawn locations they want to be at
    private List<GameObject> allObjects = new List<GameObject>();
    private List<List<GameObject>> allSpawners = new List<List<GameObject>>();

    // how many of the things to spawn
    private List<int> amounts = new List<int>();

    // random seed chosen for generating randomness
    public int seed = 19871372;

    // Use this for initialization
    void Start() {
        SpawnEverything();
    }

    //Main logic and fun haha
    public void SpawnEverything() {
        // set up objects to match spawners
        GameObject[] allLevelObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        // A marker whose name contains two entry names goes into both lists, so one spot can serve
        // more than one entry.
        for(int j = 0; j < luftSpawn.Count; j++) {
            for(int i = 0; i < allLevelObjects.Length; i++) {
                if(allLevelObjects[i].name.Contains("pSpawn") && allLevelObjects[i].name.Contains(luftSpawn[j].name)) {
                    luftSpawn[j].spawners.Add(allLevelObjects[i]);
                    // "Secondary0" marks a spot as free; "Secondary1" marks it as taken and is
                    // checked in the placement loop.
                    allLevelObjects[i].tag = "Secondary0";
                }
            }
        }

        // initialize allSpawners[j]
        for(int j = 0; j < luftSpawn.Count; j++) {
            allSpawners.Add(luftSpawn[j].spawners);
            // Each entry gets its own seed (seed + j), so reordering entries changes which spots
            // each one uses.
            vp_Utility.SeededRandomizeList(allSpawners[j], seed + j);
            // Integer Range excludes the upper bound, hence max + 1; e.g. min 2, max 4 gives 2, 3
            // or 4. This count does not come from the seed field.
            amounts.Add(UnityEngine.Random.Range(luftSpawn[j].min, luftSpawn[j].max + 1));
            for (int i = 0; i < amounts[j]; i++) {
                allObjects.Add(luftSpawn[j].obj);
            }
        }

        // Shuffling the combined list interleaves the types, so no single type claims shared spots
        // first.
        vp_Utility.SeededRandomizeList(allObjects, seed);

        // Each pass removes either one object or one spot, so the loop always ends. Objects still
        // waiting when their spots run out are dropped with an error.
        while(allObjects.Count > 0) {
            GameObject curObj = allObjects[(allObjects.Count - 1)];
            int curObjIndex = -1;
            // No break: if the same prefab sits in two entries, the later entry's spots are used.
            for(int i = 0; i < luftSpawn.Count; i++) {
                if(curObj == luftSpawn[i].obj) {
                    curObjIndex = i;
                }
            }
            if(curObjIndex == -1) {
                Debug.LogError(curObj + " is an unknown object.");
                allObjects.RemoveAt(allObjects.Count - 1);
            }
            else if(allSpawners[curObjIndex].Count <= 0) {
                Debug.LogError(curObj + " has no spawns left available.");
                allObjects.RemoveAt(allObjects.Count - 1);
            }
            else if(allSpawners[curObjIndex][allSpawners[curObjIndex].Count - 1] == null || allSpawners[curObjIndex][allSpawners[curObjIndex].Count - 1].tag == "Secondary1") {
                allSpawners[curObjIndex].RemoveAt((allSpawners[curObjIndex].Count - 1));
            } 
            else {
                GameObject spawnedObj = Instantiate(curObj, allSpawners[curObjIndex][allSpawners[curObjIndex].Count - 1].transform.position, Quaternion.identity) as GameObject;
                // Placed in the Luftenstein scene so it goes away when that scene unloads.
                SceneManager.MoveGameObjectToScene(spawnedObj, SceneManager.GetSceneByName("Luftenstein"));
                // These prefabs get fixed heights instead of the marker's height.
                if(curObj.name == "Barrel") {
                    spawnedObj.transform.position = new Vector3(spawnedObj.transform.position.x, 1000.775f, spawnedObj.transform.position.z);
                }
                else if(curObj.name == "Chicken") {
                    spawnedObj.transform.position = new Vector3(spawnedObj.transform.position.x, 999.97f, spawnedObj.transform.position.z);
                }
                else if(curObj.name == "LFT_Machine Gun_Spawnable") {
                    spawnedObj.transform.position = new Vector3(spawnedObj.transform.position.x, 999.2f, spawnedObj.transform.position.z);
                }
                allObjects.RemoveAt((allObjects.Count - 1));
                // Tagged before Destroy because Destroy only takes effect at the end of the frame;
                // other lists holding the same marker still see it this frame and rely on the tag
                // to skip it.
                allSpawners[curObjIndex][allSpawners[curObjIndex].Count - 1].tag = "Secondary1";
                Destroy(allSpawners[curObjIndex][allSpawners[curObjIndex].Count - 1]);
                allSpawners[curObjIndex].RemoveAt((allSpawners[curObjIndex].Count - 1));
            }
        }
        //Obligatory "clean up the mess" code section
        foreach (List<GameObject> allObjectsRefined in allSpawners) {
            foreach (GameObject curSpawner in allObjectsRefined) {
                Destroy(curSpawner);
            }
        }
        // The manager does its work once, at Start.
        Destroy(gameObject);
    }
}
