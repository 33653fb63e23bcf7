/*
 * Unparents this object when the level generator raises DoneGenerating, and unsubscribes on
 * destroy so the event drops the handler.
 */
using UnityEngine;

public class DetachAfterGeneration : MonoBehaviour {

	void Start () 
	{
		if (LevelGenManager.TheLevelGenManager != null)
			LevelGenManager.TheLevelGenManager.DoneGenerating += RemoveParent;
	}

	void OnDestroy()
	{
		if (LevelGenManager.TheLevelGenManager != null)
			LevelGenManager.TheLevelGenManager.DoneGenerating -= RemoveParent;
	}

	void RemoveParent()
	{
		transform.parent = null;
	}
}
