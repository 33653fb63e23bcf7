/*
 * Applies damage to one body part: it caps the amount and makes it positive, lets registered
 * listeners see it, lowers this part's health, forces a kill and a gib at zero, then passes the
 * scaled damage up to the parent object's health handler. CheckForGibOnDeath spawns gibs only if
 * the last hit came within 0.2 seconds, so it depends on sendDamage having set that time.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyPartHealth : HealthHandler
{
	
	public string bodyPartID = "misc";
	public float damageModifier = 1;
	public bool ForceKill = false;
	protected bool HaveForcedKill = false;
	protected GibSpawner gib = null;

	protected readonly float TimerBufferForAutoGib = 0.2f;
	protected float _lastDamageTime;

	public float DamageCap = -1;
	public List<string> DamageCapExlusions = new List<string>();

	protected bool GivenBigHead = false;

	void Start()
	{
		gib = gameObject.GetComponent<GibSpawner>();
		canheal = false; //can never heal
	}

	void OnEnable ()
	{
		// GivenBigHead stops a second BigHead being added when the object is re-enabled.
		if (!GivenBigHead && LevelGenManager.CurrentMod == LevelGenManager.RunMod.BigHead && bodyPartID == "Head")
		{
			GivenBigHead = true;

			new GameObject{
				transform = { parent = transform, localPosition = Vector3.zero }
			}.AddComponent<BigHead>();
		}
	}

	public void CheckForGibOnDeath()
	{
		// The 0.2 second window ties gibbing to a recent hit, and the isSpawned check keeps gibs
		// from spawning twice.
		if ( (Time.time - _lastDamageTime < TimerBufferForAutoGib) && gib != null && !gib.isSpawned )
		{
			gib.Spawn();

			gib.LateUpdate();
		}
	}

	/// <summary>
	/// A DamageCap of -1 turns capping off, and sources in DamageCapExlusions skip it. For example,
	/// a cap of 25 turns a 40-damage hit into 25. Under a cap, negative damage is clamped to 0
	/// before the absolute value is taken.
	/// </summary>
	public override void sendDamage ( ref DamageInfo Info)
	{
		//Limiting Damage
		if (DamageCap != -1 && DamageCapExlusions != null && !DamageCapExlusions.Contains(Info.Source))
			Info.Damage = Mathf.Clamp(Info.Damage, 0, DamageCap);

		_lastDamageTime = Time.time;

		//Do Hit notification
		Info.Damage = Mathf.Abs(Info.Damage); //Damage can never be negative 
		// Handlers that throw are collected and removed after the loop, so the list is not changed
		// while it is walked; a failing handler is dropped for all later hits.
		List<InterestedParty> failedHandlers = null;
		for (int iP = 0; iP < interestedParties.Count; iP++)
		{

			try
			{
				interestedParties[iP].party.handleDamage(ref Info);
			}
			catch (System.Exception e)
			{
				Debug.LogError(e);
				if (failedHandlers == null)
					failedHandlers = new List<InterestedParty>();
				failedHandlers.Add(interestedParties[iP]);
			}
		}

		if (failedHandlers != null)
			for (int i = 0; i < failedHandlers.Count; i++)
				interestedParties.Remove(failedHandlers[i]);

		sendDamageCallBacks(ref Info);


		if (DebugDamageTaken) Debug.Log("Sending " + Info.Damage + " to base handler");
		health -= Info.Damage;

		if (health < 0) health = 0;

		//Force 100% dead
		if (health == 0 )
		{
			// HaveForcedKill makes the forced kill happen once. The huge damage goes on to the
			// parent, and a headshot counts only if the root was still alive.
			if (ForceKill && !HaveForcedKill)
			{
				Info.Damage = 100000f;
				HaveForcedKill = true;

				var enemyRootHealth = HealthHandler.getHandler(transform.root.gameObject);
				if (enemyRootHealth != null && enemyRootHealth.health > 0 && bodyPartID == "Head")
					StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Set(
						StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Get() + 1);
			}

			if (gib != null)
				gib.Spawn();  //This will spawn if not already spawned
		}

		HealthHandler parentHealLogic = null;
		// A missing parent throws here, and the error is logged instead of passed on.
		try
		{
			parentHealLogic = HealthHandler.getHandler(
				gameObject.transform.parent.gameObject);

			// With ForceKill at zero health the modifier is skipped, so the forced 100000 reaches
			// the parent unscaled.
			float appliedModifier = damageModifier;
			if (ForceKill && health == 0)
				appliedModifier = 1;

			Info.Damage *= appliedModifier;  //This is so the limbs can have different damages

			Info.Sender = gameObject;

			if (parentHealLogic != null)
				parentHealLogic.sendDamage(ref Info);
		}
		catch (System.Exception e)
		{
			Debug.Log("Body Part health on gameobject " + this.gameObject.name + 
				" is not set up properly" + e);
		}
	}

}
