/*
 * Each frame turns the object to the main camera's yaw plus RotationOffset, with x and z rotation
 * held at ForcedRotation.
 */
using UnityEngine;

public class CSBillboard : MonoBehaviour {

    public Vector3 ForcedRotation;
    public float RotationOffset;

	// Update is called once per frame
	void Update () {

        Quaternion rot = Camera.main.transform.rotation;

        transform.rotation = Quaternion.Euler(ForcedRotation.x, rot.eulerAngles.y + RotationOffset, ForcedRotation.z);
	
	}
}
