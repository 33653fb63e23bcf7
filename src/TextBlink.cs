using UnityEngine;
using UnityEngine.UI;

public class TextBlink : MonoBehaviour{

	public float intervals;
	[HideInInspector]
	public Text text;	
	[HideInInspector]
	public float blinkTimer;

    	// Use this for initialization
	void Start () {

	    text = GetComponent<Text> ();

	}
	
	// Update is called once per frame
	public void Update () {
		// intervals is counted in 60 fps frame units, so 30 toggles roughly every half second.
		if (blinkTimer >= intervals) {
			text.enabled = !text.enabled;
			blinkTimer = 0;
		} else {
			// Unscaled time keeps the blink running while timeScale is zero, such as in a pause
			// menu.
			blinkTimer += 60f*Time.unscaledDeltaTime;
		}
	}
		
}
