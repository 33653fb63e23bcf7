// The murder zone's parts as the game's scenes and prefabs hold them, built from the real classes: the arena levels' rooms
// (18-25): the hub (start room) with its controller, wave settings, enemy table, wave closet, spawn point and guns, the airlock
// with its connector and the challenge room with its closet; the levels' spawn tasks; the zone menu's hub list; the player's murder zone HUD and shield; the death screen.
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static FirstScene;

public static class MurderArena
{
    // Adds the arena to the level rooms, the spawn tasks to the generator, the jukebox and the zone's sounds (call after ModeScenes.Register).
    public static void Register()
    {
        // The arena levels' own rooms, all placed: the hub (start), an airlock with its connector, the challenge room beyond (end).
        Arena("Arena Hub", 12, 12, "N", Hub);
        Arena("Arena Airlock", 8, 8, "SN", Connector);
        Arena("Arena Room", 16, 16, "S", Closet);
        foreach (var clip in new[] { "RoomClearedStinger", "CountdownGO", "CountdownSting", "GallonPopup", "ItemUnlock_New" })
            Resources.HostAssets["AudioClips/MurderZone_" + clip] = () => Silence;
        // The blood gallons a kill pops up, and the marker over the round's last enemies.
        Resources.HostAssets["GallonNumbers"] = () => LevelRooms.Prefab("GallonNumbers", g =>
            g.AddComponent<MurderzoneKillNumbers>().text = new[] { "Gallons", "Unit" }.Select(n => Child(g, n).AddComponent<Text>()).ToArray());
        Resources.HostAssets["KillIcon"] = () => LevelRooms.Prefab("KillIcon", g => g.AddComponent<SpriteRenderer>());
        var game = SceneManager.SceneBuilders[Game];
        SceneManager.SceneBuilders[Game] = () =>
        {
            game();
            JoinPlayer();
            // The arena levels lay hub, airlock, challenge room; the airlock is also the level's own addition, so the room
            // list holds more entries than the one room placed, as the generator's room mix asks.
            foreach (var geo in Object.FindObjectOfType<LevelGenManager>().GeoGenerator.Skip(17).Take(8))
            {
                geo.startingNode = Scene("Arena Hub"); geo.endingNode = Scene("Arena Room"); geo.roomIndexStart = Scene("Arena Airlock");
                geo.TotalRooms = 1; geo.singleLevelAdditions = new[] { geo.roomIndexStart };
                geo.FirstPassCount = geo.MinNumOfNodes = 1; geo.SecondPassCount = 0;
            }
            if (Object.FindObjectOfType<JukeboxControl>() == null) MiniGameScenes.BuildJukebox(1);
            // Each arena level spawns its extra enemies (entry 0) and gluttons (entry 1) as the menu's unlock level sets.
            foreach (var spawning in Object.FindObjectOfType<LevelGenManager>().EnemySpawner.Skip(17).Take(8))
                spawning.ToSpawnInLevel.AddRange(new[] { new SpawnTask(Enemy(), 0, 0), new SpawnTask(Glutton(), 0, 0) });
        };
    }

    static int Scene(string room) { return SceneManager.BuildScenes.IndexOf("Room " + room); }

    static void Arena(string room, float x, float z, string doors, System.Action<LevelNode1> build)
    {
        if (Scene(room) < 0) SceneManager.BuildScenes.Add("Room " + room);
        SceneManager.SceneBuilders["Room " + room] = () => build(LevelRooms.BuildRoom(room, x, z, doors));
    }

    static GameObject s_Enemy, s_Glutton;
    // The zone's enemy with its tree (wakes on sight, runs at the player, melees).
    public static GameObject Enemy() { return s_Enemy != null ? s_Enemy : s_Enemy = Prefab(MeleeEnemy(), "Enemy (Murderzone)"); }
    static GameObject MeleeEnemy()
    {
        var go = EnemyPrefabs.Build(typeof(Enemy_Controller), Vector3.zero, 30f);
        EnemyPrefabs.MeleeTree(go);
        go.GetComponent<Enemy_Controller>().MeleeAttacks[0].TriggerIsBool = true;   // held while it attacks: swing after swing
        go.GetComponent<Animator>().runtimeAnimatorController = MeleeAnimator();
        return go;
    }

    // Its animator: the Melee bool plays the swing (tagged as melee attack 0), whose blow half-way calls AE_OnMeleeAttack.
    internal static UnityEditor.Animations.AnimatorController MeleeAnimator()
    {
        return EnemyPrefabs.AttackAnimator("Melee", AnimatorControllerParameterType.Bool, "MeleeAttack0", 1f, "AE_OnMeleeAttack", 0.5f);
    }
    public const float Gallons = 5f;   // the blood an enemy of the zone is worth
    public static GameObject Glutton() { return s_Glutton != null ? s_Glutton : s_Glutton = Prefab(EnemyPrefabs.Glutton(typeof(Glutton2_Controller), Vector3.zero), "Glutton (Murderzone)"); }

