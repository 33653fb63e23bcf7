/*
 * Receives Unity collision-enter callbacks but does nothing with them.
 */
using UnityEngine;

public class ForceReporter : MonoBehaviour {

	void OnCollisionEnter (Collision C){

	}
}
