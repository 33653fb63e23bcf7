using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelZoneTests : SceneTest
    {
        // The boss level loads only its start and end room scenes and lays them as the level, the start lifted high.
        [Fact]
        public void BossGeneratorLaysTheStartRoomAboveTheEndRoom()
        {
            var manager = LevelHost.NewManager("1234", 12, geoType: typeof(BossGenerator));
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var geo = manager.CurrentGeoGenerator;
            Assert.Equal(new[] { "Start", "End" }, geo.PlacedNodes[0].Select(n => n.name));
            Assert.Equal(Vector3.up * 300, geo.StartNode.transform.position);
            Assert.Equal(2, Object.FindObjectsOfType<LevelNode1>().Length);
        }
    }
}
