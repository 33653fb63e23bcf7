using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ZoneLoadTubeTests : SceneTest
    {
        // A quick save's load of a zone level: the loading-in tube put at its spot from the start room's pivot (by the level's
        // own finish), the load's player placing stands him in it, on the floor of the start room, not under or beside it
        // (on 11 too, whose retried layout puts the start room's root back at the origin).
        [Theory]
        [InlineData(7)] [InlineData(11)] [InlineData(12)]
        public void ALoadStandsThePlayerInTheStartRoom(int level)
        {
            try
            {
                var manager = ZoneLevelTests.ZoneLevel(level, out var player, load: true);
                var geo = manager.CurrentGeoGenerator;
                MiniGameScenes.GiveHubParts(player.gameObject);
                new GameObject("Teleporter").AddComponent<teleportActions>().SetPlayerPosFromSave();
                Assert.Same(geo.StartNode, geo.PlacedNodes[0][0]);
                Engine.RunFrames(30);
                Assert.True(geo.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
            }
            finally { LevelGenManager.LoadQuickSave = false; }
        }

        // A new level 12, the sprawl's, without a load: its start room is not pivoted (its retried layout would put the moved
        // root back at the origin and shift the level), so the room stands at the origin where the layout lays it.
        [Fact]
        public void ANewSprawlLevelKeepsItsStartRoomAtTheOrigin()
        {
            var geo = ZoneLevelTests.ZoneLevel(12, out _).CurrentGeoGenerator;
            Assert.True(geo.StartNode.GetComponent<BoxCollider>().bounds.Contains(Vector3.up), geo.StartNode.GetComponent<BoxCollider>().bounds.center.ToString());
        }

        // A canyon level loaded: past 4 its start room holds the exit area the load marks loaded (SpawnLoadTube, run by the
        // level's own finish), and the tube it puts there stands the player on the start room's floor, in the room with its merchant.
        [Theory]
        [InlineData(4)] [InlineData(6)]
        public void ACanyonLoadFindsTheExitAreaInTheStartRoom(int level)
        {
            try
            {
                var manager = ZoneLevelTests.ZoneLevel(level, out var player, load: true);
                var geo = manager.CurrentGeoGenerator;
                Assert.Equal(level > 4, geo.StartNode.GetComponentInChildren<CanyonLoader>() != null);
                Assert.NotNull(geo.StartNode.GetComponentInChildren<SaveTubeController>());
                MiniGameScenes.GiveHubParts(player.gameObject);
                new GameObject("Teleporter").AddComponent<teleportActions>().SetPlayerPosFromSave();
                Engine.RunFrames(30);
                var room = geo.StartNode.GetComponent<BoxCollider>().bounds;
                Assert.True(room.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
                Assert.True(room.Contains(geo.StartNode.transform.Find("CanyonMerchant").position + Vector3.up));   // the shop laid before the pivot moved
            }
            finally { LevelGenManager.LoadQuickSave = false; }
        }
    }
}
