/*
 * Makes a behaviour task that turns the acid wretch toward the player's body midpoint every update
 * and, once the cooldown has passed, starts one lob attack, then waits for it to end before
 * succeeding. _NextFireTime is not cleared by OnReset, so a run that begins during the cooldown
 * keeps turning and returns Running until it expires. hasAttacked limits each run to one attack
 * start. ResetController stops movement and gives facing back to pathing on Success and on
 * Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;


[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchRangedAttack : Action {


	public SharedEnemyController Controller;
	public BehaviorDesigner.Runtime.SharedFloat LobAttackChance = 0.5f;
	/// <summary>
	/// MinTimer and MaxTimer bound the random cooldown, in seconds, that is applied after each
	/// finished attack.
	/// </summary>
	public float MinTimer;
	public float MaxTimer;

	protected float _NextFireTime;

	protected AcidWretch_Controller acidWretchController;

	protected bool hasAttacked;

	public override void OnStart ()
	{
		OnReset();
	}
	
	public override void OnReset ()
	{
		acidWretchController = null;

		
		if( Controller.Value is AcidWretch_Controller ) {
			acidWretchController = Controller.Value as AcidWretch_Controller;
			if(acidWretchController == null) {
				return;
			}
			hasAttacked = false;
			// Pathing rotation is turned off so that RotateTowards alone sets the facing while
			// aiming.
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

		// Both endpoints are raised by half their controller height so the aim runs between body
		// midpoints.
		Vector3 target = StrafeMan_Controller.playerComponent.Transform.position + Vector3.up *(StrafeMan_Controller.playerComponent.CharacterController.height*0.5f );
		Vector3 position = acidWretchController.Transform.position + Vector3.up *(acidWretchController.CharacterController.height*0.5f );
		Vector3 dir = target-position;

		RotateTowards(dir);


		if(Time.time < _NextFireTime) { // is on cooldown;
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
		}

		if(!hasAttacked) { // no cooldown, should attack
			// If an attack is already in progress, no new one is started, and hasAttacked stays
			// false until one can begin.
			if(!acidWretchController.IsAttacking) {
				acidWretchController.StartLobAttack();
				hasAttacked = true;
			}
			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
		} else { // done attacking
			// While the attack is still playing, control falls through to Running below.
			if(!acidWretchController.IsAttacking) {
				ResetController();
				// For example, with MinTimer 2 and MaxTimer 4 the next shot is allowed 2 to 4
				// seconds from now.
				_NextFireTime = Time.time + UnityEngine.Random.Range(MinTimer,MaxTimer);
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
			}
		}

		return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
	}

	protected void ResetController()
	{
		if(acidWretchController == null) {
			return;
		}
		acidWretchController.MoveVector = Vector2.zero;
		acidWretchController.Pathing.Rotate = true;
	}

	/// <summary>
	/// This slerps 5*deltaTime of the way toward facing dir (about 8% of the remaining angle per
	/// frame at 60 fps), then discards pitch and roll so the body only yaws. A zero dir is skipped
	/// because LookRotation needs a direction.
	/// </summary>
	protected void RotateTowards( Vector3 dir )
	{
		if(dir == Vector3.zero) {
			return;
		}

		Quaternion rot = acidWretchController.Transform.rotation;
		Quaternion toRotation = Quaternion.LookRotation( dir );
		rot = Quaternion.Slerp( rot, toRotation, 5*Time.deltaTime);

		Vector3 euler = rot.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		rot = Quaternion.Euler(euler);

		acidWretchController.Transform.rotation = rot;
	}

}
