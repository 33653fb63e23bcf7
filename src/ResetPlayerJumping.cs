/*
 * When the trigger fires, this turns player jumping back on, unhooks itself and destroys its
 * object, so it acts only once.
 */
using UnityEngine;

public class ResetPlayerJumping : MonoBehaviour {

    public PlayerTrigger trigger;
	// Use this for initialization
	void Start () {
        trigger.triggerCallbacks += ResetJumping;
	}

    void ResetJumping()
    {
        StrafeMan_Controller.playerComponent.CanJump = true;
        trigger.triggerCallbacks -= ResetJumping;
        Destroy(gameObject);
    }
}
