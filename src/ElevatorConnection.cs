/*
 * Links this object's elevator with a partner so both travel together, and drives the door tweens
 * and blocking colliders around each trip. Update starts whichever elevator is idle once the other
 * moves, closes the doors, then waits for both to stop before opening them. Stop events from
 * either ScriptedMovement also count as arrival. The sent flag separates the departing and
 * arriving phases, and CloseDoors sets it too when called from outside.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorConnection : MonoBehaviour
{
	public ScriptedMovement otherElevator;

	private ScriptedMovement thisElevator;

	public GameObject[] openDoors;

	public GameObject[] closedDoors;

	private List<DOTweenAnimation> openElevators = new List<DOTweenAnimation>();

	private List<DOTweenAnimation> closedElevators = new List<DOTweenAnimation>();

	public List<BoxCollider> openColliders = new List<BoxCollider>();

	public List<BoxCollider> closedColliders = new List<BoxCollider>();

	private bool sent;

	/// <summary>
	/// Flipped by each OpenDoors. False means CloseDoors reverses the open-door set and OpenDoors
	/// replays the closed-door set; true swaps the two roles, so each close acts on the set the
	/// last open restarted.
	/// </summary>
	private bool switchDoors;

	private bool otherInternalStopped;

	private bool thisInternalStopped;

	private void Start()
	{
		this.thisElevator = base.GetComponent<ScriptedMovement>();
		for (int i = 0; i < this.openDoors.Length; i++)
		{
			this.openElevators.AddRange(this.openDoors[i].GetComponentsInChildren<DOTweenAnimation>());
		}
		for (int j = 0; j < this.closedDoors.Length; j++)
		{
			this.closedElevators.AddRange(this.closedDoors[j].GetComponentsInChildren<DOTweenAnimation>());
		}
		if (this.otherElevator != null)
		{
			this.otherElevator.onStoppedPlaying += new Action(this.otherStopped);
		}
		if (this.thisElevator != null)
		{
			this.thisElevator.onStoppedPlaying += new Action(this.thisStopped);
		}
	}

	private void Update()
	{
		if (!this.sent)
		{
			if (this.thisElevator.isPlaying && !this.otherElevator.isPlaying)
			{
				this.otherElevator.play();
				this.sent = true;
			}
			if (!this.thisElevator.isPlaying && this.otherElevator.isPlaying)
			{
				this.thisElevator.play();
				this.sent = true;
			}
			// When both fields hold the same elevator neither branch above fires, so its movement
			// alone marks the trip as sent.
			if (this.otherElevator == this.thisElevator && this.thisElevator.isPlaying)
			{
				this.sent = true;
			}
			if (this.sent)
			{
				this.CloseDoors();
			}
		}
		else if ((!this.otherElevator.isPlaying && !this.thisElevator.isPlaying) || (this.otherInternalStopped && this.thisInternalStopped))
		{
			// Runs once both elevators are idle or both have reported a stop; OpenDoors clears
			// sent, so this fires once per trip.
			this.OpenDoors();
		}
	}

	protected void otherStopped()
	{
		this.otherInternalStopped = true;
	}

	protected void thisStopped()
	{
		this.thisInternalStopped = true;
	}

	public void CloseDoors()
	{
		this.sent = true;
		if (!this.switchDoors)
		{
			for (int i = 0; i < this.openElevators.Count; i++)
			{
				this.openElevators[i].DOPlayBackwards();
			}
			for (int j = 0; j < this.openColliders.Count; j++)
			{
				this.openColliders[j].enabled = true;
			}
		}
		else
		{
			for (int k = 0; k < this.closedElevators.Count; k++)
			{
				this.closedElevators[k].DOPlayBackwards();
			}
			for (int l = 0; l < this.closedColliders.Count; l++)
			{
				this.closedColliders[l].enabled = true;
			}
		}
	}

	public void OpenDoors()
	{
		// Reset so stop events from this trip are not counted on the next one.
		this.thisInternalStopped = false;
		this.otherInternalStopped = false;
		this.sent = false;
		if (!this.switchDoors)
		{
			for (int i = 0; i < this.closedElevators.Count; i++)
			{
				this.closedElevators[i].DORestart(false);
			}
			for (int j = 0; j < this.closedColliders.Count; j++)
			{
				this.closedColliders[j].enabled = false;
			}
		}
		else
		{
			for (int k = 0; k < this.openElevators.Count; k++)
			{
				this.openElevators[k].DORestart(false);
			}
			for (int l = 0; l < this.openColliders.Count; l++)
			{
				this.openColliders[l].enabled = false;
			}
		}
		this.switchDoors = !this.switchDoors;
	}
}
