/*
 * Makes a behaviour task that drives the acid wretch forward along a random path requested from
 * its A* Seeker, steering the vertical throttle toward the height of the current path point.
 * OnReset, called from OnStart, caches the controller and seeker, requests the path and starts
 * forward input; OnStart then clears the pathing's target-reached flag. The task succeeds when
 * pathing reports the target reached or a World-layer collision has been recorded. It reports
 * Failure while no controller is cached.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchRandomSeek : Action {

	public SharedEnemyController Controller;
	public BehaviorDesigner.Runtime.SharedFloat SeekLength = 15;
	public BehaviorDesigner.Runtime.SharedFloat PlayerInFovFleeUpdate =150;


	protected AcidWretch_Controller acidWretchController;
	protected Seeker acidWretchSeeker;
	protected float seekLengthPath;
	protected float timeUntilNextRepath;
	/// <summary>
	/// Set by OnControllerColliderHit and consumed by the next OnUpdate, which ends the task.
	/// </summary>
	protected bool hittingLevelGeo = false;

	public override void OnStart ()
	{
		OnReset();
		if( acidWretchController != null ) {
			acidWretchController.Pathing.ClearTargetReached();
		}
	}
	
	public override void OnReset ()
	{
		acidWretchController = null;
		
		if( Controller.Value is AcidWretch_Controller ) {
			acidWretchController = Controller.Value as AcidWretch_Controller;
			acidWretchSeeker = acidWretchController.GetComponent<Seeker>();
			if(acidWretchSeeker == null ){
				Debug.LogError("No seeker component found on acid wretch!");
				return;
			}
			seekLengthPath = SeekLength.Value*SeekLength.Value;
			SetRandomPath();
			// This is the same forward-only input that AcidWretchSeek uses; with Pathing.Rotate
			// on, pathing controls the facing.
			acidWretchController.MoveVector = new Vector2( 0f, 1f );
			acidWretchController.Pathing.Rotate = true;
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

		// A level-geometry hit also counts as Success, after planar and vertical motion are both
		// stopped; the flag is cleared so the next run starts without it.
		if (acidWretchController.Pathing.TargetReached || hittingLevelGeo) {
			acidWretchController.MoveVector = Vector2.zero;
			acidWretchController.setMotorThrottleY( 0 );
			if(hittingLevelGeo){hittingLevelGeo = false;}
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
		}


		float yPosition = acidWretchController.Transform.position.y;
		float yPath = acidWretchController.Pathing.GetCurrentPathPoint().y;
		float yDeltaVelocity = yPath-yPosition;

		// Because a set flag has already returned above, the flag is false here and the dead zone
		// is 0.1 units.
		if( Mathf.Abs( yDeltaVelocity ) >= (hittingLevelGeo ? 0 : .1f) ) {
			// The height error is divided by 5, clamped to ±1, then scaled by 0.1; for example, a
			// point 2 units above gives 0.4 and then a throttle of 0.04, and any error of 5 or
			// more saturates at ±0.1.
			float yThrottle = Mathf.Clamp( yDeltaVelocity/5f, -1, 1 );
			float yMotorThrottle = 0.1f*yThrottle;
			acidWretchController.setMotorThrottleY( yMotorThrottle );
		} else {
			acidWretchController.setMotorThrottleY( 0 );
		}

		return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
	}

	public override void OnFixedUpdate()
	{
		
	}

	public override void OnControllerColliderHit (ControllerColliderHit hit)
	{
		// Only hits on the World layer mark level geometry; other colliders are ignored.
		if(hit.collider.gameObject.layer == LayerNumber.World) {
			hittingLevelGeo = true;
		}
	}

	protected void SetRandomPath()
	{
		
		Vector3 start = acidWretchController.Transform.position;
		// With the default SeekLength of 15 this gives 3000 as the random path's search length.
		int guidelength = (int)(SeekLength.Value*200);
		RandomPath path = RandomPath.Construct(start , guidelength, null );
		acidWretchSeeker.StartPath(path, null, acidWretchController.Pathing.GraphMask );
		// Editor-only debug line from the start to the path's aim point, kept for 50 repath
		// intervals.
		Debug.DrawLine(start , path.aim, Color.red, acidWretchController.Pathing.repathRate*50 );
		timeUntilNextRepath = Time.time + acidWretchController.Pathing.repathRate;
	}
}
