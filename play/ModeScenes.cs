// The game scene's parts for the speed, murder and STRAFE zones, as the game's scenes and prefabs would hold them, built
// from the real classes: the hub's bounds, the speed zone levels' load-in and spawn points in their start room, the
// speed zone room brought in at their end room, and the player's speed zone parts.
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using static FirstScene;

public static class ModeScenes
{
    // The hub (menu room and terminal) kept through unloads: a box around the main menu's room.
    public static GameObject Hub()
    {
        var hub = GameObject.Find("Hub");
        if (hub != null) return hub;
        hub = new GameObject("Hub");
        hub.transform.position = new Vector3(0f, 200f, 0f);
        var box = hub.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 20f, 40f);
        return hub;
    }

    static readonly string[] SpeedRooms = { "Speedzone Start A", "Speedzone Start B", "Speedzone Start C", "Speedzone End" };
    static int Scene(string room) { return SceneManager.BuildScenes.IndexOf("Room " + room); }

    // Adds the zones' parts to the game scene as the start builds it (call after FirstScene.Register).
    public static void Register()
    {
        // The tube a quick save's load puts in the start room, the player standing in it as the level comes in.
        Resources.HostAssets["Save Tube/save_tube_loading_in"] = () => LevelRooms.Prefab("save_tube_loading_in", go => go.AddComponent<MeshRenderer>());
        var game = SceneManager.SceneBuilders[Game];
        // The speed zone levels' own rooms: three start rooms (the entry picks one by the weekly seed), each with the point
        // the player is put at once the level is built and the point a run starts from; the end room, the place-holder
        // of the speed zone room.
        foreach (var (name, i) in SpeedRooms.Select((n, i) => (n, i)))
        {
            if (Scene(name) < 0) SceneManager.BuildScenes.Add("Room " + name);
            var end = i == SpeedRooms.Length - 1;
            SceneManager.SceneBuilders["Room " + name] = () =>
            {
                var room = LevelRooms.BuildRoom(name, 12f, 12f, end ? "S" : "N");
                if (end) { SpeedzoneDummy(room); return; }
                foreach (var part in new[] { "Floor", "Ceiling" }) Slab(room.transform.Find(part));
                var loadIn = Child(room.gameObject, "SpeedZoneLoadIn", new Vector3(0f, 1f, -3f));
                loadIn.AddComponent<SpeedZoneLoadIn>().transform.rotation = Quaternion.Euler(0f, 180f, 0f);   // facing the back wall
                Child(room.gameObject, "SpeedzoneSpawnPosition", new Vector3(0f, 1f, 0f));
                SpawnedEnemy(room.gameObject, new Vector3(3f, 1f, 3f));
            };
        }
        SceneManager.SceneBuilders[Game] = () =>
        {
            game();
            foreach (var geo in Object.FindObjectOfType<LevelGenManager>().GeoGenerator.Skip(13).Take(4))
            {
                geo.startingNode = Scene(SpeedRooms[0]);
                geo.endingNode = Scene(SpeedRooms[3]);
            }
        };
    }

    // The speed zone levels' end room is the place-holder (DummySpeedzoneRoom) that, once the level is built, brings in
    // the speed zone room in its place: its doorway into the level is the zone's portal, the other zones' doorways are its
    // own (the level 14 + zone is built for zone 0-3).
    static void SpeedzoneDummy(LevelNode1 room)
    {
        JoinPlayer();
        int zone = LevelGenManager.CurrentLevel - 14;
        var doorway = room.transform.Find("Door 4x4 S/DoorWay").GetComponent<SECTR_Portal>();
        var dummy = room.gameObject.AddComponent<DummySpeedzoneRoom>();
        dummy.RealSpeedzone = SpeedzonePrefab();
        dummy.portals = Enumerable.Range(0, 4).Select(i => i == zone ? doorway
            : Child(Child(Child(room.gameObject, "Doorway" + i), "Door"), "DoorWay").AddComponent<SECTR_Portal>()).ToArray();
    }

    // The player prefab's speed zone parts: the HUD, the loading bars, and each primary gun's upgrade set.
    static void JoinPlayer()
    {
        var player = StrafeMan_Controller.playerComponent;
        if (player == null) return;   // the room opened alone: no player to join
        if (player.SpeedzoneUIElements == null)
        {
            var hud = Child(player.gameObject, "SpeedzoneHUD").AddComponent<SpeedzoneHUD>();
            Sprite[] numbers = Enumerable.Range(0, 11).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
            hud.ThickNumbers = numbers; hud.ThinNumbers = numbers;
            foreach (var f in typeof(SpeedzoneHUD).GetFields().Where(f => f.FieldType == typeof(SpriteRenderer)))
                f.SetValue(hud, Child(hud.gameObject, f.Name).AddComponent<SpriteRenderer>());
            player.SpeedzoneUIElements = hud;
        }
        if (player.LoadingBars == null) player.LoadingBars = LevelRooms.Prefab("LoadingBars", b => b.AddComponent<RectTransform>());
        var inventory = player.GetComponent<vp_SimpleInventory>();
        foreach (var gun in player.GetComponentsInChildren<vp_FPWeaponShooter>(true).Where(g => Guns.Contains(g.name) && g.GetComponent<UpgradeWeaponTypes>() == null))
            Upgradable(gun, inventory.GetWeaponStatus(gun.name).MaxAmmo);
    }
    static readonly string[] Guns = { "StrafeShotgun", "StrafeMachineGun", "StrafeRailgun" };

    // The speed zone room prefab (TempSpeedZone), a walled room the size of the end room it stands in for, its door (south) into
    // the level: a door per zone with its opening tween and portal, the force field, the finish line inside the door, the
    // three guns to choose from, the teleporter pad and its trigger, the leaderboard wall and its camera.
    static GameObject SpeedzonePrefab()
    {
        return LevelRooms.Prefab("Speedzone", room =>
        {
            room.AddComponent<SECTR_Sector>();
            var floor = Child(room, "Floor", new Vector3(0f, -0.25f, 0f)).AddComponent<BoxCollider>();
            floor.size = new Vector3(12f, 0.5f, 12f);
            foreach (char side in "NSEW") LevelRooms.Wall(room, side, 12f, 12f, "S");   // its walls, the door's opening in the south one
            var zone = room.AddComponent<TempSpeedZone>();
            zone.StartingPositionPlaceholder = Child(room, "StartingPosition", new Vector3(0f, 0f, -2f));
            zone.Doors = Enumerable.Range(0, 4).Select(i => Child(room, "Door" + i, new Vector3(0f, 0f, -6f))).ToArray();
            foreach (var door in zone.Doors) Child(door, "Portal").AddComponent<SECTR_Portal>();
            zone.DoorMovements = zone.Doors.Select(d => { var t = d.AddComponent<DOTweenAnimation>(); t.autoPlay = false; return t; }).ToArray();
            zone.ForceField = Child(room, "ForceField", new Vector3(0f, 1f, -5.5f));
            zone.Teleporter = Child(room, "Teleporter", new Vector3(0f, 0f, 4f)).AddComponent<DOTweenAnimation>();
            zone.Teleporter.autoPlay = false;
            zone.TriggerTeleporter = Trigger(room, "TeleporterTrigger", new Vector3(0f, 1f, 4f));
            zone.FinishLine = Trigger(room, "FinishLine", new Vector3(0f, 1f, -4.5f));
            foreach (var (gun, i) in Guns.Select((g, i) => (g, i)))
            {
                var pick = Child(room, "Pick" + gun, new Vector3(-4f + 4f * i, 1f, 0f));
                var box = pick.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1f, 2f, 1f);
                pick.AddComponent<gunPickUp>().gunName = gun;
            }
            zone.LeaderboardCamera = Child(room, "LeaderboardCamera").AddComponent<Camera>();
            zone.LeaderboardCamera.gameObject.SetActive(false);
            var board = Child(room, "Leaderboard", new Vector3(0f, 2f, 5.5f));
            board.AddComponent<RectTransform>();
            var tally = Child(board, "Attempts");
            tally.AddComponent<RectTransform>();
            tally.AddComponent<UnityEngine.UI.Image>();
            var leaderboard = board.AddComponent<SpeedzoneLeaderboardController>();
            leaderboard.Attempts = tally;
            zone.Leaderboard = DosScreen.Filled(leaderboard);
            zone.Leaderboard.GunSprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
        });
    }

    // A gun of the player's rig with its upgrade set as the weapon prefabs hold it: one primary and one secondary fire.
    public static UpgradeWeaponTypes Upgradable(vp_FPWeaponShooter gun, int clip)
    {
        var weapon = gun.GetComponent<vp_FPWeapon>();
        if (weapon.WeaponModel == null) weapon.WeaponModel = Child(gun.gameObject, "Model");
        foreach (var tag in new[] { "Primary0", "Secondary0" }) Child(weapon.WeaponModel, tag).tag = tag;
        if (gun.GetComponent<vp_FPWeaponReloader>() == null) gun.gameObject.AddComponent<vp_FPWeaponReloader>();
        var up = gun.gameObject.AddComponent<UpgradeWeaponTypes>();
        up.PrimaryFires = new vp_Shooter[] { gun };
        up.SecondaryFires = new vp_Shooter[] { gun };
        up.PrimaryBaseAmmoCapacity = new[] { clip };
        up.PrimaryReloadTime = new[] { 1f };
        up.IncreasePerAmmoCapacity = new[] { 1 };
        return up;
    }

    // A floor or ceiling slab's mesh, as the room's scene holds it: its renderers give the room's sector its extent, in which
    // the culling camera sees the spawners' markers.
    static void Slab(Transform part)
    {
        var box = part.GetComponent<BoxCollider>();
        part.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(box.center, box.size) };
        part.gameObject.AddComponent<MeshRenderer>();
    }

    // A level room's enemy as the speed zone levels hold them: held by its spawner until the spawner turns on.
    static Enemy_Controller SpawnedEnemy(GameObject room, Vector3 at)
    {
        var spawner = Child(room, "SectrSpawner", at).AddComponent<SectrSpawner>();
        spawner.gameObject.AddComponent<MeshRenderer>();   // its marker, which the culling camera watches
        var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), spawner.transform.position);
        enemy.transform.SetParent(spawner.transform, true);
        spawner.toControl = enemy;
        return enemy.GetComponent<Enemy_Controller>();
    }

    // The murder zone menu's blood bars as its prefab lays them: per level (part) an upright segment then a corner, each
    // segment's image under its own rect.
    public static void BloodBars(MurderZoneMenuController menu)
    {
        menu.BloodBars = Enumerable.Range(0, 20).Select(i =>
        {
            var bar = Child(menu.gameObject, "BloodBar" + i);
            bar.AddComponent<RectTransform>().sizeDelta = new Vector2(10f, 100f);
            bar.SetActive(false);
            var corner = i % 2 == 1;
            return new MurderZoneMenuController.BloodBarInfo
            {
                BarItself = bar.AddComponent<UnityEngine.UI.Image>(), Type = corner ? MurderZoneMenuController.BloodBarType.Corner : MurderZoneMenuController.BloodBarType.Up,
                StartingPosition = 50f, StartingSize = corner ? 20f : 100f, PartOfBar = i / 2,
            };
        }).ToArray();
        menu.BloodBarCornerAniamtion = Enumerable.Range(0, 12).Select(i => { var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero); s.name = "corner" + i; return s; }).ToArray();
        menu.EXPPerFrame = 50f;
    }

    static PlayerTrigger Trigger(GameObject room, string name, Vector3 at)
    {
        var go = Child(room, name, at);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3f, 2f, 1f);
        var t = go.AddComponent<PlayerTrigger>();
        t.DestroySelf = false;
        return t;
    }
}
