// More of the weapon prefabs' launchers and projectiles (grenades, homing rockets, C4, mines, trip mines, cannon, lightning, charged beam), added to the rig after Build.
using UnityEngine;

public static partial class PlayerRig
{
    // A weapon view under the camera with the given shooter firing prefab, listed in the inventory with its clips.
    static T Launcher<T>(GameObject player, string name, GameObject prefab, float rate, string clip, int size, System.Type weapon = null) where T : vp_Shooter
    {
        var go = Child(Camera(player), name, Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent(weapon ?? typeof(vp_FPWeapon));
        var shooter = go.AddComponent<T>();
        shooter.ProjectilePrefab = prefab;
        shooter.ProjectileFiringRate = rate;
        var inv = player.GetComponent<vp_SimpleInventory>();
        if (clip != "") inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = clip, CanHave = 999 });
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = name, ClipType = clip, MaxAmmo = size });
        inv.m_ItemStatusDictionary = null;
        Fill(shooter);
        player.GetComponent<vp_FPWeaponHandler>().StrafeSort();
        return shooter;
    }

    // An exploder of the given reach and damage, on a projectile prefab.
    static Exploder Blast(GameObject go, float radius, float max, float min, string id, float fuse = 0f)
    {
        var ex = go.AddComponent<Exploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = radius;
        ex.MaxDamage = max; ex.MinDamage = min; ex.MaxForce = 300f;
        ex.DamageID = id; ex.FuseTime = fuse;
        return ex;
    }

    // The grenade launcher power-up: lobs tumbling grenades that burst on what has health and otherwise bounce and
    // burst when their fuse runs out; its drum turns (a tween restarted) half a second after each shot.
    public static vp_FPWeaponShooter AddGrenadeLauncher(GameObject player)
    {
        var grenade = Placeholder("Grenade", 0);
        grenade.AddComponent<SphereCollider>().radius = 0.1f;
        var g = grenade.AddComponent<ShotgunGrenade>();
        g.myRB = grenade.AddComponent<Rigidbody>();
        g.myExploder = Blast(grenade, 4f, 60f, 10f, "Grenade", 1f);
        g.FireForce = 15f; g.UpAngleModification = 10f; g.XSpinForce = 5f;
        g.Dinks = new System.Collections.Generic.List<AudioClip> { Silence };
        var shooter = Launcher<vp_FPWeaponShooter>(player, "StrafeGrenadeLauncher", grenade, 0.6f, "", 6, typeof(PowerUpWeapon));
        shooter.GetComponent<PowerUpWeapon>().EmptyWeapon = "";
        var drum = Child(shooter.gameObject, "Drum", Vector3.zero);
        var tween = drum.AddComponent<DG.Tweening.DOTweenAnimation>();
        tween.animationType = DG.Tweening.DOTweenAnimationType.LocalRotate;
        tween.endValueV3 = new Vector3(0f, 0f, 60f);
        tween.duration = 0.2f; tween.autoPlay = false; tween.autoKill = false;
        drum.AddComponent<GrenadeLauncherControl>();
        return shooter;
    }
}

public static partial class PlayerRig
{
    // The homing rockets: a salvo of four, each from its own muzzle (muzzle0..3 on the camera), that fly straight for their
    // delay, then turn, wobbling, onto the nearest flying enemy ahead (or a point far along the aim) and burst on what they strike.
    public static vp_FPWeaponShooterSecondary AddHomingRockets(GameObject player, string gun)
    {
        var cam = Camera(player);
        for (int i = 0; i < 4; i++) Child(cam, "muzzle" + i, new Vector3(i % 2 == 0 ? 0.3f : -0.3f, i < 2 ? 0.1f : -0.2f, 0.6f));
        var rocket = Placeholder("HomingRocket", 0);
        var r = rocket.AddComponent<DrunkenHomingRocket>();
        r.rocketTrail = rocket.AddComponent<AudioSource>();
        r.Speed = 15f; r.FinalSpeed = 30f; r.MaxDeltaRotate = 5f; r.drunkWarmUp = 0.5f; r.DrunkDeviation = 20f;
        r.Delay = 0.2f; r.rocketRadius = 0.2f; r.maxDamage = 40f; r.explosionDamageRadius = r.explosionForceRadius = 3f; r.Force = 100f;
        r.ImpactPrefab = Placeholder("RocketImpact", 0);
        r.ExplosionDecal = Placeholder("ExplosionDecal", 0);
        Fill(r);
        var launcher = Held(cam.transform, gun).gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = rocket;
        launcher.ProjectileCount = 4;
        launcher.ProjectileFiringRate = 1f;
        Fill(launcher);
        return launcher;
    }
}

