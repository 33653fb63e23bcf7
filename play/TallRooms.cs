// The zones' tall rooms and the enemies that need their drop, built from the real classes: in canyon levels the wide
// rooms rise to 40 m, their walls holding the acid wretch's, the wall hive's and the old hive's spots (the wall hive lets
// out jellyfish, the old one jellies and blood bags, the insect hive bees) and their floors the big jellyfish's; in cave levels they rise to 10 m for the carrier's wall spots. Each family joins
// its zone's early spawn tasks, so the level's own spawning places it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zone = LevelGenManager.eCurrentZone;

public static class TallRooms
{
    // The rooms wide enough for a wretch's or a jellyfish's flight (the halls are 8 m across).
    public static readonly string[] Rooms = { "Corner Left", "Corner Right", "Tee", "Cross", "Big Room" };
    public const float CanyonHeight = 40f, CaveHeight = 10f;
    static bool s_Furnished;
    static TallRooms() { Engine.ResetHooks += () => s_Furnished = false; }

    public static void Register()
    {
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            var manager = Object.FindObjectOfType<LevelGenManager>();
            for (int level = 4; level <= 9; level++)
                manager.EarlySpawnablesForPathing[level - 1].ToSpawnInLevel.AddRange(level <= 6
                    ? new[] { new SpawnTask(AcidWretch(), 1, 1), new SpawnTask(WallHive(), 1, 2), new SpawnTask(OldHive(), 1, 1), new SpawnTask(BigJelly(), 1, 2), new SpawnTask(InsectHives.Hive(), 1, 1) }
                    : new[] { new SpawnTask(Carrier(), 2, 3) });
        };
        if (s_Furnished) return;
        s_Furnished = true;
        foreach (var room in Rooms) LevelRooms.Furnish(room, Furnish);
    }

    // A canyon or cave room of the start's own level: raised, its spawners of the wall families baked again on the tall
    // shell (the canyon's 40 m walls on a 4 m grid; the cave's on a 3 m one, whose spots lie 2.5 m under the ceiling), and
    // the big jellyfish's spots.
    static void Furnish(LevelNode1 room)
    {
        if (!ZoneLevels.OwnLevel) return;
        var zone = ZoneLevels.ZoneOf(LevelGenManager.CurrentLevel);
        if (zone != Zone.Canyon && zone != Zone.Cave) return;
        Raise(room, zone == Zone.Canyon ? CanyonHeight : CaveHeight);
        foreach (var thing in zone == Zone.Canyon ? new[] { AcidWretch(), WallHive(), OldHive(), InsectHives.Hive() } : new[] { Carrier() })
        {
            foreach (var low in room.GetComponents<Spawner1>().Where(s => s.ObjectToSpawn == thing).ToList()) Object.DestroyImmediate(low);
            LevelRooms.BakeSpawner(room, thing, zone == Zone.Canyon ? 4f : 3f);
        }
        if (zone == Zone.Canyon) JellySpots(room);
    }

    // The room's shell raised to the given height: its bounds, overlap box, walls and lintels reach up to it, the ceiling
    // on top. Its bounds trigger goes on the Ignore Raycast layer, as its overlap box: the level geometry queries (layer 0,
    // the big jellyfish's hover room) see its walls, not its volume.
    internal static void Raise(LevelNode1 room, float height)
    {
        room.gameObject.layer = 2;
        var rise = Vector3.up * (height - LevelRooms.Height);
        var bounds = room.GetComponent<BoxCollider>();
        bounds.center += rise / 2;
        bounds.size += rise;
        foreach (Transform part in room.transform)
        {
            if (part.name == "Ceiling") part.localPosition += rise;
            else if (part.name == "Overlap" || part.name.StartsWith("Wall ") || part.name.StartsWith("Lintel "))
            {
                part.GetComponent<BoxCollider>().size += rise;
                part.localPosition += rise / 2;
            }
        }
    }

    // The big jellyfish bakes no spots of its own: it rises from the level's standard biped spots (its SpawnID), so its
    // spawner holds those of the room's first standard biped spawner, as ExperimentalGunGenerator finds one.
    static void JellySpots(LevelNode1 room)
    {
        var jelly = BigJelly();
        var biped = room.GetComponents<Spawner1>().FirstOrDefault(s => s.ObjectToSpawn != null && s.ObjectToSpawn != jelly && s.spawnsBySector.Count > 0
            && (s.ObjectToSpawn.GetComponent(typeof(ISpawnable)) as ISpawnable)?.SpawnID == "Standard-Biped");   // a held thing's wrapper has none
        if (biped == null) return;
        var spawner = room.GetComponents<Spawner1>().FirstOrDefault(s => s.ObjectToSpawn == jelly) ?? room.gameObject.AddComponent<Spawner1>();
        spawner.ObjectToSpawn = jelly;
        spawner.MyNode = room;
        var spots = new Serializable.SerializableList();
        spots.myList.AddRange(biped.spawnsBySector[0].myList.Select(v => new ValidSpawn(jelly, v.Rotation, v.GetPositionInRoom(), room, spawner)));
        spawner.spawnsBySector = new List<Serializable.SerializableList> { spots };
    }

    // The acid wretch, a flyer: no gravity pulls it off its perch.
    public static GameObject AcidWretch() => LevelContents.Asset("AcidWretch", () =>
    {
        var go = EnemyPrefabs.AcidWretch(Vector3.zero);
        var wretch = go.GetComponent<Enemy_Controller>();
        wretch.DropChance = 0.5f;
        wretch.PhysicsGravityModifier = 0f;
        return EnemyTrees.AcidWretch(go);
    });

    // The wall hive: a new one every 2 to 4 s while it sees the player, each a jellyfish.
    public static GameObject WallHive() => LevelContents.Asset("Hive1", () =>
    {
        var hive = EnemyPrefabs.WallHive(Vector3.zero, Quaternion.identity, Jelly());
        hive.MinTimeBetweenSpawns = hive.timeBetweenSpawns = 2f;
        hive.MaxTimeBetweenSpawns = 4f;
        return hive.gameObject;
    });

    // The old hive: it lets out, while the player is within 30 m, old path-following jellies and blood bags by turns.
    public static GameObject OldHive() => LevelContents.Asset("Hive", () =>
    {
        var hive = EnemyPrefabs.OldHive(Vector3.zero, LevelContents.Asset("JellyAi", EnemyPrefabs.JellyAi));
        hive.bloodbag = LevelContents.Asset("BloodBag", () => EnemyPrefabs.BloodBag(Vector3.zero));
        hive.spawnsBloodbag = true;
        return hive.gameObject;
    });

    public static GameObject Jelly() => LevelContents.Asset("JellyFish", () => EnemyPrefabs.Jelly(typeof(JellyFish), Vector3.zero));
    public static GameObject BigJelly() => LevelContents.Asset("BigJellyFish", () => EnemyPrefabs.Jelly(typeof(BigJellyFish), Vector3.zero));

    public static GameObject Carrier() => LevelContents.Asset("Carrier", () =>
    {
        var go = EnemyPrefabs.Carrier(Vector3.zero);
        go.GetComponent<Enemy_Controller>().DropChance = 0.5f;
        return EnemyTrees.Carrier(go);
    });
}
