// The zone generators that end their level on a room of their own (Icarus's key-card generators, the complex generator),
// as the game scene's generator object holds them: their rooms, their key-card prefabs, and the end room prefab they
// hang off the main path's last room, holding the zone's exit, built from the real classes.
using UnityEngine;

public static class ZoneGenerators
{
    // Points a level's key-card or complex generator at its zone's rooms (its scenes hold no end room: it hangs its own).
    public static void Equip(LevelGeoGenerator geo)
    {
        var four = geo as LevelGeoGeneratorIcarusFour;
        var three = geo as LevelGeoGeneratorIcarusThree;
        if (four != null)
        {
            IcarusRooms.Equip(geo, ref four.DOORBLOCKER, ref four.KeyCard, ref four.DOORBLOCKER2, ref four.KeyCard2);
            geo.FirstPassCount = geo.MinNumOfNodes = 4;
            geo.SecondPassCount = 2;
            four.MinDistanceForSecondBranch = four.MinDistanceForThirdBranch = 1;
            four.MaxDistanceForSecondBranch = four.MaxDistanceForThirdBranch = 3;
        }
        else if (three != null)
        {
            IcarusRooms.Equip(geo, ref three.DOORBLOCKER, ref three.KeyCard, ref three.DOORBLOCKER2, ref three.KeyCard2);
            geo.SecondPassCount = 13;   // its key branches are drawn 3 to 4 and 6 to 13 doors deep
        }
        else if (geo is LevelGeoGeneratorComplex)
        {
            geo.endingNode = geo.startingNode;
            // No side branch nor the dead-end closet: the main path's last room keeps a free doorway for the end cap.
            geo.SecondPassCount = 0;
            geo.Skip = new[] { UnityEngine.SceneManagement.SceneManager.BuildScenes.IndexOf("Room Closet") };
        }
    }

    // As a level starts generating: the end room its generator hangs (the key-card generators' vendor room, the complex's
    // end cap), furnished as the zone's end room (its exit, vendor...), its doorway as far back from its centre as the
    // generator sets it out from the last room's doorway (Icarus Three 30, Icarus Four and complex 35), so the two doorways meet.
    public static void Prepare(LevelGenManager manager)
    {
        var geo = manager.CurrentGeoGenerator;
        float reach = geo is LevelGeoGeneratorComplex || geo is LevelGeoGeneratorIcarusFour ? 35f : geo is LevelGeoGeneratorIcarusThree ? 30f : 0f;
        if (reach == 0f) return;
        var holder = LevelRooms.NewPrefab("End Room " + LevelGenManager.CurrentLevel);
        var room = LevelRooms.BuildRoom("End", 12f, reach * 2f, "S", nodeType: typeof(LevelNodePropable));
        room.transform.SetParent(holder.transform, false);
        if (room.GetComponent<NoFlip>() == null) room.gameObject.AddComponent<NoFlip>();   // unmirrored: its doorway stays where it meets
        if (geo is LevelGeoGeneratorComplex) geo.EndNodes = new System.Collections.Generic.List<GameObject> { room.gameObject };
        else
        {
            foreach (var d in room.GetComponentsInChildren<DoorWay1>()) d.DoorID = "DoorWay";
            geo.VendorNodes.Clear();
            geo.VendorNodes.Add(room.gameObject);
        }
    }
}
