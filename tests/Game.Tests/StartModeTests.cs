using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    // The modes as the start reaches them: from the main menu's picks, the DOS terminal, the pause menu and a run's end.
    public class StartModeTests : SceneTest
    {
        // The main menu's tutorial book loads the tutorial: its intro movie, the move station walked through, the jump
        // station jumped, and the outro movie with the end menu over it.
        [Fact]
        public void TheTutorialBookRunsTheTutorialThroughItsStationsToItsEndMenu()
        {
            FirstScene.Load();
            Engine.RunFrames(300);
            foreach (var key in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow }) Press(key, 20);
            Press("Submit", 60);
            Assert.Equal(TutorialScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(TutorialController.IsPlayingMovie());

            Engine.RunSeconds(4f);
            var player = StrafeMan_Controller.playerComponent;
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Engine.RunFrames(90);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            Engine.RunFrames(60);
            Assert.Equal(20f, player.transform.position.x, 1);   // through both checkpoints: on to the jump station
            Press("Jump", 60);
            Engine.RunSeconds(2.5f);
            Assert.True(TutorialController.IsPlayingMovie());
            Assert.NotNull(GameObject.Find("EndTutorialMenu"));
        }
    }
}
