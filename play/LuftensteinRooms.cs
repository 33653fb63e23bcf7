// The arcade cabinet's way into Luftenstein as the host holds it: the cabinet prefab, the "luftIntro" Resources prefab and
// the Luftenstein scene's room set for its SceneNodeManager (rooms as LevelNodes with LuftDoors, start and end rooms),
// the "pSpawn" markers in its rooms and the spawn manager that fills them (soldiers, pilots, barrels, ammo, the machine gun).
using UnityEngine;
using UnityEngine.SceneManagement;
using static MiniGameScenes;

public static class LuftensteinRooms
{
	// The cabinet: a button the player aims at (its StrafeButton's pressed event holds Arcade.startLuft, which loads the
	// scene) beside the Arcade that counts the secret and runs the intro.
	public static Arcade Cabinet(Vector3 at)
	{
		var go = Button("ArcadeCabinet", at);
		var arcade = go.AddComponent<Arcade>();
		arcade.sound = AudioClip.Create("ArcadeCoin", 4410, 1, 44100, false);
		var b = go.AddComponent<StrafeButton>();
		b.OnSelectedEvent = new UnityEngine.Events.UnityEvent();
		b.OnDeselectedEvent = new UnityEngine.Events.UnityEvent();
		b.OnPressedEvent = new UnityEngine.Events.UnityEvent();
		// The Arcade reaches to the cabinet's face, the button to its middle: the Arcade's reach is the button's less the box's
		// half diagonal, so a press that starts the intro is one that loads the scene the intro ends in; and the button loads
		// it only when the Arcade's own ray (a thin one, where the button's selection casts spheres) meets the cabinet.
		arcade.activateDistance = b.MaxInteractDistance - go.GetComponent<BoxCollider>().size.magnitude / 2f;
		b.OnPressedEvent.AddListener(() =>
		{
			var eye = Camera.main.transform;
			if (!Physics.Raycast(new Ray(eye.position, eye.forward), out var hit, arcade.activateDistance) || hit.collider != go.GetComponent<Collider>()) return;
			arcade.startLuft();
			Object.Destroy(b);
		});
		// The intro over the screen: a 4:3 camera with the title, load bar, hide layer and splash at local z 0 to 3.
		Resources.HostAssets["luftIntro"] = () => LevelRooms.Prefab("luftIntro", p =>
		{
			p.AddComponent<Camera>();
			p.AddComponent(typeof(LuftMan).Assembly.GetType("SafeAreaCameraAdjuster"));
			p.AddComponent<GUITexture>();
			foreach (var n in new[] { "GetPumped", "LoadBar", "Hide", "Splash" })
			{
				var c = Go(n, p.transform);
				c.transform.localPosition = new Vector3(0f, 0f, p.transform.childCount - 1);
				c.AddComponent<GUITexture>();
			}
		});
		return arcade;
	}

	// A room: the root LevelNode with its bounds (a trigger box 8 x 4 x 8), solid walls with a 2 m doorway on each given
	// side (+1 the far wall, -1 the near wall) and there a LuftDoor in a wall plug that fills the doorway, the door facing
	// into the room; the end room's door is an exit node; its
	// spawn markers ("pSpawn" + what may stand there) along its side walls, a metre up.
	static GameObject Room(string name, Vector3 at, bool exit, string[] markers, params int[] sides)
	{
		var room = Go(name);
		room.transform.position = at;
		var box = room.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(8f, 4f, 8f);
		box.center = new Vector3(0f, 2f, 0f);
		Solid(room.transform, new Vector3(-4f, 2f, 0f), new Vector3(0.2f, 4f, 8f));
		Solid(room.transform, new Vector3(4f, 2f, 0f), new Vector3(0.2f, 4f, 8f));
		for (int s = -1; s <= 1; s += 2)
			if (System.Array.IndexOf(sides, s) < 0) Solid(room.transform, new Vector3(0f, 2f, 4f * s), new Vector3(8f, 4f, 0.2f));
			else foreach (var x in new[] { -2.5f, 2.5f }) Solid(room.transform, new Vector3(x, 2f, 4f * s), new Vector3(3f, 4f, 0.2f));
		foreach (var s in sides)
		{
			var plug = Go("Wall" + s, room.transform);
			plug.transform.localPosition = new Vector3(0f, 0f, 4f * s);
			var panel = plug.AddComponent<BoxCollider>();   // closes the 2 m doorway while no room is attached there
			panel.size = new Vector3(2f, 4f, 0.2f);
			panel.center = new Vector3(0f, 2f, 0f);
			var door = Go("Door", plug.transform);
			door.transform.localRotation = Quaternion.Euler(0f, s > 0 ? 180f : 0f, 0f);
			if (exit) door.AddComponent<LuftDoorExitNode>(); else door.AddComponent<LuftDoor>();
		}
		for (int i = 0; i < markers.Length; i++)
			Go("pSpawn" + markers[i] + i, room.transform).transform.localPosition = new Vector3(i % 2 == 0 ? -3f : 3f, 1f, -3f + 2f * (i / 2));
		room.AddComponent<LevelNode>();
		return room;
	}

