/*
 * A component whose Start and Update are both empty, so it performs no work.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using UnityEngine.Networking.Match;

public class DestroyOnConnectionFailure : MonoBehaviour
{
	void Start() {
	}

	void Update() {
	}
}
