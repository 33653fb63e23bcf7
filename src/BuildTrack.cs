/*
 * Builds a chain of rooms when enabled. Starting from ln1, it instantiates trackMax copies of
 * prefab and gives each up to 100 tries to snap a random free door of the copy to a random free
 * door of the current chain end. A success appends the copy's TrackData to the scene's
 * TrackDataRider and makes the copy the new end. TryExhuastAllPermutations is a separate,
 * exhaustive search over door pairs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class BuildTrack : MonoBehaviour {

	public int trackMax =10;
	public LevelNode1 ln1;
	public GameObject prefab;


	void OnEnable () {

		TrackDataRider rider = GameObject.FindObjectOfType<TrackDataRider>();

		// A TrackDataRider must be in the scene and initialised before the loop adds tracks to it.
		rider.InitializeFirstTrack();

		var a = ln1;

		ln1.indexSelf();

		for(int i =0;i < trackMax;i++)
		{

			var go  = (GameObject) GameObject.Instantiate(prefab);
			var node1 = go.GetComponent<LevelNode1>();
			node1.indexSelf();

			bool placed = false;
			for (int j = 0; j < 100; j++)
			{
				if (a.SnapToMyDoor(a.getRandomUnattachedDoorOfTypeUnDeterministic(1,1), node1 , node1.getRandomUnattachedDoorOfTypeUnDeterministic(1,1)))
				{
					GameObject.FindObjectOfType<TrackDataRider>().AddNextTrack(node1.GetComponentInChildren<TrackData>());
					placed = true;
					break;
				}

				else{
					// A failed try sends the copy back to the origin before the next one.
					node1.transform.position = Vector3.zero;
				}
			}


			// The chain moves on only when the room was placed.
			if (placed)
				a = node1 ;
		}
	}

	protected virtual bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1> RelevantRoomsForCollision=null)
	{
		var node1Doors = node1.readonlyDoors.ToList();
		var node2Doors = node2.readonlyDoors.ToList();
		
		// One door is kept per distinct Dimension, widest first by Dimension.x, so wider door
		// sizes are tried before narrower ones.
		List<DoorWay1> occurlyDosons = node1Doors.GroupBy(n => n.Dimension).Select(n=>n.First()).ToList();
		occurlyDosons = occurlyDosons.OrderByDescending(d=>d.Dimension.x).ToList();
		
		foreach(var Dimension in occurlyDosons){
			
			List<DoorWay1> door1 = (node1Doors.Where(d=>d.Dimension == Dimension.Dimension && d.attached==false)).ToList();
			List<DoorWay1> door2 = (node2Doors.Where(d=>d.Dimension == Dimension.Dimension && d.attached==false)).ToList();
			
			if (door1.Count <1 || door2.Count<1)
			{
				continue;
			}
			
			List<DoorWay1> trimmedDoor2 = new List<DoorWay1>(door2);
			
			while(door1.Count>0)
			{
				// d1 and d2 are picked at random without repeats; each d1 is tried against every
				// d2 candidate.
				trimmedDoor2 = new List<DoorWay1>(door2);
				DoorWay1 d1 = door1[LevelGenManager.Random.Next(0,door1.Count)];
				
				while(trimmedDoor2.Count>0)
				{
					DoorWay1 d2 = trimmedDoor2[LevelGenManager.Random.Next(0,trimmedDoor2.Count)];
					
					// Only pairs with a listed compatible DoorID are snapped. On any miss d2
					// leaves the candidate list, so the inner loop always ends.
					if (d1.DoorsWeCanConnectWith.Contains(d2.DoorID))
					{
						if(!node1.SnapToMyDoor(d1,node2,d2,RelevantRoomsForCollision == null ? null : RelevantRoomsForCollision.ToArray()))
						{
							trimmedDoor2.Remove(d2);
						}
						else
						{
							return true;
						}
						
					}
					
					else
					{
						trimmedDoor2.Remove(d2);
					}
				}
				door1.Remove(d1);
			}
			
			
		}
		return false;
	}
}
