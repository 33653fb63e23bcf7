/*
 * Builds a chute of randomly chosen slide prefabs below a start door and keeps the player's track
 * in step with it. Pieces are instantiated from SlidePool with a seeded FastRandom and snapped end
 * to end. Placement continues until a piece holding a PlayerTrigger is placed, and reaching that
 * trigger runs VisTriggerReached to extend the chute again. Each piece's track points are
 * appended, in this object's local space, to one running TrackData. Initialize must run before any
 * trigger fires, and DoneLoading stops extension and hands the whole chute to the first placed
 * level node's SnapToMyDoor.
 */
using System.Collections.Generic;
using SharpNeat.Utility;
using UnityEngine;
public class SnapAndLoadSlides : MonoBehaviour
{
	public GameObject[] SlidePool;

	public GameObject LowestSlide;

	/// <summary>
	/// Every placed piece, in placement order; DoneLoading skips null entries.
	/// </summary>
	public List<LevelNode1> slideList = new List<LevelNode1>();

	public DoorWay1 StartDoor;

	public bool doneLoading;

	public bool debug;

	public int levelOnLoad;

	/// <summary>
	/// The chute's own TrackData, taken from LowestSlide on the first Initialize pass; the points
	/// of every piece are appended to it.
	/// </summary>
	private TrackData RunningTrackDataTotal;

	private bool initialized;

	public FastRandom SlideRandomizer;

	private void Start()
	{
		// Seeded from the generation seed plus the zone level, so the same pair yields the same
		// sequence of pieces.
		SlideRandomizer = new FastRandom(Mathf.Clamp(LevelGenManager.TheLevelGenManager.InUseSeed + LevelGenManager.zoneLevel, int.MinValue, int.MaxValue));
		levelOnLoad = LevelGenManager.CurrentLevel;
		// In debug mode the root node is indexed and the chute is built at once; any exception
		// from indexing is swallowed.
		if (debug)
		{
			try
			{
				base.transform.root.GetComponent<LevelNode1>().indexSelf();
			}
			catch
			{
			}
			Initialize();
		}
	}

