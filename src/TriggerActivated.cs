/*
 * Plays MonsterCloset's ScriptedMovement when a Player-layer collider first stays in this trigger;
 * the 0 key, when enabled, sets triggered without playing.
 */
using UnityEngine;

public class TriggerActivated : MonoBehaviour
{
    public bool triggered;

    public GameObject MonsterCloset;

    public bool triggerWithNumpad0;

    void Update()
    {
        if(triggerWithNumpad0 && Input.GetKeyDown(KeyCode.Alpha0, false))
        {
            triggered = true;
        }
    }

    void OnTriggerStay(Collider other)
    {
        bool prevState = triggered; 
        if (other.gameObject.layer == LayerNumber.Player) {
            triggered = true;
        }

        // Plays only on the false-to-true change, so once the key or the ForceTriggerOffPercent
        // return has set triggered, it never plays.
        if (prevState == false && triggered == true)
        {
            if (MonsterCloset != null)
            {
                ScriptedMovement temp = MonsterCloset.GetComponent<ScriptedMovement>();
                if (gameObject.GetComponent<ForceTriggerOffPercent>() != null && SpeedRunController.deadPercent<90)
                {
                    return;
                }
                temp.play();
            }
        }
    }
}
