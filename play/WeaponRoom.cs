// The experimental weapon room that each zone's ExperimentalGunGenerator loads on a level (its special guns on show, one
// lit by the level's seed), the enemy that breaches its sealed door, the door plugs' wall meshes, and the special and
// power-up guns the player's rig holds for the room and the power-up crate, built from the real classes.
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class WeaponRoom
{
    // The special guns on show (name in the rig, rounds loaded when taken); PickSpecialGun lights one.
    static readonly (string Gun, int Rounds)[] Specials = { ("DevilDagger", 60), ("SeriousCannon", 5) };

    // What the power-up crate rolls: the power-up guns, and a generic shotgun that is a club once emptied.
    static readonly (string Gun, int Rounds)[] PowerUps = { ("StrafeBazooka", 8), ("StrafeScifiShotgun", 6), ("StrafePlasmaGun", 20), ("StrafeGenericSpinfusor", 8), ("StrafeGenericShotgun", 8) };

    public static void Register()
    {
        SceneManager.SceneBuilders[LevelRooms.WeaponRoomScene] = () => Build();
        foreach (var room in LevelContents.Rooms) LevelRooms.Furnish(room, Plugs);
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            PlayerRig.AddWeaponRoomGuns(FirstScene.ScenePlayer.gameObject);
            Launchers.Join(FirstScene.ScenePlayer.gameObject);   // play/Launchers.cs
            foreach (var gen in Object.FindObjectOfType<LevelGenManager>().ZoneGunGenerators) gen.BloodBag = Breacher();
            CrateGuns(LevelContents.PowerUpCrate().GetComponent<WeightedRandom>());
        };
    }

    // The room: one 4x4 doorway (south), the gun stand with its two monitors and the special guns, each hidden until picked.
    public static PickSpecialGun Build()
    {
        var room = LevelRooms.BuildRoom("Weapon Room", 12f, 12f, "S");
        var map = room.GetComponentInChildren<MapRoomController>().gameObject;   // its mini-map outline hidden until the player stands in the room, as
        room.MapUIOutline = map; map.SetActive(false);                           // FinalizePlacement leaves the generator's rooms (this one is placed later)
        var pick = room.gameObject.AddComponent<PickSpecialGun>();
        pick.MonitorLeft = Part(room.transform, "MonitorLeft", new Vector3(-3f, 2.5f, 5.5f)).AddComponent<MeshRenderer>();
        pick.MonitorRight = Part(room.transform, "MonitorRight", new Vector3(3f, 2.5f, 5.5f)).AddComponent<MeshRenderer>();
        foreach (var (gun, rounds) in Specials)
            pick.Guns.Add(new PickSpecialGun.SpecialGun { Mat = FirstScene.Mat(gun + "Screen"), toEnable = Hidden(Pickup(Part(room.transform, gun + "Pickup", new Vector3(0f, 1f, 2f)), gun, rounds)) });
        return pick;
    }

    // A gun power-up to walk into: its trigger with the gun's name and rounds; thrown out of a crate, it has a body too.
    internal static GameObject Pickup(GameObject go, string gun, int rounds, bool body = false)
    {
        var trigger = go;
        if (body)
        {
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            go.AddComponent<Rigidbody>();
            trigger = Part(go.transform, gun + "Trigger", Vector3.zero);
        }
        var box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1f, 2f, 1f);
        var p = trigger.AddComponent<gunPickUp>();
        p.gunName = gun; p.PowerUp = true; p.loadedAmmo = rounds;
        return go;
    }

    // The power-up crate's roll: each power-up gun, as a loose prefab that the crate throws out of its top.
    public static void CrateGuns(WeightedRandom roll)
    {
        roll.PossibleObjects = PowerUps.Select(p => new WeightedRandom.WeightedObject
            { Obj = Pickup(LevelRooms.NewPrefab(p.Gun + "PowerUp"), p.Gun, p.Rounds, true), Weight = 1 }).ToArray();
    }

    // Each doorway's plug, the wall shown while it is closed: its mesh collider, a little proud of the plug's box, that
    // the weapon room's generator turns into the wall only explosive damage breaks.
    static void Plugs(LevelNode1 room)
    {
        foreach (var door in room.GetComponentsInChildren<DoorWay1>(true))
        {
            if (door.transform.parent.Find("PlugMesh") != null) continue;
            var mesh = new Mesh { name = "Plug", bounds = new Bounds(new Vector3(0f, LevelRooms.DoorSize / 2, 0f), new Vector3(LevelRooms.DoorSize, LevelRooms.DoorSize, 0.7f)) };
            var plug = Part(door.transform.parent, "PlugMesh", Vector3.zero).AddComponent<MeshCollider>();
            plug.sharedMesh = mesh; plug.convex = true;   // a blank mesh: its box is what rays and the breacher meet
        }
    }

    // The breaching enemy: a standard enemy that wakes as the others do, walks to the sealed door it is given (its tree's
    // WallTarget) and digs into it; left stuck too long once it has heard the player, it blows up, a blast the wall takes.
    public static GameObject Breacher() => LevelContents.Asset("ExperimentalEnemy", () =>
    {
        var go = EnemyPrefabs.Build(typeof(ExperimentalEnemy), Vector3.zero);
        Part(go.transform, "Body", Vector3.zero).transform.SetAsFirstSibling();   // its model, which sinks into the wall
        var ex = go.AddComponent<Exploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 3f;
        ex.MaxDamage = 60f; ex.MinDamage = 10f; ex.MaxForce = 300f;
        ex.DamageID = "Barrel";
        go.AddComponent<BloodBagWallHit>().DiggingParticles = PlayerRig.Placeholder("DiggingParticles", 0);
        var ec = go.GetComponent<Enemy_Controller>();
        var bt = go.AddComponent<BehaviorTree>();
        bt.RestartWhenComplete = true;
        bt.SetVariable("WallTarget", new SharedTransform { Name = "WallTarget", IsShared = true });
        bt.SetVariable("WallHit", new SharedBool { Name = "WallHit", IsShared = true });
        var controller = new SharedEnemyController { Value = ec };
        var wake = new Selector();
        wake.AddChild(new HasAudioAggro { Controller = controller }, 0);
        wake.AddChild(new PlayerWithinSight { Controller = controller, MaxVisionDistance = 10f }, 1);
        var root = new Sequence();
        root.AddChild(wake, 0);
        root.AddChild(new SeekTargetTransform { Controller = controller, TargetTransform = new SharedTransform { Name = "WallTarget", IsShared = true }, PathUpdateDistance = 50f, StoppingPointFromTargetDistance = 0.5f, SeekType = SeekType.RUN, UnreachableRandomPathing = false }, 1);
        bt.GetBehaviorSource().RootTask = root;
        return go;
    });

    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

    static GameObject Part(Transform parent, string name, Vector3 local)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = local;
        return go;
    }
}

