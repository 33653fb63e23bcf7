using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CanyonBlockadeAndPizzaGeneratorTests : SceneTest
    {
        static List<string> Layout(LevelGeoGenerator geo) =>
            geo.PlacedNodes.SelectMany(b => b).Select(n => n.name + n.transform.position + n.transform.eulerAngles).ToList();

        // Frames until the "Generate Geo" step is done.
        static void RunGeo(LevelGenManager manager)
        {
            manager.GenerateLevel();
            for (int i = 0; i < 600 && manager.GetCurrentStep < 1; i++) Engine.RunFrames(1);
        }

        static LevelGeoGeneratorCanyonBlockade Canyon(string seed)
        {
            var manager = LevelHost.NewManager(seed, 4, 4, 2, typeof(LevelGeoGeneratorCanyonBlockade));
            var geo = CanyonRooms.Setup(manager);
            UnityEngine.Random.InitState(7);
            RunGeo(manager);
            return geo;
        }

        static LevelGeoGeneratorPizza Pizza(string seed)
        {
            LevelRooms.Furnishings["Start"] = room => new GameObject("PizzaStart").transform.SetParent(room.transform, false);
            // The end room (where the save tube goes) is entered through an 8x gate only the big room has, so it never
            // closes the start room's one way out.
            LevelRooms.Furnishings["End"] = room => room.transform.Find("Door 4x4 S").name = "Door 8x8 S";
            LevelRooms.Furnishings["Big Room"] = room => room.transform.Find("Door 4x4 E").name = "Door 8x8 E";
            PizzaManController.ThePizzaMan = null;
            var manager = LevelHost.NewManager(seed, 26, 4, 2, typeof(LevelGeoGeneratorPizza));
            StrafeMan_Controller.playerComponent.HudGameObject = new GameObject("HUD");
            var geo = (LevelGeoGeneratorPizza)manager.CurrentGeoGenerator;
            geo.pizzaman = MiniGameScenes.BuildPizzaMan(Vector3.zero, MiniGameScenes.PrefabHolder("[pizza man prefab]")).gameObject;
            geo.StartPreviouslyExists = true;
            geo.TotalRooms = LevelRooms.RoomCount - 1; // nor the dead-end closet
            geo.DoorsToReset = new List<DoorWay1>();
            geo.RoomMin = 3;
            geo.RoomMax = 5;
            
            UnityEngine.Random.InitState(7);
            manager.GenerateLevel();
            for (int i = 0; i < 900 && manager.GetCurrentStep < manager.GetTotalSteps; i++) Engine.RunFrames(1);
            return geo;
        }

        // The canyon blockade generator lays the seeded rooms off the start room, each joined door on door, and moves the
        // blockade fence onto the first room of the second branch, the one past the blockade; the same seed lays the same
        // level. Seeds that each hung once (a room drawn twice, a mirrored room's side doorways) now finish.
        [Fact]
        public void CanyonBlockadeSeedsItsLevelAndSetsTheBlockadeOnTheSecondBranch()
        {
            List<string> layout = null;
            foreach (var seed in new[] { "1055", "16838", "135623", "1055" })
            {
                Engine.Reset();
                var geo = Canyon(seed);
                Assert.Equal("Start", geo.PlacedNodes[0][0].name);
                Assert.Equal(geo.PlacedNodes[1][0].transform.position, geo.Blockade.transform.position);
                Assert.True(geo.CurrentlyPlacedNodes.Count >= 5);
                foreach (var link in geo.CurrentlyPlacedNodes.SelectMany(n => n.getNeighbors))
                    Assert.True(Vector3.Distance(link.neighborDoor.transform.position, link.neighborDoor.attachedTo.transform.position) < 0.01f);
                if (layout == null) layout = Layout(geo);
            }
            Assert.Equal(layout, Layout(LevelGenManager.TheLevelGenManager.CurrentGeoGenerator));
        }

        // Seven passes laid on Normal (two rooms at least before the blockade) with a pod spread of one: the pods drawn fit the
        // passes they are drawn from, so the level is laid (the count was drawn from the passes' indices, and the draw never
        // ended); the branches count the start room among the rooms laid.
        [Fact]
        public void CanyonBlockadeWithANarrowPodSpreadLaysItsLevel()
        {
            var manager = LevelHost.NewManager("1055", 4, 4, 2, typeof(LevelGeoGeneratorCanyonBlockade));
            var geo = CanyonRooms.Setup(manager, 2);
            geo.PodMax = 1;
            RunGeo(manager);
            Assert.Equal(1, manager.GetCurrentStep);
            Assert.Equal(7, geo.CurrentlyPlacedNodes.Count);   // the start room and six passes on the branches, the last pass laid left out
            Assert.Equal(geo.PlacedNodes[1][0].transform.position, geo.Blockade.transform.position);
        }

        // On Hard only two rooms past the start are drawn (at least the two before the blockade that the start asks for): the
        // blockade is drawn no shallower than that depth, so its index stays on the rooms laid (it fell below the first) and
        // the level is laid, the start room on the main branch.
        [Fact]
        public void CanyonBlockadeOnHardWithFewRoomsKeepsItsDepth()
        {
            var manager = LevelHost.NewManager("1055", 4, 4, 2, typeof(LevelGeoGeneratorCanyonBlockade));
            var geo = CanyonRooms.Setup(manager, 2);
            manager.DifficultyOfGenerator = Difficulty.Hard;
            UnityEngine.Random.InitState(5);
            RunGeo(manager);
            Assert.Equal("Start", geo.PlacedNodes[0][0].name);
            Assert.Equal(geo.PlacedNodes[1][0].transform.position, geo.Blockade.transform.position);
            Assert.Same(geo.PlacedNodes[0].Last(), geo.EndNode);
        }

        // A pass with one doorway that fits none (8x8) joins nowhere: the pass starts over on a clear layout, and the level is
        // laid without it, each room joined once.
        [Fact]
        public void CanyonBlockadeStartsOverWhenARoomJoinsNowhere()
        {
            LevelRooms.Furnishings["Long Hall"] = room => { Object.DestroyImmediate(room.transform.Find("Door 4x4 N").gameObject); room.transform.Find("Door 4x4 S").name = "Door 8x8 S"; };
            var geo = Canyon("1055");
            Assert.Equal(1, LevelGenManager.TheLevelGenManager.GetCurrentStep);
            Assert.DoesNotContain(geo.CurrentlyPlacedNodes, n => n.name == "Canyon Long Hall");
            Assert.Equal(geo.CurrentlyPlacedNodes.Count, geo.CurrentlyPlacedNodes.Distinct().Count());
        }

        // Pete's level: the pizza generator spawns Pete's rig, lays the rooms off the start room, and once the level is done
        // Pete stands on the start room's "PizzaStart" marker, kept through level unloads (on seeds that each hung once).
        [Fact]
        public void PizzaGeneratorLaysTheLevelAndPutsPeteOnTheStartMarker()
        {
            foreach (var seed in new[] { "1002", "16838", "72271" })
            {
                Engine.Reset();
                var geo = Pizza(seed);
                var pete = PizzaManController.ThePizzaMan;
                Assert.Equal(LevelGenManager.TheLevelGenManager.GetTotalSteps, LevelGenManager.TheLevelGenManager.GetCurrentStep);
                Assert.Equal("Start", geo.PlacedNodes[0][0].name);
                Assert.NotEmpty(geo.PlacedNodes[1]);
                Assert.All(geo.PlacedNodes[1], n => Assert.NotEmpty(n.getNeighbors));
                Assert.True(Vector3.Distance(geo.PlacedNodes[0][0].transform.Find("PizzaStart").position, pete.transform.position) < 0.1f);
                Assert.False(StrafeMan_Controller.playerComponent.gameObject.activeSelf);
            }
        }
    }
}
