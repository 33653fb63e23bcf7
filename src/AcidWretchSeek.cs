/*
 * Makes a behaviour task that flies the acid wretch toward a point hovering above the player and
 * succeeds once it is within SafeDistanceFromPlayer. SetSeekPath casts a ray upward from the
 * player's midpoint to cap the hover height under any ceiling, keeps a random height offset that
 * is re-rolled on a timer or when a ceiling drops below it, and requests an A* path to that hover
 * point. OnFixedUpdate repeats the request every Pathing.repathRate seconds. OnUpdate keeps
 * forward input and sets the vertical throttle from the gap between the wretch and a blend of
 * path-target and hover heights. World-layer collisions, reported through the interface callback,
 * remove the vertical dead zone until the next fixed step.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchSeek : Action, OnControllerColliderHitHackFix {

	public SharedEnemyController Controller;
	public BehaviorDesigner.Runtime.SharedFloat SafeDistanceFromPlayer;
	public BehaviorDesigner.Runtime.SharedFloat DesiredMinHeightOffset = 5;
	public BehaviorDesigner.Runtime.SharedFloat DesiredMaxHeightOffset = 8;
	public BehaviorDesigner.Runtime.SharedFloat ResetHeightTimeRate = 2;


	protected AcidWretch_Controller acidWretchController;
	protected Seeker acidWretchSeeker;
	/// <summary>
	/// Stored squared so OnUpdate can compare it with sqrMagnitude; a distance of 6 is stored as
	/// 36.
	/// </summary>
	protected float safeDistanceFromPlayerSqr;
	protected float timeUntilNextRepath;
	protected float timeUntilNextHeightReset;
	protected float currentHeightOffset;
	/// <summary>
	/// World-space y of the hover point from the latest SetSeekPath, used by OnUpdate's height
	/// blend.
	/// </summary>
	protected float worldHeightOffset;
	protected bool hittingLevelGeo = false;

	public override void OnStart ()
	{
		OnReset();
	}
	
	public override void OnReset ()
	{
		acidWretchController = null;
		
		if( Controller.Value is AcidWretch_Controller ) {
			acidWretchController = Controller.Value as AcidWretch_Controller;
			acidWretchSeeker = acidWretchController.GetComponent<Seeker>();
			if(acidWretchSeeker == null ){
				Debug.LogError("No seeker component found on acid wretch!");
				// Clearing the controller when no Seeker exists makes OnUpdate fail instead of
				// pathing without a seeker.
				acidWretchController = null;
				return;
			}
			safeDistanceFromPlayerSqr = SafeDistanceFromPlayer.Value*SafeDistanceFromPlayer.Value;
			SetSeekPath();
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

		var delta = (StrafeMan_Controller.playerComponent.Transform.position -acidWretchController.Transform.position);

		// Reaching the safe radius stops planar and vertical motion before Success.
		if(delta.sqrMagnitude <= safeDistanceFromPlayerSqr ) {
			acidWretchController.MoveVector = Vector2.zero;
			acidWretchController.setMotorThrottleY( 0 );
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
		}


		// The reference height sits 10% of the controller height above the transform.
		float yPosition = acidWretchController.Transform.position.y + acidWretchController.CharacterController.height*0.1f;
		// This averages the path target's height with the hover height; a target at 4 and a hover
		// point at 10 give 7.
		float yPath =  (acidWretchController.Pathing.TargetPoint.y + worldHeightOffset)*0.5f;
		float yDeltaVelocity = yPath-yPosition;

		// The dead zone is 0.5 units, but while touching level geometry any nonzero error moves
		// the wretch; the throttle is error/5 clamped to ±1, times 0.1.
		if( Mathf.Abs( yDeltaVelocity ) >= (hittingLevelGeo ? 0 : .5f) ) {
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
		if(acidWretchController != null && Time.time >= timeUntilNextRepath ) {
			SetSeekPath();
		}

		// The flag is cleared every fixed step, so a collision only affects the OnUpdate calls
		// before the next one.
		hittingLevelGeo = false;
	}

	public void OnControllerColliderHitHACKFIX (ControllerColliderHit hit)
	{
		if(hit.collider.gameObject.layer == LayerNumber.World) {
			hittingLevelGeo = true;
		}
	}

	protected void SetSeekPath()
	{
		Vector3 target = StrafeMan_Controller.playerComponent.Transform.position;
		target.y += StrafeMan_Controller.playerComponent.CharacterController.height*0.5f;
		RaycastHit hit;
		hit = new RaycastHit();
		// Mask 1 tests layer 0 only, and the ray reaches no farther than the maximum hover offset.
		bool didHit = Physics.Raycast(target, Vector3.up, out hit, DesiredMaxHeightOffset.Value, 1 );

		float minHeight = DesiredMinHeightOffset.Value;
		float maxHeight = DesiredMaxHeightOffset.Value;
		float distanceToCeiling = maxHeight;
		// Under a ceiling the range shrinks; for example, with min 5, max 8 and a ceiling 3 units
		// up, both become 3.
		if(didHit) {
			distanceToCeiling = hit.point.y-target.y;
			maxHeight = distanceToCeiling;
			if(distanceToCeiling < minHeight) {
				minHeight = distanceToCeiling;
			}
		}

		// Because && binds tighter than ||, this re-rolls when a hit ceiling is below the current
		// offset, or whenever the timer has run out.
		if(didHit && distanceToCeiling < currentHeightOffset || Time.time >= timeUntilNextHeightReset) {
			ResetHeightOffset(minHeight,maxHeight);
		}
		target.y += currentHeightOffset;
		worldHeightOffset = target.y;
		ABPath path = ABPath.Construct(acidWretchController.Transform.position , target, null );
		acidWretchSeeker.StartPath(path, null, acidWretchController.Pathing.GraphMask );
		timeUntilNextRepath = Time.time + acidWretchController.Pathing.repathRate;
	}

	protected void ResetHeightOffset(float min, float max)
	{
		// Uniform pick in [min, max]; the reset timer restarts with each pick.
		currentHeightOffset = min + (UnityEngine.Random.value * (max-min));
		timeUntilNextHeightReset = Time.time + ResetHeightTimeRate.Value;
	}

}
