using UnityEngine;
using Xunit;
using static Game.Tests.ComplexSlideTests;

namespace Game.Tests
{
    public class LevelChainTests : SceneTest
    {
        // Levels follow one another by name: the complex end room the slide leaves stands over the next level (its
        // geometry kept), but its spent approach and mouth go, so `SlideStart` and `Mouth` are the new end room's.
        [Fact]
        public void SpentSlideLeavesTheNextLevelsApproachAndMouthTheOnesByTheirNames()
        {
            var manager = ZoneLevelTests.ZoneLevel(10, out var player, "1010");
            PlayerRig.Arm(player.gameObject, PlayerRig.Guns[0][0]);
            var endRoom = manager.CurrentGeoGenerator.EndNode.transform;
            player.SetPosition(endRoom.Find("SlideStart").position);
            Engine.RunFrames(5);
            player.SetPosition(GameObject.Find("Mouth").transform.position);
            var rider = player.GetComponentInChildren<StrafeManTrackRider>();
            RunUntil(() => rider.enabled, 10);
            RunUntil(() => LevelGenManager.CurrentLevel == 11 && !manager.isGenerating, 6000);
            RunUntil(() => !rider.enabled, 3000);   // landed
            Assert.NotNull(endRoom);   // the old end room still stands
            var approach = GameObject.Find("SlideStart");
            Assert.Same(manager.CurrentGeoGenerator.EndNode.transform, approach.transform.root);
            Assert.Null(GameObject.Find("Mouth"));   // the old one spent, the new one opens only from its approach
        }

        // Started on the boss's level 13 (the console's setLevel), the hub's teleporter puts the player in its start room,
        // high above the arena, as it does on the other zone levels.
        [Fact]
        public void HubTeleporterEntersTheBossLevelsStartRoom()
        {
            ZoneLevelTests.TeleportIntoLevelSetFromTheConsole(13, 6000);
        }

        // Level 3's pod crashes into the canyon before its stars would come on (level 4 is built within the pod's minimum
        // load time): the player, let out of the pod, drops onto the start room's floor and stands there, not held up
        // by the pod's rumble; the audio controller stays, so the volume still applies.
        [Fact]
        public void PlayerLetOutOfTheCrashedPodStandsOnTheFloor()
        {
            var manager = ZoneLevelTests.ZoneLevel(3, out var player);
            ZoneLevelTests.RideExitTube(manager, manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ExitTube>(), player);
            Engine.RunFrames(180);
            Assert.True(player.Grounded);
            Assert.InRange(player.transform.position.y, -0.05f, 0.05f);
            AudioControllerStrafe.MusicVolume = 0.5f;   // the settings' controllers, spared by their name, outlive the tube's unload
            Assert.Equal(0.5f, AudioControllerStrafe.MusicVolume, 3);
        }
    }
}
