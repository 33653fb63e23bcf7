using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ZoneLoadTubeTests : SceneTest
    {
        // A quick save's load of a zone level: the loading-in tube put at its spot from the start room's pivot, the load's
        // player placing stands him in it, on the floor of the start room, not under or beside it.
        [Theory]
        [InlineData(7)] [InlineData(12)]
        public void ALoadStandsThePlayerInTheStartRoom(int level)
        {
            var manager = ZoneLevelTests.ZoneLevel(level, out var player);
            var geo = manager.CurrentGeoGenerator;
            MiniGameScenes.GiveHubParts(player.gameObject);
            manager.SpawnLoadTube();
            new GameObject("Teleporter").AddComponent<teleportActions>().SetPlayerPosFromSave();
            Assert.Same(geo.StartNode, geo.PlacedNodes[0][0]);
            Engine.RunFrames(30);
            Assert.True(geo.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
        }
    }
}
