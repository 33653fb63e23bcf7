/*
 * Registers with this object's HealthHandler while enabled, passing -1000. Damage from the
 * RatPellet source passes through unchanged and spawns HitEffect facing back toward the sender.
 * All other damage is set to zero.
 */
using UnityEngine;

public class CheesyParticles : MonoBehaviour, IHandlesHealth
{
	public GameObject HitEffect;
	private HealthHandler HH;

	void OnEnable()
	{
		HH = GetComponent<HealthHandler>();
		HH.declareInterest(this, -1000);
	}

	void OnDisable()
	{
		HH.revokeInterest(this);
	}

	public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
	{
		if (damageInfo.Source == "RatPellet")
		{
			Instantiate(HitEffect, damageInfo.Sender.transform.position, Quaternion.LookRotation(-damageInfo.Sender.transform.forward));
		}
		else damageInfo.Damage = 0f;
	}
}
