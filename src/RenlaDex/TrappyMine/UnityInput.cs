/*
 * Reads the TM_ input axes and buttons for the player and reports nothing until Start has run.
 * Jump, Dig and Bomb use GetButtonDown, so each is true only in the frame of the press.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class UnityInput : MonoBehaviour, IInput
	{
		private Vector3 digDirection = Vector3.right;
		private bool inputReady;

		public bool InputReady
		{
			get
			{
				return inputReady;
			}
		}

		private void Start()
		{
			inputReady = true;
		}

		public bool Jump
		{
			get
			{
				if(inputReady)
					return Input.GetButtonDown("TM_Jump");
				else
					return false;
			}        
		}

		public bool Dig
		{
			get
			{
				if(inputReady)
					return Input.GetButtonDown("TM_Pickaxe");
				else
					return false;
			}
		}

		public bool Bomb
		{
			get
			{
				if(inputReady)
					return Input.GetButtonDown("TM_Bomb");
				else
					return false;
			}
		}

		public float Horizontal
		{
			get
			{
				if(inputReady)
				{
					float horizontal = Input.GetAxisRaw("TM_Horizontal");
				
					// Reading Horizontal also records the last non-zero direction, which
					// DigDirection falls back to when neither dig-down nor dig-up is held; down
					// wins over up.
					if(horizontal < 0)
						digDirection = Vector3.left;
					else if(horizontal > 0)
						digDirection = Vector3.right;
				
					return horizontal;
				}
				else return 0f;
			}
		}

		public Vector3 DigDirection
		{
			get
			{
				if(inputReady)
				{
					if(Input.GetButton("TM_DigDown"))
						return Vector3.down;
					else if(Input.GetButton("TM_DigUp"))
						return Vector3.up;
					else 
						return digDirection;
				}
				else
					return digDirection;
			}
		}
	}
}
