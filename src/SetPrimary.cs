/*
 * Sets the player's primary gun to Primary whenever any collider enters this object's trigger.
 */
using UnityEngine;

public class SetPrimary : MonoBehaviour {
    public StrafeMan_Controller.primaryGun Primary;


    public void SetPlayerPrimary()
    {
        StrafeMan_Controller.playerComponent.PrimaryWeapon = Primary;
    }

    void OnTriggerEnter(Collider Other)
    {
        SetPlayerPrimary();
    }
}
