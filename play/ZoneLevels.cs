// Each level of a run in its own zone, as the game scene's level generator holds them, built from the real classes: per
// level the zone's generator class and room scenes, each zone's exit in its end rooms (Icarus exit tube, canyon exit
// area, cave train, complex slide), the next level's landing in its start rooms, the scene lighting the loaders switch,
// and the boss in level 13's end room.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zone = LevelGenManager.eCurrentZone;

public static class ZoneLevels
{
    const string CanyonEnd = "Canyon End";
    static bool s_Furnished;
    static LevelGenManager s_Manager;   // the generator this builds: the zones' furnishings are for its levels only
    static ZoneLevels() { Engine.ResetHooks += () => { s_Furnished = false; s_Manager = null; }; }
    public static bool OwnLevel { get { return s_Manager != null && LevelGenManager.TheLevelGenManager == s_Manager; } }

    // The zone of a level, as LevelGenManager.CurrentZone splits the levels (read here without its achievement side effects).
    public static Zone ZoneOf(int level)
    {
        if (level <= 3) return Zone.Icarus;
        if (level <= 6) return Zone.Canyon;
        if (level <= 9) return Zone.Cave;
        if (level <= 13) return Zone.Complex;
        if (level <= 17) return Zone.SpeedZone;
        return level < 26 ? Zone.Murderzone : Zone.Pete;
    }

    // The generator class of each level: the canyon's on 4 and 6, its blockade generator on 5 (CanyonRooms), the cave's three on 7-9 (the cave loader reads the cave
    // generator's lights), the complex generator on the complex's 10 (the cave train comes into it, its kept rooms
    // skipped; its end cap the slide's room, ComplexEndRoom), the sprawls on 11 and 12, the boss generator on 13, Pete's
    // pizza generator from 26 on, Icarus's own on 1-3 (IcarusRooms); the rest lay the common rooms with the plain generator.
    public static Type GeneratorType(int level)
    {
        switch (level)
        {
            case 4: case 6: return typeof(LevelGeoGeneratorCanyon);
            case 5: return typeof(LevelGeoGeneratorCanyonBlockade);
            case 7: return typeof(LevelGeoGeneratorCave);
            case 8: return typeof(LevelGeoGeneratorCaveTwo);
            case 9: return typeof(LevelGeoGeneratorCaveThree);
            case 10: return typeof(LevelGeoGeneratorComplex);
            case 12: return typeof(LevelGeoGeneratorSprawl);
            case 11: return typeof(LevelGeoGeneratorPartialSprawl);
            case 13: return typeof(BossGenerator);
        }
        if (IcarusRooms.Generators.ContainsKey(level)) return IcarusRooms.Generators[level];
        return level >= 26 ? typeof(LevelGeoGeneratorPizza) : typeof(LevelGeoGenerator);
    }

    // The zone rooms' scenes, the canyon's end room (in by one doorway, on by the other), and what the common start and end
    // rooms hold in each zone: its exit in the end room, the landing of the way in in the start room.
    public static void Register()
    {
        CanyonRooms.Register();
        CaveRooms.Register();
        Resources.HostAssets["Save Tube/save_tube_loading_in"] = () => LevelRooms.Prefab("save_tube_loading_in", HubMachines.LoadTube);   // where a quick-save load starts
        if (!SceneManager.BuildScenes.Contains(CanyonEnd)) SceneManager.BuildScenes.Add(CanyonEnd);
        SceneManager.SceneBuilders[CanyonEnd] = () => LevelRooms.BuildRoom("End", 12, 12, "SN");
        if (s_Furnished) return;
        s_Furnished = true;
        LevelRooms.Furnish("End", FurnishEnd);
        LevelRooms.Furnish("Start", FurnishStart);
    }

    static void FurnishEnd(LevelNode1 room)
    {
        if (!OwnLevel) return;
        int level = LevelGenManager.CurrentLevel;
        if (level != 13) room.transform.position = Vector3.down * 1000f;   // the scene's room lies away from the level until the generator lays it, its exit's triggers off the player's way
        switch (LevelGenManager.CurrentZone)
        {
            case Zone.Icarus: ExitPieces.Tube(room.transform, new Vector3(0f, 0f, 2f)); break;
            case Zone.Canyon: JumpMap.CanyonExit(room.transform); break;
            case Zone.Cave: CaveTrain.Station(room, 9f); break;
            case Zone.Complex:
                if (level == 13) BossEndRoom.Ending(JobyBoss.Add(BossFight.Build()));
                else ComplexSlides.Exit(room, StrafeMan_Controller.playerGameObject);
                break;
        }
    }

