/*
 * Clears the sibling TriggerActivated's triggered flag every frame while fewer than 90% of tracked
 * enemies are dead.
 */
using UnityEngine;

public class ForceTriggerOffPercent : MonoBehaviour
{
    TriggerActivated myTrigger;

	void Start ()
    {
        myTrigger = gameObject.GetComponent<TriggerActivated>();
	}

    void Update()
    {
        if(SpeedRunController.deadPercent < 90)
        {
            myTrigger.triggered = false;
        }
    }
}
