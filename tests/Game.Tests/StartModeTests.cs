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
        // The main menu's tutorial book loads the tutorial: its intro movie (paused with the game), the move station
        // walked through, the jump station jumped, the credits station's machine used, and the outro movie with the end
        // menu over it; the run ended there from the pause menu, the game scene comes back.
        [Fact]
        public void TheTutorialBookRunsTheTutorialThroughItsStationsToItsEndMenu()
        {
            FirstScene.Load();
            Engine.RunFrames(300);
            foreach (var key in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow }) Press(key, 20);
            Press("Submit", 60);
            Assert.Equal(TutorialScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(TutorialController.IsPlayingMovie());
            Press("Pause", 60);   // the pause menu opens over the movie, which waits for it
            Assert.True(PauseMenuController.Paused);
            Assert.False(TutorialController.IsPlayingMovie());
            Press("Pause", 30);

            Engine.RunSeconds(4f);
            var player = StrafeMan_Controller.playerComponent;
            var (was, log) = (System.Console.Out, new System.IO.StringWriter());   // the item keys, no consumable held: nothing
            System.Console.SetOut(log);
            try { Press("NextItem", 5); }
            finally { System.Console.SetOut(was); }
            Assert.DoesNotContain("Exception", log.ToString());
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Engine.RunFrames(90);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            Engine.RunFrames(60);
            Assert.Equal(20f, player.transform.position.x, 1);   // through both checkpoints: on to the jump station
            Press("Jump", 60);
            Press("Interact", 5);   // the credits station's machine, straight ahead: scrap for a credit card
            Engine.RunSeconds(5.5f);
            Assert.True(TutorialController.IsPlayingMovie());
            Assert.NotNull(GameObject.Find("EndTutorialMenu"));

            Press("Pause", 60);   // the run ended from the pause menu: the game scene's menu comes back, time running
            MurderzoneDeathAndConnectorTests.Click("EndRun");
            Engine.RunFrames(40);
            MurderzoneDeathAndConnectorTests.Click("Yes");
            Engine.RunFrames(900);
            Assert.Equal(FirstScene.Game, SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(PauseMenuController.Paused);
        }
        // The main menu's DOS computer, the terminal typed out.
        static void OpenTerminal()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
        }

        // SPEEDZONE typed at the terminal, its menu's Enter: this week's level built with the speed zone room at its end.
        static void EnterSpeedzone()
        {
            OpenTerminal();
            DosTerminalTests.Type("speedzone");
            Engine.RunFrames(60);
            Press(KeyCode.Space);
            MurderzoneDeathAndConnectorTests.Click("EnterSpeedzone");
            Engine.RunFrames(900);
        }

        // SPEEDZONE typed at the terminal opens its menu (a key past the first visit's popup), whose Enter builds this
        // week's level with the speed zone room brought in at its end; a gun taken there lights the teleporter, which
        // starts the run at the level's start; the start room's enemy shot, the finish line ends it on the leaderboard
        // wall with the run's time.
        [Fact]
        public void TheTerminalsSpeedzoneRunsFromAGunTakenToTheFinishScreen()
        {
            EnterSpeedzone();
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
            // the start room's enemy, seen by the culling camera, is let out by its spawner: turned to (45 degrees right) and shot
            Press("Reload", 30);
            UnityEngine.Input.SetAxis("Mouse X", 1f);
            Engine.RunFrames(9);
            UnityEngine.Input.SetAxis("Mouse X", 0f);
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(120);
            UnityEngine.Input.SetButton("Shoot", false);
            player.SetPosition(zone.FinishLine.transform.position);
            Engine.RunFrames(10);

            Assert.False(zone.InGame);
            Assert.True(zone.LeaderboardCamera.gameObject.activeSelf && zone.ForceField.activeSelf);
            var stats = OnlineData.data.GetCurretSpeedzoneStats(0);
            Assert.Equal(1, stats.attempts);
            Assert.Equal("1", zone.Leaderboard.AttemptsText.text);
            Assert.InRange(stats.bestTime, 2f, 10f);                                    // the run's time, on the finish screen
            Assert.Equal(zone.Leaderboard.SpeedTimeData.GetMinutes(), zone.Leaderboard.Speed.text);
        }

        // Left alive, the start room's enemy makes the finish count an attempt without a time, which unlocks none of
        // the speed zone's time achievements (the game scene's achievements manager, which the level's unload takes
        // in the host, put back once the level is built).
        [Fact]
        public void TheSpeedzoneFinishedWithItsEnemyAliveUnlocksNoTimeAchievement()
        {
            EnterSpeedzone();
            if (AchievementManager.Instance == null) new GameObject("Achievements").AddComponent<AchievementManager>();
            var zone = TempSpeedZone.SpeedzoneControl;
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("PickStrafeShotgun").transform.position);
            Engine.RunFrames(10);
            player.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunFrames(10);
            Assert.True(zone.InGame);
            player.SetPosition(zone.FinishLine.transform.position);
            Engine.RunFrames(10);

            Assert.False(zone.InGame);
            var stats = OnlineData.data.GetCurretSpeedzoneStats(0);
            Assert.Equal(1, stats.attempts);
            Assert.Equal(0f, stats.bestTime);
            Assert.True(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.SPEED_DEMON));
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.SUB_5));
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.SUB_3));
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
            MurderzoneDeathAndConnectorTests.Click("EnterMurderzone");
            Engine.RunFrames(900);
            var mz = MurderzoneController.TheMurderZoneController;
            var player = StrafeMan_Controller.playerComponent;
            Assert.Equal(18, LevelGenManager.CurrentLevel);
            player.SetPosition(GameObject.Find("PickStrafeShotgun").transform.position);   // the stage's shotgun taken
            Engine.RunSeconds(12f);
            MurderzoneRoundTests.Kill(1);
            Engine.RunSeconds(4f);
            MurderzoneRoundTests.Kill();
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

        // The terminal's debug login (LOGIN, then the password) lets the game's debug keys count: a run on level 4 whose
        // canyon exit is entered with V held goes to the jump map, whose own player takes over; its end hands the level's
        // player back.
        [Fact]
        public void TheDebugLoginAndVHeldAtTheCanyonExitOpenTheJumpMap()
        {
            Tilde.DebugConsole.RunCommand("setLevel 4");
            OpenTerminal();
            DosTerminalTests.Type("login");
            Engine.RunFrames(60);
            DosTerminalTests.Type("910727");
            Engine.RunFrames(60);
            Assert.True(global::Input.AllowDebug);
            Press("Cancel", 200);
            Press("Cancel", 200);
            Press(KeyCode.LeftArrow, 60);
            Press("Submit", 400);
            ExitTubeAndTriggerShotTests.RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(Object.FindObjectOfType<teleportActions>().transform.position);
            Engine.RunFrames(300);
            UnityEngine.Input.SetKey(KeyCode.V, true);
            player.SetPosition(GameObject.Find("CanyonExit").transform.position);
            Engine.RunFrames(60);
            UnityEngine.Input.SetKey(KeyCode.V, false);
            Engine.RunSeconds(13f);

            Assert.NotNull(JumpMapController.TheController);
            Assert.Equal("StrafeMan_jumpmap", StrafeMan_Controller.playerGameObject.name);
            Assert.Equal(JumpMap.Scene, SceneManager.GetActiveScene().name);
            Assert.False(player.gameObject.activeSelf);

            var me = StrafeMan_Controller.playerComponent;      // the map's letters taken, its end reached, Return
            foreach (var name in new[] { "Item1", "Item2", "Item3", "Item4", "Item5", "Item6", "Item7", "Checkpoint1", "EndTrigger" })
            {
                var at = GameObject.Find(name);
                if (at == null) continue;                       // a letter taken with the one beside it
                me.SetPosition(at.transform.position);
                Engine.RunFrames(20);
            }
            Engine.RunSeconds(10f);                             // its times and trophy shown
            UnityEngine.Input.SetKey(KeyCode.Return, true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetKey(KeyCode.Return, false);
            Engine.RunFrames(300);
            Assert.Same(player, StrafeMan_Controller.playerComponent);
            Assert.True(player.AllowPause);                     // the fade back is over: he can pause again
            global::Input.AllowDebug = false;                    // the game's static, left as a new start finds it
        }

        // STRAFEZONE typed at the terminal opens the daily zone's menu; its Enter builds level 1 from today's seed as a STRAFE
        // zone run.
        [Fact]
        public void TheTerminalsStrafezoneBuildsLevelOneFromTodaysSeed()
        {
            STRAFESave.GetCachedSave().StrafezonePopupSeen = true;
            OpenTerminal();
            DosTerminalTests.Type("strafezone");
            Engine.RunFrames(120);
            MurderzoneDeathAndConnectorTests.Click("Enter");
            Engine.RunFrames(900);
            Assert.True(LevelGenManager.isStrafeZone);
            Assert.Equal(OnlineData.data.DailySeed(), LevelGenManager.TheLevelGenManager.Seed);
            ExitTubeAndTriggerShotTests.RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);   // steps run on a slice of real time: a loaded machine takes more frames
        }

        // A quick save made in a run (F5) is there at the next start: the main menu's Play loads it straight into its level,
        // built from the seed after the saved one.
        [Fact]
        public void AQuickSaveMadeInARunIsLoadedByPlayAtTheNextStart()
        {
            FirstScene.Load();
            Engine.RunFrames(300);
            Press("Submit", 600);
            Press(KeyCode.F5, 10);
            var saved = STRAFESave.Load().quickSave.Seed;

            Engine.Reset();
            FirstScene.Load();
            Engine.RunFrames(300);
            Press("Submit", 900);
            Assert.Equal((saved + 1).ToString(), LevelGenManager.TheLevelGenManager.Seed);
            ExitTubeAndTriggerShotTests.RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);   // steps run on a slice of real time: a loaded machine takes more frames
            Engine.RunFrames(60);
            var start = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.StartNode.GetComponent<BoxCollider>().bounds;
            Assert.True(start.Contains(StrafeMan_Controller.playerComponent.transform.position + Vector3.up));
        }

        // The pause menu's quick restart in a speed zone run, confirmed, rebuilds the level and starts the run again from
        // its start with the same gun and the clock at zero; nothing throws but src's wipe (README: the player under the room).
        [Fact]
        public void QuickRestartFromThePauseMenuStartsTheSpeedzoneRunAgain()
        {
            NextRun.Start();
            var zone = SpeedzoneRunTests.EnterSpeedzone();
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("PickStrafeShotgun").transform.position);
            Engine.RunFrames(10);
            player.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunSeconds(3f);
            Press("Pause", 40);
            MurderzoneDeathAndConnectorTests.Click("QuickRestart");
            Engine.RunFrames(40);
            var log = ServiceJobTests.CaptureLog(() => { MurderzoneDeathAndConnectorTests.Click("Yes"); Engine.RunFrames(900); });

            Assert.DoesNotContain("Exception", System.Text.RegularExpressions.Regex.Replace(log, @"Exception: System.NullReferenceException.*\n   at DoomStyleWipe.Update\(\).*(\n   at .*)*", ""));
            Assert.Null(player.transform.parent);                // the level in, the player is out of the speed zone room
            Assert.True(zone.InGame);
            Assert.InRange(zone.PlayTimer, 1f, 14.9f);            // timed from the restart, not from the first start (over 18 s)
            Assert.Equal(0, zone.Gun);
            Assert.Equal(1f, Time.timeScale);
            var spawn = GameObject.Find("SpeedzoneSpawnPosition").transform.position;
            Assert.Equal(new Vector2(spawn.x, spawn.z), new Vector2(player.transform.position.x, player.transform.position.z));
        }
    }
}
