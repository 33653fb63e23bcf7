/*
 * Randomises the dolly in Start: hides child 0 or 1, spins child 2's rigidbody at 25 radians per
 * second about a random axis, and, unless TutorialFuse is present, hides child 3 or 4.
 */
using UnityEngine;

public class FuseDolly : MonoBehaviour {
	
	Rigidbody rb;
	// Use this for initialization
	void Start () {
		transform.GetChild(UnityEngine.Random.Range(0, 2)).gameObject.SetActive(false);
		Transform fuse = transform.GetChild(2);
		if (fuse != null) {
			rb = fuse.GetComponent<Rigidbody>();
			if (rb != null) {
				rb.angularVelocity = UnityEngine.Random.onUnitSphere*25;
			}
		}
		if (GetComponent<TutorialFuse>() == null){
			transform.GetChild(UnityEngine.Random.Range(3, 5)).gameObject.SetActive(false);
		}
	}
}