public static partial class PlayerRig
{
    static void SetField(object o, string name, object value)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new System.MissingFieldException(o.GetType().Name, name);
    }

    // A sticky charge's body: a small box flown by its rigidbody, with health (it goes off when that dies), its
    // sticky point in front, and a blast that spares the layer of stuck charges.
    static T Charge<T>(string name, float velocity) where T : C4
    {
        var go = Placeholder(name, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<HealthHandler>().health = 1f;
        var c = go.AddComponent<T>();
        c.Velocity = velocity;
        SetField(c, "StickyPoints", new[] { Child(go, "StickyPoint", new Vector3(0f, 0f, 0.1f)).transform });
        c.ImpactPrefab = Placeholder(name + "Impact", 0);
        c.ImpactPrefab.AddComponent<AudioSource>();
        c.ExplosionDecal = Placeholder("ExplosionDecal", 0);
        Fill(c);
        return c;
    }

    // The mine launcher: a secondary that fires one sticky mine at a time; the mine arms (its lamp lights) a while after it
    // sticks, and the next Secondary press sets it off.
    public static MineLauncher AddMineLauncher(GameObject player, string gun)
    {
        var mine = Charge<Mine>("Mine", 20f);
        var body = Child(mine.gameObject, "Body", Vector3.zero);
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        mine.myLight = Child(body, "Lamp", Vector3.zero).AddComponent<Light>();
        mine.myLight.enabled = false;
        mine.EnabledMat = new Material(Shader.Find("Standard")) { name = "MineArmed" };
        Blast(mine.gameObject, 3f, 60f, 10f, "C4").LayersToNotCollideWith = new[] { LayerNumber.Static };
        var launcher = Held(Camera(player).transform, gun).gameObject.AddComponent<MineLauncher>();
        launcher.ProjectilePrefab = mine.gameObject;
        launcher.ProjectileFiringRate = 0.5f;
        Fill(launcher);
        return launcher;
    }
}

public static partial class PlayerRig
{
    // The trip mine consumable (after AddConsumables): held close to a wall, Secondary fixes a mine there, which arms its
    // laser a while later and bursts along the beam when an enemy or the player crosses it; the player gets his gun back.
    public static GameObject AddTripMines(GameObject player)
    {
        var bomb = Charge<TripBombToss>("TripBomb", 10f);
        bomb.useExploder = true;
        bomb.myLight = Child(bomb.gameObject, "Lamp", Vector3.zero).AddComponent<Light>();
        bomb.myLight.enabled = false;
        bomb.tripLine = Child(bomb.gameObject, "Laser", Vector3.zero).AddComponent<LineRenderer>();
        bomb.tripLine.enabled = false;
        var ex = bomb.gameObject.AddComponent<TripBombExploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 2f;
        ex.MaxDamage = 80f; ex.MinDamage = 20f; ex.MaxForce = 300f; ex.Length = 5f;
        ex.DamageID = "TripBomb";
        var held = Held(Camera(player).transform, "StrafeTripBomb").gameObject;
        var model = Child(held, "TripBombModel", Vector3.zero);
        model.AddComponent<Animator>();
        var anim = held.AddComponent<ConsumableAnimation>();
        anim.startingConditions = new[] { new ConsumableAnimation.Objects { obj = model, toggle = true } };
        anim.sequenceConditions = new[] { new ConsumableAnimation.Objects { obj = model, toggle = false } };
        anim.animator = model.GetComponent<Animator>();
        held.AddComponent<PlaceTripMine>().tripmine = bomb.gameObject;
        return held;
    }
}

