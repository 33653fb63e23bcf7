/*
 * Debug helper: outside demo builds and with a prefab assigned, the middle mouse button spawns
 * tBud three units ahead of the player's camera.
 */
using UnityEngine;

public class TestTurretBud : MonoBehaviour {

    public GameObject tBud;

    void Update()
    {

        //testing :viewspawn_turretbud
        if (Input.GetKeyDown(KeyCode.Mouse2) && !LevelGenManager.DemoBuild && tBud != null)
        {
            GameObject.Instantiate(tBud, StrafeMan_Controller.playerComponent.myCameraComponent.transform.position + StrafeMan_Controller.playerComponent.CameraForward * 3, Quaternion.identity);
        }
    
    }
}
