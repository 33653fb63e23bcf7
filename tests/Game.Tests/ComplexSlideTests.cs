using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ComplexSlideTests : SceneTest
    {
        internal static void RunUntil(System.Func<bool> done, int frames)
        {
            for (int i = 0; i < frames && !done(); i++) Engine.RunFrames(1);
            Assert.True(done());
        }

        // At the end of a Complex level, as the start builds it, the end room lays a seeded run of slide pieces under its
        // chute, down to one that breaks the view; the chute's mouth hands the player to his track rider and unloads the level; once the next
        // level is built the whole slide is snapped onto its start room's slide doorway, whose track runs on into the
        // room, the whitelist is cleared, and the ride carries the player down into that room. The ride runs while the
        // next level is built: each trigger piece it reaches lays more pieces down to the next one.
        [Fact]
        public void ComplexSlideCarriesThePlayerDownIntoTheNextLevel()
        {
            var manager = ZoneLevelTests.ZoneLevel(12, out var player, "1010");
            PlayerRig.Arm(player.gameObject, PlayerRig.Guns[0][0]);
            var slides = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ComplexLoader>().slide[0];
            var endRoom = slides.transform.root.gameObject;

            player.SetPosition(endRoom.transform.Find("SlideStart").position);
            RunUntil(() => slides.slideList.Count > 0, 10);
            var laid = slides.slideList.Select(s => s.name).ToList();
            var rnd = new SharpNeat.Utility.FastRandom(manager.InUseSeed + 1);
            Assert.Equal(laid.Select(_ => slides.SlidePool.GetSeededRandom(rnd.NextDouble()).name + "(Clone)"), laid);
            Assert.NotNull(slides.LowestSlide.GetComponentInChildren<PlayerTrigger>());

            player.SetPosition(slides.transform.position);
            var rider = player.GetComponentInChildren<StrafeManTrackRider>();
            RunUntil(() => rider.enabled, 10);
            Assert.True(rider.GetComponent<Camera>().enabled && rider.isMoving && player.PhysicsGravityModifier == 0f);
            RunUntil(() => slides.slideList.Count > laid.Count, 3000);   // the ride reaches the lowest piece's trigger: more are laid
            Assert.True(manager.isGenerating && !slides.doneLoading);
            Assert.Equal(slides.SlidePool.GetSeededRandom(rnd.NextDouble()).name + "(Clone)", slides.slideList[laid.Count].name);
            RunUntil(() => slides.doneLoading, 3000);
            int grown = slides.slideList.Count;
            RunUntil(() => !rider.enabled, 3000);
            Assert.Equal(13, LevelGenManager.CurrentLevel);
            Assert.Null(slides.LowestSlide.GetComponentInChildren<PlayerTrigger>());   // its trigger was reached once the chain was snapped,
            Assert.Equal(grown, slides.slideList.Count);                             // and laid no more
            Assert.NotEqual(0f, player.PhysicsGravityModifier);
            var landing = manager.CurrentGeoGenerator.StartNode.GetComponentInChildren<TrackData>();
            Assert.Same(manager.CurrentGeoGenerator.PlacedNodes[0][0].transform, landing.transform.root);
            var door = landing.GetComponentInChildren<DoorWay1>();
            Assert.Same(slides.LowestSlide, door.attachedTo.GetComponentInParent<LevelNode1>().gameObject);
            Assert.Empty(ComplexLoader.CurrentWhiteList);
            Assert.False(manager.isWhiteListed(endRoom));
            var end = landing.transform.TransformPoint(landing.TrackPoints.Last());
            Assert.True(Vector3.Distance(end, player.myCamera.transform.position) < 1.5f, player.myCamera.transform.position + " " + end);
        }

        // The chute's mouth opens only once its approach has laid the slide: a body where it lies (as the riding player's is
        // when the next level's end room is laid over it) starts neither a ride nor an unload.
        [Fact]
        public void ComplexChuteMouthStaysShutUntilItsApproach()
        {
            var manager = ZoneLevelTests.ZoneLevel(10, out var player, "1010");
            var slides = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<ComplexLoader>().slide[0];
            player.SetPosition(slides.transform.position);
            Engine.RunFrames(10);
            Assert.False(player.GetComponentInChildren<StrafeManTrackRider>(true).enabled);
            Assert.Equal(10, LevelGenManager.CurrentLevel);
            Assert.False(manager.isUnloading || manager.isGenerating);
        }
    }
}
