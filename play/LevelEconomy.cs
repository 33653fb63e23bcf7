// The loot and economy of the start's levels, built from the real classes: the player's store item pool (what merchants,
// boxes and the glitch merchant hand out), the wooden crate's loot table (credits, food, shield battery, blood bag, scrap,
// ammo, the teleporter's battery), the food dispenser of each level, the vendor's terminals in the Icarus and complex end
// rooms, the upgrade machine's offer halves and signs with the gun it swaps, the hub's shortcut teleporters (part sockets
// and pads), and the glitch merchant's scene that falling through the map loads.
using System.Linq;
using UnityEditor.Animations;
using UnityEngine;
using UnityEngine.SceneManagement;
using static FirstScene;

public static class LevelEconomy
{
    public const string GlitchMerchant = "merchant_glitch";

    // The store items by the pool's indices as the code reads them: 0-12 the passive items, 13-15 each zone's first
    // teleporter part that the Icarus terminal, the canyon and the cave merchants show first (parts 1, 5, 9, named as the
    // shortcut pad reads them), 16-18 the booster batteries (parts 4, 8, 12) that boxes force at a zone's third level,
    // then the consumables (the turret buddy) that merchants, vendors and boxes hand out again and again.
    static readonly string[] Passives = { "DoubleJumpBoots", "Steroids", "ScrapCollector", "Regen", "Poncho", "BulletTime", "BarrelThrow",
        "ThrowAmmoOnReload", "ShoulderCannon", "SpikeShoes", "SecondShield", "ReloadBlast", "GroundPound" };

    static bool s_Furnished;
    static LevelEconomy() { Engine.ResetHooks += () => s_Furnished = false; }

    public static void Register()
    {
        foreach (var clip in new[] { "Insert01", "TrapOpen", "TrapClose", "TaDaa", "InnerWorkings_Loopable", "DrumRollwHarp" })
            Resources.HostAssets["AudioClips/GunUpgrade_" + clip] = () => EnemyPrefabs.Silence;   // the upgrade machine's sounds, loaded by name
        if (!s_Furnished) LevelRooms.Furnish("End", Vendor);
        s_Furnished = true;
        if (!SceneManager.BuildScenes.Contains(GlitchMerchant)) SceneManager.BuildScenes.Add(GlitchMerchant);
        SceneManager.SceneBuilders[GlitchMerchant] = BuildGlitchMerchant;
        var game = SceneManager.SceneBuilders[Game];
        SceneManager.SceneBuilders[Game] = () =>
        {
            game();
            if (StrafeMan_Controller.itemPool.storeItems.Length == 0) StrafeMan_Controller.itemPool.storeItems = StoreItems(ScenePlayer.gameObject);
            Shortcuts(ModeScenes.Hub().transform.position);
            var manager = Object.FindObjectOfType<LevelGenManager>();
            for (int level = 1; level <= 12; level++) manager.EnemySpawner[level - 1].ToSpawnInLevel.Add(new SpawnTask(FoodDispenser(), 1, 1));
        };
    }

