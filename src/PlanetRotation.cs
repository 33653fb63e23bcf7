using UnityEngine;

/// <summary>
/// Spins the object around Axis at degreesPerSec, in local space because the rotation is multiplied
/// on the right.
/// </summary>
public class PlanetRotation : MonoBehaviour {

	public Vector3 Axis;
	public float degreesPerSec;

	// Update is called once per frame
	void Update () {
		transform.rotation *= Quaternion.AngleAxis(degreesPerSec * Time.deltaTime, Axis);
	}
}
