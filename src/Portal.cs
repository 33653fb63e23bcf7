/*
 * Teleports the player between a pair of portals kept in the static Left and Right fields. Start
 * puts each new portal in its slot and destroys the portal that held it before. On entry, the
 * player's horizontal throttle and fall speed are combined into one vector and rotated from this
 * portal's back direction to the exit's forward direction. That vector is then split back into
 * throttle and fall speed, the player is placed 1.5 units in front of the exit, and the camera yaw
 * is turned by the same rotation.
 */
using UnityEngine;

public class Portal : MonoBehaviour {

	public bool needsLeave = false;
	
	public static Portal Left, Right;
	public bool isLeft = true;
	
	void OnTriggerEnter(Collider other) {
		if(needsLeave) return;
		if(other.transform.root == StrafeMan_Controller.playerGameObject.transform) {
			Portal sibling = null;
			// A portal that is not in the Left slot takes Left as its sibling; if there is no
			// sibling, nothing happens.
			if(this == Left) sibling = Right;
			else sibling = Left;
			
			Vector3 myForward = transform.forward;
			if(sibling != null) {
				
				Vector3 otherForward = sibling.transform.forward;
				Quaternion rot = Quaternion.FromToRotation(-myForward, otherForward);
				Vector3 newVelocity = StrafeMan_Controller.playerComponent.m_MotorThrottle;
				float newspeed = StrafeMan_Controller.playerComponent.FallSpeed;
				newVelocity.y += newspeed;
				newVelocity = rot * newVelocity;
				// Marking the exit stops the player's arrival inside it from sending them straight
				// back; OnTriggerExit clears the mark 0.2 seconds after they leave.
				sibling.needsLeave = true;
				StrafeMan_Controller.playerComponent.SetPosition(sibling.transform.position + sibling.transform.forward * 1.5f);
				StrafeMan_Controller.playerComponent.m_MotorThrottle = new Vector3(newVelocity.x, 0, newVelocity.z);
				StrafeMan_Controller.playerComponent.FallSpeed = newVelocity.y;
				// Damping, acceleration and air speed are set before PortalPhysics starts as a
				// coroutine on the player.
				StrafeMan_Controller.playerComponent.MotorDamping = 0.2f;
				StrafeMan_Controller.playerComponent.MotorAcceleration = 0;
				StrafeMan_Controller.playerComponent.MotorAirSpeed = 0;
				StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(StrafeMan_Controller.playerComponent.myCamera.Pitch, StrafeMan_Controller.playerComponent.myCamera.Yaw + rot.eulerAngles.y), true, true);
				StrafeMan_Controller.playerComponent.StartCoroutine(StrafeMan_Controller.playerComponent.PortalPhysics());

			}
		}
	}				
	void OnTriggerExit(Collider other) {
		if(other.transform.root == StrafeMan_Controller.playerComponent.transform) {

			vp_Timer.In(0.2f, delegate {
				needsLeave = false;
			});
		}
	}
	
	void Start() {
		if (isLeft) {
			if (Left != null)
            	Destroy(Left.gameObject);

			Left = this;
		}
        else {
			if (Right != null)
            	Destroy(Right.gameObject);
			
			Right = this;
		}
	}

    public static void DestroyPortals() {
        if (Left != null)
            Destroy(Left.gameObject);

        if (Right != null)
            Destroy(Right.gameObject);
    }
}
