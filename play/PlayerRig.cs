// The player as the game's prefab holds it, built by the host from the real classes: motor, events, input, inventory, health, shield, camera, HUD and the primary weapons with their bullets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class PlayerRig
{
    // weapon object name (the inventory's weapon name), clip item, clip size
    public static readonly string[][] Guns =
    {
        new[] { "StrafeShotgun", "Ammo", "8" },
        new[] { "StrafeMachineGun", "Ammo", "30" },
    };

    // Builds the player at position (feet) and returns its root; its Awake/OnEnable run as the prefab's do when spawned.
    public static GameObject Build(Vector3 position)
    {
        RegisterAssets();
        if (UnityEngine.Object.FindObjectOfType<InputController>() == null) new GameObject("InputController").AddComponent<InputController>();
        var root = new GameObject("StrafeMan") { tag = "Player", layer = LayerNumber.Player };
        root.SetActive(false);
        root.transform.position = position;
        var cc = root.AddComponent<CharacterController>();
        cc.height = 1.8f; cc.radius = 0.4f; cc.center = new Vector3(0f, 0.9f, 0f); cc.stepOffset = 0.3f; cc.skinWidth = 0.08f;
        root.AddComponent<vp_FPPlayerEventHandler>();
        root.AddComponent<vp_FPInput>();
        Inventory(root.AddComponent<vp_SimpleInventory>());
        var health = root.AddComponent<HealthHandler>();
        health.health = 100f; health.MaxHealth = 100f;

        // camera with the weapons under it
        var camGo = Child(root, "FPSCamera", new Vector3(0f, 1.75f, 0.1f));
        camGo.tag = "MainCamera";
        var camera = camGo.AddComponent<Camera>();
        camGo.AddComponent<AudioListener>();
        camGo.AddComponent<SECTR_CullingCamera>();   // the sector culling the level's rooms are shown and hidden by
        var fpCamera = camGo.AddComponent<vp_FPCamera>();
        fpCamera.mainCamera = camera;
        fpCamera.BobAmplitude = Vector4.zero;
        Child(camGo, "muzzle", new Vector3(0.2f, -0.2f, 0.6f));
        var weaponHandler = root.AddComponent<vp_FPWeaponHandler>();
        weaponHandler.SetWeaponDuration = 0.05f;
        var shotgun = Gun<StrafeShotGunShooter, ShotgunBullet>(camGo, Guns[0][0], 8, 0.7f, 10f, 3f);
        // its secondary fire: a spray of bouncing pellets, flying for 2 s
        var secondary = shotgun.gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        secondary.ProjectileCount = 6;
        secondary.ProjectileFiringRate = 0.8f;
        secondary.ProjectileSpread = 4f;
        var pellet = Placeholder("ShotgunSecondaryBullet", 0);
        pellet.AddComponent<AudioSource>();
        var p = pellet.AddComponent<ShotgunSecondaryBullet>();
        p.Damage = 15f; p.Range = 2f; p.bulletspeed = 60f;
        p.m_ImpactPrefab = Placeholder("BulletHole", 0);
        secondary.ProjectilePrefab = pellet;
        var mg = Gun<StrafeMachineGunShooter, ShotgunBullet>(camGo, Guns[1][0], 1, 0.1f, 8f, 0.5f);
        mg.CrossHair = Placeholder("CrossHair", 4);
        mg.bloomDecrement = 0.05f;
        // the bazooka power-up: its rocket counter on the gun, no clips (spent, it swaps itself for its empty gun)
        var bazooka = Gun<StrafeBazookaShooter, BazookaRocket>(camGo, "StrafeBazooka", 1, 0.8f, 100f, 0f, typeof(Bazooka_Weapon));
        bazooka.CrossHair = Placeholder("CrossHair", 4);
        bazooka.ProjectilePrefab.GetComponent<BazookaRocket>().bulletspeed = 40f;
        ((PowerUpWeapon)bazooka.GetComponent<vp_FPWeapon>()).EmptyWeapon = "StrafeBazookaNoAmmo";
        ((PowerUpWeapon)bazooka.GetComponent<vp_FPWeapon>()).switchTime = 0.3f;
        var counter = Child(bazooka.gameObject, "RocketCounter", Vector3.zero);
        counter.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        counter.AddComponent<textureAnimator>().columns = 9;
        AddSpentBazooka(camGo);   // play/SpentGuns.cs

        // the severed head carried as a key card: its view with the head model's animator
        var headCards = Child(camGo, "HeadKeyCards", Vector3.zero);
        headCards.SetActive(false);
        headCards.AddComponent<vp_FPWeapon>();
        headCards.AddComponent<HeadKeyCardController>();
        Child(headCards, "Head", Vector3.zero).AddComponent<Animator>();
        root.AddComponent<vp_FPInteractManager>();

        // HUD, its camera and the screen overlays the health and shield animators fade
        var hud = Child(root, "HUD", Vector3.zero);
        var hudCamera = Child(hud, "HudCamera", Vector3.zero);
        hudCamera.AddComponent<Camera>().depth = 2f;   // drawn last, over the view and the weapons
        var shakers = Child(camGo, "ScreenShakers", Vector3.zero);
        Child(shakers, "PrimaryScreenShake", Vector3.zero).AddComponent<ScreenShaker>();
        Child(shakers, "SecondaryScreenShake", Vector3.zero).AddComponent<ScreenShaker>();
        var overlays = new List<GUITexture>();
        foreach (var n in new[] { "BackLeft", "BackRight", "Left", "Right", "Bottom", "Top", "Heal", "Damage", "Shield_damage", "Ammo" })
            overlays.Add(Child(hud, n, Vector3.zero).AddComponent<GUITexture>());

        Fill(root.AddComponent<PkShield>());
        var animator = root.AddComponent<TempHealthAnimator>();
        animator.screenEffects = overlays.ToArray();
        animator.groundPainSources = new[] { "OrangeFloor", "Fire", "Spikes" };
        Fill(animator);
        Fill(root.AddComponent<PlayerSounds>());
        root.AddComponent<StatTracking>();

        var player = root.AddComponent<StrafeMan_Controller>();
        player.HudGameObject = hud;
        player.myCamera = fpCamera;   // as the prefab holds it (Awake sets the same; edit mode runs no Awake)
        player.HudCamera = hudCamera;
        player.Translator = Placeholder("Translator", 0);
        player.RewiredInput = Placeholder("RewiredInput", 0);
        player.RewiredInput.AddComponent<Rewired.InputManager>();
        OptionsPages.InputConfiguration();   // the input manager's configuration
        player.DoubleJumpObj = Placeholder("DoubleJump", 0);
        player.DeathSounds = player.DeathSoundsFemale = player.DeathSoundsJoby = new[] { Silence };
        camGo.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();   // the view's fog image effect (the devil daggers darken it)
        player.HeadLamp = Child(camGo, "HeadLamp", Vector3.zero);   // the helmet's light, off until the level is dark
        player.HeadLamp.AddComponent<Light>();
        player.HeadLamp.SetActive(false);
        player.RainEffect = Child(camGo, "Rain", Vector3.zero);
        player.RainEffect.SetActive(false);
        player.LoadingBars = LevelRooms.Prefab("LoadingBars", MenuParts.LoadingBars);   // shown while a level unloads
        player.HudLightSFX = Silence;
        root.AddComponent<ConsumablesController>();
        ConsumableIcons(root);
        root.SetActive(true);
        PlayerHud.Add(root);
        return root;
    }

    // The usual inventory: the primaries' shared ammo first, 50 as a reset refills it, scrap, credits, each gun with its clips.
    static void Inventory(vp_SimpleInventory inv)
    {
        inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "Ammo", CanHave = 999, Have = 50 });
        inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "Scrap", CanHave = 9999 });
        inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "Credit", CanHave = 9999 });
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = "StrafeBazooka", MaxAmmo = 8 });
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = "HeadKeyCards", MaxAmmo = 1 });
        inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = "StrafeBazookaNoAmmo", MaxAmmo = 1, LoadedAmmo = 1 });
        foreach (var g in Guns)
            inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = g[0], ClipType = g[1], MaxAmmo = int.Parse(g[2]) });
    }

    // A first-person gun: the weapon view, the game's shooter and its bullet prefab (kept inactive, as a prefab asset is).
    static TShooter Gun<TShooter, TBullet>(GameObject camera, string name, int pellets, float rate, float damage, float spread, Type weapon = null)
        where TShooter : vp_FPWeaponShooter where TBullet : ReliableBullet
    {
        var go = Child(camera, name, Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent(weapon ?? typeof(vp_FPWeapon));
        if (weapon == null) go.AddComponent<vp_FPWeaponReloader>().ReloadDuration = 0.5f;
        var shooter = go.AddComponent<TShooter>();
        shooter.ProjectileCount = pellets;
        shooter.ProjectileFiringRate = rate;
        shooter.ProjectileSpread = spread;
        var bullet = Placeholder(name + "Bullet", 0);
        bullet.AddComponent<AudioSource>();
        var b = bullet.AddComponent<TBullet>();
        b.Damage = damage;
        b.Range = 100f;
        b.bulletspeed = 200f;
        b.m_ImpactPrefab = Placeholder("BulletHole", 0);
        shooter.ProjectilePrefab = bullet;
        return shooter;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name) { layer = parent.layer };
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    // A prefab asset that the project doesn't hold: kept under an inactive root, so only its copies live in the scene; n empty children.
    public static GameObject Placeholder(string name, int children)
    {
        var go = LevelRooms.NewPrefab(name);
        for (int i = 0; i < children; i++) Child(go, name + i, new Vector3(i % 2 == 0 ? 1 : -1, i < 2 ? 1 : -1, 0) * 0.01f);
        return go;
    }

    // The Resources assets the player's code loads by path.
    public static void RegisterAssets()
    {
        MenuPrefabs.Register(); // the menus the player's MenuManager loads
        Resources.HostAssets["CurveSettings"] = () =>
        {
            var go = Placeholder("CurveSettings", 0);
            go.AddComponent<CurveSettings>().ControllerCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            return go;
        };
        Resources.HostAssets["Weapons/GunSmoke"] = () => Placeholder("GunSmoke", 0);
    }

    // The prefab's sounds: each empty clip, clip list or source field gets a silent clip or a source of its own.
    static readonly AudioClip Silence = AudioClip.Create("silence", 441, 1, 44100, false);
    static void Fill(Component c)
    {
        for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(AudioClip) && (AudioClip)f.GetValue(c) == null) f.SetValue(c, Silence);
                else if (f.FieldType == typeof(AudioClip[]) && (((AudioClip[])f.GetValue(c))?.Length ?? 0) == 0) f.SetValue(c, new[] { Silence });
                else if (f.FieldType == typeof(AudioSource) && (AudioSource)f.GetValue(c) == null) f.SetValue(c, c.gameObject.AddComponent<AudioSource>());
            }
    }

    // Gives the player a gun by name with full clips (if it takes clips) and wields it; returns its shooter.
    public static vp_FPWeaponShooter Arm(GameObject player, string gun, int clips = 30)
    {
        var events = player.GetComponent<vp_FPPlayerEventHandler>();
        var inv = player.GetComponent<vp_SimpleInventory>();
        var status = inv.GetWeaponStatus(gun);
        status.Have = 1;
        status.LoadedAmmo = status.MaxAmmo;
        if (status.ClipType != "") inv.GetItemStatus(status.ClipType).Have = clips;
        events.SetWeaponByName.Try(gun);
        Engine.RunFrames(30); // the switch, and the attack's sleep after it

        return player.GetComponentInChildren<vp_FPWeaponShooter>();
    }
}
