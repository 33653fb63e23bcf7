using UnityEngine;

namespace RenlaDex.TrappyMine
{
	/// <summary>
	/// Sits on the game camera and, once GameController enables it at the first dug tile, pushes the
	/// view down at a steady speed until minHeight. A player left above the top of the view is out.
	/// </summary>
	public class AutoScroll : MonoBehaviour
	{
		private static AutoScroll instance;

		public int minHeight;

		[SerializeField]
		private float scrollSpeed = 0.5f;

		[SerializeField]
		private float halfViewHeight = 4.5f;

		private Player player;

		public static AutoScroll Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<AutoScroll>();
				}
				return instance;
			}
		}

		private void Awake()
		{
			instance = this;
			Camera cam = GetComponent<Camera>();
			if (cam != null && cam.orthographic)
			{
				halfViewHeight = cam.orthographicSize;
			}
			// Off until the first tile is dug.
			enabled = false;
		}

		private void Update()
		{
			Vector3 position = transform.localPosition;
			if (position.y > minHeight)
			{
				position.y = Mathf.Max(minHeight, position.y - scrollSpeed * Time.deltaTime);
				transform.localPosition = position;
			}

			if (player == null || !player.gameObject.activeInHierarchy)
			{
				player = GameController.Instance != null ? GameController.Instance.GetComponentInChildren<Player>() : null;
			}
			if (player != null && player.transform.localPosition.y > position.y + halfViewHeight)
			{
				player.OffScreen();
			}
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
