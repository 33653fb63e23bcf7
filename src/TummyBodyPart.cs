using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Body part for Brick that runs its own damage handling and then passes the damage on
/// to the parent's health handler with a "tummy-" prefix on the source, so Brick can
/// tell hits to his belly apart from all others.
/// </summary>
public class TummyBodyPart : BodyPartHealth
{
	
	
	public override void sendDamage (GameObject sender, HealthHandler reciever, string source, float damage, bool Explosive)
	{
		HealthHandler.DamageInfo info = new HealthHandler.DamageInfo(source, damage, sender, reciever);
		List<HealthHandler.InterestedParty> brokenParties = null;
		
		for (int i = 0; i < interestedParties.Count; i++)
		{
			try
			{
				// A party that throws is logged and dropped, so one bad handler does not stop the
				// others.
				interestedParties[i].party.handleDamage(ref info);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				if (brokenParties == null)
				{
					brokenParties = new List<HealthHandler.InterestedParty>();
				}
				brokenParties.Add(interestedParties[i]);
			}
		}
		
		if (brokenParties != null)
		{
			for (int i = 0; i < brokenParties.Count; i++)
			{
				interestedParties.Remove(brokenParties[i]);
			}
		}
		
		// Uses health from before this hit; the forced kill only happens on a later hit after
		// health reached zero.
		if (health == 0f)
		{
			if (ForceKill && !HaveForcedKill)
			{
				info.Damage = 100000f;
				HaveForcedKill = true;
				
				HealthHandler rootHealth = HealthHandler.getHandler(transform.root.gameObject);
				if (rootHealth != null && rootHealth.health > 0f && bodyPartID == "Head")
				{
					vp_Value<int> headshots = StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots;
					headshots.Set(headshots.Get() + 1);
				}
			}
			
			if (gib != null)
			{
				gib.Spawn();
			}
		}
		
		sendDamageCallBacks(ref info);
		
		health -= info.Damage;
		if (health < 0f)
		{
			health = 0f;
		}
		
		HealthHandler parentHealth = null;
		try
		{
			parentHealth = HealthHandler.getHandler(gameObject.transform.parent.gameObject);
			// Forwards the original damage, not info.Damage, so changes made by listeners never
			// reach the parent. The value is truncated to int.
			int forwardedDamage = (int)(damage * damageModifier);
			parentHealth.sendDamage(gameObject, parentHealth, "tummy-" + source, forwardedDamage, false);
		}
		catch (UnityException e)
		{
			Debug.Log("Body Part health on gameobject " + gameObject.name + " is not set up properly" + e);
		}
	}
	
	
}
