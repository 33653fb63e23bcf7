/*
 * Invokes a configurable event each time the component is disabled. When OneShot is set, it fires
 * only the first time, until ResetOneShot clears the flag.
 */
using UnityEngine;
using UnityEngine.Events;


public class DisableEvent : MonoBehaviour {

	public UnityEvent Event;
	public bool OneShot = false;
	protected bool _hasRun = false;


	void OnDisable ()
	{
		if(OneShot && _hasRun == false && Event != null)
		{
			_hasRun = true;
			Event.Invoke();
		}
		if(OneShot == false && Event != null)
			Event.Invoke();
	}

	public void ResetOneShot()
	{
		_hasRun = false;
	}
}
