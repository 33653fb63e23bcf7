/*
 * Spawns a bench and a food prop at two marker transforms on each pod queued in the static
 * ChosenPods list. SpawnAllPods goes through that list once and then empties it, so pods must be
 * queued before it runs.
 */
using UnityEngine;

public class EscapePodSpawnable : MonoBehaviour {
	public Transform BenchPosition;
	public Transform FoodPosition;
	public GameObject BenchPrefab;
	public GameObject FoodPrefab;
	// Pods the generator chose for this level; SpawnAllPods fills each with a bench and food.
	public static readonly System.Collections.Generic.List<EscapePodSpawnable> ChosenPods = new System.Collections.Generic.List<EscapePodSpawnable>();

	/// <summary>
	/// Destroyed pods compare equal to null and are skipped. Because the list is cleared at the
	/// end, a second call spawns nothing until more pods are queued.
	/// </summary>
	public static void SpawnAllPods(){
		foreach(EscapePodSpawnable pod in ChosenPods){
			if(pod == null) continue;
			pod.SpawnBench();
			pod.SpawnFood();
		}
		ChosenPods.Clear();
	}
	// Use this for initialization
	public void Start () {
		// The markers are hidden at start. Only their position and rotation are read later, and
		// those can still be read while the marker is inactive.
		if(BenchPosition != null)
			BenchPosition.gameObject.SetActive(false);
		if(FoodPosition != null)
			FoodPosition.gameObject.SetActive(false);
	}

	public void SpawnBench(){
		if(BenchPrefab != null && BenchPosition!= null){
			GameObject B = Instantiate(BenchPrefab, BenchPosition.transform.position, BenchPosition.transform.rotation) as GameObject;
		}
	}

	public void SpawnFood(){
		if(FoodPrefab != null && FoodPosition!= null){
			GameObject F = Instantiate(FoodPrefab, FoodPosition.transform.position, FoodPosition.transform.rotation) as GameObject;
			// The food is lifted one unit along its own up axis, then parented to the pod while
			// keeping its world position.
			F.transform.position += F.transform.up;
			F.transform.SetParent(transform, true);
		}
	}
}
