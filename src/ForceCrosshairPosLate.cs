using UnityEngine;

/// <summary>
/// Only records the position each frame; LateUpdate does nothing.
/// </summary>
public class ForceCrosshairPosLate : MonoBehaviour {

	Vector3 PrevPos;
	// Update is called once per frame
	void Update () {
		PrevPos = transform.position;
	}
	
	// LateUpdate is called once per frame
	void LateUpdate () {
	}
}
