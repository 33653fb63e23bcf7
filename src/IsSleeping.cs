/*
 * Once the attached Rigidbody sleeps, removes it, a Collider and this script, leaving the object
 * static.
 */
using UnityEngine;

public class IsSleeping : MonoBehaviour {

  
void Update () {

      if (this.GetComponent<Rigidbody>() == null) return;

        if (this.GetComponent<Rigidbody>().IsSleeping ()) {
            Destroy (this.GetComponent<Rigidbody>());
            Destroy (this.GetComponent<Collider> ());
            Destroy (this);
        }
	}
}
