// What else the start's levels hold, built from the real classes: the travelling merchant (its spawner among the spawn
// tasks of levels 4, 6, 7, 9, 10 and 12, standing in a room's corner on the spots the rooms bake for the wooden crate, whose
// SpawnID it gives), and each zone's teleporter pieces two and three (items the hub's sockets take, on the openable
// crates' spots too), which a level places once the save holds the piece before them.
using System.Linq;
using UnityEditor.Animations;
using UnityEngine;
using UnityEngine.SceneManagement;
using static LevelEconomy;
using static FirstScene;

public static class LevelExtras
{
    static readonly string[] Zones = { "Icarus", "Canyon", "Burbs" };

    public static void Register()
    {
        foreach (var room in LevelContents.Rooms.Skip(1)) LevelRooms.Furnish(room, CrateSpots);
        var game = SceneManager.SceneBuilders[Game];
        SceneManager.SceneBuilders[Game] = () =>
        {
            game();
            var manager = Object.FindObjectOfType<LevelGenManager>();
            foreach (var level in new[] { 4, 6, 7, 9, 10, 12 })
                manager.EnemySpawner[level - 1].ToSpawnInLevel.Add(new SpawnTask(MerchantSpawner(), 0, 1));
            for (int level = 1; level <= 9; level++)
                foreach (var id in new[] { TeleporterPiece.TeleID.two, TeleporterPiece.TeleID.three })
                    manager.EnemySpawner[level - 1].ToSpawnInLevel.Add(new SpawnTask(Piece((TeleporterPiece.TeleZone)((level - 1) / 3), id), 1, 1));
            var inv = ScenePlayer.gameObject.GetComponent<vp_SimpleInventory>();
            foreach (var name in Zones.SelectMany(z => new[] { z + "TeleporterPart2", z + "TeleporterPart3" }))
                if (inv.GetItemStatus(name) == null) inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = name, CanHave = 1 });
            inv.m_ItemStatusDictionary = null;
        };
    }

    // A room's spawners for the spawnables that bake no spots of their own (their BakedPlacementTest finds none): the room
    // prefab holds them with the spots of the spawnable whose SpawnID they give, the wooden crate's.
    static void CrateSpots(LevelNode1 room)
    {
        var crate = room.GetComponents<Spawner1>().FirstOrDefault(s => s.ObjectToSpawn != null && s.ObjectToSpawn.GetComponent<WoodenCrate>() != null);
        var manager = LevelGenManager.TheLevelGenManager;
        if (crate == null || manager == null) return;
        var tasks = manager.EnemySpawner[LevelGenManager.CurrentLevel - 1].ToSpawnInLevel.Select(t => t.Spawnable)
            .Where(s => s != null && (s.GetComponent<TravelingMerchantSpawner>() != null || s.GetComponent<TeleporterPiece>() != null));
        // The room's bounds (a trigger) lie off the level's geometry layer, which the merchant's spot tests probe.
        // The room's bounds (a trigger) lie off the level's geometry layer, which the merchant's spot tests probe; its floor
        // and ceiling slabs give its sector the extent in which the culling camera sees the merchant's spawner.
        if (tasks.Any(t => t.GetComponent<TravelingMerchantSpawner>() != null))
        {
            room.gameObject.layer = 2;
            foreach (var part in new[] { "Floor", "Ceiling" }.Select(n => room.transform.Find(n)))
            {
                var box = part.GetComponent<BoxCollider>();
                if (part.GetComponent<MeshRenderer>() == null) part.gameObject.AddComponent<MeshRenderer>();
                if (part.GetComponent<MeshFilter>() == null) part.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(box.center, box.size) };
            }
            room.GetComponent<SECTR_Sector>().ForceUpdate(false);
        }
        foreach (var thing in tasks.Distinct().ToList())
        {
            var spawner = room.gameObject.AddComponent<Spawner1>();
            spawner.ObjectToSpawn = thing;
            spawner.MyNode = room;
            spawner.spawnsBySector = crate.spawnsBySector.Select(l =>
            {
                var list = new Serializable.SerializableList();
                list.myList.AddRange(l.myList.Select(v => new ValidSpawn(v.Rotation, v.GetPositionInRoom(), spawner) { mySection = v.mySection, savedParams = v.savedParams }));
                return list;
            }).ToList();
        }
    }

    // A teleporter piece lying in a level: its body (still until placed), and the item the hub's socket takes.
    public static GameObject Piece(TeleporterPiece.TeleZone zone, TeleporterPiece.TeleID id) => LevelContents.Asset("TeleporterPiece" + zone + id, () =>
    {
        var go = PropPrefabs.Loose("TeleporterPiece");
        go.AddComponent<MeshRenderer>();
        go.GetComponent<Rigidbody>().isKinematic = true;
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
        var item = go.AddComponent<InventoryItem>();
        item.ItemName = item.Description = Zones[(int)zone] + "TeleporterPart" + ((int)id + 1);
        item.Quantity = 1;
        var piece = go.AddComponent<TeleporterPiece>();
        piece.ZoneFoundIn = zone;
        piece.PieceID = id;
        return go;
    });

    // The travelling merchant's spawner (its name as the merchant's code finds its task by), holding the merchant until
    // the culling camera sees its marker.
    public static GameObject MerchantSpawner() => LevelContents.Asset("TravelingMerchantSpawner", () =>
    {
        var go = new GameObject("TravelingMerchantSpawner");
        go.AddComponent<MeshRenderer>();
        go.AddComponent<TravelingMerchantSpawner>().ToSpawn = Merchant();
        return go;
    });

    // The travelling merchant: his body and health, the hands he holds the item and the food out in, his walkman, gibs and
    // voice, and his animator: cowering while enemies are in his room, calling the player over once it is clear, holding
    // out a store item and food when the player is near, and putting them away when one is taken.
    static GameObject Merchant() => LevelContents.Asset("TravelingMerchant", () =>
    {
        var go = new GameObject("TravelingMerchant");
        go.SetActive(false);
        go.AddComponent<CharacterController>();
        go.AddComponent<MeshRenderer>();
        var health = go.AddComponent<HealthHandler>();
        health.health = health.MaxHealth = 50f;
        var m = go.AddComponent<TravelingMerchant>();
        m.ItemHand = Child(go, "ItemHand", new Vector3(0.4f, 1.2f, 0.6f)).transform;
        m.FoodHand = Child(go, "FoodHand", new Vector3(-0.4f, 1.2f, 0.6f)).transform;
        var food = LevelEconomy.Food();
        food.GetComponent<Rigidbody>().isKinematic = true;
        food.transform.SetParent(m.FoodHand, false);
        food.SetActive(false);
        m.HealthPack = food;
        m.WalkMan = Child(go, "WalkMan");
        m.WalkMan.SetActive(false);
        var gibs = Child(go, "Gibs");
        gibs.SetActive(false);
        m.gibs = gibs.transform;
        m.WalkmanClick = m.Cowering = m.NoEnemies = m.OverHere = m.PullOutItems = m.ItemPicked = m.Dance = EnemyPrefabs.Silence;
        go.AddComponent<Animator>().runtimeAnimatorController = MerchantAnimator();
        return go;
    });

    static AnimatorController MerchantAnimator()
    {
        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        foreach (var p in new[] { "Safe", "PlayerClose", "ItemTaken" }) c.AddParameter(p, AnimatorControllerParameterType.Bool);
        var sm = c.layers[0].stateMachine;
        var cower = State(sm, "Cower", 1f, Event("AE_Cower", 0.1f));
        var wave = State(sm, "OverHere", 1f, Event("AE_EndCower", 0f), Event("AE_AllClear", 0.1f), Event("AE_OverHere", 0.5f));
        var present = State(sm, "Present", 1f, Event("AE_StopHere", 0f), Event("AE_Tada", 0.2f), Event("AE_SpawnItem", 0.5f));
        var hold = State(sm, "Hold", 1f);
        var dance = State(sm, "PutAway", 1f, Event("AE_PutAway", 0.1f), Event("AE_Click", 0.5f), Event("AE_StartMusic", 0.6f));
        var dancing = State(sm, "Dance", 1f);
        cower.AddTransition(wave).AddCondition(AnimatorConditionMode.If, 0f, "Safe");
        wave.AddTransition(present).AddCondition(AnimatorConditionMode.If, 0f, "PlayerClose");
        var t = present.AddTransition(hold); t.hasExitTime = true; t.exitTime = 1f;   // the item held out once
        hold.AddTransition(dance).AddCondition(AnimatorConditionMode.If, 0f, "ItemTaken");
        t = dance.AddTransition(dancing); t.hasExitTime = true; t.exitTime = 1f;
        return c;
    }
}
