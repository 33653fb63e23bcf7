// The level's room scenes and the level generator object as the game's scenes would hold them, built from the real classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LevelRooms
{
    public const float DoorSize = 4f, Height = 6f;

    // One room a scene, as the generator loads them by build index: name, size (x, z), class, doors on the walls N/S/E/W.
    sealed class Spec { public string Name; public float X, Z; public LevelNode1.NodeClass Class; public string Doors; }
    static readonly Spec[] Specs =
    {
        new Spec { Name = "Start", X = 12, Z = 12, Doors = "N" },
        new Spec { Name = "End", X = 12, Z = 12, Doors = "S" },
        new Spec { Name = "Hall", X = 8, Z = 16, Doors = "SN" },
        new Spec { Name = "Long Hall", X = 8, Z = 24, Doors = "SN" },
        new Spec { Name = "Corner Left", X = 12, Z = 12, Doors = "SW" },
        new Spec { Name = "Corner Right", X = 12, Z = 12, Doors = "SE" },
        new Spec { Name = "Tee", X = 12, Z = 12, Doors = "SEW" },
        new Spec { Name = "Cross", X = 16, Z = 16, Doors = "SNEW" },
        new Spec { Name = "Big Room", X = 20, Z = 20, Doors = "SNE" },
        new Spec { Name = "Closet", X = 8, Z = 8, Class = LevelNode1.NodeClass.B, Doors = "S" },
    };

    // Build index of the start room's scene; the end room follows, then the other rooms in a row.
    public static int StartScene { get { return SceneManager.BuildScenes.IndexOf(SceneName(Specs[0])); } }
    public static int EndScene { get { return StartScene + 1; } }
    public static int FirstRoomScene { get { return StartScene + 2; } }
    public static int RoomCount { get { return Specs.Length - 2; } }

    // The experimental weapon's room scene (built by WeaponRoom).
    public const string WeaponRoomScene = "Experimental Weapon Room";

    // The game scene that holds the level generator, the player and all that is not a room.
    public const string GameScene = "STRAFE1";

    static string SceneName(Spec s) { return "Room " + s.Name; }

    // Adds the room scenes to the build's scene list (after any scenes already there) and says what each holds.
    public static void Register()
    {
        if (StartScene < 0)
            foreach (var s in Specs) SceneManager.BuildScenes.Add(SceneName(s));
        if (!SceneManager.BuildScenes.Contains(WeaponRoomScene)) SceneManager.BuildScenes.Add(WeaponRoomScene);
        if (!SceneManager.BuildScenes.Contains(GameScene)) SceneManager.BuildScenes.Add(GameScene);
        foreach (var s in Specs)
        {
            var spec = s;
            SceneManager.SceneBuilders[SceneName(s)] = () => BuildRoom(spec.Name);
        }
        Resources.HostAssets["plugDoorNodeTempFix"] = DoorPlug;
        Resources.HostAssets["DoorMapMesh"] = () => Prefab("DoorMapMesh", go => { go.AddComponent<MeshFilter>(); go.AddComponent<MeshRenderer>(); });   // a doorway on the mini-map
        // The UFPS pool takes back no despawned object (it is destroyed): a spent bullet handed out again keeps its spent
        // state, its Start not running again, so it never flew (every other shotgun shell hurt nothing).
        Resources.HostAssets["UFPS Pool"] = () => Prefab("UFPS Pool", go => go.AddComponent<vp_PoolManager>().PoolOnDestroy = false);
        Resources.HostAssets["Save Tube/save_tube"] = () => Prefab("save_tube", HubMachines.SaveTube);
        foreach (var terminal in new[] { "save_terminal", "save_terminal1" })
            Resources.HostAssets["Save Tube/" + terminal] = () => Prefab(terminal, HubMachines.SaveTerminal);
    }

    // A doorway portal's hull, the opening it spans (the door's plug, 4 x 4 over the floor), as each room's portal holds
    // it and as LevelNode1.indexDoors loads it for the Icarus rooms' 4-wide doorways; the copter mod's snaps and turns and
    // the lock-and-load mod's door locks go by its bounds.
    static Mesh DoorPlug() => new Mesh { name = "plugDoorNodeTempFix", bounds = new Bounds(new Vector3(0f, DoorSize / 2, 0f), new Vector3(DoorSize, DoorSize, 0.5f)) };

    // What a room's prefab holds besides its shell (its baked spawners...), per room name; set by the host or a test.
    public static readonly Dictionary<string, Action<LevelNode1>> Furnishings = new Dictionary<string, Action<LevelNode1>>();
    static LevelRooms() { Engine.ResetHooks += Furnishings.Clear; Engine.ResetHooks += () => EndDoors("S"); }

    // Adds to what the room's prefab holds, after what is already there.
    public static void Furnish(string room, Action<LevelNode1> furnish)
    {
        Action<LevelNode1> before;
        Furnishings[room] = Furnishings.TryGetValue(room, out before) ? (n => { before(n); furnish(n); }) : furnish;
    }

    // The end room's doors, for a zone whose end room also opens onto the next level (the canyon's: in by S, on by N).
    public static void EndDoors(string doors) { Specs[1].Doors = doors; }

    // A spawner of the room for a spawnable, baked as in the room's own prefab: alone, out of the way of other rooms,
    // with the room bounds as a trigger the probes pass through.
    public static Spawner1 BakeSpawner(LevelNode1 room, GameObject spawnable, float spacing = 2f)
    {
        var spawner = room.gameObject.AddComponent<Spawner1>();
        spawner.ObjectToSpawn = spawnable;
        spawner.MyNode = room;
        spawner.Spacing = spacing;
        spawner.StorageThreshold = spacing * 1.5f;
        spawner.OffSet = Vector3.one * spacing / 2;
        var at = room.transform.position;
        bool hitTriggers = Physics.queriesHitTriggers;
        room.transform.position = new Vector3(0, -10000, 0);
        room.GetComponent<BoxCollider>().isTrigger = true;
        Physics.queriesHitTriggers = false;
        var others = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled && !c.transform.IsChildOf(room.transform)).ToList();
        foreach (var c in others) c.enabled = false;   // and the only room in the world while it bakes, as in its prefab
        spawner.BakeSpawns(false);
        foreach (var c in others) c.enabled = true;
        Physics.queriesHitTriggers = hitTriggers;
        room.transform.position = at;
        return spawner;
    }

    // A room as its prefab holds it: LevelNode1 with its bounds and sector, floor, walls and ceiling, a custom collider
    // for the overlap test, and per door a plug group with a DoorWay1 and its portal, facing out of the room.
    public static LevelNode1 BuildRoom(string name, Type nodeType = null)
    {
        var s = Specs.First(r => r.Name == name);
        return BuildRoom(s.Name, s.X, s.Z, s.Doors, s.Class, nodeType);
    }

    // A room of the given name, size (x, z) and doors (N/S/E/W), as above, for rooms outside the common set.
    public static LevelNode1 BuildRoom(string name, float x, float z, string doors, LevelNode1.NodeClass nodeClass = default(LevelNode1.NodeClass), Type nodeType = null)
    {
        var s = new Spec { Name = name, X = x, Z = z, Doors = doors, Class = nodeClass };
        var root = new GameObject(s.Name);
        root.SetActive(false);
        var bounds = root.AddComponent<BoxCollider>();
        bounds.center = new Vector3(0, Height / 2, 0);
        bounds.size = new Vector3(s.X, Height, s.Z);
        root.AddComponent<SECTR_Sector>();
        var node = (LevelNode1)root.AddComponent(nodeType ?? typeof(LevelNode1));
        node.nodeClass = s.Class;

        Box(root, "Floor", new Vector3(0, -0.25f, 0), new Vector3(s.X, 0.5f, s.Z));
        Box(root, "Ceiling", new Vector3(0, Height + 0.25f, 0), new Vector3(s.X, 0.5f, s.Z));
        var overlap = Box(root, "Overlap", bounds.center, bounds.size - Vector3.one * 0.5f);
        overlap.gameObject.AddComponent<CustomCollider>();
        overlap.gameObject.layer = 2; // Ignore Raycast: only the generator's overlap test reads it

        int n = 0;
        var groups = new List<GameObject>();
        foreach (char side in "NSEW")
        {
            var (outward, half) = Wall(root, side, s.X, s.Z, s.Doors);
            if (s.Doors.IndexOf(side) < 0) continue;
            var group = new GameObject("Door 4x4 " + side);
            groups.Add(group);
            group.transform.SetParent(root.transform, false);
            group.transform.localPosition = outward * half;
            group.transform.localRotation = Quaternion.LookRotation(-outward); // doorways face into their room: a room built on one (DoorWay1.LevelNodeInstanceFabric) faces out
            var plug = group.AddComponent<BoxCollider>();
            plug.center = new Vector3(0, DoorSize / 2, 0);
            plug.size = new Vector3(DoorSize, DoorSize, 0.5f);
            var doorway = new GameObject("DoorWay");
            doorway.transform.SetParent(group.transform, false);
            var door = doorway.AddComponent<DoorWay1>();
            door.Dimension = new Vector2(DoorSize, DoorSize);
            door.DoorID = s.Name + "$" + n++;
            doorway.AddComponent<SECTR_Portal>().HullMesh = DoorPlug();
        }
        var map = new GameObject("Map");   // the room's outline on the mini-map (its art, the outline meshes, is absent)
        map.transform.SetParent(root.transform, false);
        // Its doorway pieces, each paired with its door's plug group as the map's search bakes them (by the group's name).
        map.AddComponent<MapRoomController>().Data = groups.Select(g =>
        {
            var piece = new GameObject(g.name.Replace(' ', '_'));
            piece.transform.SetParent(map.transform, false);
            piece.AddComponent<MeshRenderer>();
            return new MapRoomController.MapGeoRelationshop(piece, g, false);
        }).ToList();
        root.SetActive(true);
        Action<LevelNode1> furnish;
        if (Furnishings.TryGetValue(s.Name, out furnish)) furnish(node);
        return node;
    }

    // The wall on one side (N/S/E/W) of an x by z room: whole, or, on a side that doors names, two walls and a lintel about
    // its door's opening. Returns the side's outward direction and its distance from the middle.
    public static (Vector3 outward, float half) Wall(GameObject root, char side, float x, float z, string doors)
    {
        bool alongX = side == 'N' || side == 'S';
        float half = alongX ? z / 2 : x / 2, length = alongX ? x : z;
        Vector3 outward = side == 'N' ? Vector3.forward : side == 'S' ? Vector3.back : side == 'E' ? Vector3.right : Vector3.left;
        Vector3 along = alongX ? Vector3.right : Vector3.forward;
        Vector3 wallCenter = outward * half + Vector3.up * (Height / 2);
        if (doors.IndexOf(side) < 0)
        {
            Box(root, "Wall " + side, wallCenter, Abs(along * length + outward * 0.5f + Vector3.up * Height));
            return (outward, half);
        }
        float sideLength = (length - DoorSize) / 2;
        foreach (int sign in new[] { -1, 1 })
            Box(root, "Wall " + side + sign, wallCenter + along * sign * (DoorSize + sideLength) / 2, Abs(along * sideLength + outward * 0.5f + Vector3.up * Height));
        Box(root, "Lintel " + side, outward * half + Vector3.up * (DoorSize + Height) / 2, Abs(along * DoorSize + outward * 0.5f + Vector3.up * (Height - DoorSize)));
        return (outward, half);
    }

    static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

    static BoxCollider Box(GameObject parent, string name, Vector3 center, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = center;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    // A prefab the project's assets would hold: kept under an inactive root, so only its copies live in the scene.
    static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        GameObject p;
        if (Prefabs.TryGetValue(name, out p) && p != null) return p;
        p = NewPrefab(name);
        build(p);
        return Prefabs[name] = p;
    }

    // A new, uncached prefab object under the inactive "[prefabs]" root.
    public static GameObject NewPrefab(string name)
    {
        var holder = Engine.AllObjects.OfType<GameObject>().FirstOrDefault(g => g.name == "[prefabs]" && g.transform.parent == null);
        if (holder == null) { holder = new GameObject("[prefabs]"); holder.SetActive(false); }
        if (holder.scene.name != "DontDestroyOnLoad") UnityEngine.Object.DontDestroyOnLoad(holder);   // assets outlive the scene that first loads them (the loader's)
        var p = new GameObject(name);
        p.transform.SetParent(holder.transform, false);
        return p;
    }

    // The level generator object of the game scene: the manager with a geometry generator per level laying these rooms
    // of geoType, the zone's own kind if given, or of levelGeoType's class for each level (1-based), (FirstPassCount rooms from the start room to the end room, SecondPassCount on a side branch), the zone roots,
    // the navigation graphs (recast graph 0, point graph 2), and the seed text the manager writes to.
    public static LevelGenManager BuildGenerator(string seed = "", int startLevel = 1, int firstPass = 3, int secondPass = 1, Type geoType = null, Func<int, Type> levelGeoType = null, bool activate = true)
    {
        Register();
        if (!SceneManager.GetActiveScene().IsValid())
        {
            // Built alone (as tests do): the game scene is opened to hold it, without what the start puts in it.
            Action game;
            SceneManager.SceneBuilders.TryGetValue(GameScene, out game);
            SceneManager.SceneBuilders.Remove(GameScene);
            SceneManager.LoadScene(GameScene, LoadSceneMode.Additive);
            SceneManager.ProcessPendingLoads();
            if (game != null) SceneManager.SceneBuilders[GameScene] = game;
        }
        var seedText = new GameObject("Seedtext");
        seedText.AddComponent<GUIText>();

        var root = new GameObject("LevelGenManager");
        root.SetActive(false);
        var astar = root.AddComponent<AstarPath>();
        astar.scanOnStartup = false;
        astar.graphs = new NavGraph[] { new RecastGraph(), new RecastGraph(), new PointGraph() };

        var zones = Enum.GetNames(typeof(LevelGenManager.eCurrentZone)).Select(z =>
        {
            var zone = new GameObject(z);
            zone.transform.SetParent(root.transform, false);
            zone.AddComponent<PathSettings>().RecastGraphSettings = new RecastGraph();
            return zone;
        }).ToArray();

        const int levels = 27;   // Pete's second level, 27, last
        var geo = new LevelGeoGenerator[levels];
        var nav = new LevelNavGenerator[levels];
        var enemies = new LevelEnemySpawning[levels];
        var early = new LevelEarlySpawner[levels];
        var closets = new LevelMonsterClosetSpawner[levels];
        for (int i = 0; i < levels; i++)
        {
            var level = new GameObject("Level " + (i + 1));
            level.transform.SetParent(root.transform, false);
            geo[i] = (LevelGeoGenerator)level.AddComponent(levelGeoType != null ? levelGeoType(i + 1) : geoType ?? typeof(LevelGeoGenerator));
            geo[i].startingNode = StartScene;
            geo[i].endingNode = EndScene;
            geo[i].roomIndexStart = FirstRoomScene;
            geo[i].TotalRooms = geo[i] is BossGenerator ? 0 : RoomCount; // the boss level's scenes are its start and end rooms only
            geo[i].Skip = new int[0];
            // Level 1's rooms again hold a side branch's root on a quick save's load: src's rebuild (AdjustValidNodes) keeps
            // only the rooms the saved level left unused while more are left than it asks for, and of these eight only the
            // Tee, Cross and Big Room have a third doorway. The Cross listed again as a bonus room asks for one more, so a
            // save whose level took all three draws used rooms back in; a fresh level's rooms stay as they were.
            if (i == 0 && geo[i].GetType() == typeof(LevelGeoGenerator)) geo[i].BonusRange = new[] { SceneManager.BuildScenes.IndexOf("Room Cross") };
            geo[i].FirstPassCount = firstPass;
            geo[i].SecondPassCount = secondPass;
            geo[i].MinNumOfNodes = firstPass;
            nav[i] = level.AddComponent<LevelNavGenerator>();
            nav[i].AStarPath = astar;
            enemies[i] = level.AddComponent<LevelEnemySpawning>();
            early[i] = level.AddComponent<LevelEarlySpawner>();
            closets[i] = level.AddComponent<LevelMonsterClosetSpawner>();
            closets[i].Types.Add(new LevelMonsterClosetSpawner.TypeRate { type = LevelMonsterClosetSpawner.ClosetTypes.DeathOrPickup });
        }
        var guns = zones.Select(z =>
        {
            var gun = z.AddComponent<ExperimentalGunGenerator>();
            gun.buildIndex = SceneManager.BuildScenes.IndexOf(WeaponRoomScene);
            return gun;
        }).ToArray();

        var manager = root.AddComponent<LevelGenManager>();
        manager.Seed = seed;
        manager.StartLevel = startLevel;
        manager.GeoGenerator = geo;
        manager.NavGenerator = nav;
        manager.PathFinding = Enumerable.Repeat(astar, levels).ToArray();
        manager.ZoneGameObjects = zones;
        manager.EnemySpawner = enemies;
        manager.EarlySpawnablesForPathing = early;
        manager.MonsterClosetGenerator = closets;
        manager.ZoneGunGenerators = guns;
        manager.BloodGenerator = root.AddComponent<LevelBloodMapGenerator>();
        manager.RegenController = root.AddComponent<ReGeneratorController>();
        root.SetActive(activate);
        return manager;
    }
}
