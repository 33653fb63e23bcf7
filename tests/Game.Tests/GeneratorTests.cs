using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GeneratorTests : SceneTest
    {
        // Icarus Four (level 2) and the complex generator (level 10, the cave train's) lay their level from the zone's start
        // room and hang their own end room under the main path's last room, holding the zone's exit.
        [Theory]
        [InlineData(2, typeof(LevelGeoGeneratorIcarusFour), typeof(ExitTube))]
        [InlineData(10, typeof(LevelGeoGeneratorComplex), typeof(ComplexLoader))]
        public void ZoneGeneratorHangsItsEndRoomWithTheExit(int level, System.Type generator, System.Type exit)
        {
            var manager = ZoneLevelTests.ZoneLevel(level, out _);
            var geo = manager.CurrentGeoGenerator;
            Assert.IsType(generator, geo);
            Assert.Equal("Start", geo.StartNode.name);
            Assert.NotNull(geo.EndNode.GetComponentInChildren(exit));
            var last = geo.EndNode.transform.parent.parent.GetComponent<LevelNode1>();
            Assert.Contains(last, geo.PlacedNodes[0]);
        }
    }
}
