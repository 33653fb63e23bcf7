/*
 * Notifies the game controller whenever this object is destroyed.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class FirstLayerTile : MonoBehaviour
	{
		void OnDestroy()
		{
			GameController.Instance.FirstTileDestroyed();
		}
	}
}
