// What fills the start's levels, as the game's room prefabs and level generator hold it, built from the real classes:
// each level's spawn tasks (enemies of its zone, crates, barrels, machines) with its scrap and credits, and per room the
// spawner of each thing the level spawns, baked on its floor or walls.
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using static FirstScene;

public static class LevelContents
{
    public static readonly string[] Rooms = { "Start", "End", "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room", "Closet" };

    // The rooms' spawners for what their level spawns, and the game scene's generator with each level's tasks.
    public static void Register()
    {
        foreach (var room in Rooms) LevelRooms.Furnish(room, Spawners);
        // What a dead enemy drops, as the Resources folder holds it: the scrap piece and the credit card to pick up.
        Resources.HostAssets["Economy/scrapfab"] = () => Asset("scrapfab", () => { var s = PropPrefabs.ScrapPrefab(); s.transform.parent = null; return s; });
        Resources.HostAssets["Economy/credit_card"] = () => Asset("credit_card", CreditCard);
        // A prefab that a placing test moved into a room goes home the same frame, before the frame's end starts what is
        // new in the scene: Unity never starts a prefab asset (a bench prefab started so kept its zone's surcharge, which
        // its clones copied and added again)
        Engine.FrameHooks -= Rehome;
        Engine.FrameHooks += Rehome;
        var game = SceneManager.SceneBuilders[Game];
        SceneManager.SceneBuilders[Game] = () =>
        {
            game();
            var manager = UnityEngine.Object.FindObjectOfType<LevelGenManager>();
            EnemyPrefabs.JoinPlayer(ScenePlayer.gameObject);
            LevelPopulation.Register();
            var hud = ScenePlayer.HudGameObject;
            if (hud.GetComponentInChildren<KeyCardIcons>(true) == null) DoorPrefabs.KeyCardIcons(ScenePlayer.gameObject);
            if (ScenePlayer.MyDescriptionText == null) MiniGameScenes.GiveDescriptionText(ScenePlayer);   // the bench's hints
            Kit(ScenePlayer.gameObject);
            for (int level = 1; level <= 12; level++) Tasks(manager, level);   // 13 is the boss level
            manager.DoneGenerating += Rehome;
            // and before the level's last step measures its sectors, as Unity never puts a prefab asset in a room
            manager.StartGenerating += () =>
        {
            try { LevelGenManager.UnsubscribeFromStep("SpawnEnemies", Rehome); }
            catch (ArgumentNullException) { return; }   // its steps not laid out yet (a start that loads a run)
            LevelGenManager.SubscribeToStep("SpawnEnemies", Rehome);
        };
        };
    }

    // The player prefab's kit beside the rig's two guns (each added once): the railgun and fists (the hub's other
    // primaries), the upgraded fires that the upgrade machine and the console's setPrimary pick, the consumables, and the
    // spent primaries swung as clubs, and the teleporter part carried in hand with the HUD's install bar.
    static void Kit(GameObject player)
    {
        var cam = player.GetComponentInChildren<vp_FPCamera>(true).transform;
        if (PlayerRig.Held(cam, "StrafeRailgun") == null) { PlayerRig.AddRailgun(player); PlayerRig.AddRailgunSecondaries(player); }
        if (PlayerRig.Held(cam, "MeleeFists") == null) PlayerRig.AddFists(player);
        if (PlayerRig.Held(cam, "StrafeShotgun").GetComponent<UpgradeWeaponTypes>() == null)
            PlayerRig.AddPrimaryUpgrade<StrafeDoubleBarrelShotGunShooter>(player, "StrafeShotgun", 8, "muzzle1", "muzzle2");
        if (PlayerRig.Held(cam, "StrafeMachineGun").GetComponent<UpgradeWeaponTypes>() == null)
            PlayerRig.AddMachinegunGrenades(player, PlayerRig.AddPrimaryUpgrade<MachinegunTriShotShooter>(player, "StrafeMachineGun", 30, "muzzleL", "muzzleR").Item1);
        if (PlayerRig.Held(cam, "StrafeBloodbag") == null) PlayerRig.AddConsumables(player);
        if (PlayerRig.Held(cam, "StrafeMindBall") == null) PlayerRig.AddMindBallAndAggroStick(player);
        foreach (var club in new[] { "StrafeGenericShotgunNoAmmo", "StrafeGenericMachinegunNoAmmo" })
            if (PlayerRig.Held(cam, club) == null) PlayerRig.AddSwingingGun(player, club);
        if (PlayerRig.Held(cam, "TeleporterPartInHand") == null) PlayerRig.AddTeleporterPartHands(player);   // a part carried to the hub's sockets
    }

