/*
 * Plays a random stinger, rarely a special one, then keeps itself alive across loading and loads
 * scene index 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class tempload : MonoBehaviour {

	public List<AudioClip> normalStingers; 
	public AudioClip specialStinger;

	// Use this for initialization
	void Start () {

		GetComponent<AudioSource> ().clip = normalStingers.RandomObject ();
		// A Random.value above 0.99 swaps in the special clip, about a 1% chance.
		if (UnityEngine.Random.value > 0.99) {
			GetComponent<AudioSource> ().clip = specialStinger;
		}
		GetComponent<AudioSource> ().Play ();
		Invoke ("loadload", 0);
	}

	void loadload () {
		DontDestroyOnLoad (this.gameObject);
		Application.LoadLevel (1);
	}
}
