// The level's set pieces as their room prefabs hold them, built by the host from the real classes: the older node
// generator's rooms, Doom lift, power lift, elevators, Complex rooms with sprinklers and alarms, the chute, monorail, exit door.
using System.Collections.Generic;
using UnityEngine;

public static class SetPieces
{
	static GameObject Go(string name, Transform parent = null, Vector3 at = default(Vector3))
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = at;
		return g;
	}

	// A room of the older generator: the root LevelNode with its bounds (8 x 4 x 8) and, per side given (N/S/E/W), a wall
	// plug holding a PluggedDoor that faces into the room; a strict connector's NodeScripting says a dead end of it is cut.
	public static GameObject OldRoom(string name, Vector3 at, string doors, bool strict = false)
	{
		var room = Go(name, null, at);
		var box = room.AddComponent<BoxCollider>();
		box.size = new Vector3(8f, 4f, 8f);
		box.center = new Vector3(0f, 2f, 0f);
		foreach (char side in doors)
		{
			Vector3 outward = side == 'N' ? Vector3.forward : side == 'S' ? Vector3.back : side == 'E' ? Vector3.right : Vector3.left;
			var plug = Go("Plug " + side, room.transform, outward * 4f);
			Go("Door", plug.transform).AddComponent<PluggedDoor>().transform.localRotation = Quaternion.LookRotation(-outward);
		}
		if (strict) room.AddComponent<NodeScripting>().StrictConnector = true;
		room.AddComponent<LevelNode>();
		return room;
	}

	// The older generator's scene: start and end rooms, the templates it copies by its rules (hall, strict closet) laid
	// aside, and the LevelNodeManager set to copy scene rooms (DirtyTest) for `count` rooms from `seed`.
	public static LevelNodeManager OldNodeLevel(string seed, int count)
	{
		var start = OldRoom("Start", Vector3.zero, "N");
		var end = OldRoom("End", new Vector3(0f, 0f, -100f), "SE");
		OldRoom("Hall", new Vector3(100f, -50f, 0f), "SN");
		OldRoom("Closet", new Vector3(200f, -50f, 0f), "S", strict: true);
		var go = Go("LevelNodeManager");
		go.SetActive(false);
		var m = go.AddComponent<LevelNodeManager>();
		m.DirtyTest = true;
		m.seed = seed;
		m.startRoom = start;
		m.endRoom = end;
		m.minNodes = m.maxNodes = count;
		m.NodeRules = new List<nodeSpawner> { new nodeSpawner("Hall", 0, 50) { relativeRate = 1 }, new nodeSpawner("Closet", 0, 50) { relativeRate = 2 } };
		go.SetActive(true);
		return m;
	}
	// A trigger zone the player sets off (a box trigger with a PlayerTrigger that stays).
	public static PlayerTrigger Trigger(string name, Transform parent, Vector3 at, Vector3 size)
	{
		var go = Go(name, parent, at);
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
		var t = go.AddComponent<PlayerTrigger>();
		t.DestroySelf = false;
		return t;
	}

	// Scripted movement along relative points: head 0 (where it stands), then each offset, taking `steps` fixed steps,
	// stopping at those that wait for activation.
	public static ScriptedMovement Movement(GameObject go, int steps, params Vector3[] offsets)
	{
		var m = go.AddComponent<ScriptedMovement>();
		m.requireSpecialScripting = true;
		m.Points.Add(new HeadlessTransform(Vector3.zero, Quaternion.identity));
		foreach (var o in offsets) m.Points.Add(new HeadlessTransform(o, Quaternion.identity) { steps = steps, requireActivation = true });
		return m;
	}

	// A Doom lift: a 4 x 4 platform rising `height` when the player steps on at the bottom (the bottom trigger stays
	// there), and sinking again when he steps on at the top (the top trigger rides along).
	public static DoomLift DoomLift(Vector3 at, float height)
	{
		var go = Go("DoomLift", null, at);
		go.SetActive(false);
		go.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 4f);
		go.layer = vp_Layer.MovingPlatform; // what stands on it rides with it
		Movement(go, 100, Vector3.up * height, Vector3.down * height);
		var lift = go.AddComponent<DoomLift>();
		lift.Bottom = Trigger("Bottom", go.transform, Vector3.up * 1.5f, new Vector3(3f, 2f, 3f));
		lift.Top = Trigger("Top", go.transform, Vector3.up * 1.5f, new Vector3(3f, 2f, 3f));
		go.SetActive(true);
		return lift;
	}
	// A power lift: an updraft shaft (a box trigger `height` tall over its base) pushing what is inside upward.
	public static PowerLift PowerLift(Vector3 at, float height)
	{
		var go = Go("PowerLift", null, at);
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(3f, height, 3f);
		box.center = Vector3.up * height / 2f;
		var lift = go.AddComponent<PowerLift>();
		lift.force = 10f;
		lift.maxUpForce = 0.2f;
		return lift;
	}
	// A Complex elevator: a car (a moving platform) rising `height` and back on its call, the doors it works (an open and
	// a closed set, each a tweened panel whose collider blocks the doorway when shut) and its call button beside the
	// doorway (lit layer and unlit layer), standing by while the car is away from its call height.
	public static ElevatorButton Elevator(Vector3 car, float height, Vector3 button)
	{
		var go = Go("Elevator", null, car);
		go.SetActive(false);
		go.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 4f);
		go.layer = vp_Layer.MovingPlatform;
		var move = Movement(go, 100, Vector3.up * height, Vector3.down * height);
		var doors = go.AddComponent<ElevatorConnection>();
		doors.otherElevator = move;
		GameObject Doors(string name, List<BoxCollider> colliders, bool shut)
		{
			var d = Go(name, go.transform, new Vector3(0f, 1.5f, -2f));
			var panel = d.AddComponent<DG.Tweening.DOTweenAnimation>();
			panel.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
			panel.endValueV3 = new Vector3(2f, 1.5f, -2f);
			panel.duration = 0.5f;
			panel.autoPlay = false;
			var c = d.AddComponent<BoxCollider>();
			c.size = new Vector3(4f, 3f, 0.2f);
			c.enabled = shut;
			colliders.Add(c);
			return d;
		}
		doors.openDoors = new[] { Doors("Open Doors", doors.openColliders, false) };
		doors.closedDoors = new[] { Doors("Closed Doors", doors.closedColliders, true) };
		go.SetActive(true);

		var b = Go("ElevatorButton", null, button);
		b.SetActive(false);
		b.layer = LayerNumber.Interactable; // the layer the player's look selects buttons on
		b.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
		var e = b.AddComponent<ElevatorButton>();
		e.OnSelectedEvent = new UnityEngine.Events.UnityEvent();
		e.OnDeselectedEvent = new UnityEngine.Events.UnityEvent();
		e.OnPressedEvent = new UnityEngine.Events.UnityEvent();
		e.OnPressedEvent.AddListener(e.PressButton);
		e.elevators = new[] { move };
		e.buttonAnimation = ElevatorButton.BlinkType.Standby;
		e.elevatorCallPos = car.y;
		e.doorController = doors;
		e.onLayer = Go("On", b.transform);
		e.offLayer = Go("Off", b.transform);
		e.offLayer.SetActive(false);
		b.SetActive(true);
		return e;
	}
	// A Complex office room of the given class as its prefab holds it: a sprinkler in the ceiling (its water off), an
	// alarm light on the wall (its strip material and spotlight), and a fire burning on the floor.
	public static LevelNode1 ComplexRoom(Vector3 at, LevelNode1.NodeClass nodeClass)
	{
		var room = LevelRooms.BuildRoom("Big Room");
		room.nodeClass = nodeClass;
		room.transform.position = at;
		FireRoomParts(room);
		return room;
	}
	// What a Complex office room's prefab holds for its fires: the sprinkler, the alarm light and a fire on the floor.
	public static void FireRoomParts(LevelNode1 room)
	{
		var water = Go("Sprinkler", room.transform, Vector3.up * (LevelRooms.Height - 0.2f)).AddComponent<ParticleSystem>();
		var emission = water.emission;
		emission.enabled = false;
		water.gameObject.AddComponent<Sprinkler>().WaterPartciles = water;
		var alarm = Go("Alarm", room.transform, new Vector3(0f, 4f, 9.7f)).AddComponent<ComplexAlarm>();
		alarm.Renderer = alarm.gameObject.AddComponent<MeshRenderer>();
		alarm.Renderer.sharedMaterial = new Material(Shader.Find("Standard"));
		alarm.OffTexture = new Texture2D(2, 2) { name = "AlarmOff" };
		alarm.OnTexture = new Texture2D(2, 2) { name = "AlarmOn" };
		alarm.Speed = 1f;
		alarm.minMove = 0.25f;
		alarm.Spotlight = Go("Spotlight", alarm.transform);
		alarm.Spotlight.AddComponent<Light>();
		Go("Fire", room.transform, new Vector3(3f, 0.3f, 3f)).AddComponent<ComplexFire>();
	}

	// The player's fire-alarm part (on his root, as the rig holds it): the alarm's red pulse, the zone's floor tints,
	// fire, sprinkler and siren sounds, and the embers over his view.
	public static TestAlarmColors AlarmColors(GameObject player)
	{
		var c = player.AddComponent<TestAlarmColors>();
		c.FloorColors = new[] { Color.gray, Color.blue, Color.green };
		c.fireSFX = new[] { AudioClip.Create("ComplexFire", 441, 1, 44100, false) };
		c.sprinklerSFX = AudioClip.Create("Sprinklers", 441, 1, 44100, false);
		c.alarmSFX = AudioClip.Create("FireAlarm", 44100 * 2, 1, 44100, false);
		c.Dest = Color.red;
		c.DestIntensity = 2f;
		c.phaseRate = 1f;
		c.WaitBetween = 0.5f;
		var embers = Go("Embers", player.transform).AddComponent<ParticleSystem>();
		var emission = embers.emission;
		emission.enabled = false;
		c.Embers = embers;
		return c;
	}
	// The Complex chute down to the next level: the piece's track (its points local to it) with its slide loader, the
	// trigger at its mouth whose event hands the track to the player's track rider, and that rider on the player (a
	// camera of its own with its box and fog, all off until a ride).
	public static SnapAndLoadSlides Chute(GameObject player, Vector3 at, params Vector3[] track)
	{
		Resources.HostAssets["AudioClips/ComplexLevelTransitionChute_Loopable"] = () => AudioClip.Create("ComplexLevelTransitionChute_Loopable", 44100, 1, 44100, false);
		if (player.GetComponentInChildren<StrafeManTrackRider>(true) == null)   // one rider on the player for every chute
		{
			var rider = Go("TrackRider", player.transform, Vector3.up * 1.75f);
			rider.SetActive(false);
			rider.AddComponent<Camera>().enabled = false;
			rider.AddComponent<BoxCollider>().enabled = false;
			rider.AddComponent<Rigidbody>().isKinematic = true;   // so the slide's triggers see its box as it is carried down
			rider.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>().enabled = false;
			var r = rider.AddComponent<StrafeManTrackRider>();
			r.enabled = false;
			r.DebugRunStart = true;   // its OnEnable is the ride's set-up (the view, gravity, its box the slide's triggers see)
			var cam = player.GetComponentInChildren<vp_FPCamera>(true).gameObject;   // the player's view holds the fog the ride copies
			if (cam.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>() == null) cam.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
			rider.SetActive(true);
		}

		var go = Go("Chute", null, at);
		go.SetActive(false);
		go.AddComponent<TrackData>().TrackPoints = new List<Vector3>(track);
		var slides = go.AddComponent<SnapAndLoadSlides>();
		var mouth = Trigger("Mouth", go.transform, Vector3.up, new Vector3(3f, 2f, 3f));
		mouth.DestroySelf = true;
		mouth.OptionalEvent = new UnityEngine.Events.UnityEvent();
		UnityEditor.Events.UnityEventTools.AddPersistentListener(mouth.OptionalEvent, slides.SetUpPlayerForSlide);
		go.SetActive(true);
		return slides;
	}
	// A room's monorail: the rail (its TrackData points, with a collider the train finds it by: solid, as queries pass
	// triggers, and buried in the floor under the rail's start) and the train on it (a car to stand on, a moving
	// platform, shown by its renderer), which sets itself up on the rail once the level is done.
	public static MonoRailRider Monorail(Vector3 at, float maxSpeed, params Vector3[] rail)
	{
		Resources.HostAssets["AudioClips/" + MonoRailRider.Movement] = () => AudioClip.Create(MonoRailRider.Movement, 44100, 1, 44100, false);
		var track = Go("Rail", null, at);
		var find = track.AddComponent<SphereCollider>();
		find.center = rail[0] + Vector3.down * 0.3f; find.radius = 0.2f;
		track.AddComponent<TrackData>().TrackPoints = new List<Vector3>(rail);
		var train = Go("Monorail", null, at + rail[0]);
		train.SetActive(false);
		var car = Go("Car", train.transform);
		car.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 4f);
		car.AddComponent<MeshRenderer>();
		car.layer = vp_Layer.MovingPlatform;
		var rider = train.AddComponent<MonoRailRider>();
		rider.MaxSpeed = maxSpeed;
		rider.AccelSpeed = 2f;
		rider.rotSpeed = 90f;
		rider.LookForwardDistance = 0.5f;
		train.SetActive(true);
		return rider;
	}
	// An elevator shaft: the shaft object moving `height` up and back on its script, its platform (a moving platform
	// whose trigger starts a ride when the player steps on), and call triggers outside at the top and the bottom.
	public static ElevatorPlatform ElevatorShaft(Vector3 at, float height)
	{
		var shaft = Go("Elevator Shaft", null, at);
		shaft.SetActive(false);
		Movement(shaft, 100, Vector3.up * height, Vector3.down * height);
		var go = Go("Platform", shaft.transform);
		go.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 4f);
		go.layer = vp_Layer.MovingPlatform;
		var ride = go.AddComponent<BoxCollider>(); // the platform's own trigger over its deck
		ride.isTrigger = true;
		ride.center = Vector3.up * 1.5f;
		ride.size = new Vector3(3f, 2f, 3f);
		var p = go.AddComponent<ElevatorPlatform>();
		p.BottomOutsideTrigger = Trigger("Bottom Call", null, at + new Vector3(0f, 1f, -4f), new Vector3(4f, 2f, 2f));
		p.TopOutsideTrigger = Trigger("Top Call", null, at + new Vector3(0f, height + 1f, 4f), new Vector3(4f, 2f, 2f));
		shaft.SetActive(true);
		return p;
	}
	// The Icarus exit door: its screen (a translated texture on a renderer), two door panels tweened apart (the second
	// after a delay), the opening screens per language, and the trigger before it whose event opens it.
	public static ExitDoorController ExitDoor(Vector3 at)
	{
		Resources.HostAssets["AudioClips/AthenaExitDoor_Confirm"] = () => AudioClip.Create("AthenaExitDoor_Confirm", 4410, 1, 44100, false);
		var go = Go("ExitDoor", null, at);
		go.SetActive(false);
		var door = go.AddComponent<ExitDoorController>();
		var screen = Go("Screen", go.transform, new Vector3(3f, 2f, 0f));
		screen.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		door.Screen = screen.AddComponent<TranslationHook>();
		door.Screen.ReplaceTexture = true;
		door.Screen.LocalizedTextures = new Texture[] { new Texture2D(2, 2) { name = "Exit Locked" } };
		door.OpeningTextures = new Texture[] { new Texture2D(2, 2) { name = "Exit Opening" } };
		door.Anims = new DG.Tweening.DOTweenAnimation[2];
		for (int i = 0; i < 2; i++)
		{
			var panel = Go("Panel " + i, go.transform, new Vector3(i * 2f - 1f, 2f, 0f));
			panel.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 0.3f);
			var a = door.Anims[i] = panel.AddComponent<DG.Tweening.DOTweenAnimation>();
			a.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
			a.endValueV3 = new Vector3(i * 6f - 3f, 2f, 0f);
			a.duration = 0.1f;
			a.delay = (1 - i) * 0.2f; // the delayed panel leads: shutting, it takes the next one back after its delay
			a.autoPlay = false;
			a.autoKill = false;
		}
		var t = Trigger("Approach", go.transform, new Vector3(0f, 1f, -3f), new Vector3(6f, 2f, 2f));
		t.OptionalEvent = new UnityEngine.Events.UnityEvent();
		t.OptionalEvent.AddListener(door.Open);
		go.SetActive(true);
		return door;
	}
}