    // A room holds one spawner a thing its level spawns (the level's tasks and early tasks), baked as its prefab holds it;
    // the start room holds the lift instead, the end room the key card's door.
    static void Spawners(LevelNode1 room)
    {
        var manager = LevelGenManager.TheLevelGenManager;
        int i = LevelGenManager.CurrentLevel - 1;
        if (manager == null || i < 0 || i >= manager.EnemySpawner.Length) return;
        var things = manager.EnemySpawner[i].ToSpawnInLevel.Concat(manager.EarlySpawnablesForPathing[i].ToSpawnInLevel).Select(t => t.Spawnable);
        if (!things.Any()) return;
        // The room's art: its floor's material (some enemies stand on given materials only) and its section builder.
        var floor = room.transform.Find("Floor");
        if (floor != null && floor.GetComponent<MeshRenderer>() == null) floor.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Floor;
        if (room.GetComponentInChildren<LevelNodeSectionBuilder>() == null) room.gameObject.AddComponent<LevelNodeSectionBuilder>();
        if (room.name == "Start" && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Pete) return;   // Pete's entrance: his own room
        // The start room holds a Doom lift in its far left corner, rising 3 m (the first room stays where it is built).
        if (room.name == "Start")
        {
            var lift = SetPieces.DoomLift(Vector3.zero, 3f);
            lift.transform.SetParent(room.transform, false);
            lift.transform.localPosition = new Vector3(-3.5f, -0.05f, -3.5f);
        }
        // A level with a key card locks its end room's door (the door TestKeyCard finds by name).
        if (room.name == "End" && things.Contains(Assets.ContainsKey("KeyCard") ? Assets["KeyCard"] : null))
        {
            var door = DoorPrefabs.KeyDoor("Blocker", Vector3.zero);
            door.transform.SetParent(room.transform, false);
            door.transform.localPosition = new Vector3(0f, 0f, -room.GetComponent<BoxCollider>().size.z / 2 + 0.5f);
        }
        if (room.name == "Start") return;   // the player's spawn room holds no spawners
        foreach (var thing in things.Distinct().OrderBy(t => t != null && t.GetComponent(typeof(ISpawnable)) == null).ToList())   // held things' spawners last, as the weapon room's biped search reads them
            if (thing != null && thing.GetComponent(typeof(ISpawnable)) != null && !room.GetComponents<Spawner1>().Any(s => s.ObjectToSpawn == thing))
                LevelRooms.BakeSpawner(room, thing, 2f);
            else if (thing != null && thing.GetComponent<SectrSpawner>() != null && !room.GetComponents<Spawner1>().Any(s => s.ObjectToSpawn == thing))
                LevelRooms.BakeSpawner(room, thing.GetComponent<SectrSpawner>().ToSpawn, 2f).ObjectToSpawn = thing;   // a held thing: its own spots
    }

