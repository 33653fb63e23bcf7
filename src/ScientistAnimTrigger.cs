/*
 * Fires TriggerName on the animator once, the first frame its object is closer than Distance to
 * this object.
 */
using UnityEngine;

public class ScientistAnimTrigger : MonoBehaviour {
    public Animator AnimatorToTrigger;
    public string TriggerName;
    public float Distance;
    protected bool Triggered;

	// Update is called once per frame
	void Update () {
        if (!Triggered && Vector3.Distance(AnimatorToTrigger.transform.position, this.transform.position) < Distance) {
            AnimatorToTrigger.SetTrigger(TriggerName);
            Triggered = true;
        }
	}
}
