/*
 * Faces the character by flipping its x scale when the Motor's horizontal velocity changes sign.
 * Each frame it also feeds the velocity and ground state into the Animator, under the serialized
 * parameter names.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class PlayerAnimationController : MonoBehaviour
	{
		[SerializeField]
		private string horizontalVelocityKey, verticalVelocityKey, onGroundKey;

		private Motor motor;
		private Animator animator;

		private bool isFlipped;
		private Vector3 scale = Vector3.one, flippedScale = new Vector3(-1, 1, 1);

		private void Awake()
		{
			motor = GetComponent<Motor>();
			animator = GetComponent<Animator>();
		}

		private void Update()
		{
			// Zero horizontal velocity keeps the current facing.
			if (motor.Velocity.x < 0 && isFlipped == false)
			{
				transform.localScale = flippedScale;
				isFlipped = true;
			}
			else if (motor.Velocity.x > 0 && isFlipped == true)
			{
				transform.localScale = scale;
				isFlipped = false;
			}

			animator.SetFloat (horizontalVelocityKey, motor.Velocity.x);
			animator.SetBool (onGroundKey, motor.OnGround);
			animator.SetFloat (verticalVelocityKey, motor.Velocity.y);
		}
	}
}
