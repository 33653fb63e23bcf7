/*
 * Every LateUpdate, measures the yaw from the soldier's facing to the main camera and passes it to
 * the Animator as Normal Angle. To measure it, the soldier briefly turns toward the camera and
 * then restores its rotation. It also sets Dead once the HealthHandler on this object reports
 * health of zero or less.
 */
using UnityEngine;
using System;

public class LuftSoldier : MonoBehaviour {
    private Animator anim;

    private float Angle;
    private Vector3 pos;
    private Vector3 prevPos;

    // Use this for initialization
    void Start () {
        anim = GetComponentInChildren<Animator>();
        prevPos = transform.position;
    }
	
	// Update is called once per frame
	void LateUpdate () {
        pos = transform.position;
        Quaternion oldRot = transform.rotation;
        transform.LookAt(Camera.main.transform);
        Vector3 old = oldRot.eulerAngles;
        Vector3 neww = transform.rotation.eulerAngles;
        Quaternion rotDif = Quaternion.Inverse(oldRot) * transform.rotation;
        Angle = rotDif.eulerAngles.y;
        transform.rotation = Quaternion.Euler(UnityEngine.Random.value * 360, 0, 0);
        // Restoring the saved rotation discards both the LookAt and the random rotation, so the
        // soldier's real facing never changes.
        transform.rotation = oldRot;

        // Fetched every frame, so a HealthHandler must sit on this same object.
        if (gameObject.GetComponent<HealthHandler>().health <= 0)
        {
                anim.SetBool("Dead",true);
        }

        anim.SetFloat("Normal Angle", Angle);
        prevPos = new Vector3(pos.x, pos.y, pos.z);
    }
}
