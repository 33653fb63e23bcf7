using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class GameModeTests2 : SceneTest
    {
        public GameModeTests2() { NextRun.Start(); }

        static DOSScreenMenuController OpenTerminal()
        {
            FirstScene.Register();
            ModeScenes.Register();
            SceneManager.LoadScene(0);
            SceneManager.ProcessPendingLoads();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
            return DOSScreenMenuController.Self;
        }

        // Entering the speed zone from its terminal menu builds this week's level - the zone drawn from the weekly seed,
        // one of the speed zone levels 14-17 - and puts the player at the level's load-in point.
        [Fact]
        public void SpeedzoneEntryBuildsTheWeeklyLevelAndPutsThePlayerAtItsLoadIn()
        {
            var dos = OpenTerminal();
            dos.SpeedZoneController.gameObject.SetActive(true);
            dos.SpeedZoneController.EnterSpeedzone();
            Engine.RunFrames(600);
            var at = Object.FindObjectOfType<SpeedZoneLoadIn>();
            Assert.NotNull(at);
            Assert.Equal(14 + StrafeMan_Controller.SpeedZone, LevelGenManager.CurrentLevel);
            var p = StrafeMan_Controller.playerComponent.transform.position - at.transform.position;
            Assert.True(new Vector2(p.x, p.z).magnitude < 0.1f && p.y > -1.5f, p.ToString());   // put there, standing on the start room's floor
            Assert.Equal(OnlineData.data.WeeklySeed(), LevelGenManager.TheLevelGenManager.Seed);
        }
    }
}
