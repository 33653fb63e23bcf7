/*
 * Fires a projectile from the muzzle along the camera's view. It spins in flight, and on hitting
 * anything whose root holds an Enemy_Controller, it sticks there and starts its HostileEnemy
 * logic.
 */
using UnityEngine;

public class MindBallControl : MonoBehaviour {

	public float velocity;

	bool hasStuck;
	Rigidbody rb;
	BoxCollider box;

	GameObject muzzle;
	public Vector3 angularVelocity = Vector3.zero;

	HostileEnemy hostileEnemy;
	Enemy_Controller onEnemy;

	void Start () 
	{
		box = GetComponent<BoxCollider> ();

		muzzle = GameObject.Find ("muzzle");
		transform.position = muzzle.transform.position;

		Quaternion FinalRot = Quaternion.LookRotation (StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform.forward);
		// Keeps the view's pitch and yaw but zeroes the roll.
		transform.rotation = Quaternion.Euler (FinalRot.eulerAngles.x , FinalRot.eulerAngles.y ,0);

		rb = GetComponent<Rigidbody> ();
		rb.velocity = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform.forward * velocity;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!hasStuck) 
		{
			// The rotation is scaled by deltaTime * 60, so angularVelocity reads as degrees per
			// 1/60-second frame.
			transform.Rotate (angularVelocity * Time.deltaTime * 60);
		} 
		else 
		{
			if (hostileEnemy == null) 
			{
				hostileEnemy = GetComponent<HostileEnemy> ();
				hostileEnemy.TryStart ();
			}
		}
	}

	void OnCollisionEnter(Collision col)
	{
		onEnemy = col.transform.root.GetComponentInChildren<Enemy_Controller> ();
		if (onEnemy == null || hasStuck) 
		{
			return;
		}

		// Removing the rigidbody and disabling the collider fixes the ball in place. It is then
		// parented to the hit transform, faced into the surface and set 0.2 units back from the
		// collider's bounds center.
		Destroy (rb);
		box.enabled = false;

		hasStuck = true;

		transform.rotation = Quaternion.LookRotation (-col.contacts[0].normal);
		transform.parent = col.transform;

		transform.position = (col.collider.bounds.center) + transform.forward * -0.2f;
	}
}
