/*
 * Moves the player each frame: horizontal velocity is damped, accelerated by input and clipped by
 * RaycastGroup before the position is written; vertical velocity then takes jumps and gravity and
 * is clipped the same way. Landing resets the jump count, snaps y to a whole unit and reports
 * depth to the game controller. RaycastGroup and an IInput component must sit on the same object.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class Motor : MonoBehaviour
	{	
		[SerializeField]
		private Vector3 velocity;
		[SerializeField]
		private float horizontalAccel = 10f;
		[SerializeField]
		private float jumpForce = 35f;
		[SerializeField]
		private float drag;
	
		[SerializeField]
		private int maxJumpCount = 2;
		private int currentJumpCount;

		private Vector3 newPosition;
		private Transform _transform;
		private IInput input;
		private RaycastGroup raycastGroup;
		private bool onGround;

		public Vector3 Velocity
		{
			get
			{
				return velocity;
			}
		}

		public bool OnGround
		{
			get
			{
				return onGround;
			}
		}

		private void Awake()
		{
			raycastGroup = GetComponent<RaycastGroup>();
			if(raycastGroup == null)
				Debug.LogError("No RaycastGroup component found");

			input = GetComponent<IInput>();
			if(input == null)
				Debug.LogError("No Input interface found");
		
			_transform = transform;
			newPosition = _transform.position;
		}

		private void Update()
		{
			newPosition = _transform.localPosition;
		
			// Drag is a per-second fraction: drag 2 at a 0.02 s frame keeps 96% of the speed.
			velocity.x *= (1f - drag * Time.deltaTime);
			velocity.x += horizontalAccel * input.Horizontal * Time.deltaTime;
		
			// Process movement in the x axis and test collision
			float xMovement = velocity.x * Time.deltaTime;
			float correctedXMovement;
			if(raycastGroup.CorrectMovement(xMovement, Vector3.right, out correctedXMovement))
			{
				xMovement = correctedXMovement;
				velocity.x *= 0.5f;
			}
		
			newPosition.x += xMovement;
			_transform.localPosition = newPosition;
		
			if(input.Jump)
			{
				// With maxJumpCount 2 the ground jump makes the count 1 and one air jump makes it
				// 2; walking off a ledge leaves the count at 0, so two air jumps remain.
				if(onGround || currentJumpCount < maxJumpCount)
				{
					TMAudioController.Play("jump", _transform.localPosition.x);
					currentJumpCount++;
					velocity.y = jumpForce;
					onGround = false;
				}
			}
			velocity.y += GameController.Instance.Gravity * Time.deltaTime;
		
			float yMovement = velocity.y * Time.deltaTime;
			float correctedYMovement;
			bool collision = raycastGroup.CorrectMovement(yMovement, Vector3.up, out correctedYMovement);

			if(collision)
			{
				yMovement = correctedYMovement;                    
				newPosition.y += yMovement;
			
				// Only a downward hit counts as landing; hitting a ceiling just zeroes velocity.y.
				if(velocity.y < 0)
				{
					if(velocity.y < -5f)
						TMAudioController.Play("fall", _transform.localPosition.x);

					onGround = true;
					currentJumpCount = 0;
					newPosition.y = Mathf.Round(newPosition.y);
				}				              
			
				velocity.y = 0;
			}
			else
			{
				newPosition.y += yMovement;
				onGround = false;
			}
			
			_transform.localPosition = newPosition;
		
			GameController.Instance.UpdateDepth(_transform.localPosition.y);
		}
	}
}
