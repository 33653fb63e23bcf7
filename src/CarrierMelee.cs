/*
 * Behavior-tree action that starts a Carrier melee attack and turns the carrier toward where the
 * player stood at the start, until the controller reports that the melee damage has landed.
 * OnStart runs OnReset, which finds the Carrier_Controller, starts the attack and stores a flat
 * facing direction.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Carrier")]
public class CarrierMelee : Action
{
	public SharedEnemyController Controller;
	protected Carrier_Controller carrierController;
	protected Transform tr;
	protected Vector3 facingDirection;
	protected float turningSpeed;

	public override void OnStart ()
	{
		OnReset();
	}

	public override void OnReset ()
	{
		// Cleared first, so a controller that is not a Carrier leaves it null, which OnUpdate
		// treats as failure.
		carrierController = null;

		if (Controller.Value is Carrier_Controller)
		{
			carrierController = Controller.Value as Carrier_Controller;
			carrierController.StartMeleeAttack();
			tr = carrierController.Transform;
			turningSpeed = carrierController.Pathing.turningSpeed;

			// Stored once at start, so later player movement is not followed.
			facingDirection = StrafeMan_Controller.playerGameObject.transform.position - tr.position;
			facingDirection.y = 0;
			facingDirection.Normalize();
		}
	}
	
	public override TaskStatus OnUpdate ()
	{
		if (carrierController == null)
		{
			if (Controller.Value == null)
			{
				Debug.LogError("Nothing was assigned to Controller!");
			}
			else
			{
				Debug.LogError("Enemy_Controller assigned to Controller was not a Carrier_Controller!");
			}
			return TaskStatus.Failure;
		}
		
		RotateTowards(facingDirection);

		// The task keeps Running until ApplyMeleeDamage returns true.
		if (carrierController.ApplyMeleeDamage())
		{
			return TaskStatus.Success;
		}
		return TaskStatus.Running;
	}
	
	protected virtual void RotateTowards (Vector3 dir)
	{
		if (dir == Vector3.zero)
		{
			return;
		}
		
		Quaternion currentRotation = tr.rotation;
		Quaternion desiredRotation = Quaternion.LookRotation(dir);
		
		// Example: with turningSpeed 5 and a 0.02 s frame, each frame closes 10% of the remaining
		// angle.
		currentRotation = Quaternion.Slerp(currentRotation, desiredRotation, turningSpeed * Time.deltaTime);
		
		Vector3 currentEulers = currentRotation.eulerAngles;
		
		// Pitch and roll are zeroed, so the carrier only turns around the vertical axis.
		currentEulers.z = 0;
		currentEulers.x = 0;
		
		currentRotation = Quaternion.Euler(currentEulers);
		
		tr.rotation = currentRotation;
	}
}
