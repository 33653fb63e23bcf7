// The start rooms' pivots on zone levels 3-12, as their room prefabs have them: a quick save's load puts the loading-in tube
// at a fixed spot from the start room's pivot (src/LevelGenManager.cs SpawnLoadTube), so each pivot lies where that spot
// falls on the room's floor, 2.5 m in from two walls, its door facing the room, clear of the doorway and the room's
// pieces. The room stands where it stood: its parts move by the pivot's offset and its root back by as much (while the
// layout's first pass holds: a retry puts the start room's root back at the origin, and the level then stands shifted).
// The sprawls (11, 12), whose first pass fails on most seeds, are pivoted on a load only, their root left at the origin
// where the retry puts it, the level shifted by the pivot from the start: the room moved later would leave its lift's
// bottom trigger and path where the lift's Start found them.
using System.Collections.Generic;
using UnityEngine;

public static class ZoneStartRooms
{
    // Per level: the tube's spot from the pivot (SpawnLoadTube), and where on the 12x12 room's floor it stands.
    static readonly Dictionary<int, Vector3[]> Spots = new Dictionary<int, Vector3[]>
    {
        { 3, new[] { new Vector3(-10.5f, 6f, 23.75f), new Vector3(3.5f, 0f, -3.5f) } },   // Icarus Three's, facing -x
        { 4, new[] { new Vector3(-27.18f, -11.6f, -34.2f), new Vector3(-3.5f, 0f, 3f) } },    // facing -z
        { 5, new[] { new Vector3(2.1f, -10.5f, -18.85f), new Vector3(-3.5f, 0f, -3.5f) } },
        { 6, new[] { new Vector3(-12.203f, 14.718f, -4.28f), new Vector3(-3.5f, 0f, 3.5f) } },
        { 7, new[] { new Vector3(36.27f, -11.5f, -37.2f), new Vector3(-3.5f, 0f, -3.5f) } },
        { 8, new[] { new Vector3(1.04f, 7.98f, 60f), new Vector3(-3.5f, 0f, 3f) } },
        { 9, new[] { new Vector3(19.75f, 5.25f, 10.25f), new Vector3(3.5f, 0f, -3.5f) } },
        { 10, new[] { new Vector3(4.854f, 2.5f, -14.03f), new Vector3(-3.5f, 0f, -3.5f) } },
        { 11, new[] { new Vector3(79.98f, 20.16f, -115f), new Vector3(-3.5f, 0f, -3.5f) } },
        { 12, new[] { new Vector3(25.8f, -4.5f, 16.7f), new Vector3(-3.5f, 0f, -3.5f) } },
    };
    static bool s_Registered;
    static ZoneStartRooms() { Engine.ResetHooks += () => s_Registered = false; }

    // After all else the start room holds (FirstScene registers this last; the canyon's start room once its merchant stands in it).
    public static void Register()
    {
        if (s_Registered) return;
        s_Registered = true;
        LevelRooms.Furnish("Start", room => { if (ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel) != LevelGenManager.eCurrentZone.Canyon) Pivot(room); });
    }

    public static void Pivot(LevelNode1 room)
    {
        Vector3[] spot;
        if (!ZoneLevels.OwnLevel || !Spots.TryGetValue(LevelGenManager.CurrentLevel, out spot)) return;
        var geo = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
        bool sprawl = geo is LevelGeoGeneratorSprawl || geo is LevelGeoGeneratorPartialSprawl;
        if (sprawl && !LevelGenManager.LoadQuickSave) return;
        var pivot = spot[0] - spot[1];
        MovePivot(room, pivot);
        if (!sprawl) room.transform.position -= pivot;
    }

    // Puts the room's pivot at -offset from where it was: its parts and bounds box move by offset from the root.
    public static void MovePivot(LevelNode1 room, Vector3 offset)
    {
        foreach (Transform part in room.transform) part.localPosition += offset;
        room.GetComponent<BoxCollider>().center += offset;
    }
}
