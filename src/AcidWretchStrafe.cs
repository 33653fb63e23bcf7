/*
 * Makes a behaviour task that sidesteps the acid wretch left or right around the player while
 * turning to face them, for at most MaxTime seconds. OnReset, called from OnStart, picks a side at
 * random, and PickStrafePoint tries up to MaxAttemptsToPickStrafePoint rotated candidate points
 * for a clear line from the player, flagging failure if none pass. OnUpdate fails on that flag, on
 * any reported collision or on timeout, succeeds within 5 units of the player, and otherwise feeds
 * a purely sideways move vector. Every Success or Failure return calls ResetController.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchStrafe : Action, OnControllerColliderHitHackFix {

	public SharedEnemyController Controller;
	public BehaviorDesigner.Runtime.SharedFloat MinDistanceFromPlayer = 10;
	public BehaviorDesigner.Runtime.SharedFloat MaxDistanceFromPlayer = 13;
	public BehaviorDesigner.Runtime.SharedFloat DesiredMinHeightOffset = 5;
	public BehaviorDesigner.Runtime.SharedFloat DesiredMaxHeightOffset = 8;
	public BehaviorDesigner.Runtime.SharedFloat MinDegrees = 30;
	public BehaviorDesigner.Runtime.SharedFloat MaxDegrees = 130;
	public BehaviorDesigner.Runtime.SharedInt MaxAttemptsToPickStrafePoint = 5;
	public BehaviorDesigner.Runtime.SharedFloat MaxTime = 2;

	protected AcidWretch_Controller acidWretchController;
	protected Vector3 strafePoint;
	protected float timeUntilFailure;
	protected bool strafeRight;
	protected bool fail;

	public override void OnStart ()
	{
		OnReset();
	}
	
	public override void OnReset ()
	{
		acidWretchController = null;
		// Cleared for each run so that an earlier collision or failed pick does not end this one.
		fail = false;

		if( Controller.Value is AcidWretch_Controller ) {
			acidWretchController = Controller.Value as AcidWretch_Controller;
			if(acidWretchController == null) {
				return;
			}
			PickStrafePoint();
			timeUntilFailure = Time.time + MaxTime.Value;
			// Pathing rotation is turned off so that RotateTowards alone controls the facing while
			// strafing.
			acidWretchController.Pathing.Rotate = false;
		}
	}


	public override TaskStatus OnUpdate ()
	{
		if( acidWretchController == null ) {
			if( Controller.Value == null ) {
				Debug.LogError("Nothing was assigned to Controller!");
			} else {
				Debug.LogError("Enemy_Controller assigned to Controller was not a AcidWretch_Controller!");
			}
			ResetController();
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
		}

		if( fail || Time.time > timeUntilFailure) {
			ResetController();
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
		}

		Vector3 target = StrafeMan_Controller.playerComponent.Transform.position;
		Vector3 position = acidWretchController.Transform.position;
		Vector3 delta = target-position;

		// 25 is 5 squared, so the task succeeds within 5 units of the player's position.
		if(delta.sqrMagnitude <= 25) {
			ResetController();
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
		}

		RotateTowards(delta);

		Vector2 v = Vector2.zero;

		// Only the side chosen in PickStrafePoint is used here; the input has no forward
		// component.
		if(strafeRight) {
			v.x = 1;
		} else {
			v.x = -1;
		}

		acidWretchController.MoveVector = v;

		return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
	}

	public void OnControllerColliderHitHACKFIX (ControllerColliderHit hit)
	{
		// Any collision ends the strafe, whatever the layer.
		fail = true;
	}

	protected void ResetController()
	{
		if(acidWretchController == null) {
			return;
		}
		acidWretchController.MoveVector = Vector2.zero;
		acidWretchController.Pathing.Rotate = true;
	}

	protected void PickStrafePoint()
	{
		Vector3 target = StrafeMan_Controller.playerComponent.Transform.position + Vector3.up *(StrafeMan_Controller.playerComponent.CharacterController.height*0.5f );
		Vector3 position = acidWretchController.Transform.position + Vector3.up *(acidWretchController.CharacterController.height*0.5f );
		strafeRight = UnityEngine.Random.value > 0.5f;
		// This is the flattened, normalised direction from the player to the wretch, which each
		// candidate rotates about the vertical axis.
		Vector3 delta = position-target;
		delta.y = 0;
		delta.Normalize();

		
		int attempt;
		for(attempt = 0; attempt < MaxAttemptsToPickStrafePoint.Value; attempt++) {
			// With the defaults, the offset is yawed 30 to 130 degrees, positive when strafing
			// right and negated when strafing left.
			Vector3 point = Quaternion.Euler( 0, UnityEngine.Random.Range( MinDegrees.Value,MaxDegrees.Value ) * (strafeRight ? 1 : -1), 0 ) * delta;
			// This scales the unit direction to a distance of 10 to 13 units from the player, with
			// the defaults.
			point *= UnityEngine.Random.Range( MinDistanceFromPlayer.Value,MaxDistanceFromPlayer.Value );


			// Overwrites y with the hover offset alone, so target plus point places it that far
			// above the player midpoint.
			point.y = UnityEngine.Random.Range( DesiredMinHeightOffset.Value, DesiredMaxHeightOffset.Value);

			// The candidate is kept only if a line from the player's midpoint to it hits nothing
			// on layer 0 (mask 1).
			if( !Physics.Linecast(target,target+point, 1 ) ) {
				strafePoint = target + point;
				break;
			}
		}
		// attempt equals the maximum only when the loop ran out without a break; a maximum of 0
		// also lands here and flags failure.
		if(attempt == MaxAttemptsToPickStrafePoint.Value){
			fail = true;

		}
	}

	protected void RotateTowards( Vector3 dir )
	{
		// LookRotation needs a nonzero direction, so a zero delta leaves the facing unchanged.
		if(dir == Vector3.zero) {
			return;
		}
		
		Quaternion rot = acidWretchController.Transform.rotation;
		Quaternion toRotation = Quaternion.LookRotation( dir );
		// This moves 5*deltaTime of the way toward facing the player, then the next lines keep
		// only the yaw.
		rot = Quaternion.Slerp( rot, toRotation, 5*Time.deltaTime);
		
		Vector3 euler = rot.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		rot = Quaternion.Euler(euler);
		
		acidWretchController.Transform.rotation = rot;
	}


}
