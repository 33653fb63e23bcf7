/*
 * Turns off the rigidbody's collision detection at start until ReenableCollision turns it back on.
 */
using UnityEngine;

public class disableCollision : MonoBehaviour {

	protected Rigidbody RB;
	// Use this for initialization
	void Start () {
	RB = GetComponent<Rigidbody>();
	RB.detectCollisions = false;
	}
	
	public void ReenableCollision()
	{
		RB.detectCollisions = true;
	}
}
