using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class IcarusLevelTests : SceneTest
    {
        // Level 2 of the game scene is laid by Icarus Two from its scene's rooms, the keypad room on the grid's top room,
        // which is the level's end with the exit tube; the tube builds level 3, laid by Icarus Three, whose vendor end room
        // holds the next exit and the vendor's terminals, and the pod lands on level 3's start room.
        [Fact]
        public void IcarusTwosExitTubeBuildsIcarusThreesLevelWithItsVendorExit()
        {
            var manager = ZoneLevelTests.ZoneLevel(2, out var player);
            var two = Assert.IsType<LevelGeoGeneratorIcarusTwo>(manager.CurrentGeoGenerator);
            Assert.Same(manager.gridLyout.TopNode, two.EndNode);
            Assert.NotNull(two.ClosingKeyNode);
            ZoneLevelTests.RideExitTube(manager, two.EndNode.GetComponentInChildren<ExitTube>(), player);
            Assert.Equal(3, LevelGenManager.CurrentLevel);
            var three = Assert.IsType<LevelGeoGeneratorIcarusThree>(manager.CurrentGeoGenerator);
            Assert.IsType<LevelNodePropable>(three.EndNode);
            Assert.NotNull(three.EndNode.GetComponentInChildren<ExitTube>());
            Assert.Equal(MerchantPOS.Zone.Icarus, three.EndNode.GetComponentInChildren<MerchantPOS>().zone);   // the vendor's terminals
            Assert.True(three.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up));
        }

        // Level 1 of the game scene is laid by Icarus Four, its main path ending on the vendor room with the exit tube and the
        // vendor's terminals; the tube builds level 2 (Icarus Two) and the pod lands the player in its start room. The vendor
        // room, hung under the kept last room, is stripped of its room with it: no node search of level 2 finds it. The
        // landing starts level 2's track on the music, which the unload keeps.
        [Fact]
        public void IcarusFoursVendorExitOnLevelOneBuildsLevelTwo()
        {
            var manager = ZoneLevelTests.ZoneLevel(1, out var player);
            var vendor = Assert.IsType<LevelNodePropable>(Assert.IsType<LevelGeoGeneratorIcarusFour>(manager.CurrentGeoGenerator).EndNode);
            Assert.Equal(MerchantPOS.Zone.Icarus, vendor.GetComponentInChildren<MerchantPOS>().zone);   // the vendor's terminals
            ZoneLevelTests.RideExitTube(manager, vendor.GetComponentInChildren<ExitTube>(), player);
            Assert.Equal(2, LevelGenManager.CurrentLevel);
            var two = Assert.IsType<LevelGeoGeneratorIcarusTwo>(manager.CurrentGeoGenerator);
            Assert.True(two.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up));
            Assert.True(vendor == null);
            Assert.True(MusicController.TheMusicController.PrimarySource.isPlaying);
            Assert.Same(MusicController.TheMusicController.IcarusZone[2], MusicController.TheMusicController.PrimarySource.clip);
        }

        // From the start, level 1's tube ridden to level 2, the run ended from the pause menu: level 1's tube, left
        // standing on its own by the unload, goes with the game scene, as all of the level does. The level's enemies are
        // taken off first: the unload that clears them is paced by the clock, so under load one may still stand at the
        // tube as the player steps in (the ride once missed there).
        [Fact]
        public void EndingTheRunAfterLevelOnesTubeLeavesNothingOfTheLevels()
        {
            var level = ZoneLevelTests.TeleportIntoLevelSetFromTheConsole(1);
            LevelEconomyTests.EnemiesOff();
            var player = StrafeMan_Controller.playerComponent;
            ZoneLevelTests.RideExitTube(level, level.CurrentGeoGenerator.EndNode.GetComponentInChildren<ExitTube>(), player);
            Assert.Equal(2, LevelGenManager.CurrentLevel);
            StartTests.Press("Pause", 60);
            MurderzoneDeathAndConnectorTests.Click("EndRun");
            Engine.RunFrames(40);
            MurderzoneDeathAndConnectorTests.Click("Yes");
            Engine.RunFrames(1);
            Assert.Equal(FirstScene.Loader, SceneManager.GetActiveScene().name);
            Assert.Empty(Object.FindObjectsOfType<ExitTube>());
        }
    }
}
