// The doors and level props that the zones' room prefabs hold, built from the real classes: the start room's floor
// hatches (the zone level's own one stands open) and doorway number plate, the canyon start room's jump pad (with the spline an enemy rides from it), the Icarus rooms' sliding door on their
// south doorway, and the complex elevator's door at its foot.
using System.Linq;
using UnityEngine;
using Zone = LevelGenManager.eCurrentZone;

public static class LevelDoors
{
    static bool s_Furnished;
    static LevelDoors() { Engine.ResetHooks += () => s_Furnished = false; }

    public static void Register()
    {
        foreach (var clip in new[] { "JumpPad_Ambience_Loopable", "JumpPad_01", "JumpPad_02", "JumpPad_03" })   // the pad's sounds (blank)
        {
            var name = clip;
            Resources.HostAssets["AudioClips/" + name] = () => AudioClip.Create(name, 4410, 1, 44100, false);
        }
        if (s_Furnished) return;
        s_Furnished = true;
        LevelRooms.Furnish("Start", room =>
        {
            if (!ZoneLevels.OwnLevel) return;
            Hatches(room);
            Numbers(room);
            if (In(Zone.Canyon)) Pad(room, new Vector3(3.5f, 0f, 3.5f));
        });
        foreach (var kind in new[] { "Tee", "Cross", "Big Room" })
            LevelRooms.Furnish(kind, room =>
            {
                if (!In(Zone.Icarus)) return;
                var doorway = room.GetComponentsInChildren<DoorWay1>().FirstOrDefault(d => d.transform.parent.name.EndsWith("S"));
                if (doorway != null) SlidingDoor(room, doorway.transform);
            });
        LevelRooms.Furnish("Corner Left", room =>   // after LevelSetPieceContents has built the complex's elevator
        {
            var platform = room.GetComponentInChildren<ElevatorPlatform>();
            if (platform != null) ElevatorDoor(platform, room);
        });
    }

    static bool In(Zone zone) { return ZoneLevels.OwnLevel && ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel) == zone; }

    static GameObject Trigger(GameObject go, Vector3 center, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = center;
        box.size = size;
        return go;
    }

    // A door leaf whose legacy clip opens it in its first half and shuts it in its second (the door scripts hold it there).
    static GameObject Leaf(GameObject door)
    {
        var leaf = FirstScene.Child(door, "DoorLeaf");
        leaf.AddComponent<Animation>().clip = new AnimationClip { name = "DoorOpenClose", length = 2f };
        door.GetComponent<AudioSource>().clip = FirstScene.Silence;   // the door script's required sound
        return leaf;
    }

    // The zone's three floor hatches by the start room's east wall; HatchController opens the one of the zone's level.
    static void Hatches(LevelNode1 room)
    {
        var holder = FirstScene.Child(room.gameObject, "Hatches", new Vector3(5f, 0f, 0f));
        holder.SetActive(false);
        var hatches = holder.AddComponent<HatchController>();
        hatches.Hatches = Enumerable.Range(1, 3).Select(i => FirstScene.Child(holder, "Hatch" + i, new Vector3(0f, 0f, 2f * (i - 2)))).ToArray();
        holder.SetActive(true);
    }

    // The number plate over the start room's doorway; DoorNumbers shows the zone level's number on it.
    static void Numbers(LevelNode1 room)
    {
        var plate = FirstScene.Child(room.gameObject, "DoorNumbers", new Vector3(0f, LevelRooms.DoorSize + 0.5f, 5.7f));
        plate.SetActive(false);
        var numbers = plate.AddComponent<DoorNumbers>();
        numbers.MeshRenderers = new[] { plate.AddComponent<MeshRenderer>() };
        numbers.Mats = Enumerable.Range(1, 3).Select(i => FirstScene.Mat("Door Number " + i)).ToArray();
        plate.SetActive(true);
    }

    // A jump pad on the floor: its model, its burst, and the trigger over it that throws the player up.
    static void Pad(LevelNode1 room, Vector3 at)
    {
        var go = FirstScene.Child(room.gameObject, "JumpPad", at);
        go.SetActive(false);
        Trigger(go, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 2f));
        var pad = go.AddComponent<JumpPad>();
        pad.JumpPadModel = FirstScene.Child(go, "JumpPadModel");
        pad.JumpPadModel.AddComponent<Animator>();
        pad.FxObject = FirstScene.Child(go, "JumpPadFx");
        pad.FxObject.SetActive(false);
        var spline = FirstScene.Child(go, "JumpPadSpline");   // the arc an enemy on the pad rides, out over the room
        spline.AddComponent<PlaygroundSplines.PlaygroundSpline>().SetPoints(Vector3.zero, Vector3.up * 6f, new Vector3(0f, 6f, -4f), new Vector3(0f, 0f, -6f));
        pad.rider = spline.AddComponent<SplineRider>();
        go.SetActive(true);
    }

    // A sliding door across the doorway that opens while the player stands in it.
    static void SlidingDoor(LevelNode1 room, Transform doorway)
    {
        var go = FirstScene.Child(room.gameObject, "SlidingDoor");
        go.transform.position = doorway.position;   // the doorway stands on the floor
        go.SetActive(false);
        Trigger(go, new Vector3(0f, 2f, 0f), new Vector3(4f, 4f, 3f));
        var door = go.AddComponent<Door_Open_Close>();
        door.animToTrigger = Leaf(go);
        go.SetActive(true);
    }

    // The elevator's door at its foot, by the bottom call trigger: it opens to the player when the platform is down, and
    // calls the platform when it is away.
    static void ElevatorDoor(ElevatorPlatform platform, LevelNode1 room)
    {
        var go = FirstScene.Child(room.gameObject, "ElevatorDoor", platform.BottomOutsideTrigger.transform.localPosition + Vector3.down);
        go.SetActive(false);
        Trigger(go, new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 2f));
        var door = go.AddComponent<ElevatorDoor>();
        door.animToTrigger = Leaf(go);
        door.platform = platform;
        go.SetActive(true);
    }
}