	static void Solid(Transform room, Vector3 at, Vector3 size)
	{
		var wall = Go("RoomWall", room);
		wall.transform.localPosition = at;
		wall.AddComponent<BoxCollider>().size = size;
	}

	// Luftenstein with its room set: the scene RegisterLuftenstein builds, the LuftMan's start room round him, two hall
	// rooms the manager copies by its rules, the end room that holds the exit, the A* object and the SceneNodeManager.
	public static void RegisterLuftensteinLevel(Vector3 at, int halls)
	{
		RegisterLuftenstein(at);
		Resources.HostAssets["LuftDoorSandwich"] = () => LevelRooms.Prefab("LuftDoorSandwich", p => p.AddComponent<BoxCollider>());
		var scene = SceneManager.SceneBuilders["Luftenstein"];
		SceneManager.SceneBuilders["Luftenstein"] = () =>
		{
			scene();
			var start = Room("LuftStart", at, false, new[] { "Barrel", "Ammo" }, 1);
			Room("LuftHall", at + new Vector3(0f, 0f, 300f), false, new[] { "Soldier", "Barrel", "Pilot", "Ammo", "Gun", "Soldier", "Pilot" }, -1, 1);
			var end = Room("LuftEnd", at + new Vector3(100f, 0f, 300f), true, new[] { "Barrel", "Ammo" }, -1);
			var exit = GameObject.Find("LuftExit").transform;
			exit.SetParent(end.transform, false);
			exit.localPosition = new Vector3(0f, 1.6f, 2f);
			var astar = AstarPath.active != null ? AstarPath.active : Go("A*").AddComponent<AstarPath>();   // over the game scene, its A* (which SceneNodeManager adds a graph to)
			var go = Go("SceneNodeManager");
			go.SetActive(false);
			var nodes = go.AddComponent<SceneNodeManager>();
			nodes.startRoom = start;
			nodes.endRoom = end;
			nodes.minNodes = nodes.maxNodes = halls;
			nodes.NodeRules.Add(new nodeSpawner("LuftHall", 0, 50));
			nodes.path = astar;
			foreach (var g in SceneManager.GetActiveScene().GetRootGameObjects())
				if (g.name == "LuftMan") nodes.LuftMan = g.GetComponent<vp_FPController>();
			go.SetActive(true);
			var door = ExitDoor(exit.position + new Vector3(3f, -0.6f, 1f));
			door.transform.SetParent(end.transform, true);
			SetPieces.Movement(door.gameObject, 60, Vector3.up * 3f);   // it slides up when pressed with every pilot gone
			nodes.spawner = Spawner(nodes.LuftMan.transform);
		};
	}

