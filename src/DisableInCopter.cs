/*
 * Deactivates its object at start when the run mod is Copter.
 */
using UnityEngine;

public class DisableInCopter : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter)
		{
			gameObject.SetActive(false);
		}
	}
}
