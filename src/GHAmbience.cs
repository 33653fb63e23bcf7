/*
 * A trigger zone that reacts when an object whose root is named "StrafeMan_GH" enters. It changes
 * the three ambience levels and can also adjust rain and clear the music.
 */
using UnityEngine;

public class GHAmbience : MonoBehaviour {

	public float Ambience1Change,Ambience2Change,Ambience3Change;
	/// <summary>
	/// A value of -1 leaves the rain unchanged.
	/// </summary>
	public float WeatherChange = -1;
	public bool ClearMusic = false;

	void Start() {
		if (transform.childCount > 0) Destroy (transform.GetChild (0).gameObject);
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (col.transform.root.gameObject.name != "StrafeMan_GH") return;
		GoingHome.TheGoingHome.ChangeAmbience (Ambience1Change,Ambience2Change,Ambience3Change);
		if (WeatherChange != -1) GoingHome.TheGoingHome.AdjustRain (WeatherChange);
		if (ClearMusic) GoingHome.TheGoingHome.ClearMusic ();
	}
}
