// The spent guns and the weapon corpse, built from the real classes: the bazooka's empty launcher swung as a club and the
// plasma gun's empty thrown as a grenade (the power-up crate's guns), the homing machine gun and homing shotgun whose
// spent forms stab and are thrown, the generic machine gun, and the dead soldier a level lays on a floor or wall, whose
// gun drop gives one of them (not of the player's primary's family).
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SpentGuns
{
    // The corpse's drops (name, rounds, weight); the homing guns weigh more from the canyon on.
    static readonly (string Gun, int Rounds, int Weight)[] Drops =
        { ("StrafeGenericShotgun", 8, 2), ("StrafeGenericMachinegun", 40, 2), ("StrafeHomingMachineGun", 40, 1), ("StrafeHomingShotgun", 8, 1) };

    public static void Register()
    {
        foreach (var room in LevelContents.Rooms) LevelRooms.Furnish(room, Spots);
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            PlayerRig.AddCorpseGuns(FirstScene.ScenePlayer.gameObject);
            var manager = Object.FindObjectOfType<LevelGenManager>();
            for (int level = 2; level <= 12; level++) manager.EnemySpawner[level - 1].ToSpawnInLevel.Add(new SpawnTask(WeaponCorpse(), 1, 1));
        };
    }

    // The corpse's spots, baked on a finer grid than the common things': a wall's spots are then 1.8 m up (the lowest the
    // corpse takes: the floor more than 1 m below), where its runtime test finds the floor within 2 m.
    static void Spots(LevelNode1 room)
    {
        var baked = room.GetComponents<Spawner1>().FirstOrDefault(s => s.ObjectToSpawn != null && s.ObjectToSpawn.GetComponent<WeaponCorpseSpawnable>() != null);
        if (baked == null || baked.Spacing != 2f) return;
        Object.DestroyImmediate(baked);
        LevelRooms.BakeSpawner(room, WeaponCorpse(), 1.2f);
    }

    // The dead soldier: its wall and ground poses (the legs laid at a ground spot near it) and the gun drop beside it.
    public static GameObject WeaponCorpse() => LevelContents.Asset("WeaponCorpse", () =>
    {
        var go = new GameObject("WeaponCorpse");
        var corpse = go.AddComponent<WeaponCorpseSpawnable>();
        corpse.WallGuy = Part(go, "WallGuy", new Vector3(0f, 0f, 0.3f));
        corpse.GroundTop = Part(go, "GroundTop", new Vector3(0f, 0.1f, 0f));
        corpse.GroundLegs = Part(go, "GroundLegs", Vector3.zero);
        corpse.FullBodies = new GameObject[0];
        // The drops are the corpse's own parts, kept out of reach below it: live only in a laid corpse, whose roll reads each
        // one's gunPickUp and copies one to its spot.
        var drop = Part(go, "GunDrop", new Vector3(0f, 0.5f, 0.8f));
        var roll = drop.AddComponent<WeightedRandom>();
        roll.PossibleObjects = new WeightedRandom.WeightedObject[Drops.Length];
        for (int i = 0; i < Drops.Length; i++)
            roll.PossibleObjects[i] = new WeightedRandom.WeightedObject { Obj = WeaponRoom.Pickup(Part(drop, Drops[i].Gun + "Drop", Vector3.down * 1000f), Drops[i].Gun, Drops[i].Rounds), Weight = Drops[i].Weight };
        drop.AddComponent<RandomGunPickUp>().ZoneGatedDrops = new[]
        {
            new RandomGunPickUp.ZoneGated { ItemIndex = 2, Zone = LevelGenManager.eCurrentZone.Canyon, Weight = 1 },
            new RandomGunPickUp.ZoneGated { ItemIndex = 3, Zone = LevelGenManager.eCurrentZone.Canyon, Weight = 1 },
        };
        return go;
    });

    static GameObject Part(GameObject parent, string name, Vector3 local)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        return go;
    }
}

public static partial class PlayerRig
{
    // The bazooka's spent launcher: Shoot swings it (75 damage within 1.5 m, then the primary is back), Secondary throws it away.
    static void AddSpentBazooka(GameObject camGo)
    {
        var empty = Gun<vp_FPWeaponShooter, ShotgunBullet>(camGo, "StrafeBazookaNoAmmo", 1, 0.5f, 0f, 0f, typeof(BazookaEmpty_Weapon));
        empty.ProjectilePrefab = null;
        var model = Child(empty.gameObject, "Model", Vector3.zero);
        model.AddComponent<Animator>();
        Child(model, "BazookaModel", Vector3.zero);
        var w = empty.GetComponent<BazookaEmpty_Weapon>();
        w.EmptyWeapon = Guns[0][0];   // the primary gun, until one is chosen
        w.switchTime = 0.8f;
        w.AnimGunTransformName = "BazookaModel";
        w.Discard_Gun = Placeholder("StrafeBazookaNoAmmoDiscarded", 0);
        Fill(w);
    }

