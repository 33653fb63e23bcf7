/*
 * Places a loot display at a monster closet's centre, facing the closet wall, then shows one small
 * or large loot object depending on the room around it. It runs in edit mode, so ticking perform
 * in the inspector runs SpawnLoot once and clears the flag. Every candidate object is hidden
 * first, so each run leaves only the newly chosen one visible.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TryPlaceInCloset : MonoBehaviour {
	public MonsterCloset Test;

	bool NormalLoot = true;

	public GameObject[] small;
	public GameObject[] large;
	public GameObject[] Pedistal;

	public bool perform;

	void Update () {
		if (perform) {
			perform = false;
			SpawnLoot();
		}
	}

	public void SpawnLoot () {
		for (int i = 0; i < small.Length; i++) {
			// Indexes large by small's length, so large must have at least as many entries as
			// small.
			large[i].SetActive(false);
			small[i].SetActive(false);
		}
		for (int i = 0; i < Pedistal.Length; i++) {
			Pedistal[i].SetActive(false);
		}
		if (Random.value > float.MaxValue) {
			NormalLoot = false;
		}
		if (NormalLoot) {
			for (int i = 0; i < small.Length; i++) {
				large[i].SetActive(false);
				small[i].SetActive(false);
			}
			
			transform.rotation = Quaternion.LookRotation(Test.transform.root.TransformDirection(Test.ClosetWallNormal));
			transform.position = Test.transform.root.TransformPoint(Test.Center);
			
			bool largeOverride = false;
			// A 7-unit, 0.2-radius capsule across the local width tests for walls on the sides; if
			// the sides are blocked but the 7-unit span front to back is clear, the display is
			// turned 90° and a large object is used.
			if (Physics.CheckCapsule (transform.position+transform.right*3.5f, transform.position-transform.right*3.5f, 0.2f)) {
				if (!Physics.CheckCapsule (transform.position+transform.forward*3.5f, transform.position-transform.forward*3.5f, 0.2f)) {
					largeOverride = true;
				}
			}
			// Blocked sides choose a small object, open sides a large one.
			if (Physics.CheckCapsule(transform.position+transform.right*3.5f, transform.position-transform.right*3.5f, 0.2f)) {
				small[Random.Range(0,small.Length)].SetActive(true);
			} else {
				large[Random.Range(0,large.Length)].SetActive(true);
			}
			if (largeOverride) {
				// The override hides the first two small entries, so small needs at least two
				// entries whenever it can trigger.
				small[0].SetActive(false);
				small[1].SetActive(false);
				large[Random.Range(0,large.Length)].SetActive(true);
				transform.rotation *= Quaternion.AngleAxis(90, Vector3.up);
			}	
			Ray ray = new Ray(transform.position, Vector3.down);
			RaycastHit hit;
			// Drops the display onto whatever is within 10 units below it, raised 0.2 units.
			if (Physics.Raycast(ray, out hit, 10)) {
				transform.position = hit.point + Vector3.up*0.2f;
			}
		} else {
			transform.rotation = Quaternion.LookRotation(Test.transform.root.TransformDirection(Test.ClosetWallNormal));
			transform.position = Test.transform.root.TransformPoint(Test.Center);
			Ray ray = new Ray(transform.position, Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 10)) {
				transform.position = hit.point;
			}
			SeededRandom.GetSeededRandom( Pedistal, (double)Random.value).SetActive(true);
		}
	}
}