    // A level's tasks by its zone (1-3 Icarus, 4-6 Canyon, 7-9 Cave, 10-12 Complex), with its scrap and credits to hand out.
    static void Tasks(LevelGenManager manager, int level)
    {
        // Canyon and cave levels place their enemies early (before the graph scan), so the level's scrap and credits find
        // them started; Icarus and the complex place them last, after the share-out, so theirs hold none.
        bool early = level >= 4 && level <= 9;
        var spawning = manager.EnemySpawner[level - 1];
        if (early)
        {
            spawning.scrapMin = 975; spawning.scrapMax = 1625;
            spawning.creditsMin = 15; spawning.creditsMax = 30;
            spawning.creditDropsMin = 2; spawning.creditDropsMax = 3;
        }
        var tasks = (early ? manager.EarlySpawnablesForPathing[level - 1] : spawning).ToSpawnInLevel;
        var player = ScenePlayer.transform;
        if (level <= 3)
            tasks.AddRange(new[] { new SpawnTask(Mitch(), 3, 5), new SpawnTask(RifleSoldier(), 2, 3),
                new SpawnTask(Joby(), 0, 1), new SpawnTask(Turret(), 1, 1), new SpawnTask(TrappyDroneSpawner(), 1, 2) });
        else if (level <= 6)
            tasks.AddRange(new[] { new SpawnTask(Glutton2(), 3, 5), new SpawnTask(Brick(), 1, 2), new SpawnTask(BioZombie(), 2, 3) });
        else if (level <= 9)
            tasks.AddRange(new[] { new SpawnTask(Glutton(), 3, 5), new SpawnTask(Harvester(), 1, 2), new SpawnTask(Stalker2(), 1, 2) });
        else
            tasks.AddRange(new[] { new SpawnTask(Scientist(), 3, 5), new SpawnTask(SurvivorRifle(), 2, 3), new SpawnTask(TurretNew(player), 1, 1),
                new SpawnTask(WarMachine(player), 1, 1), new SpawnTask(ComplexEnemies.RangedSurvivorAsset(), 1, 1),
                new SpawnTask(ComplexEnemies.AcidSurvivorAsset(), 1, 2), new SpawnTask(ComplexEnemies.CowardAsset(), 1, 1) });
        spawning.ToSpawnInLevel.AddRange(new[] { new SpawnTask(ScrapCrate(), 1, 2), new SpawnTask(WoodenCrate(), 1, 2), new SpawnTask(Barrel(), 2, 3),
            new SpawnTask(Bench(), 1, 1), new SpawnTask(PowerUpCrate(), 1, 1), new SpawnTask(UpgradeMachine(), 1, 1) });
        if (level <= 2)   // Three lays its own cards and doors; Four's vendor room holds this card's door
            spawning.ToSpawnInLevel.Add(new SpawnTask(KeyCard(), 1, 1));   // the card at the side branch's tail opens the end room
        if (level == 2 || level == 3) spawning.ToSpawnInLevel.Add(new SpawnTask(MindAndShieldPrefabs.ShieldEnemy(), 1, 1));
    }

    static Material s_Floor;
    static Material Floor { get { return s_Floor != null ? s_Floor : s_Floor = Mat("Floor"); } }

    // An asset: under an inactive holder that no level unload sweeps away.
    static readonly Dictionary<string, GameObject> Assets = new Dictionary<string, GameObject>();
    static LevelContents() { Engine.ResetHooks += Assets.Clear; Engine.ResetHooks += Homes.Clear; }
    internal static GameObject Asset(string name, Func<GameObject> build)
    {
        GameObject a;
        if (Assets.TryGetValue(name, out a) && a != null) return a;
        var holder = MiniGameScenes.PrefabHolder(name + " prefab");
        holder.position = Vector3.down * 1000f;   // out of the level's way (see Rehome)
        LevelGenManager.AddToWhiteList(holder.gameObject);
        a = build();
        a.name = name;
        var enemy = a.GetComponent<Enemy_Controller>();
        if (enemy != null && enemy.EnemyName == "") enemy.EnemyName = name;   // the name the stats screen gives a killer
        if (enemy != null) BloodMaps.Gore(enemy);   // its hits' blood or sparks, and its gibs
        a.transform.SetParent(holder, false);
        a.transform.localPosition = Vector3.zero;
        a.SetActive(true);
        Homes[a] = holder;
        return Assets[name] = a;
    }

    // A spawnable's placing test may move the prefab it is handed into the level (the scrap crate takes the wall it
    // leans on as parent, which Unity refuses for a prefab asset); each asset goes back home every frame, and within the frame at the enemy step and the level's end.
    static readonly Dictionary<GameObject, Transform> Homes = new Dictionary<GameObject, Transform>();
    static void Rehome()
    {
        foreach (var home in Homes.Where(h => h.Key != null && h.Value != null && h.Key.transform.parent != h.Value).ToList())
        {
            home.Key.transform.SetParent(home.Value, false);
            home.Key.transform.localPosition = Vector3.zero;
            home.Key.transform.localRotation = Quaternion.identity;
        }
    }

