/*
 * Pressing Q once skips a cutscene. It destroys the Cutscene, disables all active cameras,
 * destroys every object that has an Animation, restores the time scale, activates the player and
 * glutton, and forces the glutton's aggro. After that, it removes any Aimer_Shotgun(Clone) object
 * each frame.
 */
using UnityEngine;

using CinemaDirector;

public class PlayAllStar : MonoBehaviour {
	public GameObject StrafeMan;
	public Glutton_Controller glutton;
	protected bool Done;

	void Update(){
		if (!Done && Input.GetKeyDown (KeyCode.Q)) {
			Done = true;
			Object.Destroy (GameObject.FindObjectOfType<CinemaDirector.Cutscene>());
			Camera[] cams = GameObject.FindObjectsOfType<Camera>();
			foreach(Camera c in cams) {
				c.enabled = false;
			}
			Animation[] anims = GameObject.FindObjectsOfType<Animation>();
			foreach(Animation a in anims) {
				Destroy(a.gameObject);
			}
			Time.timeScale = 1;
			StrafeMan.SetActive(true);
			glutton.gameObject.SetActive (true);
			glutton.ForceAggro(null);
		}
		if (Done) {
			GameObject UIDetonatorObj = GameObject.Find("Aimer_Shotgun(Clone)");
			if(UIDetonatorObj != null) {
				Destroy(UIDetonatorObj);
			}
		}
	}

}
