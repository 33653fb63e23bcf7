/*
 * A closet that releases its enemies one at a time onto a slide. Start sets up the SplineRider, a
 * trigger collider and a one-way NodeLink2, and each enemy entering the trigger starts riding.
 * Distance is checked against the first child. Reaching it marks the closet opened and schedules
 * Activate 10 to 15 seconds later. Gluttons are removed from the insides and never released.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MonsterClosetCanyonSlide : MonsterCloset
{
	protected BoxCollider trigger;

	protected SplineRider rider;

	protected Pathfinding.NodeLink2 nodelink;

	/// <summary>
	/// Inspector flag; Update calls Activate once and then clears it.
	/// </summary>
	public bool ForceActivate;

	public float staggerActivationTimer;

	protected override void Start()
	{
		base.Start();
		this.trigger = base.GetComponent<BoxCollider>();
		this.staggerActivationTimer = 0.2f;
		this.rider = base.GetComponent<SplineRider>();
		this.rider.StartMessage = "Slide";
		this.rider.EndMessage = "Slide";
		this.rider.rotSpeed = 1000f;
		this.rider.PointTowardsEndOnly = true;
		this.trigger.isTrigger = true;
		this.nodelink = base.GetComponent<Pathfinding.NodeLink2>();
		this.nodelink.nodeTag = 0;
		this.nodelink.oneWay = true;
	}

	protected override void Update()
	{
		if (this.ForceActivate)
		{
			this.Activate();
			this.ForceActivate = false;
		}
		base.Update();
	}

	protected override void Initialize()
	{
		this.distanceCheckTransform = base.transform.GetChild(0);
	}

	protected override void Activate()
	{
		List<GameObject> gluttons = new List<GameObject>();
		foreach (GameObject inside in this.myInsides)
		{
			if (inside != null && inside.GetComponent<Glutton_Controller>() != null)
			{
				gluttons.Add(inside);
			}
		}
		foreach (GameObject item in gluttons)
		{
			this.myInsides.Remove(item);
		}
		if (this.myInsides.Count == 0)
		{
			return;
		}
		if (this.MonsterClosetActivationSound != null)
		{
			AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.MonsterClosetActivationSound, base.transform.position, 1f, 10f, 0f, this.mixer, true, 1f, 1.01f, 0u);
			audioSource.maxDistance = 500f;
			audioSource.spatialBlend = 1f;
		}
		this.opened = true;
		// Release times add up the stagger: with 0.2 set in Start, enemies appear at 0.2, 0.4, 0.6
		// seconds and so on.
		float currentStaggerTimer = 0f;
		foreach (GameObject current in this.myInsides)
		{
			GameObject inside = current;
			currentStaggerTimer += this.staggerActivationTimer;
			vp_Timer.In(currentStaggerTimer, delegate()
			{
				if (inside != null)
				{
					inside.transform.position = transform.position;
					// Random.value * 2 - 1 shifts each enemy between -1 and +1 units along the
					// closet's right axis.
					inside.transform.position += UnityEngine.Random.value * 2f * transform.right - transform.right;
					inside.SetActive(true);
					Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(inside);
					if (enemyController != null)
					{
						enemyController.ForceAggro(null);
					}
				}
			}, null);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(other.gameObject);
		if (enemyController != null)
		{
			this.rider.StartRide(enemyController);
		}
	}

	protected override void DistanceActivate()
	{
		if (StrafeMan_Controller.playerComponent == null)
		{
			return;
		}
		if (this.distanceCheckTransform == null)
		{
			return;
		}
		if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.distanceCheckTransform.position) < this.TriggerDistance && !this.opened)
		{
			// Marking opened here stops the check from scheduling Activate again while it waits.
			this.opened = true;
			vp_Timer.In(UnityEngine.Random.Range(10f, 15f), delegate()
			{
				this.Activate();
			}, null);
		}
	}

}
