/*
 * Projects an aiming light from the player camera every frame and publishes its position in the
 * static LightPosition field, which GibHardRocket flies toward. The light is created lazily in
 * Update and destroyed in OnDisable, so it is created again when the component is re-enabled.
 */
using UnityEngine;

public class GibHardController : MonoBehaviour {

    public GameObject LaserLightFab;
    private GameObject LaserLight;

    private Transform PlayerCam;
    public static Vector3 LightPosition = Vector3.zero;
    private Quaternion LightRotation = Quaternion.identity;


	void Update () {

        if (LaserLight == null) {
            LaserLight = Instantiate(LaserLightFab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        }

        if(PlayerCam == null) {
            PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform;
        }

        RaycastHit hit;
        // The line starts one unit ahead of the camera and reaches 100 units out. On a miss, the
        // light is hidden but LightPosition moves to 150 units ahead, and the rotation keeps the
        // last hit normal.
        if (Physics.Linecast(PlayerCam.position + PlayerCam.forward, PlayerCam.position + PlayerCam.forward * 100, out hit, Strafe_Utils.AllLayersExcept(LayerNumber.IgnorePlayerWeapons)))  {
            LaserLight.SetActive(true);
            LightPosition = hit.point;
            LightRotation = Quaternion.LookRotation(hit.normal);

        } else {

            LaserLight.SetActive(false);
            LightPosition = PlayerCam.position + PlayerCam.forward * 150;
        }

        LaserLight.transform.position = LightPosition;
        LaserLight.transform.rotation = LightRotation;
    }

    private void OnDisable() {                                  // Destroy the light with the fire—I mean gun

        if (LaserLight != null) {
            Destroy(LaserLight);
        }
    }
}
