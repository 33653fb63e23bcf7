/*
 * Runs the passage between the hub and a challenge room as a state machine driven by player
 * triggers. Start hooks each trigger to a handler. The first Update registers this instance with
 * the shared MurderzoneController and reshuffles its Connections list. The state starts Locked and
 * becomes AllowEntry through OpenRoom. From there it goes to Standby (guns spawned, enemies
 * frozen), HeadingIn (exit door open), InRound, EndRound and finally HubStarted. OpenRoom,
 * CloseRoom and EndRound are public entry points that no trigger here calls. This class reads and
 * writes the controller's ActiveRoundConnection and reads its round number and XtraGun flags; the
 * round's parity decides whether every door closes or opens.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

public class MurderzoneConnection : MonoBehaviour
{
	MurderzoneController Controller;

	public DOTweenAnimation [] GunTubes;
	public GameObject [] GunNodes;

	public GameObject EnteringDoor;
	public GameObject ExitingDoor;

	public PlayerTrigger EntranceTrigger;
	public PlayerTrigger ExitTrigger;
	public PlayerTrigger BackPedalTrigger;
	public PlayerTrigger EndTrigger;
	public PlayerTrigger ReenterTrigger;
	// Used to guarantee no bad state reentry happens
	public PlayerTrigger FailsafeTrigger;
	/// <summary>
	/// Set while the player stands inside FailsafeTrigger; ReenterHub does nothing while it is
	/// true.
	/// </summary>
	private bool InFailsafe;

	[HideInInspector]
	public List<DOTweenAnimation> EntranceDoor = new List<DOTweenAnimation>();
	[HideInInspector]
	public List<DOTweenAnimation> ExitDoor = new List<DOTweenAnimation>();
	public BoxCollider DoorLocker;

	/// <summary>
	/// One flag per gun tube. Entered sets a flag when it raises that tube, and InsideRoom clears
	/// it when it lowers the tube, so a tube is never raised or lowered twice in a row.
	/// </summary>
	private bool[] TubesUp = new bool[3];
	/// <summary>
	/// Gun instances made by SpawnItems; InsideRoom destroys them and clears this list.
	/// </summary>
	private List<GameObject> GunsSpawned = new List<GameObject>();

	public bool BranchCompleted;
	public GameObject DoorBlocker;
	/// <summary>
	/// Set by the first successful Entered. After that, OpenRoom still opens the entrance door but
	/// no longer puts the state back to AllowEntry.
	/// </summary>
	private bool AlreadyEntered;

	protected LevelNode1 _ChallengeRoom;
	public  LevelNode1 ChallengeRoom
	{
		get
		{
			// Resolved lazily. On round 0 it returns PlacedNodes[0][0] without caching it.
			// Otherwise it scans the doors of this object's root node. Before the branch is
			// completed, the first neighbour that is not PlacedNodes[0][0] wins; after completion,
			// the first neighbour that is PlacedNodes[0][0] wins. If nothing matches, the root
			// node itself is cached.
			if(_ChallengeRoom == null)
			{
				if(MurderzoneController.TheMurderZoneController.CurrentRound == 0)
				{
					return LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0];
				}
				LevelNode1 Target = transform.root.GetComponent<LevelNode1>();
				foreach(DoorWay1 dw in Target.readonlyDoors)
				{
					if(dw.attachedTo.myLevelNode != LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0] && !BranchCompleted)
					{
						Target = dw.attachedTo.myLevelNode;
						break;
					}
					else if(dw.attachedTo.myLevelNode == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0] && BranchCompleted)
					{
						Target = dw.attachedTo.myLevelNode;
						break;
					}
				}
				_ChallengeRoom = Target;
			}
			return _ChallengeRoom;
		}
	}

	public enum States
	{
		Locked,
		AllowEntry,
		Standby,
		HeadingIn,
		InRound,
		EndRound,
		HubStarted
	}
	/// <summary>
	/// Starts Locked, and in that state every trigger handler returns without acting until OpenRoom
	/// sets AllowEntry.
	/// </summary>
	private States CurrentState = States.Locked;

	void Start()
	{
		if(EnteringDoor != null)
		{
			// Door tweens are collected from the children of each door object. If a door object is
			// missing, its list stays empty and the door loops below do nothing.
			EntranceDoor = EnteringDoor.GetComponentsInChildren<DOTweenAnimation>().ToList();
		}
		if(ExitingDoor != null)
		{
			ExitDoor = ExitingDoor.GetComponentsInChildren<DOTweenAnimation>().ToList();
		}
		EntranceTrigger.triggerCallbacks += Entered;
		ExitTrigger.triggerCallbacks += Exited;
		BackPedalTrigger.triggerCallbacks += BackPedal;
		EndTrigger.exitTriggerCallbacks += InsideRoom;
		ReenterTrigger.exitTriggerCallbacks += ReenterHub;

		// The failsafe trigger is optional; without it InFailsafe stays false.
		if(FailsafeTrigger != null)
		{
			FailsafeTrigger.triggerCallbacks += EnterFailsafe;
			FailsafeTrigger.exitTriggerCallbacks += ExitFailsafe;
		}
	}

	public void OpenRoom()
	{
		if(CurrentState == States.HubStarted)
		{
			return;
		}
		for(int i=0; i<EntranceDoor.Count; i++)
		{
			EntranceDoor[i].DORestart(false);
		}
		if(!AlreadyEntered)
		{
			CurrentState = States.AllowEntry;
		}
	}

	public void CloseRoom()
	{
		// Close the door thi way
		if(this != MurderzoneController.TheMurderZoneController.ActiveRoundConnection)
		{
			for(int i=0; i<EntranceDoor.Count; i++)
			{
				EntranceDoor[i].DOPlayBackwards();
			}
		}
		// Portals on both sides of each doorway of this node are closed two seconds later. The
		// method returns at the first doorway that touches PlacedNodes[0][0]. Doorways scanned
		// before it keep their scheduled close; those after it get none.
		LevelNode1 ln = transform.root.GetComponent<LevelNode1>();
		if(ln != null)
		{
			foreach(DoorWay1 dw in ln.readonlyDoors)
			{
				if(dw.myLevelNode == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0] || dw.attachedTo.myLevelNode == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0])
				{
					return;
				}
				vp_Timer.In(2f, delegate () {
					dw.myPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, true);
					dw.attachedTo.myPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, true);
				});
			}
		}
	}

	void Update()
	{
		// Controller stays set after this, so each connection registers and reshuffles the whole
		// shared list once, each time with a fresh random seed. The final order is whatever the
		// last registration produced.
		if(Controller == null)
		{
			Controller = MurderzoneController.TheMurderZoneController;
			Controller.Connections.Add(this);

			vp_Utility.SeededRandomizeList(Controller.Connections, UnityEngine.Random.Range(int.MinValue, int.MaxValue));
		}
	}

	public void Entered()
	{
		// Once the hub has started, this trigger only plays the entrance door forward and skips
		// all other setup.
		if(CurrentState == States.HubStarted)
		{
			for(int i=0; i<EntranceDoor.Count; i++)
			{
				EntranceDoor[i].DOPlay();
			}
			return;
		}
		if(CurrentState != States.AllowEntry)
		{
			return;
		}
		AlreadyEntered = true;
		// The entrance door closes behind the player before any guns are placed.
		for(int i=0; i<EntranceDoor.Count; i++)
		{
			EntranceDoor[i].DOPlayBackwards();
		}
		SpawnItems();

		// A tube rises only if the controller's matching extra-gun flag is set and the tube is not
		// already up.
		if(Controller.XtraGun1 && !TubesUp[0])
		{
			GunTubes[0].DORestart(false);
			TubesUp[0] = true;
		}
		if(Controller.XtraGun2 && !TubesUp[1])
		{
			GunTubes[1].DORestart(false);
			TubesUp[1] = true;
		}
		if(Controller.XtraGun3 && !TubesUp[2])
		{
			GunTubes[2].DORestart(false);
			TubesUp[2] = true;
		}
		CurrentState = States.Standby;
		LevelNode1 ln = transform.root.GetComponent<LevelNode1>();
		// Reopens the portals on both sides of every doorway of this node, reversing CloseRoom's
		// delayed close. The root object is expected to carry a LevelNode1.
		foreach(DoorWay1 dw in ln.readonlyDoors)
		{
			dw.myPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, false);
			dw.attachedTo.myPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, false);
		}

		// The round timer stops and enemies stay frozen until Exited unfreezes them.
		MurderzoneController.TheMurderZoneController.TimerRunning = false;
		Enemy_Controller.Freeze();
	}

	public void SpawnItems()
	{
		// Works on a copy of the controller's gun list, so removals only affect this call.
		List<GameObject> SpawnReference = Controller.SpawnableGuns.ToList<GameObject>();

		for(int i=0; i<GunNodes.Length; i++)
		{
			// Nodes 0 to 2 are filled only when their matching XtraGun flag is set; any node past
			// index 2 is always filled.
			if((i==0 && !Controller.XtraGun1) || (i==1 && !Controller.XtraGun2) || (i==2 && !Controller.XtraGun3))
			{
				continue;
			}

			// A gun whose name matches the player's current primary weapon, or the homing shotgun
			// while SavedCurrentZone is 0, is removed from the pool and one fresh draw is made.
			// For example, drawing Railgun (Murderzone) while holding the railgun removes it and
			// draws once more from the rest.
			GameObject NewGun = SeededRandom.GetSeededRandom(SpawnReference, UnityEngine.Random.value);
			if(NewGun.name == "Machinegun (Murderzone)" && (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun ))
			{
				SpawnReference.Remove(NewGun);
			}
			else if(NewGun.name == "Railgun (Murderzone)" && (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun))
			{
				SpawnReference.Remove(NewGun);
			}
			else if(NewGun.name == "Shotgun (Murderzone)" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun)
			{
				SpawnReference.Remove(NewGun);
			}
			else if(NewGun.name == "Homing Shotgun (Murderzone)" && MurderZoneMenuController.SavedCurrentZone == 0)
			{
				SpawnReference.Remove(NewGun);
			}
			if(!SpawnReference.Contains(NewGun))
			{
				NewGun = SeededRandom.GetSeededRandom(SpawnReference, UnityEngine.Random.value);
			}
			GameObject Original = NewGun;
			GameObject Child = Instantiate(Original, GunNodes[i].transform.position, Quaternion.identity) as GameObject;
			GunsSpawned.Add(Child);
			Child.transform.SetParent(GunNodes[i].transform);
			// Placement is looked up by the prefab's name. Without a match, the gun sits at the
			// node origin with a fixed 90, 90, 180 rotation and the prefab's own scale.
			int Index = -1;
			for(int j=0; j<Controller.GunPlacements.Length; j++)
			{
				if(Controller.GunPlacements[j].Name == Original.name)
				{
					Index = j;
					break;
				}
			}
			if(Index != -1)
			{
				Child.transform.localPosition = Controller.GunPlacements[Index].Position;
				Child.transform.localRotation = Quaternion.Euler(Controller.GunPlacements[Index].Rotation);
				Child.transform.localScale = Controller.GunPlacements[Index].Scale;
			}
			else
			{
				Child.transform.localPosition = Vector3.zero;
				Child.transform.localRotation = Quaternion.Euler(90f, 90f, 180f);
				Child.transform.localScale = Original.transform.localScale;
			}

			// Removing the chosen prefab means later nodes in this call never get the same gun.
			SpawnReference.Remove(NewGun);
		}
	}

	public void Exited()
	{
		// Leaving by the exit side during a round drops the state back to Standby, so the exit
		// door can open again.
		if(CurrentState == States.InRound)
		{
			CurrentState = States.Standby;
		}
		if(CurrentState != States.Standby)
		{
			return;
		}
		for(int i=0; i<ExitDoor.Count; i++)
		{
			ExitDoor[i].DORestart(false);
		}
		if(DoorBlocker != null)
		{
			DoorBlocker.SetActive(false);
		}

		CurrentState = States.HeadingIn;
		// Enemies unfreeze as soon as the exit door opens, not when the player reaches the room.
		Enemy_Controller.UnFreeze();
	}

	public void BackPedal()
	{
		// From InRound this only resets to Standby and then returns, because the door work below
		// needs HeadingIn.
		if(CurrentState == States.InRound)
		{
			CurrentState = States.Standby;
		}
		if(CurrentState != States.HeadingIn)
		{
			return;
		}
		for (int i=0; i<ExitDoor.Count; i++)
		{
			ExitDoor[i].DOPlayBackwards();
		}
		CurrentState = States.Standby;
	}

	public void InsideRoom()
	{
		if(CurrentState != States.HeadingIn)
		{
			return;
		}
		for(int i=0; i<ExitDoor.Count; i++)
		{
			ExitDoor[i].DOPlayBackwards();
		}
		if(TubesUp[0])
		{
			GunTubes[0].DOPlayBackwards();
			TubesUp[0] = false;
		}
		if(TubesUp[1])
		{
			GunTubes[1].DOPlayBackwards();
			TubesUp[1] = false;
		}
		if(TubesUp[2])
		{
			GunTubes[2].DOPlayBackwards();
			TubesUp[2] = false;
		}
		// Every gun instance still in the list is destroyed once the player is inside the room.
		foreach(GameObject child in GunsSpawned)
		{
			Destroy(child);
		}
		GunsSpawned.Clear();
		CurrentState = States.InRound;
		MurderzoneController.TheMurderZoneController.MonsterClosetController.CleanUpHubRoom();

		// CloseRoom checks this to leave the active connection's entrance door alone.
		MurderzoneController.TheMurderZoneController.ActiveRoundConnection = this;

		// On odd rounds every door closes; EndRound opens them again on even rounds.
		if(MurderzoneController.TheMurderZoneController.CurrentRound % 2 == 1)
		{
			MurderzoneController.TheMurderZoneController.CloseAllDoors();
		}
	}

	public void EndRound()
	{
		// The active connection is always cleared and RestUp always runs. The state and door
		// changes happen once per branch, and never on round 0 or after the hub has started.
		MurderzoneController.TheMurderZoneController.ActiveRoundConnection = null;
		Controller.RestUp();
		if(CurrentState != States.HubStarted && CurrentState != States.EndRound && MurderzoneController.TheMurderZoneController.CurrentRound != 0)
		{
			BranchCompleted = true;
			CurrentState = States.EndRound;
			for(int i=0; i<EntranceDoor.Count; i++)
			{
				EntranceDoor[i].DORestart(false);
			}
			for(int i=0; i<ExitDoor.Count; i++)
			{
				ExitDoor[i].DORestart(false);
			}
		}
		if(MurderzoneController.TheMurderZoneController.CurrentRound % 2 == 0)
		{
			MurderzoneController.TheMurderZoneController.OpenAllDoors();
		}
	}

	public void ReenterHub()
	{
		if(CurrentState != States.EndRound || CurrentState == States.HubStarted || InFailsafe)
		{
			return;
		}
		CurrentState = States.HubStarted;
		MurderzoneController.TheMurderZoneController.ActiveRoundConnection = this;
		// Passes the cached field as it is, then clears it so the next ChallengeRoom read
		// recomputes with BranchCompleted now true.
		MurderzoneController.TheMurderZoneController.MonsterClosetController.CleanUpFinishedRoom(_ChallengeRoom);
		for(int i=0; i<EntranceDoor.Count; i++)
		{
			EntranceDoor[i].DOPlayBackwards();
		}
		for(int i=0; i<ExitDoor.Count; i++)
		{
			ExitDoor[i].DOPlayBackwards();
		}
		_ChallengeRoom = null;
		DoorLocker.enabled = true;
	}

	public void EnterFailsafe()
	{
		InFailsafe = true;
	}
	public void ExitFailsafe()
	{
		InFailsafe = false;
	}
}