    // The Icarus grunt: armour on its head, its melee tree, its armour's sparks.
    public static GameObject Mitch() => Asset("Mitch", () =>
    {
        var go = Scrap(EnemyPrefabs.Build(typeof(Mitch_Controller), Vector3.zero));
        var mitch = go.GetComponent<Mitch_Controller>();
        mitch.ArmorPieces = new GameObject[6];
        mitch.ArmorPieces[0] = Child(go, "Helmet");
        mitch.sparksForArmor = PlayerRig.Placeholder("Sparks", 0);
        EnemyPrefabs.BodyPart(go, "Head", new Vector3(0, 2.2f, 0));   // its chest, bare, is the gore's (BloodMaps.Gore)
        EnemyPrefabs.MeleeTree(go);
        mitch.MeleeAttacks[0].TriggerIsBool = true;   // its swing, as the murder zone's grunt: the blow lands half-way
        go.GetComponent<Animator>().runtimeAnimatorController = MurderArena.MeleeAnimator();
        return go;
    });

    // The rifle soldier: its muzzle flash, the ranged tree firing its bullet (a plain round that hurts what it hits) and
    // its animator, whose shot calls AE_OnRangedAttack.
    public static GameObject RifleSoldier() => Asset("SoldierRifle", () =>
    {
        var go = Scrap(EnemyPrefabs.Build(typeof(SoldierRifle_Controller), Vector3.zero));
        var soldier = go.GetComponent<SoldierRifle_Controller>();
        soldier.ArmorPieces = new GameObject[2];   // its helmet and chest slots, bare (its hits there bleed)
        var flash = soldier.MuzzleFlash = Child(go, "MuzzleFlash");
        flash.SetActive(false);
        EnemyPrefabs.RangedTree(go, EnemyPrefabs.Round("RifleBullet").gameObject);
        go.GetComponent<Animator>().runtimeAnimatorController = EnemyPrefabs.RangedAnimator();
        return go;
    });

    public static GameObject Brick() => Asset("Brick", () =>
    {
        var go = Scrap(EnemyPrefabs.Build(typeof(Brick_Controller), Vector3.zero));
        go.GetComponent<Brick_Controller>().MatsICanSpawnOn = new[] { Floor };
        var tummy = Child(go, "Tummy");   // its one soft spot, out in front of its body, that shots reach
        tummy.layer = go.layer;
        tummy.transform.localPosition = new Vector3(0f, 1f, 0.45f);
        tummy.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
        tummy.AddComponent<TummyBodyPart>();
        EnemyPrefabs.MeleeTree(go).SetVariable("Reckless", new SharedBool());   // his tree's flag, that his damage and stumbles read
        return Swing(go);
    });

    public static GameObject Joby() => Asset("Joby", () =>
    {
        var go = Scrap(EnemyPrefabs.Build(typeof(Joby_Controller), Vector3.zero));
        go.GetComponent<Joby_Controller>().gibs = EnemyPrefabs.Gibs(go);
        EnemyPrefabs.MeleeTree(go);
        go.AddComponent<BarrelNewGrab>().itemToPickUp = "StrafeJoby";   // taken up in the hands (JobyInHands)
        PlayerRig.JobyEye(go);
        return go;
    });

    public static GameObject BioZombie() => Asset("BioZombie", () =>
    {
        var go = Scrap(EnemyPrefabs.Build(typeof(BioZombie_Controller), Vector3.zero, 50f));
        var zombie = go.GetComponent<BioZombie_Controller>();
        zombie.Gibs = EnemyPrefabs.Gibs(go);
        zombie.rocketBodyHit = PlayerRig.Placeholder("Splat", 0);
        return BioZombieFakeDeath.Build(Swing(go));   // its tree and its animator's fake death and get-up
    });

