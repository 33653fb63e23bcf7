/*
 * Keeps a capped bomb count, shown in the UI. On bomb input with at least one bomb left, it spawns
 * a pooled bomb and spends one. Awake registers the static Instance and reads IInput, and it
 * pushes the count to UIController.Instance, which must already exist at that point.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class ThrowBomb : MonoBehaviour
	{
		public static ThrowBomb Instance;

		private IInput input;
		public GameObject bombPrefab;
		public Transform bombSpawnPoint;
		public int maxBombs = 5;
		private int currentBombs;

		private void Awake()
		{
			Instance = this;
			input = GetComponent<IInput>();
			currentBombs = maxBombs;
			UIController.Instance.UpdateBombs(currentBombs);
		}

		public void AddBomb()
		{
			// Pickups beyond maxBombs are discarded, and the sound still plays when the count is
			// full.
			currentBombs = Mathf.Min(currentBombs + 1, maxBombs);
			UIController.Instance.UpdateBombs(currentBombs);
			TMAudioController.Play ("add_bomb", 0.1f);
		}

		private void Update()
		{
			if (currentBombs <= 0) {
				return;
			}
			if (input.Bomb)
			{
				// Aiming up or down drops the bomb with no force. Aiming sideways adds up to the
				// direction, so aiming right gives an impulse of (10.64, 10.64), thrown up at 45°.
				if (input.DigDirection == Vector3.down || input.DigDirection == Vector3.up) {
					GameObject go = ObjectPoolController.Instantiate (bombPrefab, bombSpawnPoint.position, Quaternion.identity);
					GameController.AddToContainer (go.transform);

				} else {
                    GameObject go = ObjectPoolController.Instantiate(bombPrefab, bombSpawnPoint.position, Quaternion.identity);
                    GameController.AddToContainer(go.transform);

                    go.GetComponent<Rigidbody2D>().AddForce((input.DigDirection + Vector3.up) * 10.64f, ForceMode2D.Impulse);
				}

				TMAudioController.Play ("throw_bomb", transform.localPosition.x);

				TMAudioController.Play ("hiss", transform.localPosition.x);

				currentBombs--;
				UIController.Instance.UpdateBombs(currentBombs);

			}
		}
	}
}
