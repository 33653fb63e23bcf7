using UnityEngine;

public class PizzaPauser : MonoBehaviour {
	
	ImageAnimator Anim;
	
	// Use this for initialization
	void Start () {
		Anim = GetComponent<ImageAnimator>();	
	}
	
	// Update is called once per frame
	void Update () {
		// Zero FPS freezes the animation while the pizza game is paused.
		if(PizzaManController.ThePizzaMan.Paused)
			Anim.FPS = 0f;
		else
			Anim.FPS = 10f;
	}
}