    // The pod's landing spot in Icarus levels and the canyon's first (where the pod from level 3 crashes, beside the barrel
    // its blast throws), the train's rails in the cave and the complex's first, the slide's landing in the complex.
    static void FurnishStart(LevelNode1 room)
    {
        if (!OwnLevel) return;
        int level = LevelGenManager.CurrentLevel;
        ZoneSpawn(room, level);
        switch (LevelGenManager.CurrentZone)
        {
            case Zone.Icarus: ExitPieces.LandingSpot(room.transform, level, new Vector3(0f, 0f, -2f)); break;
            case Zone.Canyon:   // past 4 a load stands in the exit area the previous level's end room left (SpawnLoadTube marks it loaded): by the south wall
                if (level != 4) { if (LevelGenManager.LoadQuickSave) JumpMap.CanyonExit(room.transform).transform.localPosition = new Vector3(0f, 1f, -5f); break; }
                ExitPieces.LandingSpot(room.transform, level, new Vector3(0f, 0f, -2f));
                var barrel = GameObject.CreatePrimitive(PrimitiveType.Cube);
                barrel.name = "BarrelThatFlies";
                barrel.transform.SetParent(room.transform, false);
                barrel.transform.localPosition = new Vector3(2f, 0.5f, -2f);
                barrel.AddComponent<Rigidbody>().isKinematic = true;
                break;
            case Zone.Cave: CaveTrain.Landing(room); break;
            case Zone.Complex:
                if (level == 10) CaveTrain.Landing(room);   // the cave's train brings the player into the complex
                else ComplexSlides.Landing(room);
                break;
        }
    }

    // The spot in a zone level's start room that the hub's teleporter puts the player at, by the name its code looks for
    // (canyon "21Spawn", cave "3-1", complex "4-1", the boss's level 13 too; Icarus's start rooms have the teleporter's exit or the pod's tube).
    static void ZoneSpawn(LevelNode1 room, int level)
    {
        var zone = ZoneOf(level);
        string name = zone == Zone.Canyon ? "21Spawn" : zone == Zone.Cave ? "3-1" : zone == Zone.Complex ? "4-1" : null;
        if (name != null) FirstScene.Child(room.gameObject, name, new Vector3(0f, 0.1f, -3f));
    }

    // The game scene's level generator: LevelRooms' generator object with each level's generator class, each pointed at
    // its zone's rooms, the zone's enemy spawner on the cave levels, and the scene lighting the exits switch.
    public static LevelGenManager BuildGenerator(string seed = "")
    {
        Register();
        var manager = s_Manager = LevelRooms.BuildGenerator(seed, levelGeoType: GeneratorType, activate: false);
        for (int i = 0; i < manager.GeoGenerator.Length; i++) Equip(manager, i + 1);
        MiniGameScenes.BuildLighting().transform.SetParent(manager.transform);
        manager.gameObject.SetActive(true);
        return manager;
    }

    static void Equip(LevelGenManager manager, int level)
    {
        var geo = manager.GeoGenerator[level - 1];
        if (geo is LevelGeoGeneratorComplex) ComplexEndRoom.Equip(manager, (LevelGeoGeneratorComplex)geo);
        switch (ZoneOf(level))
        {
            case Zone.Icarus: IcarusRooms.Setup(manager, level); break;
            case Zone.Canyon:
                if (geo is LevelGeoGeneratorCanyonBlockade)   // two rooms at least before the blockade: its main branch then ends past the
                {                                               // start room; the pods' spread as wide as the rooms
                    CanyonRooms.Setup(manager, 2);
                    ((LevelGeoGeneratorCanyonBlockade)geo).PodMax = 10;
                    CanyonRooms.ExitAtEnd(manager, geo);
                    break;
                }
                geo.startingNode = CanyonRooms.StartScene;
                geo.endingNode = SceneManager.BuildScenes.IndexOf(CanyonEnd);
                geo.roomIndexStart = CanyonRooms.StartScene + 1;
                geo.TotalRooms = SceneManager.BuildScenes.Count(s => s.StartsWith("Canyon ")) - 2;   // the passes, less the start and end rooms
                break;
            case Zone.Cave:
                geo.gameObject.AddComponent<LevelEnemySpawningCave>();
                CaveRooms.Setup<LevelGeoGeneratorCave>(manager);
                break;
        }
    }
}
