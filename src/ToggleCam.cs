using UnityEngine;

public class ToggleCam : MonoBehaviour {
	
	public KeyCode CamToggleKey;

	// Update is called once per frame
	void Update () 
	{
		// Only the Camera component is switched; the GameObject stays active.
		if(Input.GetKeyDown(CamToggleKey))
			GetComponent<Camera>().enabled = !GetComponent<Camera>().enabled;
	}
}
