using UnityEngine;

namespace RenlaDex.TrappyMine
{
	/// <summary>
	/// Keeps the game camera from following the player below the bottom of the map.
	/// </summary>
	public class ClampHeight : MonoBehaviour
	{
		public float minHeight;

		private void LateUpdate()
		{
			Vector3 position = transform.localPosition;
			if (position.y < minHeight)
			{
				position.y = minHeight;
				transform.localPosition = position;
			}
		}
	}
}
