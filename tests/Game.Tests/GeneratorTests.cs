using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GeneratorTests : SceneTest
    {
        // Level 10, which the cave's train brings the player to, is laid from the complex's own start room (not from a
        // room kept from an earlier level), the train's rails in from its track door, where the train's track snaps on.
        [Fact]
        public void CaveTrainsLevelStartsFromItsStartRoomWithTheRailsIn()
        {
            var manager = ZoneLevelTests.ZoneLevel(10, out _);
            var start = manager.CurrentGeoGenerator.StartNode;
            Assert.Equal("Start", start.name);
            Assert.Same(start, manager.CurrentGeoGenerator.PlacedNodes[0][0]);
            Assert.NotNull(start.transform.Find("Rails").GetComponent<TrackData>());
            Assert.NotNull(start.getRandomUnattachedDoorOfType(1, 1));
        }
    }
}
