// The player prefab's other primary guns (railgun, heavy machine gun, pistol, plasma gun, needler), each added by its own helper after Build.
using System.Reflection;
using UnityEngine;

public static partial class PlayerRig
{
    static GameObject Camera(GameObject player) { return player.GetComponentInChildren<vp_FPCamera>(true).gameObject; }
    // A thing held on the camera by its name, a weapon also once it has woken under its holder (stubs/UFPS/vp_FPWeapon.cs).
    public static Transform Held(Transform cam, string name) { return cam.Find(name) ?? cam.Find(name + " holder/" + name); }

    // Registers the gun (and its clips) in the inventory and lets the weapon handler see it.
    static T Listed<T>(GameObject player, T shooter, string clip, int size, string empty = null) where T : vp_FPWeaponShooter
    {
        var inv = player.GetComponent<vp_SimpleInventory>();
        if (clip != "") inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = clip, CanHave = 999 });
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = shooter.name, ClipType = clip, MaxAmmo = size });
        if (empty != null) inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = empty, MaxAmmo = 1 });
        inv.m_ItemStatusDictionary = null; // rebuilt from the lists on next use
        Fill(shooter);
        player.GetComponent<vp_FPWeaponHandler>().StrafeSort();
        return shooter;
    }

    // The railgun: one instant beam a shot (a line renderer that fades), five shots a clip, loaded from the common Ammo.
    public static StrafeRailGunShooter AddRailgun(GameObject player)
    {
        var camGo = Camera(player);
        var go = Child(camGo, "StrafeRailgun", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        go.AddComponent<vp_FPWeaponReloader>().ReloadDuration = 0.5f;
        var shooter = go.AddComponent<StrafeRailGunShooter>();
        shooter.ProjectileFiringRate = 1f;
        shooter.CrossHair = Placeholder("RailCrossHair", 0);
        var shot = Placeholder("RailgunShot", 0);
        shot.AddComponent<AudioSource>();
        shot.AddComponent<LineRenderer>().material = new Material(Shader.Find("Particles/Additive"));
        var r = shot.AddComponent<RailgunShot>();
        r.Damage = 60f;
        r.NoDecalOnTheseLayers = new int[0];
        shooter.ProjectilePrefab = shot;
        return Listed(player, shooter, "Ammo", 5);
    }

    // The heavy machine gun: spins up before it fires, faster and wider as it warms.
    public static HeavyMachineGun AddHeavyMachineGun(GameObject player)
    {
        var hmg = Gun<HeavyMachineGun, ShotgunBullet>(Camera(player), "StrafeHeavyMachineGun", 1, 0.2f, 8f, 1f);
        hmg.CrossHair = Placeholder("CrossHair", 4);
        hmg.maxFireSpeed = 0.05f;
        hmg.maxSpread = 6f;
        hmg.bloomDecrement = 0.05f;
        return Listed(player, hmg, "HeavyMachineGunAmmo", 100);
    }

    // The pistol power-up: its ammo shown on the gun's screen; spent, it swaps for its empty gun.
    public static vp_FPWeaponShooter AddPistol(GameObject player)
    {
        var pistol = Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafePistol", 1, 0.3f, 20f, 0f, typeof(Pistol_Weapon));
        var screen = Child(pistol.gameObject, "AmmoScreen", Vector3.zero);
        screen.AddComponent<TextMesh>();
        screen.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        screen.AddComponent<textureAnimator>().columns = 4;
        var w = pistol.GetComponent<PowerUpWeapon>();
        w.EmptyWeapon = "StrafePistolNoAmmo";
        w.switchTime = 0.3f;
        // spent, it is thrown: a spinning pistol that hurts what it strikes
        var spent = Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafePistolNoAmmo", 1, 0.5f, 0f, 0f, typeof(PistolEmpty_Weapon));
        Child(spent.gameObject, "PistolModel", Vector3.zero).AddComponent<Animator>();
        var e = spent.GetComponent<PowerUpEmpty>();
        e.EmptyWeapon = Guns[0][0];
        e.switchTime = 1f;
        var thrown = Placeholder("ThrownPistol", 0);
        thrown.AddComponent<AudioSource>();
        thrown.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.3f);
        thrown.AddComponent<Rigidbody>();
        Child(thrown, "PistolMesh", Vector3.zero).AddComponent<MeshCollider>();
        var pt = thrown.AddComponent<Pistol_Throw>();
        pt.ThrowForce = 1500f;
        pt.impact = Silence;
        spent.ProjectilePrefab = thrown;
        Fill(spent);
        return Listed(player, pistol, "", 12, "StrafePistolNoAmmo");
    }

    // The needler: a charged round that sticks in what it hits and bursts once Shoot is let go.
    public static vp_FPWeaponShooter AddNeedler(GameObject player)
    {
        var needler = Gun<vp_FPWeaponShooter, NeedlerBullet>(Camera(player), "StrafeNeedler", 1, 0.5f, 10f, 0f);
        var round = needler.ProjectilePrefab.GetComponent<NeedlerBullet>();
        round.RendererToChangeColor = round.gameObject.AddComponent<MeshRenderer>();
        round.RendererToChangeColor.sharedMaterial = new Material(Shader.Find("Standard"));
        round.effectsToSpawn = new System.Collections.Generic.List<GameObject>();
        round.NoDecalOnTheseLayers = new int[0];
        return Listed(player, needler, "NeedlerAmmo", 10);
    }

    // The fists: a right, a left, then an uppercut, each swing hitting what is in reach through the punch damager.
    public static MeleePunch AddFists(GameObject player)
    {
        var go = Child(Camera(player), "MeleeFists", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        var fists = go.AddComponent<MeleePunch>();
        fists.ProjectileFiringRate = 0.3f;
        var model = Child(go, "FistsModel", Vector3.zero);
        model.AddComponent<Animator>();
        var fist = Child(model, "Fist", Vector3.zero);
        fist.tag = "VelocityTrackingPoint";
        model.AddComponent<MeleeClips>().Point = fist.transform;
        var damager = model.AddComponent<MeleePunchDamager>();
        var sounds = new MeleeHitSoundsGroup[6];
        var effects = new MeleeHitParticleEffectsGroup[6];
        for (int i = 0; i < 6; i++)
        {
            sounds[i] = new MeleeHitSoundsGroup { HitType = (MeleeHitType)i, Sounds = new[] { Silence }, FemaleSounds = new AudioClip[0] };
            effects[i] = new MeleeHitParticleEffectsGroup { HitType = (MeleeHitType)i, ParticleEffects = new[] { Placeholder("Melee" + (MeleeHitType)i, 0).transform } };
        }
        typeof(MeleeDamager).GetField("SoundGroups", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(damager, sounds);
        typeof(MeleeDamager).GetField("ParticleEffectsGroups", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(damager, effects);
        Fill(damager);
        return Listed(player, fists, "", 0);
    }

    // A spent gun swung as a club: its swing hurts what is in reach, breaks it and gives back the primary; Secondary throws it away.
    public static BreakableGunSwing AddSwingingGun(GameObject player, string name) => Club<BreakableGunSwing>(player, name);
}
