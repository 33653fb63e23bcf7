/*
 * Explodes and destroys itself once _timer reaches NoTargetTimer; _timer only advances while
 * currentCount equals 1.
 */
using UnityEngine;

public class MindController : HostileEnemy {

	public float NoTargetTimer = 0;

	protected float _timer = 0;

	protected override void Update 	()
	{ 
		base.Update ();
		if (currentCount == 1) 
		{
			_timer += Time.deltaTime;
		}

		if (_timer >= NoTargetTimer) 
		{
			GetComponent<Exploder> ().Explode ();
			Destroy (this.gameObject);
		}

	}
}
