/*
 * Tracks a boss whose health is the sum of its cog health handlers, and raises the death callbacks
 * once, when a hit or that sum proves lethal.
 */
using UnityEngine;

public class BossHealthHandler : HealthHandler {
	
	public HealthHandler[] CogHealths;
	public bool JobyKilled;

	public override void sendDamage(ref DamageInfo Info)
	{
		
		if (JobyKilled && !hasDied && health - Info.Damage <= 0)
		{
			KilledBy = Info.Sender;
			CauseOfDeath = Info.Source;
			TimeOfDeath = Time.time;
			SetupStatsDescriptionText(Info);
			
			hasDied = true;
			sendDeathCallBacks();
			if (OnDeath != null) OnDeath.Invoke();
		}
	
		float total = 0;
		for (int i = 0; i < CogHealths.Length; i ++)
		{
			total += CogHealths[i].health;
		}
		// Info.Damage is never subtracted here, so health only mirrors the cogs: cogs at 30 and 0
		// give 30.
		health = total;
		if (health < 0) health = 0;
		
		if (health == 0 && !hasDied && !serverHasAuthority && health - Info.Damage <= 0)
		{
			KilledBy = Info.Sender;
			CauseOfDeath = Info.Source;
			TimeOfDeath = Time.time;
			SetupStatsDescriptionText(Info);
			
			hasDied = true;
			sendDeathCallBacks();
			if (OnDeath != null) OnDeath.Invoke();
		}
	}

}
