using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class PixelSnap : MonoBehaviour
	{
		private Vector3 newposition;
	
		/// <summary>
		/// Called right after Update() methods are called on all enabled objects in a scene.
		/// </summary>
		private void LateUpdate()
		{
			newposition = transform.localPosition;
			// Positions snap to a 1/16 unit grid, i.e. 16 pixels per unit; for example 0.53
			// becomes 0.5625.
			newposition.x = (Mathf.Round(newposition.x * 16f) / 16);
			newposition.y = (Mathf.Round(newposition.y * 16f) / 16);
			transform.localPosition = newposition;
		}
	}
}