    // An asset: under an inactive holder that no level unload sweeps away.
    static GameObject Prefab(GameObject body, string name)
    {
        var holder = MiniGameScenes.PrefabHolder(name + " prefab");
        LevelGenManager.AddToWhiteList(holder.gameObject);
        body.name = name;
        var enemy = body.GetComponent<Enemy_Controller>();
        if (enemy != null) enemy.MurderzoneValue = Gallons;
        body.transform.SetParent(holder, false);
        body.SetActive(true);
        return body;
    }

    // The hub: spawn point, the stage with its light and marker, the centre platform, the end trigger, a wave closet with the
    // glutton spots baked inside it, and the controller object (waves, enemy table, MurderzoneController).
    static void Hub(LevelNode1 room)
    {
        var go = room.gameObject;
        Child(go, "MurderzoneSpawnPosition", new Vector3(0f, 1f, -3f));
        Closet(room);

        var arena = Child(go, "Murderzone");
        arena.SetActive(false);
        var waves = arena.AddComponent<TestMonsterClosetController>();
        // Round 0 opens one closet twice; the later rounds three waves of two to three closets.
        waves.Rounds = Enumerable.Range(0, 11).Select(r => new TestMonsterClosetController.ClosetOpeningSettings
            { Rounds = r == 0 ? 2 : 3, ThresholdToOpen = 2, MinClosetTimer = 2f, MinToOpen = 1, MaxToOpen = r == 0 ? 1 : 3 }).ToArray();
        waves.scrapChance = 0f;
        arena.AddComponent<WeightedRandom>().PossibleObjects = new[] { new WeightedRandom.WeightedObject { Obj = Enemy(), Weight = 1 } };
        var mz = arena.AddComponent<MurderzoneController>();
        mz.StageLight = Child(arena, "StageLight").AddComponent<MeshRenderer>();
        mz.StageLight.material = Mat("StageGlow");
        mz.StageMarker = Child(arena, "StageMarker").AddComponent<MeshRenderer>();
        mz.CenterPlatform = Tween(arena, "CenterPlatform");
        mz.GunTubes = Enumerable.Range(0, 3).Select(i => Tween(arena, "GunTube" + i)).ToArray();
        mz.ItemTubes = Enumerable.Range(0, 3).Select(i => Tween(arena, "ItemTube" + i)).ToArray();
        mz.Workbench = Enumerable.Range(0, 3).Select(i => Tween(arena, "Workbench" + i)).ToArray();
        mz.GunDuchess = Enumerable.Range(0, 3).Select(i => Tween(arena, "GunDuchess" + i)).ToArray();
        // The three primary guns to take on the stage, the first pick starting round 0.
        mz.PrimaryGunNodes = new[] { "StrafeShotgun", "StrafeMachineGun", "StrafeRailgun" }.Select((gun, i) =>
        {
            var node = Child(arena, "PrimaryGun" + i, new Vector3(-3f + 3f * i, 1f, 2f));
            var pick = Child(node, "Pick" + gun);
            pick.AddComponent<CapsuleCollider>().isTrigger = true;
            pick.AddComponent<gunPickUp>().gunName = gun;
            return node;
        }).ToArray();
        mz.GunColliders = mz.PrimaryGunNodes.Select(n => n.GetComponentInChildren<CapsuleCollider>(true)).ToArray();
        mz.GunNodes = new GameObject[0]; mz.ItemNodes = new GameObject[0];
        mz.SpawnableGuns = new GameObject[0]; mz.GunPlacements = new MurderzoneController.GunPositions[0];
        mz.EndTrigger = Trigger(arena, "EndTrigger", Vector3.zero);
        arena.SetActive(true);
    }

    // A wave closet in the room's far corner with the glutton spots baked inside it.
    public static void Closet(LevelNode1 room)
    {
        var size = room.GetComponent<BoxCollider>().size;
        var closet = Child(room.gameObject, "Closet", new Vector3(size.x / 2 - 2f, 0f, size.z / 2 - 2f));
        closet.AddComponent<MonsterCloset>().TypeOfTrigger = LevelMonsterClosetSpawner.ClosetTypes.Motion;
        var spots = room.gameObject.AddComponent<Spawner1>();
        spots.ObjectToSpawn = Glutton(); spots.MyNode = room;
        var section = new LevelSection(closet.transform.position, room.GetComponent<BoxCollider>().bounds, room) { contingentObject = closet, MyType = LevelSection.SectionType.MonsterCloset };
        var list = new Serializable.SerializableList();
        list.myList.AddRange(new[] { -1f, 0f, 1f }.Select(x => new ValidSpawn(Quaternion.identity, closet.transform.TransformPoint(new Vector3(x, 0f, 0.5f)), spots) { mySection = section }));
        spots.spawnsBySector.Add(list);
    }

