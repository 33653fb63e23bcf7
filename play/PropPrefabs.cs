// The props of the level as the game's prefabs hold them, built by the host from the real classes: scrap, crates.
using UnityEngine;

public static class PropPrefabs
{
    // The scrap piece prefab: a body, six models, its pickup trigger and sound (inactive, as a prefab asset is).
    public static GameObject ScrapPrefab()
    {
        var go = PlayerRig.Placeholder("Scrap", 6);
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>().radius = 0.2f;
        var scrap = go.AddComponent<Scrap>();
        scrap.ScrapModels = new GameObject[6];
        for (int i = 0; i < 6; i++) scrap.ScrapModels[i] = go.transform.GetChild(i).gameObject;
        var trigger = new GameObject("PickUpTrigger");
        trigger.transform.SetParent(go.transform, false);
        var sphere = trigger.AddComponent<SphereCollider>();
        sphere.radius = 2f; sphere.isTrigger = true;
        scrap.pickUpTrigger = trigger.AddComponent<PlayerTrigger>();
        scrap.pickUpTrigger.DestroySelf = false;
        scrap.sfx = new[] { EnemyPrefabs.Silence };
        return go;
    }

    // The scrap crate: health on the root (the bottom shares it), a lid, a bottom with its body, four layers of scrap inside.
    public static ScrapCrate ScrapCrate(Vector3 position, int contents = 5)
    {
        var go = new GameObject("ScrapCrate");
        go.transform.position = position;
        var crate = go.AddComponent<ScrapCrate>();
        crate.myHealth = go.AddComponent<HealthHandler>();
        crate.myHealth.health = crate.myHealth.MaxHealth = crate.TotalHealthForScrapCrate;
        crate.scrapContents = contents;
        var top = Child(go, "CrateTop", new Vector3(0f, 1f, 0f));
        top.AddComponent<BoxCollider>().size = new Vector3(2f, 0.1f, 1f);
        crate.CrateTop = top.transform;
        crate.EndPos = new Vector3(0f, 1.5f, -0.8f);
        crate.EndRot = new Vector3(-100f, 0f, 0f);
        crate.CrateBottom = Child(go, "CrateBottom", Vector3.zero);
        crate.CrateBottom.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        crate.CrateBottom.AddComponent<Rigidbody>().mass = 700f;   // a crate's weight: the pop's impulse (3500) hops it about a metre
        crate.layers = new GameObject[4];
        for (int i = 0; i < 4; i++) crate.layers[i] = Child(crate.CrateBottom, "Layer" + i, new Vector3(0f, 0.2f * i, 0f));
        crate.ScrapFab = ScrapPrefab();
        return crate;
    }

