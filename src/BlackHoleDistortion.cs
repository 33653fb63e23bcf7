/*
 * Turns a distortion effect to face the player's camera each LateUpdate. It swaps the renderer to
 * altMat while off screen and restores the material captured in Start when visible again.
 */
using UnityEngine;

public class BlackHoleDistortion : MonoBehaviour
{
    public Material altMat;
    GameObject toCover;
    Camera playerCam;
    Renderer R;
    Material myMat;
    public void Start()
    {
        playerCam = StrafeMan_Controller.playerComponent.myCameraComponent;
        R = GetComponent<Renderer>();
        myMat = R.material;
    }
    public void OnBecameInvisible()
    {
        R.material = altMat;
    }

    public void OnBecameVisible()
    {
        R.material = myMat;
    }

    void LateUpdate()
    {
        transform.rotation = Quaternion.LookRotation(playerCam.transform.forward);
    }
}
