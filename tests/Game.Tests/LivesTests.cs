using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class LivesTests : SceneTest
    {
        // `-mod 20` (the standard mode) holds until the hub's teleporter, which takes the mod machine's mods instead: a
        // quick save made in the hub keeps the mode, the next start's menu hands it to the mod machine, and that start's
        // teleporter gives the three lives.
        [Fact]
        public void TheCommandLinesStandardModeKeptByAHubQuickSaveGivesLivesAtTheNextStartsTeleporter()
        {
            Assert.Null(CommandLineParser.Seed);   // the start's arguments parsed, as the level's seed set-up reads them
            CommandLineParser.mod.addMod(LevelGenManager.RunMod.StandardFPS);   // as `-mod 20` is parsed
            LevelContentsTests.Run(1, "1");
            Assert.True(LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS);
            Press(KeyCode.F5, 10);   // the game's quick save key, in the hub

            Engine.Reset();   // the next start on the same data folder, without -mod
            GameStatics.Restore();
            FirstScene.Register();
            LevelContentsTests.Run(1);   // Play loads the quick save
            for (int i = 0; i < 3000 && (LevelGenManager.TheLevelGenManager == null || LevelGenManager.TheLevelGenManager.isGenerating); i++) Engine.RunFrames(1);
            Assert.Equal(-1, LivesCounter.Lives);
            StrafeMan_Controller.playerComponent.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunFrames(5);
            Assert.Equal(3, LivesCounter.Lives);
            Assert.True(LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS);
        }
    }
}
