/*
 * Makes a behaviour task that stops the acid wretch's planar movement and sets its vertical motor
 * throttle to StartingYThrottle, then eases that throttle toward zero each update and succeeds
 * once it is close enough. OnStart caches the cast controller and resets the damping state.
 * OnUpdate reports Failure on every tick while that cache is still null.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchHurt : Action {

	public SharedEnemyController Controller;
	public BehaviorDesigner.Runtime.SharedFloat StartingYThrottle;
	public BehaviorDesigner.Runtime.SharedFloat TimeToZeroYThrottle;

	protected AcidWretch_Controller acidWretchController;

	/// <summary>
	/// SmoothDamp reads and writes this velocity between updates; OnStart zeroes it so a new run
	/// does not inherit the easing speed of the last one.
	/// </summary>
	protected float currentYThrottleVelocity;
	protected float currentYThrottle;
	
	public override void OnStart ()
	{
		Debug.Log("Should play hurt anim");
		
		// The cast is cached once and kept across runs, so a controller assigned later is only
		// picked up if no earlier one was.
		if( acidWretchController == null && Controller.Value is AcidWretch_Controller ) {
			acidWretchController = Controller.Value as AcidWretch_Controller;
		}

		if( acidWretchController != null ) {
			acidWretchController.MoveVector = Vector2.zero;
			currentYThrottleVelocity = 0;
			currentYThrottle = StartingYThrottle.Value;
			acidWretchController.setMotorThrottleY( currentYThrottle );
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
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
		}

		// SmoothDamp only approaches zero asymptotically, so once its magnitude is below 0.01 it is
		// snapped to zero to let the task finish.
		if( Mathf.Abs( currentYThrottle ) < 0.01f ) {
			currentYThrottle = 0;
			acidWretchController.setMotorThrottleY(0);
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
		} else {
			// Each call moves the throttle part of the way toward zero, roughly over
			// TimeToZeroYThrottle seconds; a shorter time reaches the 0.01 cutoff in fewer
			// updates.
			currentYThrottle = Mathf.SmoothDamp( currentYThrottle, 0, ref currentYThrottleVelocity, TimeToZeroYThrottle.Value);
			acidWretchController.setMotorThrottleY( currentYThrottle );
		}



		return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
	}


}
