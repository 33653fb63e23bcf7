using UnityEngine;

public class PressB : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.B, false)) {
			
			// Enables every direct child; nothing here turns them off again.
			foreach (Transform child in transform)
				child.gameObject.SetActive(true);
			
		}
	}
}
