/*
 * Shows a lives indicator after a life is lost and clears it once the level has been built.
 * OnEnable waits 0.75 seconds, then moves the parent to the root, keeps it across scene loads and
 * activates the child that matches the lives count. Update destroys the grandparent, while one is
 * still attached, whenever the level manager is idle.
 */
using UnityEngine;

public class LivesCounter : MonoBehaviour {

	public static int Lives = -1;
	public static bool LiveLost = false;
	public bool Debug = false;
	public bool testDestroy = false;

	void OnEnable()
	{
		// This runs only when a life was lost and Lives has been set from its -1 default, or when
		// Debug forces it.
		if ((Lives != -1 && LiveLost) || Debug) 
		{
			vp_Timer.In (0.75f, delegate() 
				{
					DontDestroyOnLoad(transform.parent.gameObject);
					transform.parent.parent = null;
					LiveLost = false;

					// Child index equals Lives (0 when the count is unset), so the parent needs at least Lives+1 children.
					transform.GetChild(Mathf.Max(Lives, 0)).gameObject.SetActive(true);
					transform.GetChild (Mathf.Max(Lives, 0)).gameObject.GetComponent<RawImageAnimator> ().manualPlayGo = true;
				});
		}
	}

	void Update()
	{
		if (LevelGenManager.TheLevelGenManager != null || testDestroy) 
		{
			// && binds tighter than ||, so testDestroy alone skips the generating and unloading
			// checks.
			if (testDestroy || !LevelGenManager.TheLevelGenManager.isGenerating && !LevelGenManager.TheLevelGenManager.isUnloading) 
			{ 
				if (transform != null && transform.parent != null && transform.parent.parent != null && transform.parent.parent.gameObject != null) 
				{
					Destroy (transform.parent.parent.gameObject);
				}
			}
		}
	}
}
