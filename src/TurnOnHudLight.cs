/*
 * Subscribes to this object's PlayerTrigger on Start so each trigger callback turns on the
 * player's HUD light.
 */
using UnityEngine;

public class TurnOnHudLight : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        GetComponent<PlayerTrigger>().triggerCallbacks += performLight;

	}

    void performLight()
    {
        StrafeMan_Controller.playerComponent.TurnOnHudLight();
    }
	
}
