/*
 * Pressing U logs how many Rigidbodies in the scene are awake, out of the total found.
 */
using UnityEngine;

public class rigidbodySleeping : MonoBehaviour {

	void Update () {
        if (Input.GetKeyDown(KeyCode.U)) {
            PrintCount();
        }
    }

    void PrintCount() {
        Rigidbody[] rgbs = FindObjectsOfType<Rigidbody>();
        int count = 0;
        foreach(Rigidbody r in rgbs) {
            // A body that is not sleeping counts as awake.
            if (r.IsSleeping() == false) {
                count++;
            }
        }

        Debug.Log("__________________________: "+count +"    of "+rgbs.Length);
    }
}
