/*
 * On Start, instantiates a WeightedRandom pick as a child, 0.1 units above this object.
 */
using UnityEngine;

public class SpawnOnWake : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GameObject ToSpawn = GetComponent<WeightedRandom>().QuickRandom<GameObject>();
        Instantiate(ToSpawn, transform.position + Vector3.up * 0.1f, transform.rotation, transform);
	}
}
