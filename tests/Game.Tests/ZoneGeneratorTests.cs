using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class ZoneGeneratorTests : SceneTest
    {
        // Level 10, as the start builds it, is laid by the complex generator: its end cap hangs a copy of the end room with
        // the slide beyond a doorway of the main path's last room (unmirrored); the copy's own slide takes the player down and level 11 is built
        // of the rooms 10 left, unmirrored too (mirrored, their side doorways turned into them and 11 was laid again without end).
        [Fact]
        public void ComplexGeneratorsEndRoomSlidesIntoTheNextLevel()
        {
            var manager = ZoneLevelTests.ZoneLevel(10, out var player, "1212");
            var geo = Assert.IsType<LevelGeoGeneratorComplex>(manager.CurrentGeoGenerator);
            var end = geo.EndNode;
            Assert.Equal("End(Clone)", end.name);
            Assert.Same(geo.PlacedNodes[0].Last().transform, end.transform.parent.parent);
            Assert.True(Vector3.Distance(geo.PlacedNodes[0].Last().transform.position, end.transform.position) > 35f);   // set out beyond the doorway, not back across the room
            var slides = end.GetComponentInChildren<ComplexLoader>().slide[0];

            player.SetPosition(end.transform.Find("SlideStart").position);
            RunUntil(() => slides.slideList.Count > 0, 10);
            player.SetPosition(slides.transform.position);
            RunUntil(() => LevelGenManager.CurrentLevel == 11 && !manager.isGenerating, 6000);
            Assert.IsType<LevelGeoGeneratorPartialSprawl>(manager.CurrentGeoGenerator);
        }
    }
}
