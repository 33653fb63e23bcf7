/*
 * Lays a chain of track pieces, each snapped door-to-door onto the previous end, and later
 * attaches the generated level to that chain's end. OnEnable builds the chain and stores its end
 * in last. Start subscribes SnapLevelToEnd to the generator's DoneGenerating event, and that
 * handler gathers the level under its first placed node so that one snap moves all of it. Perform
 * attaches newLevel the same way, and TryExhuastAllPermutations searches door pairings between two
 * nodes by door size.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

 

public class BuildTrackWorldRoot : MonoBehaviour 
{
	public LevelNode1 ln1;
	public GameObject prefab;
	/// <summary>
	/// End of the track chain; SnapLevelToEnd and Perform snap onto one of its free doors.
	/// </summary>
	public LevelNode1 last;
	public int trackMax = 10;
	public LevelNode1 newLevel;
	void OnEnable()
	{
		FindObjectOfType<TrackInverseRider>().InitializeFirstTrack();
		// This local hides the field; it follows each placed piece and is copied to the field
		// after the loop.
		LevelNode1 last = ln1;
		ln1.indexSelf();
		for (int i = 0; i < trackMax; i++)
		{
			 
			GameObject newGo = (GameObject)Instantiate(prefab);
			LevelNode1 next = newGo.GetComponent<LevelNode1>();
			next.indexSelf();
			// Tries up to 100 random door pairings; if none fits, the piece is discarded and the
			// chain keeps its current end.
			bool placed = false;
			for (int i2 = 0; i2 < 100; i2++)
			{
			if (last.SnapToMyDoor(last.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1), next, next.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1)))
				{
                     FindObjectOfType<TrackInverseRider>().AddNextTrack(next.GetComponentInChildren<TrackData>());
					next.transform.parent = FindObjectOfType<TrackInverseRider>().WorldRoot.transform;
					placed = true;
					break;
				}
				else
				{

					next.transform.position = Vector3.zero;
				}
			}
			
			if (placed) last = next; else Destroy(newGo);
		}
		this.last = last;

	}



	void Start()
	{
		// Start runs after OnEnable, so last is already set when the event fires.
		LevelGenManager.TheLevelGenManager.DoneGenerating += SnapLevelToEnd;

	}
	void SnapLevelToEnd()
	{

		Debug.Log("snap");
		var allNodes = FindObjectsOfType<LevelNode1>();
		LevelNode1 levelStart = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0];
		foreach(var node in allNodes)
		{
			// Track pieces and the start node itself are skipped, so only level nodes go under the
			// start node.
			if (!node.name.Contains("Track") && node != levelStart)
			{
				node.transform.parent = levelStart.transform;
			}
		}
		// Loose root objects join too, so the next snap moves the whole level; the player and
		// Train or Track objects stay out.
		ParentAllToLevelStart(levelStart.transform);
		last.SnapToMyDoor(last.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1), levelStart, levelStart.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1));
		// After the snap the level is moved under WorldRoot beside the track.
		levelStart.transform.parent = FindObjectOfType<TrackInverseRider>().WorldRoot;

	}


    void ParentAllToLevelStart(Transform newParent)
	{
		GameObject[] goes = FindObjectsOfType<GameObject>();
		foreach (GameObject go in goes)
		{
			if(go.transform.parent == null && (go.transform != StrafeMan_Controller.playerComponent.transform ) && !go.name.Contains("Train") && !go.name.Contains("Track"))
			{

				go.transform.parent = newParent;
			}
		}
    }



	 

	protected void Perform()
	{
		newLevel.indexSelf();
		last.SnapToMyDoor(last.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1), newLevel, newLevel.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1));

		FindObjectOfType<TrackInverseRider>().AddNextTrack(newLevel.GetComponentInChildren<TrackData>());
		newLevel.transform.parent = FindObjectOfType<TrackInverseRider>().WorldRoot.transform;
		 
	}

		/// <summary>
		/// Returns true on the first door pairing that snaps, and false once all pairings are
		/// tried. Sizes come only from node1's doors, one per distinct Dimension, widest first;
		/// node1 widths 4, 4, 2 give sizes 4 then 2. A random free node1 door of that size is tried
		/// against random free node2 doors whose DoorID it lists in DoorsWeCanConnectWith.
		/// </summary>
		protected virtual bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1> RelevantRoomsForCollision = null)
	{
		var node1doors = node1.readonlyDoors.ToList();
		var node2doors = node2.readonlyDoors.ToList();
		var ConfigurationPermutaions = ((from n in node1doors
										 group n by n.Dimension into d2
										 select d2.First()).ToList());

		// we want to create our rooms going from longest to shortest so that as the rooms become uncreatable the 
		// easier the room to be configured as a short room
		ConfigurationPermutaions = ConfigurationPermutaions.OrderByDescending(d => d.Dimension.x).ToList();
		foreach (var Dimension in ConfigurationPermutaions)
		{
			var thisDimension1Doors = node1doors.Where(d => d.Dimension == Dimension.Dimension && d.attached == false).ToList();
			var thisDimension2Doors = node2doors.Where(d => d.Dimension == Dimension.Dimension && d.attached == false).ToList();
			if (thisDimension1Doors.Count < 1 || thisDimension2Doors.Count < 1)
			{
				continue;
			}
			// The candidate list is refilled for each node1 door, so a node2 door rejected by one
			// node1 door is retried with the next.
			var tmp = new List<DoorWay1>(thisDimension2Doors);
			while (thisDimension1Doors.Count > 0)
			{
				DoorWay1 selectedDoor1 = thisDimension1Doors[LevelGenManager.Random.Next(0, thisDimension1Doors.Count)];
				tmp = new List<DoorWay1>(thisDimension2Doors);
				while (tmp.Count > 0)
				{
					var selectedDoor2 = tmp[LevelGenManager.Random.Next(0, tmp.Count)];
					if (selectedDoor1.DoorsWeCanConnectWith.Contains(selectedDoor2.DoorID))
					{// if this door allows us to connect with this door.
						// A failed snap drops only this node2 door; the optional collision rooms
						// are passed as an array.
						if (!node1.SnapToMyDoor(selectedDoor1, node2, selectedDoor2, RelevantRoomsForCollision == null ? null : RelevantRoomsForCollision.ToArray()))
						{
							tmp.Remove(selectedDoor2);
							continue;
						}
						else
						{
							return true;
						}
					}
					else
					{
						tmp.Remove(selectedDoor2);
						continue;
					}
				}
				// No node2 door snapped onto this one, so another random node1 door of the same
				// size is tried.
				thisDimension1Doors.Remove(selectedDoor1);
				continue;
			}
			continue;
		}
		return false;
	}
}