    // The plasma gun's spent form: Shoot (once let go since it came) throws it, a grenade that bursts 1 s after it lands.
    static void AddSpentPlasmaGun(GameObject player)
    {
        var empty = Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafePlasmaGunNoAmmo", 1, 0.5f, 0f, 0f, typeof(PlasmaGunEmpty_Weapon));
        Child(empty.gameObject, "Model", Vector3.zero).AddComponent<Animator>();
        var w = empty.GetComponent<PlasmaGunEmpty_Weapon>();
        w.EmptyWeapon = Guns[0][0];
        w.switchTime = 0.8f;
        Fill(w);
        var thrown = Placeholder("ThrownPlasmaGun", 0);
        thrown.AddComponent<AudioSource>();
        thrown.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.5f);
        thrown.AddComponent<Rigidbody>();
        var t = thrown.AddComponent<PlasmaGunThrow>();
        t.throwForce = 15f; t.fuse = 1f; t.maxDamage = 250f; t.Force = 300f;
        t.ImpactPrefab = Placeholder("PlasmaGunBlast", 0);
        t.FuseSound = Silence;
        empty.ProjectilePrefab = thrown;
        player.GetComponent<vp_SimpleInventory>().GetWeaponStatus(empty.name).LoadedAmmo = 1;   // its one throw
        player.GetComponent<vp_FPWeaponHandler>().StrafeSort();
    }

    // The corpse's guns (each once): the generic machine gun, the homing machine gun and homing shotgun, each spent into its
    // club (the generic one's swing, the homing machine gun's stab, the homing shotgun's throw).
    public static void AddCorpseGuns(GameObject player)
    {
        var cam = Camera(player).transform;
        if (Held(cam, "StrafeGenericMachinegun") == null) Breakable(player, Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafeGenericMachinegun", 1, 0.1f, 8f, 1f, typeof(vp_FPWeapon)), 40);
        if (Held(cam, "StrafeHomingMachineGun") != null) return;
        Breakable(player, Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafeHomingMachineGun", 1, 0.1f, 10f, 0.5f, typeof(vp_FPWeapon)), 40);
        Breakable(player, Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafeHomingShotgun", 8, 0.8f, 10f, 5f, typeof(vp_FPWeapon)), 8);
        var stab = Club<BreakableGunStab>(player, "StrafeHomingMachineGunNoAmmo");
        MiniGameScenes.Set(stab, "ModelToStab", Placeholder("StabbedHomingMachineGun", 0));
        MiniGameScenes.Set(stab, "BloodSquirt", Placeholder("BloodSquirt", 0));
        var thrown = Club<BreakableGunThrowHoming>(player, "StrafeHomingShotgunNoAmmo");
        thrown.useModelTransform = false;
        thrown.addedForwardVec = 1.5f;
        thrown.BrokenModel = Placeholder("ThrownHomingShotgun", 0);
        thrown.BrokenModel.AddComponent<AudioSource>();
        thrown.BrokenModel.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.6f);
        thrown.BrokenModel.AddComponent<Rigidbody>();
        Child(thrown.BrokenModel, "ShotgunMesh", Vector3.zero).AddComponent<MeshCollider>();
        var pt = thrown.BrokenModel.AddComponent<Pistol_Throw>();
        pt.ThrowForce = 1500f;
        pt.impact = Silence;
    }

    // A gun that can't be reloaded: emptied, it gives way to its club, "<name>NoAmmo".
    static void Breakable(GameObject player, vp_FPWeaponShooter gun, int rounds)
    {
        gun.gameObject.AddComponent<BreakableGun>().EmptyWeapon = gun.name + "NoAmmo";
        Listed(player, gun, "", rounds);
    }

    // A spent gun held as a club of the given kind (AddSwingingGun: the plain one).
    static T Club<T>(GameObject player, string name) where T : BreakableGunSwing
    {
        var gun = Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), name, 1, 0.5f, 0f, 0f, typeof(vp_FPWeapon));
        gun.ProjectilePrefab = null;
        var model = Child(gun.gameObject, "Model", Vector3.zero);
        model.AddComponent<Animator>();
        Child(model, "GunModel", Vector3.zero);
        var club = gun.gameObject.AddComponent<T>();
        club.Type = name;
        club.AnimGunTransformName = "GunModel";
        club.BrokenModel = Placeholder(name + "Broken", 0);
        club.Discard_Gun = Placeholder(name + "Discarded", 0);
        Fill(club);
        Listed(player, gun, "", 1);
        player.GetComponent<vp_SimpleInventory>().GetWeaponStatus(name).LoadedAmmo = 1;   // its one swing, given back after each
        return club;
    }
}
