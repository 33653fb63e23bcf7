using UnityEngine;
/// <summary>
/// ONLY FOR PATHFINDING
/// Applies pathfinding directly to a rigidbody
/// </summary>
public class RigidBody_Pather : Enemy_Path {
	public override void Update () {
		if(!canMove){ return;}
		// Speed is scaled by frame time, so the force per second stays the same at any frame rate.
		float finalSpeed = speed * Time.deltaTime;
		rigid.AddForce(targetDirection * finalSpeed);
	}
}
