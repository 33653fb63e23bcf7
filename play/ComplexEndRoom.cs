// The complex generator's end room as the game scene's generator object holds it, built from the real classes: the end
// room prefab (EndNodes) that its end cap lays beyond a free doorway of the main path's last room, furnished as the zone's
// end room (the slide, the vendor...), its doorway as far back from its centre as the cap sets it out (35).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ComplexEndRoom
{
    const float Reach = 35f;

    // Points the level's complex generator at the common rooms, its scenes holding no end room (the cap lays its own), with
    // no side branch nor the dead-end closet, so the main path's last room keeps a free doorway for the cap; no laser gates.
    public static void Equip(LevelGenManager manager, LevelGeoGeneratorComplex geo)
    {
        geo.endingNode = geo.startingNode;
        geo.SecondPassCount = 0;
        geo.Skip = new[] { SceneManager.BuildScenes.IndexOf("Room Closet") };
        geo.LaserDoorDepths = new int[0];
        manager.StartGenerating += () => { if (manager.CurrentGeoGenerator == geo) geo.EndNodes = new List<GameObject> { Prefab() }; };
        if (s_Furnished) return;
        s_Furnished = true;
        foreach (var name in Rooms) LevelRooms.Furnish(name, Unmirrored);
    }

    // The complex zone's rooms are laid unmirrored, as a mirrored room's side doorways turn into the room: the cap sets its
    // end room out along the last room's doorway's facing, and level 11, drawing only the rooms 10 did not lay (src's
    // AdjustValidNodes: the five it left), could join no chain of them once each had been mirrored (a mirror is
    // never undone, src/LevelNode1.cs:311) and was laid again without end.
    static readonly string[] Rooms = { "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room" };
    static bool s_Furnished;
    static ComplexEndRoom() { Engine.ResetHooks += () => s_Furnished = false; }
    static void Unmirrored(LevelNode1 room)
    {
        if (ZoneLevels.OwnLevel && ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel) == LevelGenManager.eCurrentZone.Complex && room.GetComponent<NoFlip>() == null)
            room.gameObject.AddComponent<NoFlip>();
    }

    // The level's end room prefab, furnished for the level being built (its zone's end room pieces, the player's slide
    // rider), built again for each generation in place of the last one.
    static GameObject s_Holder;
    static GameObject Prefab()
    {
        if (s_Holder != null) Object.Destroy(s_Holder);
        s_Holder = LevelRooms.NewPrefab("Complex End " + LevelGenManager.CurrentLevel);
        var room = LevelRooms.BuildRoom("End", 12f, Reach * 2f, "S", nodeType: typeof(LevelNodePropable));
        room.transform.SetParent(s_Holder.transform, false);
        return room.gameObject;
    }
}
