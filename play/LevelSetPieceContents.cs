// The props, puzzles and set pieces that the zones' room prefabs hold beside what the levels spawn, built from the real
// classes: the gore stamps and ceiling drip that blood splats load; in Icarus rooms paintings, a breakable supply box and, on
// levels 2-3, the end door's head scanner; the escape pod's fuse barrels in the canyon's first start room; the complex's
// toxic barrels, fire rooms (sprinkler, alarm light, fire), laser lockdowns, elevator and monorail; and the player prefab's
// barrel hands and fire-alarm part that these reach.
using UnityEngine;
using UnityEngine.SceneManagement;
using Zone = LevelGenManager.eCurrentZone;

public static class LevelSetPieceContents
{
    static bool s_Furnished;
    static LevelSetPieceContents() { Engine.ResetHooks += () => s_Furnished = false; }

    public static void Register()
    {
        BloodSplats.Register();
        BloodDrips.Register();
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            var player = FirstScene.ScenePlayer.gameObject;
            if (player.GetComponent<TestAlarmColors>() == null) SetPieces.AlarmColors(player);
            if (player.GetComponentInChildren<BarrelThrow>(true) == null) PlayerRig.AddBarrelThrow(player);
            var manager = Object.FindObjectOfType<LevelGenManager>();
            for (int level = 10; level <= 12; level++)   // the complex spawns toxic barrels against its walls
                manager.EnemySpawner[level - 1].ToSpawnInLevel.Add(new SpawnTask(ToxicBarrel(), 1, 2));
        };
        if (s_Furnished) return;
        s_Furnished = true;
        LevelRooms.Furnish("End", room =>
        {
            if (!In(Zone.Icarus)) return;
            Painting(room, new Vector3(-5.7f, 1.75f, 0f));
            Breakable(room, new Vector3(4.5f, 0f, -4.5f));
            if (LevelGenManager.CurrentLevel >= 2) HeadDoor(room);
        });
        LevelRooms.Furnish("Big Room", room =>
        {
            if (In(Zone.Icarus)) Painting(room, new Vector3(-9.7f, 1.75f, 0f));
            if (!In(Zone.Complex)) return;
            room.nodeClass = LevelNode1.NodeClass.C;   // a fire room
            SetPieces.FireRoomParts(room);
        });
        LevelRooms.Furnish("Start", room => { if (ZoneLevels.OwnLevel && LevelGenManager.CurrentLevel == 4) PodCells(room); });
        foreach (var hall in new[] { "Hall", "Long Hall" })
            LevelRooms.Furnish(hall, room => { if (In(Zone.Complex)) Lockdown(room); });
        LevelRooms.Furnish("Cross", room => { if (In(Zone.Complex)) Monorail(room); });
        LevelRooms.Furnish("Corner Left", room => { if (In(Zone.Complex)) Elevator(room); });
    }

    // A room of the start's own level in the given zone.
    static bool In(Zone zone) { return ZoneLevels.OwnLevel && ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel) == zone; }

    static void Place(Component part, LevelNode1 room, Vector3 at, Vector3 forward)
    {
        part.transform.SetParent(room.transform, false);
        part.transform.localPosition = at;
        part.transform.localRotation = Quaternion.LookRotation(forward);
    }

    // On Icarus's later levels the end room's key card door takes severed heads: it mounts its scanner on the wall by the
    // doorway (which turns the level's key cards into heads, two more of them), the scanner staying with the room.
    static void HeadDoor(LevelNode1 room)
    {
        var door = System.Linq.Enumerable.FirstOrDefault(room.GetComponentsInChildren<KeyDoor>(), d => d.name == "Blocker");
        if (door == null) return;
        door.KeyCardSpawnable = LevelContents.KeyCard();
        if (!door.SpawnScanner(room.GetComponentInChildren<DoorWay1>())) return;
        foreach (var scanner in Object.FindObjectsOfType<Scanner>())
            if (scanner.transform.parent == null) scanner.transform.SetParent(room.transform, true);
    }

    // The three severed heads a head card shows (faces 0, 1, 2), as prefabs.
    public static GameObject[] Heads()
    {
        var heads = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            heads[i] = PropPrefabs.Head(Vector3.zero, i).gameObject;
            heads[i].transform.SetParent(LevelRooms.NewPrefab("[head" + i + "]").transform, false);
        }
        return heads;
    }

    // A breakable prop standing in the room (a supply box: health, its body, and the shrapnel it leaves when broken).
    static void Breakable(LevelNode1 room, Vector3 at)
    {
        var go = FirstScene.Child(room.gameObject, "SupplyBox", at);
        go.SetActive(false);
        go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 15f;
        go.AddComponent<Exploder>().LayersToNotCollideWith = new int[0];
        var shrapnel = PlayerRig.Placeholder("SupplyBoxShards", 3);
        go.AddComponent<WeightedRandom>().PossibleObjects = new[] { new WeightedRandom.WeightedObject { Obj = shrapnel, Weight = 1 } };
        go.AddComponent<GenericBreakable>();
        go.SetActive(true);
    }

    // A painting hung on the room's west wall, facing into the room.
    static void Painting(LevelNode1 room, Vector3 at) { Place(DoorPrefabs.Painting(Vector3.zero), room, at, Vector3.left); }

    // The crashed escape pod's fusion cells (fuse barrels held in the pod until grabbed), beside the barrel its blast throws.
    static void PodCells(LevelNode1 room)
    {
        if (StrafeMan_Controller.barrelThrow == null) return;   // a player without barrel hands (a rig built alone) gets no cells to carry
        var holder = FirstScene.Child(room.gameObject, "EscapePodCells", new Vector3(3.5f, 0f, -4f)).AddComponent<FuseBarrelHolder>();
        holder.fusionCells = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            var cell = ShortcutPadsAndFuseBarrels.FuseBarrel(Vector3.zero, 60f, StrafeMan_Controller.barrelThrow);
            cell.transform.SetParent(holder.transform, false);
            cell.transform.localPosition = new Vector3(1.2f * i, 0.6f, 0f);
            holder.fusionCells[i] = cell.transform;
        }
    }

    // The toxic barrel: the red barrel's body with its toxic blast, placed against a wall by its spawn rules.
    public static GameObject ToxicBarrel() => LevelContents.Asset("ToxicBarrel", () =>
    {
        var b = PropPrefabs.Barrel(Vector3.zero).gameObject;
        b.GetComponent<Exploder>().DamageID = "ToxicBarrel";
        b.AddComponent<ToxicSpawn>();
        return b;
    });

    // A laser lockdown across the hall's far (north) doorway, held while the hall's enemies live; its monitor stands by the
    // doorway inside the hall.
    static void Lockdown(LevelNode1 room)
    {
        float z = room.GetComponent<BoxCollider>().size.z / 2 - 0.6f;
        Place(DoorPrefabs.LaserGrid(room, Vector3.zero, Vector3.forward), room, new Vector3(0f, 0f, z), Vector3.forward);
    }

    // A monorail looping round the room's floor, its train standing at the rail's start (where it finds the rail).
    static void Monorail(LevelNode1 room)
    {
        var rail = new[] { new Vector3(0f, 0.05f, 0f), new Vector3(0f, 0.05f, 10f), new Vector3(10f, 0.05f, 10f), new Vector3(10f, 0.05f, 0f), new Vector3(0f, 0.05f, 0f) };
        var train = SetPieces.Monorail(Vector3.zero, 4f, rail);
        var track = System.Linq.Enumerable.First(Object.FindObjectsOfType<TrackData>(), t => t.name == "Rail" && t.transform.parent == null && t.TrackPoints[1] == rail[1]);
        Place(track, room, new Vector3(-5f, 0f, -5f), Vector3.forward);
        Place(train, room, new Vector3(-5f, 0.05f, -5f), Vector3.forward);
    }

    // An elevator platform in the room's far corner, rising a storey (the room's height, so that its door at the foot sees
    // it away) and back, with its call triggers; the room is raised to two storeys over it.
    static void Elevator(LevelNode1 room)
    {
        TallRooms.Raise(room, 2 * LevelRooms.Height);
        var platform = SetPieces.ElevatorShaft(Vector3.zero, LevelRooms.Height);
        var shaft = platform.transform.parent;
        Place(shaft, room, new Vector3(3.5f, 0f, 3.5f), Vector3.forward);
        Place(platform.BottomOutsideTrigger, room, new Vector3(3.5f, 1f, 0.5f), Vector3.forward);
        Place(platform.TopOutsideTrigger, room, new Vector3(3.5f, LevelRooms.Height + 1f, 5.5f), Vector3.forward);
    }
}
