// The game scene's parts for the speed, murder and STRAFE zones, as the game's scenes and prefabs would hold them, built
// from the real classes: the hub's bounds, the speed zone's load-in point in its level's start room, the speed zone room.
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

    // Adds the zones' parts to the levels as the start builds them.
    public static void Register()
    {
        // The speed zone levels' start room holds the point the player is put at once the level is built.
        LevelRooms.Furnish("Start", room =>
        {
            if (LevelGenManager.CurrentLevel < 14 || LevelGenManager.CurrentLevel > 17) return;
            var point = Child(room.gameObject, "SpeedZoneLoadIn", new Vector3(0f, 1f, -3f));
            point.AddComponent<SpeedZoneLoadIn>();
        });
    }

    // The speed zone room prefab (TempSpeedZone): a door per zone with its opening tween, the force field, the teleporter
    // pad and its trigger, the finish line, the leaderboard wall and its camera; and the player's speed zone HUD.
    public static TempSpeedZone SpeedzoneRoom(Vector3 at)
    {
        var player = StrafeMan_Controller.playerComponent;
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
        var room = new GameObject("Speedzone");
        room.SetActive(false);
        room.transform.position = at;
        var zone = room.AddComponent<TempSpeedZone>();
        StrafeMan_Controller.SpeedzoneRoom = room;          // as the level's DummySpeedzoneRoom places it
        zone.StartingPositionPlaceholder = Child(room, "StartingPosition");
        zone.Doors = Enumerable.Range(0, 4).Select(i => Child(room, "Door" + i, new Vector3(-6f + 4f * i, 0f, 10f))).ToArray();
        zone.DoorMovements = zone.Doors.Select(d => { var t = d.AddComponent<DOTweenAnimation>(); t.autoPlay = false; return t; }).ToArray();
        zone.ForceField = Child(room, "ForceField");
        zone.Teleporter = Child(room, "Teleporter").AddComponent<DOTweenAnimation>();
        zone.Teleporter.autoPlay = false;
        zone.TriggerTeleporter = Trigger(room, "TeleporterTrigger", new Vector3(0f, 1f, 5f));
        zone.FinishLine = Trigger(room, "FinishLine", new Vector3(0f, 1f, -5f));
        zone.LeaderboardCamera = Child(room, "LeaderboardCamera").AddComponent<Camera>();
        zone.LeaderboardCamera.gameObject.SetActive(false);
        var board = Child(room, "Leaderboard");
        board.AddComponent<RectTransform>();
        var tally = Child(board, "Attempts");
        tally.AddComponent<RectTransform>();
        tally.AddComponent<UnityEngine.UI.Image>();
        var spawn = Child(room, "SpeedzoneSpawnPosition", new Vector3(0f, 0.5f, -20f));
        spawn.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        var leaderboard = board.AddComponent<SpeedzoneLeaderboardController>();
        leaderboard.Attempts = tally;
        zone.Leaderboard = DosScreen.Filled(leaderboard);
        zone.Leaderboard.GunSprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
        return zone;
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

    // A level room's enemy as the speed zone levels hold them: held by its spawner until the spawner turns on.
    public static Enemy_Controller SpawnedEnemy(Vector3 at)
    {
        var spawner = new GameObject("SectrSpawner").AddComponent<SectrSpawner>();
        spawner.transform.position = at;
        var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), at);
        enemy.transform.SetParent(spawner.transform, true);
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
