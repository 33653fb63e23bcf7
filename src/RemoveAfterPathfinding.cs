/*
 * Destroys this object either right away in Start or when the level generator signals
 * DoneGenerating.
 */
using UnityEngine;

public class RemoveAfterPathfinding : MonoBehaviour {


    public bool RemoveOnStart;

	// Use this for initialization
	void Start () {
        if (RemoveOnStart)
            _Destroy();
        else
            if (LevelGenManager.TheLevelGenManager != null)
                LevelGenManager.TheLevelGenManager.DoneGenerating += _Destroy;
	}

    /// <summary>
    /// Unsubscribes so the generator does not keep calling a handler on a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        if (LevelGenManager.TheLevelGenManager != null)
            LevelGenManager.TheLevelGenManager.DoneGenerating -= _Destroy;
    }
   

    void _Destroy()
    {
        Destroy(gameObject);
    }
}
