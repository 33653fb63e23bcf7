/*
 * Armor piece that breaks off with a short delay. It can accept damage through a second health
 * proxy as well as its own, and filters out damage sent to any other receiver. On breaking it
 * unregisters from both proxies, spawns debris that pops away, and destroys itself.
 */
using System;
using UnityEngine;

public class ChestPieceBreak : ArmorBreak, IHandlesHealth
{
	protected override void Start()
	{
		base.Start();
		if (this.altHealthProxy != null)
		{
			this.altHealthProxy.declareInterest(this, HealthHandler.InterestType.Everything);
		}
	}

	protected override void Break()
	{
		this.broken = true;
		// The 0.15 s delay runs before teardown. Interest is revoked before Destroy so neither
		// proxy keeps calling a destroyed object, and errors are logged so one failure can't break
		// the timer.
		vp_Timer.In(0.15f, delegate()
		{
			try
			{
				this.myHealthProxy.revokeInterest(this);
				if (this.altHealthProxy != null)
				{
					this.altHealthProxy.revokeInterest(this);
				}
				this.SpawnBroken();
				UnityEngine.Object.Destroy(base.gameObject);
			}
			catch (Exception exception)
			{
				Debug.LogError(exception);
			}
		}, null);
	}

	public override void handleDamage(ref HealthHandler.DamageInfo damageInfo)
	{
		if (this.altHealthProxy != null)
		{
			// Damage aimed at any other receiver is dropped before the base class sees it.
			if (damageInfo.Reciever != this.myHealthProxy && damageInfo.Reciever != this.altHealthProxy)
			{
				return;
			}
		}
		else if (damageInfo.Reciever != this.myHealthProxy)
		{
			return;
		}
		base.handleDamage(ref damageInfo);
	}

	protected override void SpawnBroken()
	{
		if (this.SpawnOnBreak != null)
		{
			GameObject debris = UnityEngine.Object.Instantiate(this.SpawnOnBreak, base.transform.position, base.transform.rotation) as GameObject;
			Rigidbody debrisBody = debris.GetComponent<Rigidbody>();
			if (debrisBody != null)
			{
				// Forward is weighted twice a random unit vector. For example, forward (0,0,1),
				// random (0,1,0) and addedPopOffUpForce 3 give velocity (0,3,6).
				debrisBody.velocity = (debris.transform.forward * 2f + UnityEngine.Random.onUnitSphere) * this.addedPopOffUpForce;
				debrisBody.angularVelocity = UnityEngine.Random.onUnitSphere;
			}
		}
	}

	public HealthHandler altHealthProxy;
}
