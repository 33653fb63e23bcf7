/*
 * On Start, spawns the assigned prefab through Strafe_Utils.Instantiate at this object's position
 * and rotation, or does nothing when none is set.
 */
using UnityEngine;

public class Generic_SpawnPoolable : MonoBehaviour {
    public GameObject PoolableToSpawn;
    public Vector3 spawnPos = Vector3.zero;
    public Vector3 rot = Vector3.zero;


	// Use this for initialization
	void Start () {
		if(PoolableToSpawn != null)
        {
            Strafe_Utils.Instantiate(PoolableToSpawn, transform.position, transform.rotation);
        }
	}
}