    public static ItemsPool.StoreItems[] StoreItems(GameObject player)
    {
        var inv = player.GetComponent<vp_SimpleInventory>();
        var items = Passives.Select((n, i) => Item(n, 30 + 10 * (i % 4), 0))
            .Concat(new[] { "Icarus", "Canyon", "Burbs" }.Select((z, i) => Item(z + "TeleporterPart1", 50, 1 + 4 * i)))
            .Concat(new[] { 4, 8, 12 }.Select(p => Item("BoosterBattery" + p, 50, p)))
            .Concat(new[] { Consumable("StrafeTurretBuddy", 40), AirBud() }).Concat(MindAndShieldPrefabs.StoreItems()).ToArray();
        foreach (var n in items.Where(i => !i.consumable).Select(i => i.name).Distinct())
            if (inv.GetItemStatus(n) == null) inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = n, CanHave = 1 });
        inv.m_ItemStatusDictionary = null;
        return items;
    }

    static ItemsPool.StoreItems Item(string name, int cost, int part)
    {
        var item = PropPrefabs.StoreItem(name, cost);
        item.obj.AddComponent<MeshRenderer>();   // its model (the travelling merchant holds it out by its middle)
        item.CanSpawnInCanyon = item.CanSpawnInBurbs = true;
        item.CanSpawnInBoxes = part == 0;
        item.teleporterPart = part;
        item.obj.GetComponent<InventoryItem>().Description = name;
        return item;
    }

    // The hub's shortcut teleporters behind the spawn: per teleporter (to the canyon, the cave, the complex: levels 4, 7,
    // 10) the four sockets of its parts (ghostly until the save holds the part, installed by Interact with the part in
    // hand), and its pad, in each of the groups that the ShorcutEnabler shows by how many teleporters are whole.
    static void Shortcuts(Vector3 hub)
    {
        var root = new GameObject("Shortcuts");
        root.SetActive(false);
        root.transform.position = hub + new Vector3(0f, 0f, -15f);
        root.transform.SetParent(ModeScenes.Hub().transform, true);   // a pad keeps its root's (the hub's) bounds through the unload
        var enabler = root.AddComponent<ShorcutEnabler>();
        var groups = new[] { "NoTeleporters", "OneTeleporter", "TwoTeleporters", "ThreeTeleporters" }.Select(n => Child(root, n)).ToArray();
        enabler.noTeleporters = groups[0]; enabler.oneTeleporter = groups[1]; enabler.twoTeleporters = groups[2]; enabler.threeTeleporters = groups[3];
        var levels = new[] { 4, 7, 10 };
        for (int t = 0; t < 3; t++)
        {
            var at = root.transform.position + new Vector3(-8f + 8f * t, 0f, 0f);
            for (int part = 0; part < 4; part++)
                DoorPrefabs.TeleporterPiece(at + new Vector3(-1.5f + part, 1.75f, -3f), (TeleporterShortcutControl.PartID)t, part).transform.parent.SetParent(root.transform, true);
            for (int g = t + 1; g <= 3; g++) ShortcutPadsAndFuseBarrels.ShortcutPad(at + Vector3.up, levels[t]).transform.parent.SetParent(groups[g].transform, true);
        }
        root.SetActive(true);
    }

    // The vendor's terminals of an Icarus or complex level (1-12): three along the end room's east wall, each selling
    // what MerchantPOS puts up once the level is done (in Icarus the first one the teleporter's first part).
    static void Vendor(LevelNode1 room)
    {
        var zone = ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel);
        if (LevelGenManager.TheLevelGenManager == null || LevelGenManager.CurrentLevel > 12 || room.GetComponentInChildren<MerchantPOS>() != null
            || zone != LevelGenManager.eCurrentZone.Icarus && zone != LevelGenManager.eCurrentZone.Complex) return;
        var pos = Terminals(room.transform, zone == LevelGenManager.eCurrentZone.Icarus ? MerchantPOS.Zone.Icarus : MerchantPOS.Zone.Complex);
        pos.transform.localPosition = new Vector3(room.GetComponent<BoxCollider>().size.x / 2 - 0.5f, 0f, -2f);
        pos.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);   // the terminals along the wall, the hangers towards the room
    }

    // The vendor's three terminals in a room (an end room, or the Icarus key-card generators' vendor room).
    public static MerchantPOS Terminals(Transform room, MerchantPOS.Zone zone)
    {
        var pos = PropPrefabs.Merchant(Vector3.zero, 3);
        pos.zone = zone;
        pos.transform.SetParent(room, false);
        return pos;
    }

    // `goto` a shop's part (a bench button, a vendor terminal, a food dispenser, a merchant's sign) or a head or teleporter part: the player
    // stands on the shop's floor 1.2 m before it, on the side it is used from (the bench's -X side, away from its wall; the
    // others' forward; a head's or part's side towards its room's middle), looking at it.
    static bool Grabbed(GameObject part) => part.GetComponent<HeadGrab>() != null || part.GetComponent<TeleporterPartGrab>() != null;   // a head or a part, taken in hand

    public static void StandAtShop(GameObject part)
    {
        var player = StrafeMan_Controller.playerComponent;
        var bench = part.GetComponentInParent<Bench>();
        var scanner = part.GetComponent<Scanner>() != null;   // on a wall, facing along it (its front its -right), 1.28 m over its room's floor
        var exit = part.GetComponent<CanyonMerchantUnlockExit>() != null || part.GetComponent<BurbsDoorUnlock>() != null;   // a merchant's way out, on his shop's back wall
        var shop = bench != null ? bench.transform : scanner || exit ? part.transform.parent : part.GetComponent<FoodDispenser>() != null || part.GetComponent<MerchantItemSelect>() != null || Grabbed(part) ? part.transform : part.GetComponentInParent<MerchantPOS>().transform;
        var front = bench != null ? -shop.right : scanner ? -part.transform.right : shop.TransformVector(Vector3.forward).normalized;   // a mirrored room's scale turns it
        var aim = part.GetComponent<Collider>() != null ? part.GetComponent<Collider>().bounds.center : part.transform.position;
        var room = Grabbed(part) ? Object.FindObjectsOfType<LevelNode1>().FirstOrDefault(n => n.GetComponent<BoxCollider>() != null && n.GetComponent<BoxCollider>().bounds.Contains(aim)) : null;
        if (room != null)   // a head in a room: from the room's middle side, on its floor
        {
            front = Vector3.ProjectOnPlane(room.GetComponent<Collider>().bounds.center - aim, Vector3.up).normalized;
            shop = room.transform;
        }
        var stand = aim + front * 1.2f;
        stand.y = shop.position.y;
        var look = aim - stand - (player.myCamera.transform.position - player.transform.position);
        player.SetPosition(stand);
        player.myCamera.SetRotation(new Vector2(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude), Mathf.Atan2(look.x, look.z)) * Mathf.Rad2Deg);
    }

    // The food dispenser on a room's wall: its collider to look at, the sound whose first half is the dispense, the five
    // poses of its stock (its clips, full to empty), the spot the food drops from and the food (10 health).
    public static GameObject FoodDispenser() => LevelContents.Asset("FoodDispenser", () =>
    {
        var go = new GameObject("FoodDispenser");
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 1.5f, 0.5f);
        go.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0.75f);   // its front, out of the wall it is set 0.7 m into
        go.AddComponent<AudioSource>().clip = AudioClip.Create("FoodDispense", 44100, 1, 44100, false);
        var anim = go.AddComponent<Animation>();
        for (int i = 5; i >= 1; i--) anim.AddClip(new AnimationClip { name = "Stock" + i, legacy = true }, "Stock" + i);
        var dispenser = go.AddComponent<FoodDispenser>();
        dispenser.foodSpawnPoint = Child(go, "FoodSpawnPoint").transform;
        dispenser.foodSpawnPoint.localPosition = new Vector3(0f, 1f, 1.2f);
        var food = Food();
        food.GetComponent<FoodPickUp>().pickupDelay = 1f;   // taken once it has dropped out (as the power-up crate's food waits its foodPickupDelay)
        dispenser.food = food;
        return go;
    });

    // The food of the dispenser, the crates' loot, the travelling merchant's hand and the escape pods: 10 health, its
    // pick-up sound a blank clip.
    public static GameObject Food()
    {
        var food = PropPrefabs.Loose("Food");
        var eat = food.AddComponent<FoodPickUp>();
        eat.HealAmount = 10; eat.sound = EnemyPrefabs.Silence;
        return food;
    }

    // The shield battery of the crates' loot and the bench's armour: 25 shield, Battery's own count.
    public static GameObject Battery()
    {
        var battery = PropPrefabs.Loose("Battery");
        var touch = Child(battery, "PickUpTrigger").AddComponent<SphereCollider>();   // the body rests on the floor, the trigger takes the touch
        touch.radius = 1f; touch.isTrigger = true;
        battery.AddComponent<Battery>();
        return battery;
    }

    // A consumable store item (19 on): never owned, so sold again; taken, it adds a charge to the rig's consumable.
    static ItemsPool.StoreItems Consumable(string name, int cost)
    {
        var item = Item(name, cost, 0);
        item.consumable = item.obj.GetComponent<InventoryItem>().consumable = true;
        return item;
    }

    // The AirBud (20): the companion drone's pickup, stock for boxes and the travelling merchant alone, whose code frees the
    // drone when it is taken.
    static ItemsPool.StoreItems AirBud() => new ItemsPool.StoreItems { name = "AirBud", obj = LevelEnemyContents.AirBudPickup(), cost = 50,
        CanSpawnInCanyon = true, CanSpawnInBurbs = true, CanSpawnInBoxes = true };

    // The wooden crate's loot by the indices its code reads: 0-4 what a melee player's re-roll keeps (credits, food, a
    // shield battery, a blood bag, scrap), then ammo for each primary, a second credit card, and 9 the teleporter's battery that
    // a zone's third level forces while its part is missing.
    public static WoodenCrate Loot(WoodenCrate crate)
    {
        var credits = Resources.Load<GameObject>("Economy/credit_card");
        var food = Food();
        var battery = Battery();
        var bag = PropPrefabs.Loose("BloodbagPickup");
        var bagItem = bag.AddComponent<InventoryItem>();
        bagItem.ItemName = "StrafeBloodbag"; bagItem.Quantity = 1; bagItem.Description = "Blood bag";
        var scrap = PropPrefabs.ScrapPrefab();
        var ammo = new[] { StrafeMan_Controller.primaryGun.Shotgun, StrafeMan_Controller.primaryGun.Machinegun, StrafeMan_Controller.primaryGun.Railgun }
            .Select(g => { var a = PropPrefabs.Loose(g + "Ammo"); a.AddComponent<Ammo>().AmmoType = g; return a; }).ToArray();
        var part = TeleporterBatteries.Part(0);   // the first battery its code forces (Icarus's, checked first)
        var loot = new[] { credits, food, battery, bag, scrap, ammo[0], ammo[1], ammo[2], credits, part };
        var weights = new[] { 6, 3, 3, 2, 4, 3, 3, 1, 1, 0 };
        crate.RandomLoot.PossibleObjects = loot.Select((o, i) => new WeightedRandom.WeightedObject { Obj = o, Weight = weights[i] }).ToArray();
        return crate;
    }

    // The upgrade machine as its prefab holds it: the primary-offer and secondary-offer halves (children 0, 1; its code
    // hides the one it does not offer) each with its sign, the sign pictures per gun and mode, the two hands' gun models
    // (three guns of eight mode parts) and its animator: the gun put away (the trap opens, shuts, the rumble starts) and
    // given back upgraded (the wait done).
    public static UpgradeSpawnable UpgradeMachine(UpgradeSpawnable machine)
    {
        var go = machine.gameObject;
        machine.Signs = Enumerable.Range(0, 2).Select(i => Child(go.transform.GetChild(i).gameObject, "Sign").AddComponent<MeshRenderer>()).ToArray();
        foreach (var r in machine.Signs) r.sharedMaterial = Mat("UpgradeSign");
        System.Func<string, Texture2D[]> pics = n => Enumerable.Range(1, 3).Select(m => new Texture2D(2, 2) { name = n + m }).ToArray();
        machine.PrimaryTexShotgun = pics("PrimaryShotgun"); machine.PrimaryTexMachinegun = pics("PrimaryMachinegun"); machine.PrimaryTexRailun = pics("PrimaryRailgun");
        machine.SecondaryTexShotgun = pics("SecondaryShotgun"); machine.SecondaryTexMachinegun = pics("SecondaryMachinegun"); machine.SecondaryTexRailgun = pics("SecondaryRailgun");
        machine.GunPoints = new[] { "LeftHand", "RightHand" }.Select(h =>
        {
            var hand = Child(go, h);
            foreach (var gun in new[] { "Shotgun", "Machinegun", "Railgun" })
            {
                var model = Child(hand, gun);
                for (int j = 0; j < 8; j++) Child(model, gun + "Mode" + j);
                model.SetActive(false);
            }
            return hand.transform;
        }).ToArray();
        go.AddComponent<Animator>().runtimeAnimatorController = Controller();
        return machine;
    }

    static AnimatorController Controller()
    {
        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        foreach (var p in new[] { "RandomInsert", "RandomWait" }) c.AddParameter(p, AnimatorControllerParameterType.Float);
        foreach (var p in new[] { "PutGunAway", "GetUpgradedGun" }) c.AddParameter(p, AnimatorControllerParameterType.Trigger);
        var sm = c.layers[0].stateMachine;
        var idle = State(sm, "Idle", 1f);
        var insert = State(sm, "PutGunAway", 1.5f, Event("AE_OpenTrap", 0.2f), Event("AE_CloseTrap", 1f), Event("AE_StartRumble", 1.2f));
        var wait = State(sm, "Wait", 1f);
        var back = State(sm, "GetUpgradedGun", 1.5f, Event("AE_DoneWait", 0.1f), Event("AE_OpenTrap", 0.5f));
        idle.AddTransition(insert).AddCondition(AnimatorConditionMode.If, 0f, "PutGunAway");
        var t = insert.AddTransition(wait); t.hasExitTime = true; t.exitTime = 1f;
        wait.AddTransition(back).AddCondition(AnimatorConditionMode.If, 0f, "GetUpgradedGun");
        t = back.AddTransition(idle); t.hasExitTime = true; t.exitTime = 1f;
        return c;
    }

    internal static AnimatorState State(AnimatorStateMachine sm, string name, float length, params AnimationEvent[] events)
    {
        var s = sm.AddState(name);
        s.motion = new AnimationClip { name = name, length = length, events = events };
        return s;
    }

    internal static AnimationEvent Event(string function, float time) { return new AnimationEvent { functionName = function, time = time }; }

    // The glitch merchant: the spot the falling player is put at (MerchantGlitchSpawn) and, beside the fall below it, one
    // store item drawn for boxes and its glitched copies, taken as the player falls past them; 2 s later the player is back.
    static void BuildGlitchMerchant()
    {
        var root = new GameObject("GlitchMerchant");
        root.transform.position = new Vector3(0f, -500f, 0f);   // away from the level's rooms
        Child(root, "MerchantGlitchSpawn").AddComponent<MerchantGlitchSpawn>();
        var context = PropPrefabs.Loose("ContextStoreItem");
        context.GetComponent<Rigidbody>().isKinematic = true;   // the box the item comes out of stays where it hangs
        context.GetComponent<BoxCollider>().isTrigger = true;
        var store = context.AddComponent<ContextStoreItem>();
        store.spawnAudio = store.pickupAudio = EnemyPrefabs.Silence;
        var items = root.AddComponent<GlitchItems>();
        items.ContextItem = context;
        items.Positions = Enumerable.Range(0, 4).Select(i => { var p = Child(root, "ItemSpot" + i); p.transform.localPosition = new Vector3(0.8f, -1f - 2f * i, 0f); return p; }).ToArray();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