	/// <summary>
	/// Stops further extension and attaches the finished chute to the generated level.
	/// </summary>
	public void DoneLoading()
	{
		doneLoading = true;
		// Unsubscribes so a later generation pass does not run this again.
		LevelGenManager.TheLevelGenManager.DoneGenerating -= DoneLoading;
		LevelNode1 levelNode = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0];
		StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
		StrafeManTrackRider trackRider = player.GetComponentInChildren<StrafeManTrackRider>();
		Transform originalParent = trackRider.transform.parent;
		// Parents every other piece and the rider's first track under LowestSlide, refreshing
		// sectors after each move, so they all move as one with it.
		foreach (LevelNode1 slide in slideList)
		{
			if (!(slide == null))
			{
				if (slide.gameObject != LowestSlide)
				{
					slide.transform.parent = LowestSlide.transform;
					SECTR_Sector slideSector = slide.GetComponent<SECTR_Sector>();
					if (slideSector != null)
					{
						slideSector.ForceUpdate(true);
					}
				}
				SECTR_Sector lowestSector = LowestSlide.GetComponent<SECTR_Sector>();
				if (lowestSector != null)
				{
					lowestSector.ForceUpdate(true);
				}
				trackRider.FirstTrack.transform.parent = LowestSlide.transform;
			}
		}
		// The rider is carried along during the snap and then returned to its own parent.
		trackRider.transform.parent = LowestSlide.transform;
		Vector3 position = LowestSlide.transform.InverseTransformPoint(player.transform.position);
		Quaternion rotation = LowestSlide.transform.rotation;
		Debug.Log(LowestSlide.name);
		DoorWay1 doorWay = levelNode.getRandomUnattachedDoorOfTypeUnDeterministic(1, 1);
		levelNode.SnapToMyDoor(doorWay, LowestSlide.GetComponent<LevelNode1>(), LowestSlide.GetComponent<LevelNode1>().getRandomUnattachedDoorOfTypeUnDeterministic(1, 1));
		// Adds the track of the node the chute was attached to, converted to this object's local
		// space.
		RunningTrackDataTotal.TrackPoints.AddRange(GetLocalPoints(doorWay.GetComponentInParent<TrackData>()));
		trackRider.transform.parent = originalParent;
		Quaternion relativeRotation = rotation * Quaternion.Inverse(base.transform.rotation);
		float y = relativeRotation.eulerAngles.y;
	}

	/// <summary>
	/// Makes the rider start on this object's TrackData and enables it.
	/// </summary>
	public void SetUpPlayerForSlide()
	{
		StrafeManTrackRider trackRider = StrafeMan_Controller.playerComponent.GetComponentInChildren<StrafeManTrackRider>();
		trackRider.FirstTrack = GetComponent<TrackData>();
		trackRider.enabled = true;
	}

	public void Initialize()
	{
		// On level 11 the player's alarm is switched off on every call, even when the chute is
		// already initialized.
		if (levelOnLoad == 11)
		{
			StrafeMan_Controller.playerComponent.GetComponent<TestAlarmColors>().TurnOffAlarm();
		}
		// After the first call, later calls only do the alarm step.
		if (!initialized)
		{
			initialized = true;
			bool placedTriggerPiece = false;
			// SlidePool needs at least one prefab with a PlayerTrigger for this loop to finish.
			while (!placedTriggerPiece)
			{
				GameObject slidePiece = CreateSlidePiece();
				slidePiece.GetComponent<LevelNode1>().indexSelf();
				// The first piece snaps to StartDoor on the root node, later ones to the lowest piece's lower door.
				(slideList.Count == 0 ? base.transform.root.GetComponent<LevelNode1>() : LowestSlide.GetComponent<LevelNode1>()).SnapToMyDoor(slideList.Count == 0 ? StartDoor : getDoor(LowestSlide, false), slidePiece.GetComponent<LevelNode1>(), getDoor(slidePiece));
				// Pieces hang off the root rather than each other until DoneLoading regroups them.
				slidePiece.transform.parent = base.transform.root;
				// Only the stopping piece gets the callback, so reaching it adds the next batch.
				if (BreaksVision(slidePiece))
				{
					placedTriggerPiece = true;
					RegisterTrigger(slidePiece);
				}
				// Read before LowestSlide is first replaced, so points accumulate on this chute's own TrackData.
				if (RunningTrackDataTotal == null) RunningTrackDataTotal = LowestSlide.GetComponent<TrackData>();
				LowestSlide = slidePiece;
				slideList.Add(LowestSlide.GetComponent<LevelNode1>());
				RunningTrackDataTotal.TrackPoints.AddRange(GetLocalPoints(LowestSlide.GetComponent<TrackData>()));
			}
		}
	}

	/// <summary>
	/// Maps each point from the data's local space to world space and then to this object's local
	/// space, so all pieces share one frame.
	/// </summary>
	private List<Vector3> GetLocalPoints(TrackData data)
	{
		List<Vector3> localPoints = new List<Vector3>();
		for (int i = 0; i < data.TrackPoints.Count; i++)
		{
			localPoints.Add(base.transform.InverseTransformPoint(data.transform.TransformPoint(data.TrackPoints[i])));
		}
		return localPoints;
	}

	private GameObject CreateSlidePiece()
	{
		// One double from SlideRandomizer per piece picks the prefab.
		return Object.Instantiate(SeededRandom.GetSeededRandom(SlidePool, SlideRandomizer.NextDouble()));
	}

	private void RegisterTrigger(GameObject slidePiece)
	{
		slidePiece.GetComponentInChildren<PlayerTrigger>().triggerCallbacks += VisTriggerReached;
	}

	private bool BreaksVision(GameObject slidePiece)
	{
		if ((bool)slidePiece.GetComponentInChildren<PlayerTrigger>())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Extends the chute by one more batch ending at a trigger piece, like Initialize but always
	/// below LowestSlide; it is ignored once DoneLoading has run.
	/// </summary>
	private void VisTriggerReached()
	{
		if (doneLoading)
		{
			return;
		}
		bool placedTriggerPiece = false;
		while (!placedTriggerPiece)
		{
			GameObject slidePiece = CreateSlidePiece();
			slidePiece.GetComponent<LevelNode1>().indexSelf();
			LowestSlide.GetComponent<LevelNode1>().SnapToMyDoor(getDoor(LowestSlide, false), slidePiece.GetComponent<LevelNode1>(), getDoor(slidePiece));
			slidePiece.transform.parent = base.transform.root;
			if (BreaksVision(slidePiece))
			{
				placedTriggerPiece = true;
				RegisterTrigger(slidePiece);
			}
			LowestSlide = slidePiece;
			slideList.Add(LowestSlide.GetComponent<LevelNode1>());
			RunningTrackDataTotal.TrackPoints.AddRange(GetLocalPoints(LowestSlide.GetComponent<TrackData>()));
		}
	}

	/// <summary>
	/// Chooses by height between the first two doors: the top door is the higher one and the bottom
	/// door is the other. With a single door, a request for the lower door returns it. For example,
	/// doors at y 5 and 2 give the y 5 door as top and the y 2 door as bottom.
	/// </summary>
	private DoorWay1 getDoor(GameObject slidePiece, bool TopDoor = true)
	{
		DoorWay1[] doors = slidePiece.GetComponentsInChildren<DoorWay1>();
		if (!TopDoor && doors.Length == 1)
		{
			return doors[0];
		}
		if (doors[0].transform.position.y > doors[1].transform.position.y)
		{
			if (TopDoor)
			{
				return doors[0];
			}
			return doors[1];
		}
		if (TopDoor)
		{
			return doors[1];
		}
		return doors[0];
	}
}
