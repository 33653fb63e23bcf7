using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelSetPieceTests2;

namespace Game.Tests
{
    public class CanyonBlockadeLevelTests : SceneTest
    {
        // Level 5, as the start builds it, is laid by the canyon blockade generator: it ends on its main branch's last room,
        // which holds the exit area; walking in, the next level is built around that room, the one the unload keeps.
        [Fact]
        public void BlockadeLevelsExitRoomStandsAsTheNextLevelsStart()
        {
            var manager = ZoneLevelTests.ZoneLevel(5, out var player, "55");
            var geo = Assert.IsType<LevelGeoGeneratorCanyonBlockade>(manager.CurrentGeoGenerator);
            Assert.Same(geo.PlacedNodes[0].Last(), geo.EndNode);
            var exit = geo.EndNode.GetComponentInChildren<CanyonLoader>();
            Assert.Single(Object.FindObjectsOfType<CanyonLoader>());
            player.SetPosition(exit.EntranceDoor.transform.position);
            Engine.RunFrames(20);
            player.SetPosition(exit.transform.position);
            RunUntil(() => exit.Screen.Locked, 10);
            RunUntil(() => MiniGameScenes.Get<float>(manager, "_Time") != -1f, 6000);
            Assert.True(LevelGenManager.CurrentLevel > 5);
            Assert.Same(exit.transform.root.GetComponent<LevelNode1>(), manager.CurrentGeoGenerator.StartNode);
        }
    }
}
