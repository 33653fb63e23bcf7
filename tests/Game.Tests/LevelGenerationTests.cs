/*
 * Tests of the seeded level generator. Each test clears the generator's static state, builds a
 * bare inactive player and a generator through LevelRooms, then steps Engine frames until the
 * manager's current step reaches its total, and inspects the rooms it placed. Layout turns the
 * placed rooms into strings so that two whole levels can be compared as lists. Because the manager
 * and player slots are statics shared across tests, NewManager must run before any build so that
 * no earlier test's manager, forced level or restart flags carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelGenerationTests : SceneTest
    {
        // The player the level's code reads: its controller, event handler and head lamp (the full rig is not needed here).
        static StrafeMan_Controller Player()
        {
            var go = new GameObject("Player");
            // In Unity, components added to an inactive object are not woken until it is
            // activated, so the added scripts here only serve as fields the level code reads.
            go.SetActive(false);
            var player = go.AddComponent<StrafeMan_Controller>();
            player.myEventHandler = go.AddComponent<vp_FPPlayerEventHandler>();
            player.HeadLamp = new GameObject("HeadLamp");
            player.HeadLamp.transform.SetParent(go.transform);
            player.LoadingBars = LevelRooms.Prefab("LoadingBars", bars => new GameObject("Tip").transform.SetParent(bars.transform));
            // Both static player slots point at this one controller, so level code reading either
            // slot finds the same rig.
            StrafeMan_Controller.OriginalStrafeman = player;
            StrafeMan_Controller.playerComponent = player;
            return player;
        }

        static LevelGenManager NewManager(string seed, int level = 1)
        {
            // Clearing these statics stops GenerateLevel from reusing an earlier manager, forcing
            // a level, or taking the quick-restart or quick-save path.
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = LevelGenManager.LoadQuickSave = false;
            Player();
            var manager = LevelRooms.BuildGenerator(seed, level);
            // One frame lets the new manager's startup run before the caller starts generation.
            Engine.RunFrames(1);
            return manager;
        }

        // Frames until every generation step has run (the last, FinalizeLevel, also needs the player's full rig).
        static void RunSteps(LevelGenManager manager)
        {
            // The 3000-frame cap turns a stalled step into a failed assertion below rather than a
            // hang.
            for (int i = 0; i < 3000 && manager.GetCurrentStep < manager.GetTotalSteps; i++) Engine.RunFrames(1);
            Assert.Equal(manager.GetTotalSteps, manager.GetCurrentStep);
        }

        static List<string> Layout(LevelGeoGenerator geo)
        {
            // Gives one string per room (name, position, Euler angles and scale) in branch order
            // and then placement order, so an equality check also checks the order of placement.
            return geo.PlacedNodes.SelectMany(b => b).Select(n => n.name + " " + n.transform.position + " " + n.transform.eulerAngles + " " + n.transform.localScale).ToList();
        }

        static List<string> Generate(string seed, int level)
        {
            var manager = NewManager(seed, level);
            manager.GenerateLevel();
            RunSteps(manager);
            return Layout(manager.CurrentGeoGenerator);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(4)]
        [InlineData(7)]
        [InlineData(10)]
        public void SeededLevelChainsRoomsFromStartToEndThroughJoinedDoors(int level)
        {
            var manager = NewManager("1234", level);
            manager.GenerateLevel();
            RunSteps(manager);

            var geo = manager.CurrentGeoGenerator;
            var main = geo.PlacedNodes[0];
            // The main branch is the start and end rooms plus three rooms between them; branch 1
            // holds exactly one room.
            Assert.Equal(2 + 3, main.Count);
            Assert.Same(geo.StartNode, main[0]);
            Assert.Same(geo.EndNode, main[main.Count - 1]);
            Assert.Single(geo.PlacedNodes[1]);
            for (int i = 1; i < main.Count; i++)
            {
                // Single requires exactly one link from each room to the next room in the chain.
                var link = main[i - 1].getNeighbors.Single(l => l.neighborNode == main[i]);
                var door = link.neighborDoor;
                Assert.Same(main[i - 1], door.attachedTo.myLevelNode);
                // Joined doors must sit within 0.01 units of each other; a dot product below -0.99
                // means they face each other to within about 8 degrees.
                Assert.True(Vector3.Distance(door.transform.position, door.attachedTo.transform.position) < 0.01f);
                Assert.True(Vector3.Dot(door.transform.forward, door.attachedTo.transform.forward) < -0.99f);
            }
            var placed = geo.CurrentlyPlacedNodes;
            // The overlap check uses each room's child named Overlap, not its main bounds;
            // comparing only pairs with j > i skips self-pairs and repeats.
            var overlaps = placed.Select(n => n.transform.Find("Overlap").GetComponent<BoxCollider>().bounds).ToList();
            for (int i = 0; i < overlaps.Count; i++)
                for (int j = i + 1; j < overlaps.Count; j++)
                    Assert.False(overlaps[i].Intersects(overlaps[j]), placed[i].name + " overlaps " + placed[j].name);
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets, so any room
            // left unplaced, including a prefab, must be inactive.
            Assert.All(FindUnplaced(placed), n => Assert.False(n.gameObject.activeSelf));
        }

        static IEnumerable<LevelNode1> FindUnplaced(List<LevelNode1> placed)
        {
            return Resources.FindObjectsOfTypeAll<LevelNode1>().Where(n => !placed.Contains(n));
        }

        [Fact]
        public void SameSeedGivesSameLevelAndOtherSeedAnother()
        {
            var first = Generate("1234", 1);
            // Engine.Reset clears the scene so that the second run builds from nothing, exactly
            // like the first.
            Engine.Reset();
            Assert.Equal(first, Generate("1234", 1));
            Engine.Reset();
            Assert.NotEqual(first, Generate("98765", 1));
        }
    
        [Fact]
        public void StepSubscribersRunAndNextLevelReplacesTheUnloadedOne()
        {
            var manager = NewManager("4242");
            int geoDone = 0;
            LevelGenManager.SubscribeToStep("Generate Geo", () => geoDone++);
            // A subscriber to an unknown step name never runs; if it did, the count would be 101.
            LevelGenManager.SubscribeToStep("No Such Step", () => geoDone += 100);
            manager.GenerateLevel();
            RunSteps(manager);
            Assert.Equal(1, geoDone);

            var oldRooms = manager.CurrentGeoGenerator.CurrentlyPlacedNodes;
            var oldEnd = manager.CurrentGeoGenerator.EndNode.gameObject;
            manager.UnloadLevel();
            for (int i = 0; i < 3000 && manager.isUnloading; i++) Engine.RunFrames(1);
            Assert.False(manager.isUnloading);
            // Unity's overloaded == reports destroyed objects as null, so every old room except
            // the end room must be gone.
            Assert.All(oldRooms.Where(n => n.gameObject != oldEnd), n => Assert.True(n == null));
            // The end room's object survives the unload, but its LevelNode1 component is removed.
            Assert.True(oldEnd != null && oldEnd.GetComponent<LevelNode1>() == null);
            Assert.True(StrafeMan_Controller.playerComponent != null && GameObject.Find("Seedtext") != null);

            manager.BuildNextLevel();
            // CurrentLevel is already 2 as soon as BuildNextLevel returns, before any step has
            // run.
            Assert.Equal(2, LevelGenManager.CurrentLevel);
            RunSteps(manager);
            var geo = manager.CurrentGeoGenerator;
            Assert.Same(manager.GeoGenerator[1], geo);
            Assert.Equal(5, geo.PlacedNodes[0].Count);
            // Only active objects are found, so this proves that no room from level 1 remains.
            Assert.Equal(geo.CurrentlyPlacedNodes.Count, UnityEngine.Object.FindObjectsOfType<LevelNode1>().Length);
        }
    
        [Fact]
        public void NavigationBoundsCoverThePlacedRoomsAndRoomsBakeAPointGraph()
        {
            var manager = NewManager("77");
            manager.GenerateLevel();
            RunSteps(manager);
            // Graph 0 must be the recast graph and graph 2 the point graph.
            var recast = (Pathfinding.RecastGraph)AstarPath.active.graphs[0];
            // The 0.01 padding keeps a room's min and max corners, which lie exactly on the
            // graph's edge, counting as inside.
            var graphBounds = new Bounds(recast.forcedBoundsCenter, recast.forcedBoundsSize + Vector3.one * 0.01f);
            foreach (var room in manager.CurrentGeoGenerator.CurrentlyPlacedNodes)
            {
                Assert.True(graphBounds.Contains(room.myBasicBounds.bounds.min) && graphBounds.Contains(room.myBasicBounds.bounds.max), room.name);
            }
            Assert.True(((Pathfinding.PointGraph)AstarPath.active.graphs[2]).useBakedDataInLevelNodes);

            var closet = LevelRooms.BuildRoom("Closet");
            // The closet stands at x = 100, yet the points are checked to lie within 4 units of
            // the origin, so the baked positions are local to the sector.
            closet.transform.position = new Vector3(100, 0, 0);
            var points = PointGraphGen.BakePointGraph(closet.GetComponent<SECTR_Sector>(), 2f, 6);
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.True(Mathf.Abs(p.Position.x) < 4 && Mathf.Abs(p.Position.z) < 4 && p.Position.y > 0 && p.Position.y < LevelRooms.Height, p.Position.ToString()));
            Assert.All(points, p => Assert.NotEmpty(p.Connections));
            // Serialising and then deserialising must give back every position and every
            // connection list in the same order.
            var copy = PointGraphGen.DeserializeBakedPointGraph(PointGraphGen.SerializeBakedPointGraph(points, 2f));
            Assert.Equal(points.Select(p => p.Position), copy.Select(p => p.Position));
            Assert.Equal(points.Select(p => string.Join(",", p.Connections)), copy.Select(p => string.Join(",", p.Connections)));
        }
    }
}
