// The cave's train as the cave rooms' prefabs hold it, built from the real classes: the end room's station (its rails
// out through a 1x1 track door, the train car with its floor and doors on its platform stretch, the loader's boarding
// trigger and the music trigger further on), the track piece the train lays while the next level builds, and a start
// room's rails in.
using System.Collections.Generic;
using UnityEngine;

public static class CaveTrain
{
	static readonly string[] Sounds = { "BurbTrain_DoorOpen", "BurbTrain_DoorClose", "BurbTrain_JingleNoFX_A", "BurbTrain_Ambience_A" };

	static GameObject Go(string name, Transform parent, Vector3 at)
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent, false);
		g.transform.localPosition = at;
		return g;
	}

	// A 1x1 track door in a room's wall (its plug group holding the doorway), facing into the room as the rooms' other
	// doors do; track pieces join by these.
	static void TrackDoor(Transform room, Vector3 at, Vector3 outward)
	{
		var group = Go("Track Door", room, at);
		group.transform.localRotation = Quaternion.LookRotation(-outward);
		var g = Go("DoorWay", group.transform, Vector3.zero);
		var d = g.AddComponent<DoorWay1>();
		d.Dimension = Vector2.one;
		d.DoorID = room.name + "$track" + at;
		g.AddComponent<SECTR_Portal>();
	}

	static TrackData Rails(Transform room, params Vector3[] points)
	{
		var t = Go("Rails", room, Vector3.zero).AddComponent<TrackData>();
		t.TrackPoints = new List<Vector3>(points);
		return t;
	}

	static PlayerTrigger Trigger(string name, Transform parent, Vector3 at, bool destroySelf)
	{
		var g = Go(name, parent, at);
		var box = g.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 1f);
		var t = g.AddComponent<PlayerTrigger>();
		t.DestroySelf = destroySelf;
		return t;
	}

	// A start room's rails: in from its south wall's track door (the train comes in by it) to the platform.
	public static void Landing(LevelNode1 start)
	{
		TrackDoor(start.transform, new Vector3(0f, 0f, -6f), Vector3.back);
		Rails(start.transform, new Vector3(0f, 0f, -6f), new Vector3(0f, 0f, -1f));
	}

	// The end room's station (12 x 12, door S): rails from the platform out through the north wall's track door, the
	// train on the platform stretch south of them (its first track), the loader's trigger in the car, the music trigger
	// by the track door, and the loader's light settings for the power cut and its return.
	public static CaveLoader Station(LevelNode1 end, float distanceToUnload)
	{
		foreach (var s in Sounds) Resources.HostAssets["AudioClips/" + s] = () => AudioClip.Create(s, 4410, 1, 44100, false);
		end.gameObject.AddComponent<NoFlip>();
		TrackDoor(end.transform, new Vector3(0f, 0f, 6f), Vector3.forward);
		Rails(end.transform, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 6f));
		var stretch = Go("Platform", end.transform, Vector3.zero).AddComponent<TrackData>();
		stretch.TrackPoints = new List<Vector3> { new Vector3(0f, 0f, -4f), new Vector3(0f, 0f, -0.5f) };

		var car = Go("Train", stretch.transform, new Vector3(0f, 0f, -4f));
		car.SetActive(false);
		Go("Floor", car.transform, new Vector3(0f, -0.1f, 0f)).AddComponent<BoxCollider>().size = new Vector3(3f, 0.2f, 6f);
		var train = car.AddComponent<TrackDataRider>();
		train.FirstTrack = stretch;
		train.MaxSpeed = 6f;
		train.AccelSpeed = 2f;
		train.rotSpeed = 90f;
		train.LookForwardDistance = 0.25f;
		train.Entrance = Doors(car.transform, "Entrance", -1f);
		train.Exit = Doors(car.transform, "Exit", 1f);
		train.TrackPrefab = LevelRooms.Prefab("Cave Track Piece", Piece);
		var loader = Trigger("Loader", car.transform, Vector3.up, true).gameObject.AddComponent<CaveLoader>();
		loader.Train = train;
		loader.DistanceToStartUnloading = distanceToUnload;
		loader.NextLevelMusicTrigger = Trigger("Music", end.transform, new Vector3(0f, 1f, 6f), false);
		loader.Level1Lights = new CaveLoader.CaveLightSettings { PhaseRate = 1f, PhaseDivisor = 2f, PhaseBase = -0.5f, PhaseFlicker = 1f, MinPhaseRate = 1f, ColorBend = Vector3.one };
		loader.Level2PowerOff = new CaveLoader.CaveLightSettings { PhaseRate = 4f, PhaseDivisor = 8f, PhaseBase = -0.9f, PhaseFlicker = 6f, PerLightFlicker = 2f, ChanceforPhaseShift = 0.2f, PhaseRateDrift = 3f, MinPhaseRate = 2f, ColorBend = new Vector3(1f, 0.2f, 0.2f) };
		loader.Level23PowerOn = loader.Level1Lights;
		car.SetActive(true);
		return loader;
	}

	static TrackDataRider.TrainDoor Doors(Transform car, string name, float side)
	{
		return new TrackDataRider.TrainDoor { LeftDoor = Go(name + " Left", car, new Vector3(side, 1f, -1f)).transform, RightDoor = Go(name + " Right", car, new Vector3(side, 1f, 1f)).transform, signDoors = 1 };
	}

	// The track piece laid while the next level builds: 16 long, track doors at both ends, rails between them and the
	// trigger near its far end that asks for the next piece.
	static void Piece(GameObject p)
	{
		var box = p.AddComponent<BoxCollider>();
		box.size = new Vector3(4f, 4f, 16f);
		p.AddComponent<SECTR_Sector>();
		p.AddComponent<LevelNode1>().nodeClass = LevelNode1.NodeClass.G;
		TrackDoor(p.transform, new Vector3(0f, 0f, -8f), Vector3.back);
		TrackDoor(p.transform, new Vector3(0f, 0f, 8f), Vector3.forward);
		Rails(p.transform, new Vector3(0f, 0f, -8f), new Vector3(0f, 0f, 8f));
		Trigger("Loading", p.transform, new Vector3(0f, 1f, 6f), false);
	}
}
