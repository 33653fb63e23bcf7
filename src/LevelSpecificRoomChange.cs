/*
 * At Start, turns listed objects off and then others on when the generated zone level equals
 * LevelThisHappensOn, with skipOnLoops limiting it to the first loop. Without a level generator,
 * debugLevel is compared instead.
 */
using UnityEngine;

public class LevelSpecificRoomChange : MonoBehaviour {

	public int LevelThisHappensOn;
	public GameObject[] GameObjectsThatTurnOn, GameObjectsThatTurnOff;
	public bool skipOnLoops;
	public int debugLevel = -1;

	// Use this for initialization
	void Start () {

		if(LevelGenManager.TheLevelGenManager != null) {
			if(LevelGenManager.zoneLevel == LevelThisHappensOn) {
				if(skipOnLoops && LevelGenManager.TheLevelGenManager.loops > 0) return;

				SetLevelState();
			}
		} else
		if(debugLevel == LevelThisHappensOn) {
			SetLevelState();
		}
	
	}

	private void SetLevelState() {
		// Objects are turned off before others are turned on, so an object in both lists ends up
		// active.
		foreach(GameObject o in GameObjectsThatTurnOff) {
			if(o != null) o.SetActive(false);
		}

		foreach(GameObject o in GameObjectsThatTurnOn) {
			if(o != null) o.SetActive(true);
		}
	}
}