    public static GameObject Turret() => Asset("Turret", () => Scrap(EnemyPrefabs.WalkingTurret(typeof(Turret_Controller), Vector3.zero)));
    public static GameObject TrappyDrone() => Asset("TrappyDrone", () => EnemyPrefabs.TrappyDrone(Vector3.zero));
    // The drone as the level spawns it: held (its placing leaves it inactive) under a SectrSpawner, whose marker, seen by
    // the culling camera once the level is done, lets it out.
    public static GameObject TrappyDroneSpawner() => Asset("TrappyDroneSpawner", () =>
    {
        var go = new GameObject("TrappyDroneSpawner");
        go.AddComponent<MeshRenderer>();
        go.AddComponent<SectrSpawner>().ToSpawn = TrappyDrone();
        return go;
    });
    public static GameObject Glutton2() => Asset("Glutton2", () =>
    {
        var go = Scrap(EnemyPrefabs.Glutton(typeof(Glutton2_Controller), Vector3.zero));
        var g = go.GetComponent<Glutton2_Controller>();
        g.NormalFootsteps = g.ArmoredFootsteps = g.PaleFootsteps = new[] { EnemyPrefabs.Silence };
        g.ArmorPieces = new[] { "Armor", "ArmorCore", "ArmorHelmet" }.Select(n => { var piece = Child(go, n); piece.SetActive(false); return piece; }).ToArray();   // worn by the armoured type: its core (1) and head (2) spark
        g.sparksForArmor = PlayerRig.Placeholder("Sparks", 0);
        EnemyPrefabs.MeleeTree(go);
        return Swing(go);
    });

    // A melee enemy's swing, as the grunt's: the Melee bool held while it attacks plays the blow (AE_OnMeleeAttack) half-way.
    static GameObject Swing(GameObject go)
    {
        go.GetComponent<Enemy_Controller>().MeleeAttacks[0].TriggerIsBool = true;
        go.GetComponent<Animator>().runtimeAnimatorController = MurderArena.MeleeAnimator();
        return go;
    }
    public static GameObject Glutton() => Asset("Glutton", () => Scrap(EnemyPrefabs.Glutton(typeof(Glutton_Controller), Vector3.zero)));
    public static GameObject Harvester() => Asset("Harvester", () => Scrap(EnemyPrefabs.Harvester(Vector3.zero)));
    public static GameObject Stalker2() => Asset("Stalker2", () => Shooter(EnemyPrefabs.Stalker2(Vector3.zero, EnemyPrefabs.Round("StalkerBullet").gameObject)));
    // The complex's shooters and the cave's stalker: their animator's shot, held (a bool) while they attack, calls
    // AE_OnRangedAttack, which fires their round; it fires again while a shot turned too far from the player is refused.
    public static GameObject Scientist() => Scientist("Scientist", typeof(Scientist_Controller));
    // A scientist of the given controller (the coward is one with his own spawn rules).
    public static GameObject Scientist(string name, System.Type controller) => Asset(name, () => Shooter(EnemyPrefabs.Scientist(controller, Vector3.zero, EnemyPrefabs.Round("ScientistBullet").gameObject)));
    public static GameObject SurvivorRifle() => Asset("SurvivorRifle", () => Shooter(EnemyPrefabs.SurvivorRifle(Vector3.zero, EnemyPrefabs.Round("SurvivorBullet").gameObject)));
    static GameObject Shooter(GameObject go) { EnemyPrefabs.HeldShot(go); return Scrap(go); }
    public static GameObject TurretNew(Transform player) => Asset("TurretNew", () => Scrap(EnemyPrefabs.TurretNew(Vector3.zero, player)));
    public static GameObject WarMachine(Transform player) => Asset("WarMachine", () => Scrap(EnemyPrefabs.WarMachine(Vector3.zero, Quaternion.identity, player)));

    // An enemy's chance to hold scrap, as its prefab sets it (its credits chance is the class's own).
    static GameObject Scrap(GameObject enemy)
    {
        enemy.GetComponent<Enemy_Controller>().DropChance = 0.5f;
        return enemy;
    }

