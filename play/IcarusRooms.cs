// The Icarus zone's room scenes, key-card prefabs and generator object as the zone's scenes and prefabs would hold them, built from the real classes.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class IcarusRooms
{
    // The zone's levels, each with the key-card generator of its own that the game scene gives it.
    public static readonly System.Collections.Generic.Dictionary<int, System.Type> Generators = new System.Collections.Generic.Dictionary<int, System.Type>
    {
        { 1, typeof(LevelGeoGeneratorIcarusFour) },
        { 2, typeof(LevelGeoGeneratorIcarusTwo) },
        { 3, typeof(LevelGeoGeneratorIcarusThree) },
    };

    // Sets up a level's key-card generator in the game scene: its rooms, doors, keys and vendor end room, and how deep its
    // side rooms go (Icarus Three draws its second branch 6 to 13 rooms deep, Icarus Four both between 1 and 2).
    public static void Setup(LevelGenManager manager, int level)
    {
        var four = manager.GeoGenerator[level - 1] as LevelGeoGeneratorIcarusFour;
        var three = manager.GeoGenerator[level - 1] as LevelGeoGeneratorIcarusThree;
        if (manager.GeoGenerator[level - 1] is LevelGeoGeneratorIcarusTwo) SetupIcarusTwo(manager.GeoGenerator[level - 1]);
        if (four != null)
        {
            Equip(four, ref four.DOORBLOCKER, ref four.KeyCard, ref four.DOORBLOCKER2, ref four.KeyCard2);
            four.MinDistanceForSecondBranch = four.MinDistanceForThirdBranch = 1;
            four.MaxDistanceForSecondBranch = four.MaxDistanceForThirdBranch = 3;
            four.SecondPassCount = 2;
        }
        if (three != null)
        {
            Equip(three, ref three.DOORBLOCKER, ref three.KeyCard, ref three.DOORBLOCKER2, ref three.KeyCard2);
            three.SecondPassCount = 13;
        }
    }

    // The zone's rooms: the shells of LevelRooms with every doorway the zone's plain "DoorWay", hubs of three doorways
    // or more (a side room keeps a doorway free for a key-card branch); one room a scene, several scenes of each kind,
    // so a level can go deep. The zone's level ends on a vendor room built onto the main path (VendorNodes), so its
    // scenes hold no end room. Seven of each: a quick save's load rebuilds the level asking src's AdjustValidNodes for
    // its 3 + 13 rooms and 3 more, which it refills from the used ones until that many are distinct, so fewer rooms hang it.
    static readonly string[] Kinds = { "Tee", "Cross", "Big Room" };
    const int Copies = 7;
    const string StartName = "Icarus Start";
    public static int StartScene { get { return SceneManager.BuildScenes.IndexOf(StartName); } }
    public static int RoomCount { get { return Kinds.Length * Copies; } }

    static LevelNode1 Room(string kind, System.Type type = null)
    {
        var node = LevelRooms.BuildRoom(kind, type);
        foreach (var d in node.GetComponentsInChildren<DoorWay1>()) d.DoorID = "DoorWay";
        return node;
    }

    static void Register()
    {
        if (StartScene < 0)
        {
            SceneManager.BuildScenes.Add(StartName);
            for (int c = 1; c <= Copies; c++)
                foreach (var k in Kinds) SceneManager.BuildScenes.Add("Icarus " + k + " " + c);
        }
        SceneManager.SceneBuilders[StartName] = () => Room("Start");
        for (int c = 1; c <= Copies; c++)
            foreach (var k in Kinds) { var kind = k; SceneManager.SceneBuilders["Icarus " + k + " " + c] = () => Room(kind); }
    }

    // Points a key-card generator of the zone at these rooms and gives it what its object holds: its LockedDoor, the
    // yellow and red key-card door blockers and keys (the door's and the key's first child holds its part), the vendor
    // room prefab that ends the level, its exit and the vendor's terminals (Four's with the plain key card's door).
    public static void Equip(LevelGeoGenerator geo, ref GameObject door, ref GameObject key, ref GameObject door2, ref GameObject key2)
    {
        bool keyDoor = geo is LevelGeoGeneratorIcarusFour;
        Register();
        geo.startingNode = geo.endingNode = StartScene;
        geo.roomIndexStart = StartScene + 1;
        geo.TotalRooms = RoomCount;
        geo.gameObject.AddComponent<LockedDoor>();
        door = door2 = LevelRooms.Prefab("Key Door", d => new GameObject("Door").AddComponent<LockedDoor>().transform.SetParent(d.transform));
        key = LevelRooms.Prefab("Yellow Key", k => new GameObject("YellowKeyCard").AddComponent<KeyCard>().transform.SetParent(k.transform));
        key2 = LevelRooms.Prefab("Red Key", k => new GameObject("RedKeyCard").AddComponent<KeyCard>().transform.SetParent(k.transform));
        geo.VendorNodes.Add(LevelRooms.Prefab(keyDoor ? "Icarus Four Vendor Room" : "Icarus Vendor Room", p =>
        {
            var vendor = Room("Tee", typeof(LevelNodePropable));
            vendor.transform.SetParent(p.transform);
            var map = vendor.GetComponentInChildren<MapRoomController>(true).gameObject;   // its mini-map outline hidden until the player stands in the
            vendor.MapUIOutline = map; map.SetActive(false);                          // room, as FinalizePlacement leaves the generator's rooms (this one is placed later)
            ExitPieces.Tube(vendor.transform, new Vector3(0f, 0f, 2f));   // the level's exit
            var pos = LevelEconomy.Terminals(vendor.transform, MerchantPOS.Zone.Icarus);   // along the north wall (the Tee's doorways are S, E, W), facing in
            pos.transform.localPosition = new Vector3(2f, 0f, 5.5f);
            pos.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            if (!keyDoor) return;   // Four's level lays the plain key card too (LevelContents), whose end room door is this room's
            var blocker = DoorPrefabs.KeyDoor("Blocker", Vector3.zero);
            blocker.transform.SetParent(vendor.transform, false);
            blocker.transform.localPosition = new Vector3(0f, 0f, -5.5f);
        }).transform.GetChild(0).gameObject);
    }

    // The Icarus Two level's rooms, as its scene holds them: the player's start room first (the generator's room loading
    // takes the scene's first room as the level's start, its second as the end), then the grid layout's top room
    // (the manager's gridLyout.TopNode: the room the generator builds from, kept as the level's end when it unloads, so it
    // is the end room with the exit tube), the open keypad door room, whose keypad doorway is locked and framed to
    // fit only the keypad doorway of the closing keypad door room, that "Closed" room (a plain doorway on its other
    // end), and the rooms that fill the rest. Their doorways are indexed, as the scene bakes them; the rooms are kept
    // unmirrored (NoFlip), as a mirrored room's side doorways would face out of it.
    static readonly Vector2 KeypadDoor = new Vector2(LevelRooms.DoorSize, LevelRooms.DoorSize + 1);
    const string TwoName = "Icarus Two";
    static void IcarusTwoRooms(LevelGenManager manager)
    {
        var rooms = new System.Collections.Generic.List<LevelNode1> { StartRoom() };
        var top = Room("End");
        top.transform.position = new Vector3(0f, 0f, 200f);   // kept when the level unloads: away from where the next level starts
        manager.gridLyout.TopNode = top;
        var open = Room("Cross");
        open.name = "Open Keypad Room";
        var keypad = open.GetComponentsInChildren<DoorWay1>().First(d => d.transform.parent.name.EndsWith("E"));
        keypad.Locked = true;
        keypad.Dimension = KeypadDoor;
        var closed = Room("Hall");
        closed.name = "Closed Keypad Room";
        closed.GetComponentsInChildren<DoorWay1>().First(d => d.transform.parent.name.EndsWith("N")).Dimension = KeypadDoor;
        rooms.AddRange(new[] { top, open, closed });
        foreach (var kind in new[] { "Cross", "Tee", "Big Room", "Long Hall" }) rooms.Add(Room(kind));
        foreach (var node in rooms) { node.indexSelf(); node.gameObject.AddComponent<NoFlip>(); }
    }

    // The start room with doorways on three walls: a dead end would leave the generator's last rooms no doorway to fill. Its
    // pivot lies where the room prefab has it: a quick save's load puts the loading-in tube (11.07, -2, -43.7) from it,
    // facing +x (src/LevelGenManager.cs SpawnLoadTube, Icarus level 2), which stands on the floor 2 m in from the west and
    // south walls, clear of the west doorway.
    static LevelNode1 StartRoom()
    {
        var node = LevelRooms.BuildRoom("Start", 12, 12, "NEW");
        foreach (var d in node.GetComponentsInChildren<DoorWay1>()) d.DoorID = "DoorWay";
        IcarusMerchant.Build(node);   // the merchant's shop under it
        ZoneStartRooms.MovePivot(node, new Vector3(15.07f, -2f, -39.7f));
        return node;
    }

    // Level 2's generator in the game scene loads the level's scene, which lays these rooms.
    static void SetupIcarusTwo(LevelGeoGenerator geo)
    {
        var scenes = SceneManager.BuildScenes;
        if (!scenes.Contains(TwoName)) scenes.Add(TwoName);
        SceneManager.SceneBuilders[TwoName] = () => IcarusTwoRooms(LevelGenManager.TheLevelGenManager);
        geo.startingNode = geo.endingNode = scenes.IndexOf(TwoName);
        geo.TotalRooms = 0;
    }

    // The rooms laid straight in the game scene, for a generator that loads no room scene of its own (an index past the
    // build's scenes, that the host holds nothing for).
    public static void LayIcarusTwo(LevelGenManager manager)
    {
        IcarusTwoRooms(manager);
        var geo = manager.GeoGenerator[1];
        geo.startingNode = geo.endingNode = SceneManager.BuildScenes.Count;
        geo.TotalRooms = 0;
    }
}
