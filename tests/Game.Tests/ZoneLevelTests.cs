using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelSetPieceTests2;

namespace Game.Tests
{
    public class ZoneLevelTests : SceneTest
    {
        // Level N of a run as the start's game scene holds it (the level the console's setLevel asks for), built by the
        // registered zone-aware generator with the player away from the rooms, until the level is done.
        internal static LevelGenManager ZoneLevel(int level, out StrafeMan_Controller player, string seed = "1234")
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.QuickRestart = LevelGenManager.LoadQuickSave = false;
            Tilde.DebugConsole.RunCommand("setLevel " + level);
            player = FirstScene.BuildPlayer(new Vector3(0f, 1f, 500f)).GetComponent<StrafeMan_Controller>();
            DoorPrefabs.KeyCardIcons(player.gameObject);
            FirstScene.BuildMusic();
            var manager = ZoneLevels.BuildGenerator(seed, false);
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            manager.GenerateLevel();
            RunUntil(() => manager.GetCurrentStep == manager.GetTotalSteps, 6000);
            return manager;
        }

        // The first level of each zone is laid by its zone's generator class on its rooms, with the zone's root switched on and
        // the zone's exit in its end room: the exit tube (Icarus), the canyon exit area, the cave train, the complex slide; the
        // boss level's end room holds the boss, who wakes.
        [Theory]
        [InlineData(1, typeof(LevelGeoGenerator), typeof(ExitTube))]
        [InlineData(4, typeof(LevelGeoGeneratorCanyon), typeof(CanyonLoader))]
        [InlineData(7, typeof(LevelGeoGeneratorCave), typeof(CaveLoader))]
        [InlineData(10, typeof(LevelGeoGeneratorSprawl), typeof(ComplexLoader))]
        [InlineData(13, typeof(BossGenerator), typeof(BossController))]
        public void EachZonesFirstLevelIsLaidByItsGeneratorWithItsExit(int level, System.Type generator, System.Type exit)
        {
            var manager = ZoneLevel(level, out _);
            var geo = manager.CurrentGeoGenerator;
            Assert.Equal(level, LevelGenManager.CurrentLevel);
            Assert.Equal(generator, geo.GetType());
            Assert.True(manager.ZoneGameObjects[(int)LevelGenManager.CurrentZone].activeSelf);
            Assert.Single(manager.ZoneGameObjects, z => z.activeSelf);
            Assert.Equal("Start", geo.StartNode.name);
            Assert.NotNull(Object.FindObjectOfType(exit));
            if (level == 13)
            {
                Engine.RunFrames(120);
                Assert.True(Object.FindObjectOfType<BossController>().DamageBlocker.activeSelf);
            }
            else Assert.NotNull(geo.EndNode.GetComponentInChildren(exit));
        }
    }
}
