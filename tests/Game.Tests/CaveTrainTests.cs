using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CaveTrainTests : SceneTest
    {
        // The first cave level's end room, as the start builds it, is the train station: boarding starts the train (its doors
        // close, the end room's rails are its track, cut from the rooms behind); a little way out the level is unloaded and
        // the next one (the second cave generator's) built
        // while the train lays track, and once it is built the train's track is snapped to the new level's start room and
        // the train rides in and opens its exit. Past the music trigger the cave's level-2 music plays and, the power
        // being off on zone level 2, the cave's lights ease to the loader's power-off settings, and back on once the
        // generator is on.
        [Fact]
        public void TrainRidesIntoTheNextLevelWhoseLightsGoOutUntilTheGeneratorIsOn()
        {
            var manager = ZoneLevelTests.ZoneLevel(7, out var player, "1003");
            var cave = (LevelGeoGeneratorCave)manager.CurrentGeoGenerator;
            var loader = cave.EndNode.GetComponentInChildren<CaveLoader>();
            var music = MusicController.TheMusicController;
            var train = loader.Train;

            player.SetPosition(loader.transform.position);
            for (int i = 0; i < 3000 && !MiniGameScenes.Get<bool>(train, "exitOpened"); i++) Engine.RunFrames(1);
            Assert.Equal(8, LevelGenManager.CurrentLevel);
            var next = (LevelGeoGeneratorCave)manager.CurrentGeoGenerator;
            Assert.NotSame(cave, next);
            var start = next.PlacedNodes[0][0];
            Assert.True(Vector3.Distance(train.transform.position, start.transform.TransformPoint(start.GetComponent<BoxCollider>().center + new Vector3(0f, -3f, -1f))) < 0.5f);
            Assert.True(Vector3.Distance(player.transform.position, train.transform.position) < 2f);
            Assert.Same(music.CaveZone[2], music.PrimarySource.clip);

            Engine.RunFrames(720);   // the fade lasts 3 to 11 seconds
            Assert.Equal(Color.black, RenderSettings.ambientSkyColor);
            Assert.Equal(new[] { 4f, 8f, -0.9f, 6f, 2f }, new[] { next.phaseRate, next.phaseDivisor, next.phaseBase, next.phaseFlicker, next.perLightPhaseFlicker });
            Assert.True(player.HeadLamp.activeSelf);

            KeyCardIcons.caveGenerator = true;   // the generator turned on: the new level's own station brings the power back
            Engine.RunFrames(370);
            Assert.Equal(new[] { 1f, 2f, -0.5f, 1f }, new[] { next.phaseRate, next.phaseDivisor, next.phaseBase, next.phaseFlicker });
            Assert.Equal(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientSkyColor, RenderSettings.ambientSkyColor);
            Assert.False(player.HeadLamp.activeSelf);
        }

        // Level 7 on seed 34 leaves level 8 only the three passes it did not lay, all of them on 8's main path: the cave's
        // rooms are kept unmirrored, as a mirrored corner's side doorway, facing out of it, would join nothing and the
        // level would be built again and again while the train rides on.
        [Fact]
        public void TrainRidesIntoTheNextLevelBuiltOfTheRoomsTheLastOneLeft()
        {
            var manager = ZoneLevelTests.ZoneLevel(7, out var player, "34");
            var loader = ((LevelGeoGeneratorCave)manager.CurrentGeoGenerator).EndNode.GetComponentInChildren<CaveLoader>();

            player.SetPosition(loader.transform.position);
            for (int i = 0; i < 3000 && !MiniGameScenes.Get<bool>(loader.Train, "exitOpened"); i++) Engine.RunFrames(1);
            Assert.Equal(8, LevelGenManager.CurrentLevel);
            Assert.Equal(manager.GetTotalSteps, manager.GetCurrentStep);
        }

        // In the short game, which skips 9, the second cave level's train rides into level 10, the complex generator's: it
        // leaves the station room and track that the train keeps from 8 to the train, so the track is snapped to 10's start
        // room and the train stops at its platform with the player in it (the sprawl generator took them for its own rooms:
        // on this layout the train rode off into the air and the player fell).
        [Fact]
        public void ShortGameTrainFromTheSecondCaveLevelStopsAtLevelTensPlatform()
        {
            var manager = ZoneLevelTests.ZoneLevel(8, out var player, "36");
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.ShortGame);
            try
            {
                var loader = manager.CurrentGeoGenerator.EndNode.GetComponentInChildren<CaveLoader>();
                var train = loader.Train;
                player.SetPosition(loader.transform.position);
                for (int i = 0; i < 3000 && !(LevelGenManager.CurrentLevel == 10 && MiniGameScenes.Get<bool>(train, "exitOpened")); i++) Engine.RunFrames(1);
                Engine.RunFrames(300);
                var start = manager.CurrentGeoGenerator.PlacedNodes[0][0];
                Assert.True(Vector3.Distance(train.transform.position, start.transform.TransformPoint(start.GetComponent<BoxCollider>().center + new Vector3(0f, -3f, -1f))) < 0.5f);
                Assert.True(Vector3.Distance(player.transform.position, train.transform.position) < 2f);
            }
            finally { LevelGenManager.CurrentMod.Clear(); }
        }
    }
}
