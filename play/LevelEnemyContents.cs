// What else fills a level's rooms for its enemies, built from the real classes: the rooms' monster closets with their
// glutton spots, each level's closet contents (its zone's glutton), the Icarus and complex rooms' own grunts held by
// their SECTR spawners, and the player brought before an enemy to shoot it.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static FirstScene;

public static class LevelEnemyContents
{
    // The rooms that hold a monster closet in a far corner.
    public static readonly string[] ClosetRooms = { "Big Room", "Cross", "Long Hall" };

    public static void Register()
    {
        foreach (var room in ClosetRooms) LevelRooms.Furnish(room, Closet);
        foreach (var room in LevelContents.Rooms.Skip(1)) LevelRooms.Furnish(room, Held);
        var game = SceneManager.SceneBuilders[Game];
        SceneManager.SceneBuilders[Game] = () =>
        {
            game();
            var manager = Object.FindObjectOfType<LevelGenManager>();
            for (int level = 1; level <= 12; level++) Tasks(manager, level);
            AirBud(ScenePlayer);
        };
    }

    // The player prefab's companion drone, held inactive over his head: what the game gives (the AirBud pickup, the
    // travelling merchant's AirBud, a save holding one) is a copy of it, set free; and the AirBud item it counts as.
    static void AirBud(StrafeMan_Controller player)
    {
        if (player.airBud != null) return;
        var bud = EnemyPrefabs.EmpathyDrone(player.transform.position);
        bud.transform.SetParent(player.transform, false);
        bud.transform.localPosition = new Vector3(0f, 2.5f, -0.5f);
        player.airBud = bud.GetComponent<EmpathyDroneControl>();
        var inv = player.GetComponent<vp_SimpleInventory>();
        if (inv.GetItemStatus("AirBud") == null) inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "AirBud", CanHave = 1 });
        inv.m_ItemStatusDictionary = null;
    }

    // The AirBud pickup (as the merchant's stock or a level holds it): its body and its item, which frees the drone.
    public static GameObject AirBudPickup() => LevelContents.Asset("AirBudPickup", () =>
    {
        var go = new GameObject("AirBudPickup");
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<MeshRenderer>();
        var item = go.AddComponent<InventoryItem>();
        item.ItemName = "AirBud"; item.Quantity = 1; item.Description = "AirBud";
        return go;
    });

    // A level's closets (1 to 2) are filled with its zone's glutton.
    static void Tasks(LevelGenManager manager, int level)
    {
        var closets = manager.MonsterClosetGenerator[level - 1];
        closets.minSpawn = 1; closets.maxSpawn = 2;
        closets.MonsterClosetContents.Add(new LevelMonsterClosetSpawner.MonsterClosetRate { toSpawn = ClosetGlutton(level) });
        if (level > 3 && level < 10) return;
        var spawning = manager.EnemySpawner[level - 1];   // Icarus and the complex: the scrap and credits their rooms' grunts share
        spawning.scrapMin = 975; spawning.scrapMax = 1625;
        spawning.creditsMin = 15; spawning.creditsMax = 30;
        spawning.creditDropsMin = 2; spawning.creditDropsMax = 3;
    }

    // A room of an Icarus or complex level holds its zone's grunt (Mitch, the scientist) under a SectrSpawner off its
    // middle, as the room prefabs do: started with the room, it is among the enemies the level's scrap and credits are
    // shared to; the level's end arms the spawner (the grunt held inactive), and the culling camera, seeing the spawner's
    // marker from inside the room (its floor and ceiling slabs give the room's sector its extent), lets the grunt out.
    static void Held(LevelNode1 room)
    {
        int level = LevelGenManager.CurrentLevel;
        if (LevelGenManager.TheLevelGenManager == null || level < 1 || level > 3 && level < 10 || level > 12 || room.GetComponentInChildren<SectrSpawner>(true) != null) return;
        foreach (var part in new[] { "Floor", "Ceiling" }.Select(n => room.transform.Find(n)))
        {
            var box = part.GetComponent<BoxCollider>();
            if (part.GetComponent<MeshRenderer>() == null) part.gameObject.AddComponent<MeshRenderer>();
            if (part.GetComponent<MeshFilter>() == null) part.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(box.center, box.size) };
        }
        var spawner = Child(room.gameObject, "SectrSpawner", new Vector3(1.5f, 0f, 1.5f)).AddComponent<SectrSpawner>();
        spawner.gameObject.AddComponent<MeshRenderer>();   // its marker, which the culling camera watches
        var grunt = Object.Instantiate(level <= 3 ? LevelContents.Mitch() : LevelContents.Scientist(), spawner.transform.position, room.transform.rotation);
        grunt.name = grunt.name.Replace("(Clone)", "");   // a prefab instance of the room, as its scene names it
        grunt.transform.SetParent(spawner.transform, true);
        spawner.toControl = grunt;
        room.GetComponent<SECTR_Sector>().ForceUpdate(false);
    }

    // The glutton a zone's closets hide: the old glutton in Icarus and the cave, the new one in the canyon and the complex.
    static GameObject ClosetGlutton(int level)
    {
        return level >= 4 && level <= 6 || level >= 10 ? LevelContents.Glutton2() : LevelContents.Glutton();
    }

    // A monster closet in the room's far right corner, with the glutton spots baked inside it (on the room's glutton
    // spawner, the one the closet spawner reads).
    static void Closet(LevelNode1 room)
    {
        var manager = LevelGenManager.TheLevelGenManager;
        int level = LevelGenManager.CurrentLevel;
        if (manager == null || level < 1 || level > 12 || level > manager.MonsterClosetGenerator.Length || manager.MonsterClosetGenerator[level - 1].MonsterClosetContents.Count == 0) return;
        if (room.GetComponentInChildren<MonsterCloset>(true) != null) return;
        var size = room.GetComponent<BoxCollider>().size;
        var closet = Child(room.gameObject, "MonsterCloset", new Vector3(size.x / 2 - 1.5f, 0f, size.z / 2 - 1.5f));
        closet.AddComponent<MonsterCloset>();
        var spots = room.GetComponents<Spawner1>().FirstOrDefault(s => s.ObjectToSpawn != null && s.ObjectToSpawn.name.Contains("lutton"));
        if (spots == null)
        {
            spots = room.gameObject.AddComponent<Spawner1>();
            spots.ObjectToSpawn = ClosetGlutton(level);
            spots.MyNode = room;
        }
        // Every spot the room's prefab bakes lies in a section of the room: the spots baked on its open floor, in its play area.
        var play = new LevelSection(room.transform.position, room.GetComponent<BoxCollider>().bounds, room) { MyType = LevelSection.SectionType.PlayArea };
        foreach (var spot in spots.spawnsBySector.SelectMany(l => l.myList).Where(v => v.mySection == null)) spot.mySection = play;
        var section = new LevelSection(closet.transform.position, room.GetComponent<BoxCollider>().bounds, room) { contingentObject = closet, MyType = LevelSection.SectionType.MonsterCloset };
        var list = new Serializable.SerializableList();
        list.myList.AddRange(new[] { -1f, 0f, 1f }.Select(x => new ValidSpawn(Quaternion.identity, closet.transform.TransformPoint(new Vector3(x, 0f, 0.5f)), spots) { mySection = section }));
        spots.spawnsBySector.Add(list);
        LevelGenManager.SubscribeToStep("PickMonsterClosets", () => KeepInsides(closet.GetComponent<MonsterCloset>()));
    }

    // The closet spawner makes its gluttons in the active scene. In the game, Unity's room loads take long enough that the
    // loader scene is gone by then and the game scene is the active one; the start lays a fresh level 1 in fewer frames,
    // while the loader (unloaded 1 s after the game scene comes in) is still the active scene, so the closet's gluttons go
    // to the game scene, as the generator does with its own pool made then.
    static void KeepInsides(MonsterCloset closet)
    {
        if (closet == null || SceneManager.GetActiveScene().name != Loader) return;
        foreach (var inside in closet.myInsides.Where(g => g != null))
            SceneManager.MoveGameObjectToScene(inside, SceneManager.GetSceneByName(Game));
    }

    // A thing with health (an enemy, a barrel) is not stood in: the player stands 3 m from it, on its room's inner side
    // or, if something stands in the way there, the first side (turning by 45 degrees) inside that room with a free spot
    // and a clear line to it, looking at the middle of its body, so the gun's shot (`button Shoot`) meets it.
    public static void StandBefore(GameObject target)
    {
        var player = StrafeMan_Controller.playerComponent;
        var col = target.GetComponent<Collider>();
        var aim = col != null ? col.bounds.center : target.transform.position;
        var at = target.transform.position;
        var room = Object.FindObjectsOfType<LevelNode1>().Select(n => n.GetComponent<BoxCollider>()).FirstOrDefault(b => b != null && b.bounds.Contains(at + Vector3.up * 0.5f));
        var away = Vector3.ProjectOnPlane((room != null ? room.bounds.center : at) - at, Vector3.up);
        if (away.magnitude < 1f) away = Vector3.ProjectOnPlane(target.transform.forward, Vector3.up);
        var eye = player.myCamera.transform.position - player.transform.position;
        int others = ~(1 << player.gameObject.layer);
        var stand = at + away.normalized * 3f;
        for (int turn = 0; turn < 8; turn++)
        {
            var spot = at + Quaternion.Euler(0f, 45f * turn, 0f) * away.normalized * 3f;
            RaycastHit hit;
            bool clear = Physics.Raycast(spot + eye, aim - spot - eye, out hit, 5f, others, QueryTriggerInteraction.Ignore) && hit.transform.root == target.transform.root;
            bool inside = room == null || room.bounds.Contains(spot + Vector3.up);   // not past a wall of its room, which the line would meet as part of the target
            if (inside && clear && !Physics.CheckSphere(spot + Vector3.up, 0.4f, others, QueryTriggerInteraction.Ignore)) { stand = spot; break; }
        }
        var look = aim - stand - eye;
        player.SetPosition(stand);
        player.myCamera.SetRotation(new Vector2(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude), Mathf.Atan2(look.x, look.z)) * Mathf.Rad2Deg);
    }
}
