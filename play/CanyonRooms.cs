// The canyon zone's room scenes and its blockade generator's scene data, as the game's scenes would hold them, built from the real classes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class CanyonRooms
{
    // Passes of two to four doorways on LevelRooms' shells. The start room's way out is a start doorway; the tee's east
    // doorway is an end doorway, with the blocker collider that walls it off, off until the generator lays the room.
    static readonly string[] Passes = { "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room" };
    const string Prefix = "Canyon ";
    public static int StartScene { get { return SceneManager.BuildScenes.IndexOf(Prefix + "Start"); } }

    public static void Register()
    {
        LevelRooms.Register();
        if (StartScene < 0)
            foreach (var r in new[] { "Start" }.Concat(Passes)) SceneManager.BuildScenes.Add(Prefix + r);
        SceneManager.SceneBuilders[Prefix + "Start"] = () => { var start = LevelRooms.BuildRoom("Start"); Mark(start, "N", typeof(Doorway1_StartDoor)); CanyonMerchant.Build(start); ZoneStartRooms.Pivot(start); };
        foreach (var p in Passes)
        {
            var pass = p;
            SceneManager.SceneBuilders[Prefix + p] = () =>
            {
                // Named by its scene: the generator books a room's uses by its name (src/LevelNode1.cs:774), so a pass named
                // as an Icarus room had its uses booked to that room, and level 5's draw (src/LevelGenManager.cs:2184) then
                // took the passes level 4 had laid for unused ones and left out the rest.
                var room = LevelRooms.BuildRoom(pass);
                room.name = Prefix + pass;
                Mark(room, pass == "Tee" ? "E" : null, typeof(Doorway1_EndDoor));
                EscapePod(room);
            };
        }
    }

    // A crashed escape pod in the pass's south-west corner: the blockade generator picks some passes' pods, and each picked
    // pod puts a bench and food on its two spots (EscapePodSpawnable.SpawnAllPods).
    static void EscapePod(LevelNode1 room)
    {
        var bounds = room.GetComponent<BoxCollider>();
        var pod = FirstScene.Child(room.gameObject, "EscapePod", new Vector3(bounds.center.x - bounds.size.x / 2 + 2f, bounds.center.y - bounds.size.y / 2, bounds.center.z - bounds.size.z / 2 + 2f));
        pod.SetActive(false);
        var spawnable = pod.AddComponent<EscapePodSpawnable>();
        spawnable.BenchPosition = FirstScene.Child(pod, "BenchPosition").transform;
        spawnable.FoodPosition = FirstScene.Child(pod, "FoodPosition", new Vector3(1.5f, 0f, 0f)).transform;
        spawnable.BenchPrefab = LevelContents.Bench();
        spawnable.FoodPrefab = LevelContents.Asset("Food", LevelEconomy.Food);
        pod.SetActive(true);
    }

    // Makes the room's doorway on that side a start or end doorway; an end doorway's blocker spans the opening. The
    // pieces are kept unmirrored (NoFlip), as a mirrored room's side doorways would face out of it.
    static void Mark(LevelNode1 room, string side, Type type)
    {
        room.gameObject.AddComponent<NoFlip>();
        if (side == null) return;
        var old = room.transform.Find("Door 4x4 " + side).GetComponentInChildren<DoorWay1>();
        var go = old.gameObject;
        var dimension = old.Dimension;
        var id = old.DoorID;
        UnityEngine.Object.DestroyImmediate(old);
        var door = (DoorWay1)go.AddComponent(type);
        door.Dimension = dimension;
        door.DoorID = id;
        var end = door as Doorway1_EndDoor;
        if (end == null) return;
        var blocker = new GameObject("End Door Blocker");
        blocker.transform.SetParent(go.transform, false);
        var box = blocker.AddComponent<BoxCollider>();
        box.center = new Vector3(0, LevelRooms.DoorSize / 2, 0);
        box.size = new Vector3(LevelRooms.DoorSize, LevelRooms.DoorSize, 0.5f);
        box.enabled = false;
        end.ColliderReference = box;
    }

    // The canyon levels' generators lay these rooms: from the start room, at least minDepth rooms before the blockade,
    // pods drawn from the last stretch, the blockade fence moved onto the second branch's first room.
    public static LevelGeoGeneratorCanyonBlockade Setup(LevelGenManager manager, int minDepth = 1, bool secondBranch = true)
    {
        Register();
        var blockade = new GameObject("Blockade");
        foreach (var geo in manager.GeoGenerator.OfType<LevelGeoGeneratorCanyonBlockade>())
        {
            geo.startingNode = StartScene;
            geo.endingNode = StartScene; // no end room: the level goes on past the blockade
            geo.roomIndexStart = StartScene + 1;
            geo.TotalRooms = Passes.Length;
            geo.StartPreviouslyExists = true;
            geo.minDepthForBlockade = minDepth;
            geo.PodMin = 0;
            geo.PodMax = 2;
            geo.useSecondBranch = secondBranch;
            geo.Blockade = blockade;
            geo.DoorsToReset = new List<DoorWay1>();
        }
        return manager.CurrentGeoGenerator as LevelGeoGeneratorCanyonBlockade;
    }

    // The blockade generator's level ends on its main branch's last room (its EndNode: the room its beacons lead to, the one
    // the unload keeps as the next level's start); its rooms are drawn in a random order, so the exit area is brought into
    // that room once the rooms are laid, out of the one a level laid again ended on.
    public static void ExitAtEnd(LevelGenManager manager, LevelGeoGenerator geo)
    {
        CanyonLoader exit = null;
        manager.StartGenerating += () =>
        {
            if (manager.CurrentGeoGenerator != geo || !ZoneLevels.OwnLevel) return;
            LevelGenManager.SubscribeToStep("Generate Geo", () =>
            {
                if (exit != null) { UnityEngine.Object.Destroy(exit.Screen.gameObject); UnityEngine.Object.Destroy(exit.gameObject); }
                exit = JumpMap.CanyonExit(geo.EndNode.transform);
            });
        };
    }
}
