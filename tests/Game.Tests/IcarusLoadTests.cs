using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IcarusLoadTests : SceneTest
    {
        // A quick save's load of level 2 (Icarus Two): the level done, its loading-in tube is put in the start room, the
        // layout's first room, where the load's player placing finds it and stands him in it, on the room's floor.
        [Fact]
        public void ALevelTwoLoadStandsThePlayerInTheStartRoomsLoadingInTube()
        {
            var manager = ZoneLevelTests.ZoneLevel(2, out var player);
            var geo = manager.CurrentGeoGenerator;
            MiniGameScenes.GiveHubParts(player.gameObject);   // as the start's hub gives the player prefab's parts
            manager.SpawnLoadTube();
            new GameObject("Teleporter").AddComponent<teleportActions>().SetPlayerPosFromSave();
            Assert.Same(geo.StartNode, geo.PlacedNodes[0][0]);
            var tube = geo.StartNode.GetComponentInChildren<SaveTubeController>();
            Assert.Equal(tube.TubeCenter.transform.position, player.transform.position);
            Engine.RunFrames(30);
            Assert.True(geo.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
        }
    }
}
