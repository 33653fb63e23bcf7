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
        crate.CrateBottom.AddComponent<Rigidbody>();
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

    // The red barrel: health, a body, the whole and broken models, and its exploder (damage 100 at its heart, 10 at 8 m).
    public static Barrel Barrel(Vector3 position)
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

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
