/*
 * Runs callbacks and UnityEvents when any collider under the player's root enters or leaves this
 * trigger. Enter ignores colliders tagged Intangible. Enter and exit can each remove this
 * component afterwards: enter when DestroySelf is set, exit when DestroySelfOnExit is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : MonoBehaviour {
    public TriggerCallBack triggerCallbacks;
    public TriggerCallBack exitTriggerCallbacks;
    public bool DestroySelf = true;
    public bool DestroySelfOnExit = false;

    protected bool disabled = false;

    public UnityEvent OptionalEvent;
    public UnityEvent OptionalExitEvent;

    void OnTriggerEnter(Collider c)
    {
        if (c.transform.root == StrafeMan_Controller.playerGameObject.transform)
        {
            if(c.transform.tag == "Intangible")
			{
                return;
			}
            if (disabled) { return; }
            if (triggerCallbacks != null)
            {
                triggerCallbacks();
            }
            if (OptionalEvent != null)
            {
                OptionalEvent.Invoke();
            }
            if (DestroySelf && !disabled)
            {
                disabled = true;
                // Destroy removes only this component, after the current frame. disabled stops a
                // second enter in the same frame from firing again.
                Destroy(this);
            }
        }
    }
    void OnTriggerExit(Collider C)
    {
        if (C.transform.root == StrafeMan_Controller.playerGameObject.transform)
        {
            if (OptionalExitEvent != null)
            {
                OptionalExitEvent.Invoke();
            }
            if (exitTriggerCallbacks != null)
            {
                exitTriggerCallbacks();
                // The exit removal only happens when exitTriggerCallbacks is set.
                if (DestroySelfOnExit && !disabled)
                {
                    disabled = true;
                    Destroy(this);
                }
            }
        }
    }

    public delegate void TriggerCallBack();
}
