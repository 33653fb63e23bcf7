/*
 * Destroys its own GameObject on any frame where the zone level isn't 1.
 */
using UnityEngine;

public class TutorialFuse : MonoBehaviour {
	void Update () {
        if (LevelGenManager.zoneLevel != 1)
            Destroy(gameObject);
	}
}
