/*
 * Makes a body drop off the screen: after a 0.75-second pause it speeds up under the game's
 * gravity each frame, with no collision checks.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class DeadPlayer : MonoBehaviour
	{
		private bool canFall;
		private Vector3 velocity;
	
		private IEnumerator Start()
		{
			yield return new WaitForSeconds(0.75f);
			canFall = true;
		}
	    
		private void Update()
		{
			if(canFall)
			{
				velocity += Vector3.up * GameController.Instance.Gravity * Time.deltaTime;
				transform.position += velocity * Time.deltaTime;
			}
		}
	}
}
