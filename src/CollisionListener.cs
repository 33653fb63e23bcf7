/*
 * Records the impulse of each collision and passes the collision on to a UnityEvent and a
 * delegate. Its damage methods then turn the recorded impulse into impact damage for this object,
 * and optionally the other one. They read the values cached by the latest OnCollisionEnter, so
 * they give meaningful results only after a collision has been recorded.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollisionListener : MonoBehaviour
{
	protected void Start()
	{
		this.myHealth = base.GetComponent<HealthHandler>();
	}

	public void OnCollisionEnter(Collision collision)
	{
		// Caching happens before either callback runs, so handlers called from here see the
		// current collision's values.
		this.other = collision.collider;
		this.forceIncoming = collision.impulse.magnitude;
		if (this.DebugForceMessages)
		{
			Debug.Log(this.forceIncoming);
		}
		if (this.OptionalEvent != null)
		{
			this.OptionalEvent.Invoke();
		}
		if (this.OnEnterCallBacks != null)
		{
			// The delegate receives this object's own collider along with the collision.
			this.OnEnterCallBacks(base.gameObject.GetComponent<Collider>(), collision);
		}
	}

	public void DamageByCollisionForce(float multiplier)
	{
		// Damage is multiplier times impulse: a multiplier of 0.5 with an impulse of 40 sends 20.
		this.myHealth.sendDamage(base.gameObject, this.myHealth, "Impact", multiplier * this.forceIncoming, false);
	}

	public void DamageByCollisionForceOnlyIfWouldKill(float multiplier)
	{
		// Skips unless the damage exceeds current health; equal health survives, so nothing is
		// sent.
		if (this.myHealth.health >= multiplier * this.forceIncoming)
		{
			return;
		}
		this.myHealth.sendDamage(base.gameObject, this.myHealth, "Impact", multiplier * this.forceIncoming, false);
	}

	public void DamageBothPartiesByCollisionForce(float multiplier)
	{
		this.myHealth.sendDamage(base.gameObject, this.myHealth, "Impact", multiplier * this.forceIncoming, false);
		HealthHandler otherHealth = HealthHandler.getHandler(this.other.gameObject);
		if (otherHealth != null)
		{
			otherHealth.sendDamage(base.gameObject, otherHealth, "Impact", multiplier * this.forceIncoming, false);
		}
	}

	public void DamageBothPartiesByCollisionForceOnlyIfWouldKill(float multiplier)
	{
		// Only this object's health decides, and when it passes, both sides take the same amount.
		if (this.myHealth.health >= multiplier * this.forceIncoming)
		{
			return;
		}
		this.myHealth.sendDamage(base.gameObject, this.myHealth, "Impact", multiplier * this.forceIncoming, false);
		HealthHandler otherHealth = HealthHandler.getHandler(this.other.gameObject);
		if (otherHealth != null)
		{
			otherHealth.sendDamage(base.gameObject, otherHealth, "Impact", multiplier * this.forceIncoming, false);
		}
	}

	public bool DebugForceMessages;

	protected float forceIncoming;

	protected Collider other;

	public CollisionListener.CollisionEnterCallBack OnEnterCallBacks;

	public UnityEvent OptionalEvent;

	protected HealthHandler myHealth;

	public delegate void CollisionEnterCallBack(Collider collider, Collision collision);
}