public static partial class PlayerRig
{
    // The cannon special gun ("SeriousCannon"): Shoot held charges it (the model rumbles faster), let go or full it fires a
    // heavy ball, faster and more aflame the longer the charge, that crushes the flying enemies it passes through and
    // bursts on a bounce (the prefab's odds: never at first, surely once it has struck an enemy).
    public static CannonController AddCannon(GameObject player)
    {
        var ball = Placeholder("Cannonball", 0);
        ball.AddComponent<SphereCollider>().radius = 0.3f;
        ball.AddComponent<Rigidbody>().mass = 20f;
        Blast(ball, 3f, 50f, 10f, "Cannonball");
        var c = ball.AddComponent<Cannonball>();
        c.Flames = new GameObject[4];
        for (int i = 0; i < 4; i++) { c.Flames[i] = Child(ball, "Flame" + i, Vector3.zero); c.Flames[i].SetActive(false); }
        c.EnemyExploder = Blast(Child(ball, "EnemyBlast", Vector3.zero), 2f, 30f, 5f, "Cannonball");
        c.EnemyExploder.DestroyOnExplosion = false;
        c.ChanceToExplode = 0f; c.ChanceIncrementOnEnemies = 1f;
        Fill(c);
        var gun = Child(Camera(player), "SeriousCannon", Vector3.zero);
        gun.SetActive(false);
        gun.AddComponent<vp_FPWeapon>();
        var model = Child(gun, "CannonModel", Vector3.zero);
        model.AddComponent<Animator>();
        var barrel = Child(Child(Child(model, "Rig", Vector3.zero), "Arm", Vector3.zero), "Mount", Vector3.zero);
        var cannon = Child(barrel, "Cannon", Vector3.zero);
        cannon.AddComponent<AudioSource>();
        var cc = cannon.AddComponent<CannonController>();
        cc.MuzzlePosition = Child(cannon, "CannonMuzzle", new Vector3(0f, -0.2f, 0.8f)).transform;
        cc.MuzzlePosition.gameObject.AddComponent<AudioSource>();
        cc.CannonballPrefab = ball;
        cc.FireRate = 1f; cc.MaxCharge = 1f;
        var inv = player.GetComponent<vp_SimpleInventory>();
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = "SeriousCannon", MaxAmmo = 5 });
        inv.m_ItemStatusDictionary = null;
        player.GetComponent<vp_FPWeaponHandler>().StrafeSort();
        return cc;
    }
}

public static partial class PlayerRig
{
    // The railgun's lightning beam (after AddRailgun): held Secondary keeps a jagged beam from the muzzle to the first wall,
    // hurting all along it each damage tick and draining the clip; let go, or the clip dry, and it is gone.
    public static Lightning AddLightning(GameObject player)
    {
        var beam = Placeholder("Lightning", 0);
        beam.AddComponent<LineRenderer>();
        beam.AddComponent<Light>();
        var l = beam.AddComponent<Lightning>();
        l.WallHitLightningFab = Placeholder("LightningWallHit", 0);
        l.damageRate = 0.1f; l.damage = 5f; l.Speed = 400f; l.ammoCost = new[] { 1f, 1f, 1f, 1f };
        var launcher = Held(Camera(player).transform, "StrafeRailgun").gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = beam;
        launcher.ProjectileFiringRate = 0.5f;
        Fill(launcher);
        return l;
    }
}

public static partial class PlayerRig
{
    // The railgun's charged beam (after AddRailgun): Secondary held charges it (the gun shakes more and more); full, a
    // beam stretched from the muzzle to the wall hurts all along it for its life, a scorch line drawn where it strikes.
    public static SplaserWeaponShooter AddChargedBeam(GameObject player)
    {
        var beam = Placeholder("Splaser", 0);
        beam.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        var s = beam.AddComponent<Splaser>();
        s.Life = 1f; s.damage = 10f; s.damageRate = 0.25f;
        s.LineDrawer = Placeholder("SplaserLine", 0);
        var launcher = Held(Camera(player).transform, "StrafeRailgun").gameObject.AddComponent<SplaserWeaponShooter>();
        launcher.ProjectilePrefab = beam;
        launcher.ProjectileFiringRate = 0.5f;
        launcher.ChargeUp = 0.7f;
        Fill(launcher);
        return launcher;
    }
}

public static partial class PlayerRig
{
    // A plain sticky body fired from the muzzle: it sticks by the nearest of its sticky points to the first surface it
    // strikes, turned flat onto it, and rides on what it struck.
    public static JustPlainSticky AddStickyShot(GameObject player, string gun)
    {
        var go = Placeholder("Sticky", 0);
        go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        go.AddComponent<Rigidbody>();
        var s = go.AddComponent<JustPlainSticky>();
        var front = Child(go, "Front", new Vector3(0f, 0f, 0.1f));
        var bottom = Child(go, "Bottom", new Vector3(0f, -0.1f, 0f));
        bottom.transform.localRotation = Quaternion.LookRotation(Vector3.down);
        SetField(s, "StickyPoints", new[] { front.transform, bottom.transform });
        var launcher = Held(Camera(player).transform, gun).gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = go;
        Fill(launcher);
        return s;
    }
}

