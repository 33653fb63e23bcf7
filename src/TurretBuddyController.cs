/*
 * A turret buddy launched from the object named "muzzle" toward the player's view, which the
 * player can shut down by pressing Interact while looking at it at close range. Shutting it down
 * enables its InventoryItem and hides its screen objects.
 */
using UnityEngine;

public class TurretBuddyController : MonoBehaviour {

	private Rigidbody rb;
	private InventoryItem item;
	private bool active = true;

	public GameObject[] screens;

	// Use this for initialization
	void Start() {
		item = GetComponent<InventoryItem>();
		transform.position = GameObject.Find("muzzle").transform.position;
		transform.LookAt(StrafeMan_Controller.playerComponent.myCamera.transform.position);
		// After facing the camera, the turret turns another 50° of yaw before being pushed along
		// the camera's forward direction.
		transform.Rotate(0f, 50f, 0f);

		rb = GetComponent<Rigidbody>();
		rb.AddForce(StrafeMan_Controller.playerComponent.myCamera.transform.forward*180f);
	}

	void Update() {
		if(active && Input.GetButtonDown("Interact")) {
			Vector3 screenPoint = StrafeMan_Controller.playerComponent.myCamera.mainCamera.WorldToScreenPoint(transform.position);

			float onScreenX = Mathf.Abs(screenPoint.x - StrafeMan_Controller.playerComponent.myCamera.mainCamera.pixelWidth/2);
			float onScreenY = Mathf.Abs(screenPoint.y - StrafeMan_Controller.playerComponent.myCamera.mainCamera.pixelHeight/2);

			// It counts as looked at only when it is in front of the camera, under 3.5 units away,
			// and within 150 pixels of the screen centre on both axes.
			if(screenPoint.z > 0 && screenPoint.z < 3.5 && onScreenX < 150f && onScreenY < 150f) {
				item.enabled = true;
				Debug.Log("PLAY ANIMATION OF SHUTTING DOWN HERE");
				for(int i = 0; i < screens.Length; i++) {
					screens[i].SetActive(false);
				}
			}
		}
	}
}
