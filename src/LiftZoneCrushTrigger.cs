/*
 * Fires the inspector-assigned crush event each time a collider on the player layer enters this
 * trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class LiftZoneCrushTrigger : MonoBehaviour
{
	[SerializeField]
	UnityEvent OnCrushTriggerHit;

	public void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer != LayerNumber.Player)
			return;
		if(OnCrushTriggerHit != null)
			OnCrushTriggerHit.Invoke();
	}
}
