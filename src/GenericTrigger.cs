using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GenericTrigger : MonoBehaviour {

	public bool oneShot;

	public UnityEvent OptionalEvent;
    public int LimitLayer = -1;

	/// <summary>
	/// With LimitLayer at -1 any collider fires the event; otherwise only that layer. The oneShot
	/// field is not read here.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
        if(LimitLayer != -1) {                          // If we're using layer check for specific objects' trigger invocation
            if(other.gameObject.layer == LimitLayer) {
                OptionalEvent.Invoke();
            }
        } else {
            OptionalEvent.Invoke();                     // Otherwise just invoke on any trigger
        }
	}
}
