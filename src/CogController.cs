/*
 * Rotating cog that breaks down over four stages as it takes damage. Its spin target starts as the
 * RotateTransform's Z speed. Each health milestone crossed fires the next stage event and cuts the
 * target by 30%, and the last stage stops it. Update eases the real speed toward that target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CogController : MonoBehaviour, IHandlesHealth
{
	private void Start()
	{
		this.myHealth = base.GetComponent<HealthHandler>();
		// Both components are read from the same object, and the cog registers for every interest
		// type.
		this.myHealth.declareInterest(this, HealthHandler.InterestType.Everything);
		this.Rotator = base.GetComponent<RotateTransform>();
		this.targetSpeed = this.Rotator.Rotation.z;
	}

	private void Update()
	{
		// Speed grows by changeDelta per second toward the target's sign, then is clamped to
		// ±|targetSpeed|. For example, target 10 and changeDelta 4 reach 10 after 2.5 s; a target
		// cut to 7 clamps speed to 7 at once.
		this.Rotator.Rotation.z = this.Rotator.Rotation.z + this.changeDelta * Mathf.Sign(this.targetSpeed) * Time.deltaTime;
		this.Rotator.Rotation.z = Mathf.Clamp(this.Rotator.Rotation.z, -Mathf.Abs(this.targetSpeed), Mathf.Abs(this.targetSpeed));
	}

	public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
	{
		if (this.Spark)
		{
			UnityEngine.Object.Instantiate(this.Spark, damageInfo.Sender.transform.position, Quaternion.LookRotation(-damageInfo.Sender.transform.forward));
		}
		// At zero health, further hits are zeroed so they do nothing.
		if (this.myHealth.health == 0f)
		{
			damageInfo.Damage = 0f;
			return;
		}
		if (this.myHealth.health - damageInfo.Damage < 0f)
		{
			// Damage is capped at the remaining health, so health never goes below zero.
			damageInfo.Damage = this.myHealth.health;
		}
		// Reads index 0, so the list must be non-empty here. Only one milestone passes per hit:
		// with milestones [75,50,25] and health 100, a hit of 60 completes only stage 0.
		if (this.myHealth.health - damageInfo.Damage <= this.HealthMileStones[0])
		{
			this.HealthMileStones.RemoveAt(0);
			Debug.Log(this.currentStage + "Complete");
			this.CompleteDamageState(this.currentStage);
			this.currentStage++;
		}
	}

	/// <summary>
	/// Runs every stage not yet reached, then stage 3, without advancing currentStage; Stages needs
	/// at least four entries.
	/// </summary>
	public void ForceDestruction()
	{
		if (this.currentStage < 1)
		{
			this.CompleteDamageState(0);
		}
		if (this.currentStage < 2)
		{
			this.CompleteDamageState(1);
		}
		if (this.currentStage < 3)
		{
			this.CompleteDamageState(2);
		}
		this.CompleteDamageState(3);
	}

	private void CompleteDamageState(int i)
	{
		this.Stages[i].Invoke();
		switch (i)
		{
		case 0:
			this.Rotator.Rotation.y = 5f;
			// From a target of 10, stages 0 to 2 give 7, 4.9 and 3.43; stage 3 sets it to 0.
			this.targetSpeed *= 0.7f;
			break;
		case 1:
			this.Rotator.Rotation.y = 5f;
			this.targetSpeed *= 0.7f;
			break;
		case 2:
			this.Rotator.Rotation.y = 5f;
			this.targetSpeed *= 0.7f;
			break;
		case 3:
			this.targetSpeed = 0f;
			this.Rotator.Rotation.y = 0f;
			this.myLight.enabled = false;
			break;
		}
	}

	protected HealthHandler myHealth;

	public List<int> HealthMileStones;

	protected int currentStage;

	protected RotateTransform Rotator;

	public bool flipped;

	public float changeDelta;

	protected float targetSpeed;

	public UnityEvent[] Stages;

	public GameObject Spark;

	public Light myLight;
}