public static partial class PlayerRig
{
    // An upgraded primary fire held beside the gun's own (its upgrade types: 0 the gun's, 1 this one, chosen at the upgrade
    // machine), firing the gun's bullets; muzzles named as its barrels find them on the camera.
    public static (UpgradeWeaponTypes, T) AddPrimaryUpgrade<T>(GameObject player, string gun, int clip, params string[] muzzles) where T : vp_FPWeaponShooter
    {
        var cam = Camera(player);
        foreach (var m in muzzles) Child(cam, m, new Vector3(m.EndsWith("L") || m.EndsWith("2") ? -0.3f : 0.3f, -0.2f, 0.6f));
        var own = Held(cam.transform, gun).GetComponent<vp_FPWeaponShooter>();
        var up = ModeScenes.Upgradable(own, clip);
        Child(own.GetComponent<vp_FPWeapon>().WeaponModel, "Upgrade", Vector3.zero).tag = "Primary1";
        var shooter = own.gameObject.AddComponent<T>();
        shooter.ProjectilePrefab = own.ProjectilePrefab;
        shooter.ProjectileFiringRate = own.ProjectileFiringRate;
        if (shooter is StrafeMachineGunShooter mg) mg.CrossHair = ((StrafeMachineGunShooter)own).CrossHair;   // its crosshair while it is the fire
        up.PrimaryFires = new vp_Shooter[] { own, shooter };
        up.PrimaryBaseAmmoCapacity = new[] { clip, clip };
        up.PrimaryReloadTime = new[] { 1f, 1f };
        up.IncreasePerAmmoCapacity = new[] { 1, 1 };
        return (up, shooter);
    }
}

public static partial class PlayerRig
{
    // The plasma gun power-up: its own crosshair while held, one of three fire sounds a shot, and rounds that, striking
    // close to the player, lift him (the plasma climb); spent, it swaps for its empty gun.
    public static PlasmaGun_Shooter AddPlasmaGun(GameObject player)
    {
        var gun = Gun<PlasmaGun_Shooter, PlasmaGunBullet>(Camera(player), "StrafePlasmaGun", 1, 0.15f, 12f, 0f, typeof(PlasmaGun_Weapon));
        gun.CrossHair = Placeholder("PlasmaCrossHair", 0);
        gun.scale = new Vector2(0.01f, 0.01f);
        gun.SoundFire = AudioClip.Create("plasma1", 441, 1, 44100, false);
        gun.SecondFireSound = AudioClip.Create("plasma2", 441, 1, 44100, false);
        gun.ThirdFireSound = AudioClip.Create("plasma3", 441, 1, 44100, false);
        var round = gun.ProjectilePrefab.GetComponent<PlasmaGunBullet>();
        round.DamageMethodName = "Plasma";
        round.PlasmaClimbRadius = 1f; round.PlasmaClimbForce = 0.05f;
        var w = gun.GetComponent<PowerUpWeapon>();
        w.EmptyWeapon = "StrafePlasmaGunNoAmmo";
        w.switchTime = 0.3f;
        var shooter = Listed(player, gun, "", 20, "StrafePlasmaGunNoAmmo");
        AddSpentPlasmaGun(player);   // play/SpentGuns.cs
        return shooter;
    }
}

public static partial class PlayerRig
{
    // The C4 charge fired by a secondary: it sticks where it strikes and goes off when its health dies (shot, or caught in a
    // blast); a grenade flying close by a living charge bursts there.
    public static vp_FPWeaponShooterSecondary AddC4(GameObject player, string gun)
    {
        var c4 = Charge<C4>("C4", 20f);
        Blast(c4.gameObject, 3f, 60f, 10f, "C4").LayersToNotCollideWith = new[] { LayerNumber.Static };
        var launcher = Held(Camera(player).transform, gun).gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = c4.gameObject;
        launcher.ProjectileFiringRate = 0.5f;
        Fill(launcher);
        return launcher;
    }
}