    // The airlock's connector: the doors in and out, and the triggers along the way from the hub (entrance, exit, back-pedal, the end
    // trigger left on going in, the re-enter trigger left on coming back).
    static void Connector(LevelNode1 room)
    {
        var go = Child(room.gameObject, "MurderzoneConnection");
        go.SetActive(false);
        var c = go.AddComponent<MurderzoneConnection>();
        c.EnteringDoor = Child(go, "EnteringDoor"); Tween(c.EnteringDoor, "Door");
        c.ExitingDoor = Child(go, "ExitingDoor"); Tween(c.ExitingDoor, "Door");
        c.GunTubes = new DOTweenAnimation[0]; c.GunNodes = new GameObject[0];
        c.EntranceTrigger = Trigger(go, "Entrance", new Vector3(0f, 1f, -2f));
        c.ExitTrigger = Trigger(go, "Exit", new Vector3(0f, 1f, 0f));
        c.BackPedalTrigger = Trigger(go, "BackPedal", new Vector3(0f, 1f, -1f));
        c.EndTrigger = Trigger(go, "End", new Vector3(0f, 1f, 2f));
        c.ReenterTrigger = Trigger(go, "Reenter", new Vector3(0f, 1f, -3f));
        c.DoorLocker = Child(go, "DoorLocker").AddComponent<BoxCollider>();
        go.SetActive(true);
    }

    // The player prefab's murder zone parts: the shield, the room tracker, the stat pips, the blood and countdown HUD, the room-clear banner.
    static void JoinPlayer()
    {
        var player = ScenePlayer;
        EnemyPrefabs.JoinPlayer(player.gameObject);
        if (player.GetComponent<PkShield>() == null) player.gameObject.AddComponent<PkShield>();
        if (player.GetComponent<beenInRoom>() == null) player.gameObject.AddComponent<beenInRoom>();
        if (player.RoomCompleteFab == null) player.RoomCompleteFab = Prefab(new GameObject(), "RoomCompleteBanner");
        if (player.RoomCompletePos == null) player.RoomCompletePos = Child(player.gameObject, "BannerPos");
        var stats = Child(player.gameObject, "StatsHUD");
        stats.SetActive(false);
        var pips = stats.AddComponent<StatsHUD>();
        foreach (var bar in new[] { "DamagePipBarParent", "AmmoPipBarParent", "AccuracyPipBarParent", "RateOfFirePipBarParent", "ItemsGroupParent" })
        {
            var parent = Child(stats, bar);
            for (int i = 0; i < 5; i++) Child(parent, "Pip" + i);
            Set(pips, bar, parent.transform);
        }
        Set(pips, "ItemIconPairs", new ItemIconPair[0]);
        Set(pips, "PlayerController", player);
        Set(pips, "PlayerInvetory", player.GetComponent<vp_SimpleInventory>());
        stats.SetActive(true);
        var hud = Child(player.gameObject, "MurderzoneHUD").AddComponent<MurderzoneHUD>();
        hud.ThinNumbers = Enumerable.Range(0, 10).Select(i => { var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero); s.name = "thin" + i; return s; }).ToArray();
        foreach (var f in typeof(MurderzoneHUD).GetFields().Where(f => f.FieldType == typeof(Image)))
            f.SetValue(hud, Child(hud.gameObject, f.Name).AddComponent<Image>());
        hud.Gallons = Child(hud.gameObject, "Gallons");
        hud.Timer = Child(hud.gameObject, "Timer");
        player.MurderzoneUIElements = hud;
    }

    // The zone menu's data: per zone its name and two hubs, the arena levels 18-25, and their stats.
    public static void Menu(MurderZoneMenuController menu)
    {
        menu.ZoneNames = new[] { "0601", "0602", "0603", "0604" };
        menu.HubInfo = Enumerable.Range(0, 4).Select(z => new MurderZoneMenuController.HubInformation
        {
            HubNames = new[] { "HUB A", "HUB B" }, LevelToLoad = new[] { 18 + 2 * z, 19 + 2 * z },
            HubImages = new[] { 0, 1 }.Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray(),
        }).ToArray();
        menu.Stats = Enumerable.Range(0, 4).Select(z => new MurderZoneMenuController.ZoneStats
            { LastRound = new int[2], MostKills = new int[2], FurthestRoom = new int[2], LongestTime = new float[2], Plays = new int[2], BloodSpilled = new int[2] }).ToArray();
    }

    static DOTweenAnimation Tween(GameObject parent, string name)
    {
        var t = Child(parent, name).AddComponent<DOTweenAnimation>();
        t.autoPlay = false;
        return t;
    }

    static PlayerTrigger Trigger(GameObject parent, string name, Vector3 at)
    {
        var go = Child(parent, name, at);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3f, 2f, 0.5f);
        var t = go.AddComponent<PlayerTrigger>();
        t.DestroySelf = false;
        return t;
    }
}
