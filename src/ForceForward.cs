/*
 * On start, sets the rigidbody's velocity along the player's facing at the given speed, optionally
 * adding half the player's velocity.
 */
using UnityEngine;

public class ForceForward : MonoBehaviour {
	public float velocity = 1f;
	public bool AddPlayerSpeed = false;
	// Use this for initialization
	void Start () {
		Rigidbody r = GetComponent<Rigidbody>();
		r.velocity = StrafeMan_Controller.playerComponent.transform.forward * velocity;
		if (AddPlayerSpeed)
		r.velocity += StrafeMan_Controller.playerComponent.Velocity/2f;
	}
}
