using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CaveAndSprawlGeneratorTests : SceneTest
    {
        static List<string> Layout(LevelGeoGenerator geo) =>
            geo.PlacedNodes.SelectMany(b => b).Select(n => n.name + n.transform.position + n.transform.eulerAngles).ToList();

        static void RunGeo(LevelGenManager manager)
        {
            UnityEngine.Random.InitState(7);
            manager.GenerateLevel();
            for (int i = 0; i < 600 && manager.GetCurrentStep < 1; i++) Engine.RunFrames(1);
            Assert.True(manager.GetCurrentStep >= 1);
        }

        static LevelGeoGeneratorCave Cave(string seed)
        {
            var manager = LevelHost.NewManager(seed, 4, 3, 1, typeof(LevelGeoGeneratorCave));
            var geo = CaveRooms.Setup<LevelGeoGeneratorCave>(manager);
            RunGeo(manager);
            return geo;
        }

        // A cave level lays the seeded rooms from the start room to the end room; the train track piece (class G) and the
        // fuse room (class F) load with the level but never join the random layout. The same seed lays the same level.
        [Fact]
        public void CaveSeedsItsLevelAndKeepsTrackAndFuseRoomsOutOfTheLayout()
        {
            var geo = Cave("1003");
            var layout = Layout(geo);
            Assert.Equal("Start", geo.PlacedNodes[0][0].name);
            Assert.Equal("End", geo.PlacedNodes[0].Last().name);
            Assert.Equal(5, geo.PlacedNodes[0].Count);
            var loaded = Object.FindObjectsOfType<LevelNode1>();
            Assert.Contains(loaded, n => n.name == "Track");
            Assert.Contains(loaded, n => n.name == "Fuse Room");
            Assert.DoesNotContain(geo.CurrentlyPlacedNodes, n => n.nodeClass == LevelNode1.NodeClass.F || n.nodeClass == LevelNode1.NodeClass.G);
            Engine.Reset();
            Assert.Equal(layout, Layout(Cave("1003")));
        }

        static LevelGeoGeneratorSprawl Sprawl(string seed)
        {
            var manager = LevelHost.NewManager(seed, 1, 3, 1, typeof(LevelGeoGeneratorSprawl));
            CaveRooms.Register();
            var geo = (LevelGeoGeneratorSprawl)manager.CurrentGeoGenerator;
            geo.BonusRange = new[] { CaveRooms.TrackScene };
            geo.singleLevelAdditions = new[] { CaveRooms.FuseScene };
            RunGeo(manager);
            return geo;
        }

        // The sprawl generator draws its rooms from the level's room range only: its bonus and single-level rooms are never
        // loaded; the seeded rooms are laid from the start room to the end room, the same seed laying the same level.
        [Fact]
        public void SprawlDrawsOnlyItsRoomRangeAndSeedsItsLevel()
        {
            var geo = Sprawl("1003");
            var layout = Layout(geo);
            Assert.Equal("Start", geo.PlacedNodes[0][0].name);
            Assert.Equal("End", geo.PlacedNodes[0].Last().name);
            Assert.Equal(5, geo.PlacedNodes[0].Count);
            Assert.DoesNotContain(Object.FindObjectsOfType<LevelNode1>(), n => n.name == "Track" || n.name == "Fuse Room");
            Engine.Reset();
            Assert.Equal(layout, Layout(Sprawl("1003")));
        }

        // A closet tried on a hall whose north doorway a big room blocks: when the north doorway is drawn first, the closet is
        // still tried on the south one and joins there.
        [Fact]
        public void SprawlTriesEveryDoorwayOfTheRoomItJoinsOnto()
        {
            var manager = LevelHost.NewManager("1003", 1, 3, 1, typeof(LevelGeoGeneratorSprawl));
            var tryJoin = typeof(LevelGeoGeneratorSprawl).GetMethod("TryExhuastAllPermutations", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var blocker = LevelRooms.BuildRoom("Big Room");
            blocker.transform.position = new Vector3(0, 0, 20);
            blocker.indexSelf();
            for (int i = 0; i < 6; i++)
            {
                var hall = LevelRooms.BuildRoom("Hall");
                var closet = LevelRooms.BuildRoom("Closet");
                hall.indexSelf();
                closet.indexSelf();
                Assert.True((bool)tryJoin.Invoke(manager.CurrentGeoGenerator, new object[] { hall, closet, new List<LevelNode1> { blocker } }));
                Assert.True(closet.transform.position.z < -8);
                Object.DestroyImmediate(hall.gameObject);
                Object.DestroyImmediate(closet.gameObject);
            }
        }

        // Once the level is built the cave picks the lights of its rooms and runs them on its flicker wave (here, as a scene
        // would set it, between dark and full): a room's lamp dims below its own intensity, a lamp outside the rooms keeps it.
        [Fact]
        public void CaveFlickersOnlyTheLightsOfItsRooms()
        {
            LevelRooms.Furnishings["Start"] = room => { var l = new GameObject("Lamp").AddComponent<Light>(); l.transform.SetParent(room.transform, false); l.intensity = 2; };
            var outside = new GameObject("Street Lamp").AddComponent<Light>();
            outside.intensity = 2;
            var manager = LevelHost.NewManager("1003", 4, 3, 1, typeof(LevelGeoGeneratorCave));
            var geo = CaveRooms.Setup<LevelGeoGeneratorCave>(manager);
            geo.phaseBase = 0.5f;
            UnityEngine.Random.InitState(7);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);
            Engine.RunFrames(30);
            var lamp = geo.PlacedNodes[0][0].GetComponentInChildren<Light>();
            Assert.InRange(lamp.intensity, 0f, 1.99f);
            Assert.Equal(2f, outside.intensity);
        }
    }
}
