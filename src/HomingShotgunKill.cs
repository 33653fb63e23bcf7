/*
 * When Reload is pressed, throws ModelToDrop from 1.5 units in front of the player camera along
 * its view, setting its velocity to ThrowForce in that direction.
 */
using UnityEngine;

public class HomingShotgunKill : MonoBehaviour
{

    [SerializeField]
    private GameObject ModelToDrop;
    [SerializeField]
    private float ThrowForce = 1.0f;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Reload"))
        {
            TriggerAttack();
        }
    }

    private void TriggerAttack()
    {
        GameObject attack = Instantiate(ModelToDrop, StrafeMan_Controller.playerComponent.myCameraComponent.transform.position + StrafeMan_Controller.playerComponent.CameraForward*1.5f, Quaternion.LookRotation(StrafeMan_Controller.playerComponent.CameraForward)) as GameObject;
        // The prefab needs a Rigidbody for the velocity assignment to work.
        Rigidbody rb = attack.GetComponent<Rigidbody>();
        rb.velocity = StrafeMan_Controller.playerComponent.CameraForward * ThrowForce;
    }
}
