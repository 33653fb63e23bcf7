/*
 * A bullet that skips base FixedUpdate. Each LateUpdate runs DoHit when FollowMuzzle is set, then
 * shifts the bullet 0.4 along camera forward plus a camera-rotated offset.
 */
using UnityEngine;

public class PlasmaMisfire : ReliableBullet {
	public bool FollowMuzzle = true;
	public Vector3 OffSetFromMuzzle;
	protected override void FixedUpdate() {
	}
	protected override void LateUpdate(){
		if(FollowMuzzle) {
			DoHit();
		}
		base.LateUpdate();
		transform.position += StrafeMan_Controller.playerComponent.CameraForward*0.4f + StrafeMan_Controller.playerComponent.myCameraComponent.transform.rotation*(OffSetFromMuzzle);
	}
}
