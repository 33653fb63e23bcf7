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
        // The main menu's DOS computer, the terminal typed out.
        static void OpenTerminal()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
        }

        // SPEEDZONE typed at the terminal opens its menu (a key past the first visit's popup), whose Enter builds this
        // week's level with the speed zone room brought in at its end; a gun taken there lights the teleporter, which
        // starts the run at the level's start, and the finish line ends it on the leaderboard wall.
        [Fact]
        public void TheTerminalsSpeedzoneRunsFromAGunTakenToTheFinishScreen()
        {
            OpenTerminal();
            DosTerminalTests.Type("speedzone");
            Engine.RunFrames(60);
            Press(KeyCode.Space);
            GameModeTests4.Click("EnterSpeedzone");
            Engine.RunFrames(900);
            var zone = TempSpeedZone.SpeedzoneControl;
            var player = StrafeMan_Controller.playerComponent;
            Assert.Equal(OnlineData.data.WeeklySeed(), LevelGenManager.TheLevelGenManager.Seed);
            Assert.Same(StrafeMan_Controller.SpeedzoneRoom, zone.gameObject);

            player.SetPosition(GameObject.Find("PickStrafeShotgun").transform.position);
            Engine.RunFrames(10);
            Assert.Equal(0, zone.Gun);
            Assert.True(zone.teleporterOn);
            player.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunFrames(10);
            Assert.True(zone.InGame);
            Assert.True(LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position));
            Engine.RunSeconds(2f);
            player.SetPosition(zone.FinishLine.transform.position);   // the start room's enemy left alive: an attempt, no time
            Engine.RunFrames(10);

            Assert.False(zone.InGame);
            Assert.True(zone.LeaderboardCamera.gameObject.activeSelf && zone.ForceField.activeSelf);
            Assert.Equal(1, OnlineData.data.GetCurretSpeedzoneStats(0).attempts);
            Assert.Equal("1", zone.Leaderboard.AttemptsText.text);
        }

        // MURDERZONE typed at the terminal opens its menu, whose Enter lays the arena's first hub: a gun taken on its stage
        // starts round 0, whose waves killed win
        // the round (the room reads cleared, the connector lets the player in); then a death ends the run on the zone's
        // death screen, whose Continue returns to the terminal.
        [Fact]
        public void TheTerminalsMurderzoneRoundIsWonThenLostToTheDeathScreen()
        {
            OpenTerminal();
            DosTerminalTests.Type("murderzone");
            Engine.RunFrames(300);                              // its entry animation
            Press(KeyCode.Space);
            GameModeTests4.Click("EnterMurderzone");
            Engine.RunFrames(900);
            var mz = MurderzoneController.TheMurderZoneController;
            var player = StrafeMan_Controller.playerComponent;
            Assert.Equal(18, LevelGenManager.CurrentLevel);
            player.SetPosition(GameObject.Find("PickStrafeShotgun").transform.position);   // the stage's shotgun taken
            Engine.RunSeconds(12f);
            GameModeTests3.Kill(1);
            Engine.RunSeconds(4f);
            GameModeTests3.Kill();
            Engine.RunSeconds(5.2f);
            Assert.Equal(1, player.RoomCompletePos.transform.childCount);   // the round's banner
            Assert.Equal(0, mz.CurrentRound);

            player.hh.sendDamage(player.gameObject, player.hh, "Fire", 1000f);
            Engine.RunSeconds(5f);
            Assert.True(MurderzoneEndScreenController.Self.gameObject.activeInHierarchy);
            Press("Submit", 300);
            Assert.True(DOSScreenMenuController.Self.gameObject.activeInHierarchy);
            Assert.Equal(1, STRAFESave.GetCachedSave().MurderzoneStats[0].Plays[0]);
        }
    }
}
