using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class GameModeTests4 : SceneTest
    {
        public GameModeTests4() { NextRun.Start(); }

        static DOSScreenMenuController OpenTerminal()
        {
            FirstScene.Register();
            ModeScenes.Register();
            MurderArena.Register();
            SceneManager.LoadScene(0);
            SceneManager.ProcessPendingLoads();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
            return DOSScreenMenuController.Self;
        }

        // What the event system does when the pointer clicks a UI object.
        static void Click(string name)
        {
            var go = GameObject.Find(name);
            var data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        }

        // The STRAFE zone menu asks Steam for today's board as it opens; Enter is refused until the board is found, then
        // builds level 1 from the day's seed as a STRAFE zone run and hands back to the game.
        [Fact]
        public void StrafezoneEntryWaitsForTodaysBoardThenBuildsLevelOneFromTheDailySeed()
        {
            STRAFESave.GetCachedSave().StrafezonePopupSeen = true;
            var dos = OpenTerminal();
            Engine.RunFrames(30);
            var before = LevelGenManager.TheLevelGenManager.Seed;
            dos.GoToStrafeZone();
            Assert.False(STRAFE_Leaderboard.TheLeaderboardController.CanStartSTRAFEZONE());   // today's board is being looked up
            dos.StrafeZoneController.EnterStrafezone();           // what Enter submits
            Engine.RunFrames(30);
            Assert.False(LevelGenManager.isStrafeZone);
            Assert.Equal(before, LevelGenManager.TheLevelGenManager.Seed);

            Assert.True(STRAFE_Leaderboard.TheLeaderboardController.CanStartSTRAFEZONE());
            Click("Enter");
            Engine.RunFrames(900);
            Assert.True(LevelGenManager.isStrafeZone);
            Assert.Equal(1, LevelGenManager.CurrentLevel);
            Assert.Equal(OnlineData.data.DailySeed(), LevelGenManager.TheLevelGenManager.Seed);
            Assert.False(LevelGenManager.TheLevelGenManager.isGenerating);
            Assert.NotEmpty(LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes);
            Assert.False(dos.gameObject.activeInHierarchy);       // the terminal handed back to the game
        }
    }
}
