/*
 * Tests of placing spawnables such as rocks in generated levels. LevelHost is the shared setup: it
 * clears the generator statics, builds a bare inactive player, and passes the pass counts and
 * geometry type on to LevelRooms.BuildGenerator; RunSteps then steps frames until every generation
 * step is done. The tests bake spawn spots in a single room and check RuntimeSpawnTest, then
 * furnish every room kind with a baked rock spawner and check a full level's rocks against the
 * baked spots, the rooms' owner records and the seed. A last test unloads a speed-zone level and
 * rebuilds it from its saved data. Rocks() reduces the scene's rocks to one sorted string list, so
 * that two runs can be compared whole.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A level generator with the player the level's code reads, as the game scene holds them.
    static class LevelHost
    {
        public static LevelGenManager NewManager(string seed, int level = 1, int firstPass = 3, int secondPass = 1, System.Type geoType = null)
        {
            // These statics outlive a test; clearing them keeps the new build from reusing an
            // earlier manager, a forced level or a restart path.
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = LevelGenManager.LoadQuickSave = false;
            var go = new GameObject("Player");
            go.SetActive(false);
            var player = go.AddComponent<StrafeMan_Controller>();
            player.myEventHandler = go.AddComponent<vp_FPPlayerEventHandler>();
            player.HeadLamp = new GameObject("HeadLamp");
            player.HeadLamp.transform.SetParent(go.transform);
            player.LoadingBars = LevelRooms.Prefab("LoadingBars", bars => new GameObject("Tip").transform.SetParent(bars.transform));
            // One controller fills both static player slots.
            StrafeMan_Controller.OriginalStrafeman = StrafeMan_Controller.playerComponent = player;
            var manager = LevelRooms.BuildGenerator(seed, level, firstPass, secondPass, geoType);
            Engine.RunFrames(1);
            return manager;
        }

        public static void RunSteps(LevelGenManager manager)
        {
            // The 3000-frame cap turns a stalled step into a failed assertion below rather than a
            // hang.
            for (int i = 0; i < 3000 && manager.GetCurrentStep < manager.GetTotalSteps; i++) Engine.RunFrames(1);
            Assert.Equal(manager.GetTotalSteps, manager.GetCurrentStep);
        }
    }

    public class LevelPopulationTests : SceneTest
    {
        // A rock spawner in a room whose floor has the rock's material: baking keeps floor spots only, in the room's space.
        [Fact]
        public void SpawnerBakesGroundSpotsAndRuntimeTestKeepsRocksApart()
        {
            var rock = LevelRooms.Prefab("Rock", go => go.AddComponent<RockSpawnable>()).GetComponent<RockSpawnable>();
            var stone = new Material(Shader.Find("Standard"));
            // Only surfaces rendered with this material count as ground on which a rock can spawn.
            rock.MatsICanSpawnOn = new[] { stone };
            var room = LevelRooms.BuildRoom("Big Room");
            // The room sits at x = 50, yet the spots are later checked to be within 10 units of
            // the origin, which shows they are stored in the room's own space.
            room.transform.position = new Vector3(50, 0, 0);
            room.transform.Find("Floor").GetComponent<MeshRenderer>().sharedMaterial = stone;   // the blood-mapped floor's renderer
            room.indexSelf();
            var spawner = room.gameObject.AddComponent<Spawner1>();
            spawner.ObjectToSpawn = rock.gameObject;
            spawner.MyNode = room;
            spawner.Spacing = 2f;
            // The spacing assertion below uses 3 units, the same value as StorageThreshold.
            spawner.StorageThreshold = 3f;
            spawner.OffSet = Vector3.one;
            Physics.queriesHitTriggers = false; // the project's physics setting: room bounds are triggers

            spawner.BakeSpawns(false);

            Assert.NotEmpty(spawner.AllSpawns);
            // Every baked spot sits at a height of 0.3, checked to two decimal places.
            Assert.All(spawner.AllSpawns, s => Assert.Equal(0.3f, s.Position.y, 2));
            Assert.All(spawner.AllSpawns, s => Assert.True(Mathf.Abs(s.Position.x) < 10 && Mathf.Abs(s.Position.z) < 10));
            var spots = spawner.AllSpawns.Select(s => s.GetPositionInRoom()).ToList();
            // For each spot, no other spot may lie within 3 units.
            Assert.All(spots, p => Assert.DoesNotContain(spots, q => q != p && Vector3.Distance(p, q) < 3f));

            // FinalizePlacement runs before the runtime checks below.
            room.FinalizePlacement();
            var first = spawner.AllSpawns[0];
            room.nodeClass = LevelNode1.NodeClass.B;
            // The same spot is refused while the room's class is B and accepted when it is A.
            Assert.False(rock.RuntimeSpawnTest(first, rock.gameObject));
            room.nodeClass = LevelNode1.NodeClass.A;
            Assert.True(rock.RuntimeSpawnTest(first, rock.gameObject));
            var placed = Object.Instantiate(rock.gameObject, first.GetPositionInRoom(), first.Rotation);
            room.giveOwner(placed.GetComponent<RockSpawnable>());
            // Once a rock stands on the spot and the room owns it, the spot is refused, so a
            // second rock cannot be placed on top of the first.
            Assert.False(rock.RuntimeSpawnTest(first, rock.gameObject));
        }

        // Every room prefab holds a rock spawner baked on its stone floor; the level spawns 4 to 6 rocks.
        static GameObject FurnishRocks(LevelGenManager manager)
        {
            var stone = new Material(Shader.Find("Standard"));
            var rock = LevelRooms.Prefab("Rock", go =>
            {
                go.AddComponent<RockSpawnable>().MatsICanSpawnOn = new[] { stone };
                // Three inactive variants of equal weight are added as children; Rocks() later
                // names the single one that is active on each placed rock.
                go.AddComponent<WeightedRandom>().PossibleObjects = new[] { "Rock A", "Rock B", "Rock C" }.Select(n =>
                {
                    var v = new GameObject(n);
                    v.transform.SetParent(go.transform, false);
                    v.SetActive(false);
                    return new WeightedRandom.WeightedObject { Obj = v, Weight = 1 };
                }).ToArray();
            });
            foreach (var name in new[] { "Start", "End", "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room", "Closet" })
                LevelRooms.Furnishings[name] = room =>
                {
                    // The floor is given a renderer in the stone material before baking, so the
                    // bake finds spawnable ground in every room.
                    room.transform.Find("Floor").gameObject.AddComponent<MeshRenderer>().sharedMaterial = stone;
                    LevelRooms.BakeSpawner(room, rock);
                };
            // Every enemy spawner of the manager receives the rock task.
            foreach (var spawning in manager.EnemySpawner)
                spawning.ToSpawnInLevel.Add(new SpawnTask(rock, 4, 6));
            return rock;
        }

        static List<string> Rocks()
        {
            return Object.FindObjectsOfType<RockSpawnable>().Select(r => r.transform.position + " " + r.transform.eulerAngles
                + " " + r.GetComponentsInChildren<Transform>().Single(t => t.parent == r.transform && t.gameObject.activeSelf).name).OrderBy(s => s).ToList();
        }

        [Fact]
        public void GeneratedLevelPlacesRocksOnBakedSpotsTheSameForTheSameSeed()
        {
            var manager = LevelHost.NewManager("1234");
            FurnishRocks(manager);
            var spots = new List<Vector3>(); // the baked spots of rooms that take rocks (the level drops its spawners at the end)
            // The spots are captured at the SpawnEnemies step, before the spawners are dropped;
            // rooms of class B are skipped, and each spot is lowered by 0.5 to the height at which
            // a placed rock's transform ends up.
            LevelGenManager.SubscribeToStep("SpawnEnemies", () => spots.AddRange(Object.FindObjectsOfType<Spawner1>()
                .Where(s => s.MyNode.nodeClass != LevelNode1.NodeClass.B).SelectMany(s => s.AllSpawns).Select(s => s.GetPositionInRoom() + Vector3.down * 0.5f)));
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var rocks = Object.FindObjectsOfType<RockSpawnable>();
            Assert.InRange(rocks.Length, 4, 6);
            var rooms = manager.CurrentGeoGenerator.CurrentlyPlacedNodes;
            Assert.All(rocks, r => Assert.Contains(spots, p => Vector3.Distance(p, r.transform.position) < 0.01f));
            // Each rock must be listed under RockSpawnable in some placed room's
            // RuntimeSpawnables.
            Assert.All(rocks, r => Assert.Contains(rooms, n => n.RuntimeSpawnables.ContainsKey(typeof(RockSpawnable)) && n.RuntimeSpawnables[typeof(RockSpawnable)].Contains(r.gameObject)));
            var first = Rocks();

            // After Engine.Reset the second run repeats the full setup; equal signatures mean the
            // same seed gave the same positions, rotations and variants.
            Engine.Reset();
            FirstScene.Register();
            var again = LevelHost.NewManager("1234");
            FurnishRocks(again);
            again.GenerateLevel();
            LevelHost.RunSteps(again);
            Assert.Equal(first, Rocks());
        }

        // The speed zone saves its first level and, on the next run, rebuilds the rooms from the saved data and respawns
        // the recorded spawnables where they stood, each set up from its recorded random state.
        [Fact]
        public void SpeedZoneRunRebuildsTheSavedLevelWithItsRocks()
        {
            var manager = LevelHost.NewManager("555", 14);
            FurnishRocks(manager);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);
            // Each branch is recorded as a list of room names and positions, so the rebuilt level
            // can be compared branch by branch.
            var rooms = manager.CurrentGeoGenerator.PlacedNodes.Select(b => b.Select(n => n.name + " " + n.transform.position).ToList()).ToList();
            var rocks = Rocks();
            Assert.NotEmpty(rocks);

            manager.UnloadLevelForTeleport();
            for (int i = 0; i < 3000 && manager.isUnloading; i++) Engine.RunFrames(1);
            // Unloading for the teleport must destroy every rock.
            Assert.Empty(Object.FindObjectsOfType<RockSpawnable>());
            // SpeedZoneRun is set to 1 before RebuildLevel, so the rebuild takes the second-run
            // path.
            LevelGenManager.SpeedZoneRun = 1;
            manager.RebuildLevel();
            LevelHost.RunSteps(manager);

            Assert.Equal(rooms, manager.CurrentGeoGenerator.PlacedNodes.Select(b => b.Select(n => n.name + " " + n.transform.position).ToList()).ToList());
            // Equal signatures show that each rock came back where it stood, with the same
            // rotation and the same active variant.
            Assert.Equal(rocks, Rocks());
        }
    }
}
