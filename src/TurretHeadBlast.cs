/*
 * A recoil kick for a turret head: Fire starts a short animation that LateUpdate applies on top of
 * the animated rotation each frame. The timer t holds -1 when idle and runs from 0 past 1 in about
 * 0.2 s.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class TurretHeadBlast : SpineBlaster {

	public bool fire;

	public float resetSpeedMultiplier = 5;

	// Use this for initialization
	protected override void Start () {
		// The Animator is searched from the root, so it can sit anywhere in the turret's
		// hierarchy.
		myAnimator = gameObject.transform.root.gameObject.GetComponentInChildren<Animator>();
		t = -1;
	}
	
	// Update is called once per frame
	protected void Update () {
		if(fire) {
			fire = false;
			Fire();
		}
	}
	
	public void Fire() {
		t = 0;
	}

	protected override void LateUpdate () {

		if (myAnimator == null) {
			return;
		}

		if (t == -1) {
			return;
		}
		// The factor 5 makes the timer pass 1 after 0.2 s, when it returns to idle.
		t += Time.deltaTime*5;
		// The added offset starts at rot and eases to zero, e.g. halfway at t = 0.5, about 0.1 s
		// after firing.
		Vector3 r = Vector3.Lerp(rot, Vector3.zero, Mathf.Clamp01(t));
		if (t > 1) {
			t = -1;
		}
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles+r);
	}
}