    // The scrap crate, its bottom's body held as the prefab serializes it (PlacedByGeneration wakes it before Start runs).
    // The red barrel with its spawn rules (a corner, a ledge or open floor).
    public static GameObject Barrel() => Asset("Barrel", () => { var b = PropPrefabs.Barrel(Vector3.zero).gameObject; b.AddComponent<BarrelSpawn>(); return b; });

    // A blue key card (its colour is rolled as it is placed).
    public static GameObject KeyCard() => Asset("KeyCard", () =>
    {
        var card = DoorPrefabs.KeyCard(Vector3.zero, 0);
        // Its poses, shown once placed: lying on the floor or sitting against a wall, as a card or as a severed head (for
        // a head-scanner door), each on a pivot the placing turns.
        Func<string, GameObject> pose = n => { var m = Child(Child(card.gameObject, n + "Pivot"), n); m.SetActive(false); return m; };
        card.Laying = pose("Laying");
        card.Sitting = pose("Sitting");
        // The card models its code colours, hides when taken, and a monster closet in its room watches (the shown pose's):
        // the sitting and the laying card, then the body's own.
        foreach (var model in new[] { card.Sitting, card.Laying }) model.AddComponent<MeshRenderer>();
        card.KeyCards = new[] { card.Sitting, card.Laying }.Concat(card.KeyCards).ToArray();
        card.HeadlessLaying = new[] { pose("HeadLaying") };
        card.HeadlessSitting = new[] { pose("HeadSitting") };
        card.HeadPositions = new[] { Child(card.HeadlessLaying[0], "HeadSpot").transform, Child(card.HeadlessSitting[0], "HeadSpot").transform };   // where a head card shows its head
        card.HeadPositions[0].localPosition = new Vector3(0f, 0.2f, 0f);   // resting on the floor and against the wall, not in them
        card.HeadPositions[1].localPosition = new Vector3(0f, 0f, 0.2f);
        card.Heads = LevelSetPieceContents.Heads();
        return card.gameObject;
    });

    // The power-up crate: the power-up it rolls, and the food a player with fists gets instead.
    public static GameObject PowerUpCrate() => Asset("PowerUpCrate", () =>
    {
        var food = PropPrefabs.Loose("Food");
        food.AddComponent<FoodPickUp>().sound = EnemyPrefabs.Silence;
        return PropPrefabs.PowerUpCrate(Vector3.zero, PropPrefabs.Loose("PowerUp"), food).gameObject;
    });

    public static GameObject UpgradeMachine() => Asset("UpgradeMachine", () => LevelEconomy.UpgradeMachine(PropPrefabs.UpgradeMachine(Vector3.zero)).gameObject);

    public static GameObject Bench() => Asset("Bench", () => PropPrefabs.Bench(Vector3.zero).gameObject);

    // The credit card: its body, and the value it shows per credits held (5, 15, 25: the 5, then 10 and 10 more, that the
    // level's share-out counts for a holder's first, second and third unit), picked up near the player.
    static GameObject CreditCard()
    {
        var card = new GameObject("credit_card");
        card.SetActive(false);
        card.AddComponent<SphereCollider>().radius = 0.1f;
        card.AddComponent<Rigidbody>();
        card.AddComponent<MeshRenderer>();
        Child(card, "Sparkle").AddComponent<ParticleSystem>();
        var c = card.AddComponent<Credits>();
        c.CreditValues = new[] { 5, 15, 25 };
        c.Colors = new[] { Mat("Credit5"), Mat("Credit10"), Mat("Credit25") };
        c.particleColors = new[] { Color.white, Color.yellow, Color.cyan };
        c.pickupDistance = 8f;
        c.sfx = EnemyPrefabs.Silence;
        return card;
    }

    public static GameObject ScrapCrate() => Asset("ScrapCrate", () =>
    {
        var crate = PropPrefabs.ScrapCrate(Vector3.zero);
        crate.myRB = crate.CrateBottom.GetComponent<Rigidbody>();
        return crate.gameObject;
    });

    public static GameObject WoodenCrate() => Asset("WoodenCrate", () => LevelEconomy.Loot(PropPrefabs.WoodenCrate(Vector3.zero, PropPrefabs.ScrapPrefab())).gameObject);
}
