using UnityEngine;

public class GibHardLaser : MonoBehaviour {

    LineRenderer Rend;

	void Start () {
        Rend = GetComponent<LineRenderer>();         // That's our laser
	}

    void Update() {

        Vector3 PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform.position;       // Stick the line renderer to the player camera
        Vector3 LocalPlayerCam = transform.InverseTransformPoint(PlayerCam);                        // And put the origin in local space
        // Zeroing local z keeps the line end in the rocket's own plane, so it stays visible.
        LocalPlayerCam.z = 0;                                                                       // Keep end of rocket visible

        // Only point 1 is set; point 0 stays as set up on the LineRenderer.
        Rend.SetPosition(1, LocalPlayerCam);
    }
}
