using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class CanyonBlockadeLevelTests : SceneTest
    {
        // Level 5, as the start builds it, is laid by the canyon blockade generator: it ends on its main branch's last room,
        // which holds the exit area; walking in, the next level is built around that room, the one the unload keeps, and
        // books its own end room. The passes' escape pods it picked hold their food (and a bench beside).
        [Fact]
        public void BlockadeLevelsExitRoomStandsAsTheNextLevelsStart()
        {
            var manager = ZoneLevelTests.ZoneLevel(5, out var player, "55");
            var geo = Assert.IsType<LevelGeoGeneratorCanyonBlockade>(manager.CurrentGeoGenerator);
            Assert.Same(geo.PlacedNodes[0].Last(), geo.EndNode);
            Assert.Contains(Object.FindObjectsOfType<EscapePodSpawnable>(), pod => pod.GetComponentInChildren<FoodPickUp>() != null);
            var exit = geo.EndNode.GetComponentInChildren<CanyonLoader>();
            Assert.Single(Object.FindObjectsOfType<CanyonLoader>());
            ZoneLevelTests.TakeCanyonExit(manager, exit, player);
            Assert.True(LevelGenManager.CurrentLevel > 5);
            Assert.Same(exit.transform.root.GetComponent<LevelNode1>(), manager.CurrentGeoGenerator.StartNode);
            var end = manager.CurrentGeoGenerator.EndNode;
            Assert.Equal(end.name, manager.LevelsUsed.Single(u => u.LevelIndex == end.gameObject.scene.buildIndex).Name);
        }

        // In a run the Icarus levels book their rooms before the canyon's: level 4's passes are booked as their own, so its
        // exit leads to a level 5 drawn from every pass (booked to the Icarus rooms of their kind, they seemed unused, the
        // draw left out the rest, and the blockade ran out of rooms: level 5 never came).
        [Fact]
        public void LevelFoursPassesAreBookedAsTheirOwnAfterTheIcarusRoomsSoItsExitBuildsLevelFive()
        {
            var manager = ZoneLevelTests.ZoneLevel(4, out var player, before: m =>
            {
                foreach (var kind in new[] { "Tee", "Cross", "Big Room" })
                    m.RecordLevelUseID(SceneManager.BuildScenes.IndexOf("Icarus " + kind + " 1"), kind, LevelNode1.NodeClass.A);
            });
            var passes = manager.CurrentGeoGenerator.CurrentlyPlacedNodes.Where(n => n != null && n.name != "Start" && n.name != "End");
            var booked = manager.LevelsUsed.Where(u => u.TimesUsed > 0 && u.LevelIndex > CanyonRooms.StartScene && u.LevelIndex <= CanyonRooms.StartScene + 7);   // the seven passes
            Assert.Equal(passes.Select(n => n.name).OrderBy(n => n), booked.Select(u => u.Name).OrderBy(n => n));
            var exit = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<CanyonLoader>();
            ZoneLevelTests.TakeCanyonExit(manager, exit, player);
            Assert.Equal(5, LevelGenManager.CurrentLevel);
            Assert.IsType<LevelGeoGeneratorCanyonBlockade>(manager.CurrentGeoGenerator);
        }
    }
}