public static partial class PlayerRig
{
    // The special guns of the weapon room and the power-up guns of the crate, each added once: the devil daggers (a tap
    // fires a blast of ten on release, held it sprays one round every 0.08 s), the cannon, the plasma gun, and the
    // generic shotgun that breaks into its club once spent.
    public static void AddWeaponRoomGuns(GameObject player)
    {
        var cam = Camera(player).transform;
        if (Held(cam, "DevilDagger") == null)
        {
            var daggers = Gun<DevilDaggers, ShotgunBullet>(Camera(player), "DevilDagger", 10, 0.77f, 10f, 14f, typeof(vp_FPWeapon));
            daggers.shotBullet = daggers.ProjectilePrefab;
            daggers.rapidBullet = daggers.ProjectilePrefab;
            Listed(player, daggers, "", 60);
            FirstScene.Set(daggers, "audioPlaying", null);   // its rapid fire's looping sound, made while held, not a source of its own
        }
        if (Held(cam, "SeriousCannon") == null) AddCannon(player);
        if (Held(cam, "StrafePlasmaGun") == null) AddPlasmaGun(player);
        if (Held(cam, "StrafeGenericShotgun") == null)
        {
            var shotgun = Gun<StrafeShotGunShooter, ShotgunBullet>(Camera(player), "StrafeGenericShotgun", 8, 0.8f, 10f, 6f, typeof(vp_FPWeapon));
            shotgun.gameObject.AddComponent<BreakableGun>().EmptyWeapon = "StrafeGenericShotgunNoAmmo";
            Listed(player, shotgun, "", 8);
        }
    }
}
