/*
 * Each late update keeps only the yaw, zeroing pitch and roll.
 */
using UnityEngine;

public class ForceUpRight : MonoBehaviour {

	void LateUpdate()
	{
		transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
	}
}