    // The merchant's shop: n terminals (box collider, price text, a flashing screen) each with its hanger (a hook on a lift
    // path that carries the bought item out). Items are put up by SetItem, as the level's DoneGenerating does.
    public static MerchantPOS Merchant(Vector3 position, int terminals)
    {
        var go = new GameObject("MerchantPOS");
        go.SetActive(false);
        go.transform.position = position;
        var pos = go.AddComponent<MerchantPOS>();
        pos.Computers = new GameObject[terminals];
        pos.ItemHangers = new MerchantItemHolder[terminals];
        pos.MerchantSuccess = pos.MerchantFailed = EnemyPrefabs.Silence;
        for (int i = 0; i < terminals; i++)
        {
            var pc = Child(go, "Computer" + i, new Vector3(2f * i, 1.5f, 0f));
            pc.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.5f);
            Child(pc, "Price", Vector3.zero).AddComponent<TextMesh>();
            var screen = Child(pc, "Screen", Vector3.zero);
            screen.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            screen.AddComponent<NickAnimator>().Images = new[] { new Texture2D(2, 2) };
            var hanger = Child(go, "Hanger" + i, new Vector3(2f * i, 3f, 1f));
            var holder = hanger.AddComponent<MerchantItemHolder>();
            holder.Movement = hanger.AddComponent<ScriptedMovement>();
            holder.Movement.Points.Add(new HeadlessTransform());
            holder.Movement.Points.Add(new HeadlessTransform(new Vector3(0f, -1f, -1f), Quaternion.identity) { steps = 60 });
            holder.PhysicsHook = Child(hanger, "Hook", Vector3.zero);
            holder.PhysicsHook.AddComponent<AudioSource>().clip = EnemyPrefabs.Silence;
            pos.Computers[i] = pc;
            pos.ItemHangers[i] = holder;
        }
        go.SetActive(true);
        return pos;
    }

    // A shop item's prefab: a body and the inventory item the player takes.
    public static ItemsPool.StoreItems StoreItem(string name, int cost)
    {
        var go = PlayerRig.Placeholder(name, 0);
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        var item = go.AddComponent<InventoryItem>();
        item.ItemName = name;
        item.Quantity = 1;
        return new ItemsPool.StoreItems { name = name, obj = go, cost = cost, CanSpawnInIcarus = true, CanSpawnInComplex = true };
    }

    // The red barrel: health, a body, the whole and broken models, and its exploder (damage 100 at its heart, 10 at 8 m); under parent if given.
    public static Barrel Barrel(Vector3 position, Transform parent = null)
    {
        var go = new GameObject("Barrel");
        go.SetActive(false);
        go.transform.position = position;
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 20f;
        go.AddComponent<CapsuleCollider>().height = 1.2f;
        go.AddComponent<Rigidbody>().mass = 30f;
        var ex = go.AddComponent<Exploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 8f;
        ex.MaxDamage = 100f; ex.MinDamage = 10f; ex.MaxForce = 2000f;
        ex.DamageID = "Barrel";
        var barrel = go.AddComponent<Barrel>();
        barrel.unbroken = Child(go, "Unbroken", Vector3.zero);
        barrel.broken = Child(go, "Broken", Vector3.zero);
        barrel.effectsToSpawn = new System.Collections.Generic.List<GameObject>();
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(true);
        return barrel;
    }

    // The head-scanner key door: its door leaf on a lift path, the blocker in the doorway and the scanner prefab it mounts.
    public static KeyDoor HeadKeyDoor(Vector3 position)
    {
        var go = new GameObject("KeyDoor");
        go.transform.position = position;
        var door = go.AddComponent<KeyDoor>();
        door.BufferBlocker = Child(go, "BufferBlocker", Vector3.zero);
        var leaf = Child(go, "Leaf", Vector3.zero);
        leaf.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 0.2f);
        leaf.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);   // from the floor up: raised 3 m, it clears the doorway
        var lift = leaf.AddComponent<ScriptedMovement>();
        lift.requireSpecialScripting = true;
        lift.Points.Add(new HeadlessTransform());
        lift.Points.Add(new HeadlessTransform(new Vector3(0f, 3f, 0f), Quaternion.identity) { steps = 50, requireActivation = true });
        var scanner = PlayerRig.Placeholder("Scanner", 0);
        scanner.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.3f);
        var s = scanner.AddComponent<Scanner>();
        s.MatToOffset = new Material(Shader.Find("Standard"));
        s.myLight = scanner.AddComponent<Light>();
        s.Scanning = s.Failed = s.Success = EnemyPrefabs.Silence;
        door.Scanner = scanner;
        door.jingles = new[] { EnemyPrefabs.Silence, EnemyPrefabs.Silence };
        return door;
    }

    // A severed head that was dropped: its model, collider and body; carried, it is the key card its HeadID names.
    public static HeadGrab Head(Vector3 position, int id)
    {
        var go = new GameObject("Head");
        go.transform.position = position;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        go.AddComponent<SphereCollider>().radius = 0.15f;
        go.AddComponent<Rigidbody>().isKinematic = true;
        var head = go.AddComponent<HeadGrab>();
        head.HeadID = id;
        head.FirstInteraction = false;
        head.DroppedActiveMaterial = new Material(Shader.Find("Standard"));
        return head;
    }

    // The crafting bench: four priced buttons (and the undo-gun one), the belts, gears and light, the scrap that rides the
    // left belt in (a two-point path) and the goods that come out: ammo per primary gun, armour, scrap.
    public static Bench Bench(Vector3 position)
    {
        var go = new GameObject("Bench");
        go.SetActive(false);
        go.transform.position = position;
        var bench = go.AddComponent<Bench>();
        bench.SmallAmmo = new[] { BenchGood("SmallMGAmmo", StrafeMan_Controller.primaryGun.Machinegun), BenchGood("SmallShotgunAmmo", StrafeMan_Controller.primaryGun.Shotgun) };
        bench.BigAmmo = new[] { BenchGood("BigMGAmmo", StrafeMan_Controller.primaryGun.Machinegun), BenchGood("BigShotgunAmmo", StrafeMan_Controller.primaryGun.Shotgun) };
        bench.SmallArmor = LevelEconomy.Battery(); bench.SmallArmor.name = "SmallArmor";   // the armour: a shield battery each
        bench.BigArmor = LevelEconomy.Battery(); bench.BigArmor.name = "BigArmor"; bench.BigArmor.GetComponent<Battery>().count = 50;   // twice the small's, as it costs
        bench.ScrapOutput = ScrapPrefab(); bench.ScrapOutput.name = "ScrapOut";   // what the undo-gun press gives back
        var scrap = PlayerRig.Placeholder("BenchScrap", 0);
        scrap.AddComponent<ScrapForBench>();
        var path = scrap.AddComponent<ScriptedMovement>();
        path.requireSpecialScripting = path.playOnStart = true;
        path.Points.Add(new HeadlessTransform());
        path.Points.Add(new HeadlessTransform(new Vector3(1f, 0f, 0f), Quaternion.identity) { steps = 30 });
        bench.SmallAmmoScrap = scrap;
        bench.SmallAmmoCost = 100; bench.BigAmmoCost = 200; bench.SmallArmorCost = 150; bench.BigArmorCost = 300;
        bench.dropPoint = Child(go, "DropPoint", new Vector3(-1f, 1f, 0f));
        bench.birthPoint = Child(go, "BirthPoint", new Vector3(0.4f, 1f, 0f));   // on the bench, in front of its wall: the belt brings the goods out to the player
        bench.Light = Animated(go, "Light"); bench.Gears = Animated(go, "Gears");
        bench.LeftConveyor = Animated(go, "LeftConveyor"); bench.RightConveyor = Animated(go, "RightConveyor");
        bench.TopLight = Child(go, "TopLight", Vector3.up * 2f).AddComponent<Light>();
        bench.BenchBuilding = bench.ConveyorBelt = bench.ItemFinish = bench.ItemScrollClick = bench.ItemSelect = bench.ItemSelectTooPoor = EnemyPrefabs.Silence;
        bench.ScrapDrop.Add(EnemyPrefabs.Silence);
        var names = new[] { "Button TopLeft", "Button TopRight", "Button BottomLeft", "Button BottomRight", "UndoGun" };
        var presses = new UnityEngine.Events.UnityAction[] { bench.MakeSmallAmmo, bench.MakeSmallArmor, bench.MakeBigAmmo, bench.MakeBigArmor, bench.UndoGun };
        for (int i = 0; i < names.Length; i++)
        {
            var b = Animated(go, names[i]).gameObject;
            b.layer = LayerNumber.Interactable;   // the layer the player's look selects buttons on
            b.transform.localPosition = new Vector3(-0.5f, 1.5f, 0.8f - 0.4f * i);   // a row on its -X face, the side away from the wall
            b.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            // Interact on the button looked at runs its bench call (scene data: a clone calls its own bench)
            UnityEditor.Events.UnityEventTools.AddPersistentListener(b.AddComponent<StrafeButton>().OnPressedEvent, presses[i]);
            Child(b, "Cost", Vector3.zero).AddComponent<TextMesh>();
        }
        bench.UndoGunCol = bench.transform.Find("UndoGun").GetComponent<Collider>();
        var question = Child(go, "QuestionMark", new Vector3(-0.5f, 1.9f, 0f));
        question.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        bench.QuestionMark = question.GetComponent<Collider>();
        Animated(question, "Hint");
        go.SetActive(true);
        return bench;
    }

    // The weapon upgrade machine as level generation places it: its primary-offer and secondary-offer halves (children 0, 1).
    public static UpgradeSpawnable UpgradeMachine(Vector3 position)
    {
        var go = new GameObject("UpgradeMachine");
        go.transform.position = position;
        Child(go, "PrimaryOffer", Vector3.zero);
        Child(go, "SecondaryOffer", Vector3.zero);
        return go.AddComponent<UpgradeSpawnable>();
    }

    // The wooden crate: health, its box, the broken model (child 0, hidden), packing peanuts, junk and one bonus loot to roll.
    public static WoodenCrate WoodenCrate(Vector3 position, GameObject loot)
    {
        var go = new GameObject("WoodenCrate");
        go.SetActive(false);
        go.transform.position = position;
        Child(go, "Broken", Vector3.zero).SetActive(false);
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 30f;
        go.AddComponent<BoxCollider>().center = new Vector3(0f, 0f, -0.6f);   // a Z-up model: its corner spot turns it -90 about X, its pivot 1.1 m up
        var crate = go.AddComponent<WoodenCrate>();
        crate.Peanut = Loose("Peanut");
        crate.PeanutCount = 3; crate.MiscStuffSpawning = 2;
        crate.RandomUseless = Weighted(go, Loose("Junk"));
        crate.RandomLoot = Weighted(go, loot);
        crate.BreakingSFX = new[] { EnemyPrefabs.Silence };
        go.SetActive(true);
        return crate;
    }

    public static GameObject Loose(string name)
    {
        var go = PlayerRig.Placeholder(name, 0);
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        go.AddComponent<Rigidbody>();
        return go;
    }

    static WeightedRandom Weighted(GameObject on, GameObject pick)
    {
        var w = on.AddComponent<WeightedRandom>();
        w.PossibleObjects = new[] { new WeightedRandom.WeightedObject { Obj = pick, Weight = 1 } };
        return w;
    }

    // The power-up crate: health, a lid held on by a joint (with its opening sound), the power-up it rolls and the food a
    // melee player gets instead.
    public static PowerUpCrate PowerUpCrate(Vector3 position, GameObject powerUp, GameObject food)
    {
        var go = new GameObject("PowerUpCrate");
        go.SetActive(false);
        go.transform.position = position;
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 30f;
        go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        var crate = go.AddComponent<PowerUpCrate>();
        crate.Top = Child(go, "Top", new Vector3(0f, 1.1f, 0f));
        crate.Top.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);   // the lid's forward points up, the way it is thrown
        crate.Top.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
        crate.Top.AddComponent<Rigidbody>();
        crate.Top.AddComponent<FixedJoint>().connectedBody = body;
        crate.topOpen = crate.Top.AddComponent<AudioSource>();
        crate.topOpen.clip = EnemyPrefabs.Silence;
        crate.UPForce = 500f; crate.powerUpUpForce = 100f;
        crate.triggerFromWhatsInside = new MonsterCloset[0];
        Weighted(go, powerUp);
        crate.MeleeSpawn = food;
        go.SetActive(true);
        return crate;
    }

    // The run-modifier machine of the menu: coin count, title and description texts, three pages of modifier slots (each slot
    // a shown/on/cost/crown face set) and the eight seed digits after page 3's five slots. mods[i] is slot i's modifier.
    public static ModMachine ModMachine(LevelGenManager.RunMod[] mods, int[] costs)
    {
        var go = new GameObject("ModMachine");
        go.SetActive(false);
        var machine = go.AddComponent<ModMachine>();
        machine.AmountOfCoins = Child(go, "Coins", Vector3.zero).AddComponent<UnityEngine.UI.Text>();
        machine.Title = Translated(go, "Title");
        machine.Description = Translated(go, "Description");
        machine.PageBack = Child(go, "PageBack", Vector3.zero);
        machine.PageForward = Child(go, "PageForward", Vector3.zero);
        machine.Pages = new GameObject[3];
        for (int p = 0; p < 3; p++)
        {
            machine.Pages[p] = Child(go, "Page" + p, Vector3.zero);
            for (int i = 0; i < (p < 2 ? 10 : 5); i++)
            {
                var slot = Child(machine.Pages[p], "Mod" + (p * 10 + i), Vector3.zero);
                slot.AddComponent<MeshRenderer>();
                var type = slot.AddComponent<ModType>();
                type.Mod = mods[p * 10 + i]; type.cost = costs[p * 10 + i];
                for (int f = 0; f < 3; f++) Child(slot, "Face" + f, Vector3.zero).AddComponent<MeshRenderer>();
                Child(slot.transform.GetChild(1).gameObject, "Cost", Vector3.zero).AddComponent<UnityEngine.UI.Text>();
                slot.SetActive(false);
            }
            for (int i = 0; p == 2 && i < 8; i++)
            {
                // A seed digit slot: a ModType button with its faces (the digit's Text on the fourth), hidden until Seed is on.
                var digit = Child(machine.Pages[p], "SeedDigit" + i, Vector3.zero);
                digit.AddComponent<MeshRenderer>();
                digit.AddComponent<ModType>();
                for (int f = 0; f < 4; f++) Child(digit, "Face" + f, Vector3.zero);
                digit.transform.GetChild(0).gameObject.AddComponent<MeshRenderer>();
                digit.transform.GetChild(3).gameObject.AddComponent<UnityEngine.UI.Text>();
                digit.SetActive(false);
            }
        }
        return machine;
    }

    static UnityEngine.UI.Text Translated(GameObject parent, string name)
    {
        var go = Child(parent, name, Vector3.zero);
        var text = go.AddComponent<UnityEngine.UI.Text>();
        text.font = OptionsPages.Pixelmix;   // the translator swaps the pixel font per language
        go.AddComponent<TranslationHook>().ExtraKeys = new TranslationHook.KeyStruct[0];
        return text;
    }

    static GameObject BenchGood(string name, StrafeMan_Controller.primaryGun ammoFor)
    {
        var go = PlayerRig.Placeholder(name, 0);
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        go.AddComponent<Ammo>().AmmoType = ammoFor;
        return go;
    }

    static textureAnimator Animated(GameObject parent, string name)
    {
        var go = Child(parent, name, Vector3.zero);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go.AddComponent<textureAnimator>();
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
