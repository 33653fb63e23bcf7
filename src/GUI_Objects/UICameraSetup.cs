/*
 * Gives a canvas its own UI camera built from a prefab. The camera is created once, either from
 * Start or by an explicit Initialize call.
 */
using UnityEngine;

namespace GUI_Objects
{
	public class UICameraSetup : MonoBehaviour
	{
		[SerializeField]
		private GameObject UICameraPrefab;

		[SerializeField]
		private bool ResizeCamera;

		[SerializeField]
		private bool InitializeOnStart;

		[SerializeField]
		private float DistanceAway = 20f;

		public Camera UICamera { get; private set; }

		private void Start()
		{
			if(InitializeOnStart)
				Initialize();
		}

		/// <summary>
		/// Later calls do nothing. The camera is placed DistanceAway units back along -z from the
		/// canvas, set as the canvas world camera and then deactivated; when it is not created in
		/// Start, it is parented under MenuManager.Instance.
		/// </summary>
		public void Initialize()
		{
			if(UICamera != null)
				return;

			var cameraObject = Instantiate(UICameraPrefab);
			if(!InitializeOnStart)
				cameraObject.transform.SetParent(MenuManager.Instance.transform);

			var position = transform.position;
			position.z -= DistanceAway;
			cameraObject.transform.position = position;

			UICamera = cameraObject.GetComponent<Camera>();
			GetComponent<Canvas>().worldCamera = UICamera;
			cameraObject.SetActive(false);

			// Sets the orthographic size to half the canvas height in world units; for example, a
			// 1080-high canvas scaled by 0.01 gives 5.4.
			if(ResizeCamera)
			{
				var rect = GetComponent<RectTransform>();
				UICamera.orthographicSize = rect.sizeDelta.y * .5f * rect.localScale.y;
			}
		}
	}
}
