/*
 * While the right mouse button is held, sets the player camera's shake speed to 1 and amplitude to
 * (250, 250, 0) every frame; otherwise it sets only the speed to 0.
 */
using UnityEngine;

public class ScreenShakerTest : MonoBehaviour {

    // Use this for initialization
    void Start( ) {
	
    }
	
    // Update is called once per frame
    void Update( ) {
        if (Input.GetKey(KeyCode.Mouse1, false)) {
            StrafeMan_Controller.playerComponent.GetComponentInChildren<vp_FPCamera>().ShakeSpeed = 1;
            StrafeMan_Controller.playerComponent.GetComponentInChildren<vp_FPCamera>().ShakeAmplitude = new Vector3(250, 250, 0);
        }
        else {
            StrafeMan_Controller.playerComponent.GetComponentInChildren<vp_FPCamera>().ShakeSpeed = 0;
        }

    }
}
