using UnityEngine;
using Xunit;
using static Game.Tests.ZoneLevelTests;

namespace Game.Tests
{
    public class PodLandingTests : SceneTest
    {
        // Level 3's pod crashes into the canyon before its stars would come on (level 4 is built within the pod's minimum
        // load time): the player, let out of the pod, drops onto the start room's floor and stands there, not held up
        // by the pod's rumble.
        [Fact]
        public void PlayerLetOutOfTheCrashedPodStandsOnTheFloor()
        {
            var manager = ZoneLevel(3, out var player);
            RideExitTube(manager, manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ExitTube>(), player);
            Engine.RunFrames(180);
            Assert.True(player.Grounded);
            Assert.InRange(player.transform.position.y, -0.05f, 0.05f);
        }
    }
}
