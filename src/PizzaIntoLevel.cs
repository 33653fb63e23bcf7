/*
 * Fires Enter and the optional UnityEvent when a collider under the pizza man's root enters this
 * trigger, then destroys its object so it fires once.
 */
using UnityEngine;
using UnityEngine.Events;

public class PizzaIntoLevel : MonoBehaviour {

    public delegate void EventDelegate();
    public event EventDelegate Enter;
    public UnityEvent OptionalEnterEvent;

    private void OnTriggerEnter(Collider col)
    {
        if (col.transform.root != PizzaManController.ThePizzaMan.transform)
            return;
        if (Enter != null)
            Enter();
        if (OptionalEnterEvent != null)
            OptionalEnterEvent.Invoke();
        Destroy(gameObject);
    }
}
