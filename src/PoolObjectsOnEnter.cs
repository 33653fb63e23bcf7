/*
 * Acts as a kill volume while a timed level is running. Objects entering it go to
 * vp_Utility.Destroy, except level-node objects, the two doors and ragdolls. The player entering
 * starts the fell-through-map routine instead. The volume destroys itself once unloading starts.
 */
using UnityEngine;

public class PoolObjectsOnEnter : MonoBehaviour {
	
	void Update () {
		if (LevelGenManager.TheLevelGenManager.isUnloading) {
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
        if (LevelGenManager.TheLevelGenManager.isGenerating || LevelGenManager.TheLevelGenManager.isUnloading || !LevelGenManager.TheLevelGenManager.TimerStarted)
		{
			return;
		}

		if(other.transform.root != null && other.transform.root.GetComponent<LevelNode1>() != null) //ignore level node cameras
		{
			return;
		}
		
		if (other.transform.root.gameObject == StrafeMan_Controller.playerGameObject)
		{
			StartCoroutine (StrafeMan_Controller.playerComponent.PlayerFellThroughTheMapGoNuts ());
			return;
		}

        if(other.name == "door_left" || other.name == "door_right")
        {
            return;
        }

        if(other.transform.root.name.EndsWith("Ragdoll"))
        {
            return;
        }

		vp_Utility.Destroy(other.gameObject);
	}
}