	// The spawn manager with what it places on the rooms' markers; it wakes with the LuftMan (the soldiers and pilots take
	// him as their target as they start) and goes once it has placed them.
	static LuftSpawnManager Spawner(Transform luftMan)
	{
		var holder = PrefabHolder("LuftSpawnables");
		var soldier = MiniGameScenes.LuftSoldier(Vector3.zero);
		var pilot = Pilot(Vector3.zero);
		foreach (var e in new Component[] { soldier, pilot }) { e.transform.SetParent(holder, false); e.gameObject.SetActive(true); }
		var barrel = Go("Barrel", holder);
		barrel.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.5f, 0.8f);
		barrel.AddComponent<HealthHandler>().health = 10f;
		barrel.AddComponent<UnityEngine.Animator>();
		barrel.AddComponent<LuftBarrel>().explosion = Clip("LuftBarrelBoom");
		var ammo = Go("LuftAmmoBox", holder);
		var pickup = Go("Pickup", ammo.transform);
		pickup.AddComponent<SphereCollider>().radius = 0.3f;
		pickup.AddComponent<LuftCurrentAmmoPickUp>().ammo = pickup.GetComponent<AudioSource>();   // the one it requires
		var gun = Go("LFT_Machine Gun_Spawnable", holder);
		var reach = gun.AddComponent<SphereCollider>();
		reach.center = new Vector3(0f, 1.3f, 0f);   // the gun lies 0.8 below the floor's level, as the manager puts it
		reach.radius = 0.6f;
		gun.AddComponent<AudioSource>();
		gun.AddComponent<Luft_MachineGun_Pickup>();
		var go = Go("Spawn Manager", luftMan);
		var spawn = go.AddComponent<LuftSpawnManager>();
		System.Func<string, GameObject, int, int, LuftSpawnManager.LuftSpawnables> entry = (n, o, min, max) =>
			new LuftSpawnManager.LuftSpawnables { name = n, obj = o, min = min, max = max, spawners = new System.Collections.Generic.List<GameObject>() };
		spawn.luftSpawn = new System.Collections.Generic.List<LuftSpawnManager.LuftSpawnables>
		{
			entry("Soldier", soldier.gameObject, 2, 3), entry("Pilot", pilot.gameObject, 2, 3), entry("Barrel", barrel, 2, 4),
			entry("Ammo", ammo, 2, 3), entry("Gun", gun, 1, 1),
		};
		return spawn;
	}

	// A Luftenstein pilot: the enemy body with its eight walking directions and its stand, die, shoot (a burst of four
	// shots over ten frames) and barrel-death bands, its sounds and the ammo box it drops. Inactive until spawned.
	public static LuftPilot_Controller Pilot(Vector3 at)
	{
		var go = EnemyPrefabs.Build(typeof(LuftPilot_Controller), at, 30f, "LuftPilot");
		var anim = Animator("Sprite", go.transform, 4, 4, 4, 4, 4, 4, 4, 4, 8, 3, 10, 3);
		anim.playOnStart = true;
		string[] names = { "Stand", "Die", "Shoot", "BarrelDeath" };
		for (int i = 0; i < names.Length; i++) anim.Animations[8 + i].Name = names[i];
		var p = go.GetComponent<LuftPilot_Controller>();
		p.IgnoreFreeze = true;
		p.deathSound = Clip("PilotDeath");
		p.shootSound = Clip("PilotShot");
		p.preFireAudio = Clip("PilotPreFire");
		p.hurtSprite = Sprites(1)[0];
		p.HurtSounds = new System.Collections.Generic.List<AudioClip> { Clip("PilotHurt") };
		var ammo = Go("LuftAmmo", PrefabHolder("LuftPrefabs"));
		ammo.AddComponent<Rigidbody>();
		ammo.AddComponent<SphereCollider>().radius = 0.2f;
		p.ammoDrop = new System.Collections.Generic.List<GameObject> { ammo };
		return p;
	}

	// The exit door's board: ten dots, one lit for each of the ten soldiers gone.
	public static LuftExitDoorController ExitDoor(Vector3 at)
	{
		var go = Go("LuftExitDoor");
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		for (int i = 0; i < 10; i++) Go("Dot" + i, go.transform).AddComponent<SpriteRenderer>();
		return go.AddComponent<LuftExitDoorController>();
	}
}
