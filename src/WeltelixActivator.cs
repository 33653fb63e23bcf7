/*
 * On start, if LevelGenManager.WonWeltelix is set, activates every direct child and marks
 * weltelixCompleted in the cached save.
 */
using UnityEngine;

public class WeltelixActivator : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    if(LevelGenManager.WonWeltelix){
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
                STRAFESave.GetCachedSave().weltelixCompleted = true;
            }
        }
	}
}
