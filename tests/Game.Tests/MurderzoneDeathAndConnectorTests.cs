using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;
using static Game.Tests.SpeedzoneRunTests;
using static Game.Tests.MurderzoneRoundTests;

namespace Game.Tests
{
    public class MurderzoneDeathAndConnectorTests : SceneTest
    {
        public MurderzoneDeathAndConnectorTests() { NextRun.Start(); }

        // What the event system does when the pointer clicks a UI object.
        internal static void Click(string name)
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
            ExitTubeAndTriggerShotTests.RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);   // steps run on a slice of real time: a loaded machine takes more frames
            Assert.NotEmpty(LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes);
            Assert.False(dos.gameObject.activeInHierarchy);       // the terminal handed back to the game
        }

        static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o); }

        // Dying in round 0 brings up the murder zone's death screen (not the run's stats screen) with the run's time,
        // kills, blood, killer and rooms cleared; after the wipe and reveal, Continue goes back to the terminal's murder
        // zone menu, turns the blood into EXP and records the hub's stats in the save.
        [Fact]
        public void MurderzoneDeathShowsItsEndScreenStatsAndContinueSavesThem()
        {
            var mz = EnterArena();
            var player = StrafeMan_Controller.playerComponent;
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            Engine.RunSeconds(12f);
            Kill(2);
            Engine.RunSeconds(1f);
            var enemy = Object.FindObjectsOfType<Enemy_Controller>().First(e => e.GetComponent<HealthHandler>().health > 0);
            player.hh.sendDamage(enemy.gameObject, player.hh, "Fire", 1000f);
            Engine.RunSeconds(5f);

            var screen = MurderzoneEndScreenController.Self;
            Assert.True(screen.gameObject.activeInHierarchy);
            Assert.Null(Object.FindObjectOfType<StatsScreenMenuController>());      // not the run's stats screen
            string Stat(string name) => Field<UnityEngine.UI.Text>(screen, name).text;
            int secs = Mathf.RoundToInt(mz.TimeEnded - mz.TimeStarted);
            Assert.Equal((secs / 60).ToString("00") + ":" + (secs % 60).ToString("00"), Stat("TimeStatText"));
            Assert.Equal("2", Stat("KillsStatText"));
            Assert.StartsWith(2 * MurderArena.Gallons + " ", Stat("BloodSpilledStatText"));
            Assert.Equal("FIRE", Stat("KilledByStatText"));
            Assert.Equal("0", Stat("RoomNumber"));
            Assert.All(screen.PyramidBlockers, b => Assert.True(b.activeSelf));   // no room cleared
            Assert.True(Field<GameObject>(screen, "BaseWindow").activeSelf && screen.EventSystem.enabled);   // wiped and revealed

            Press("Submit", 300);                                 // Continue
            var stats = STRAFESave.GetCachedSave().MurderzoneStats[0];
            Assert.Equal(2 * MurderArena.Gallons, STRAFESave.GetCachedSave().MurderzoneEXP);
            Assert.Equal(new[] { 1, 2, (int)(2 * MurderArena.Gallons), 1 }, new[] { stats.Plays[0], stats.MostKills[0], stats.BloodSpilled[0], stats.LastRound[0] });
            Assert.True(DOSScreenMenuController.Self.gameObject.activeInHierarchy);
            Assert.False(screen.gameObject.activeInHierarchy);
            Assert.Equal(100f, player.hh.health);
        }

        // A death over a minute into the run: Continue records the hub's longest time as the whole run in seconds.
        [Fact]
        public void MurderzoneDeathAfterAMinuteSavesTheWholeRunAsTheLongestTime()
        {
            var mz = EnterArena();
            var player = StrafeMan_Controller.playerComponent;
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            Engine.RunSeconds(12f);
            Kill(); Engine.RunSeconds(3f); Kill(); Engine.RunSeconds(3f);   // round 0's two waves
            Engine.RunSeconds(60f);
            player.hh.sendDamage(player.gameObject, player.hh, "Fire", 1000f);
            Engine.RunSeconds(5f);
            Assert.True(MurderzoneEndScreenController.Self.gameObject.activeInHierarchy);
            int secs = Mathf.RoundToInt(mz.TimeEnded - mz.TimeStarted);
            Assert.True(secs > 60, secs.ToString());

            Press("Submit", 300);                                 // Continue
            Assert.Equal(secs, STRAFESave.GetCachedSave().MurderzoneStats[0].LongestTime[0]);
        }

        static void Walk(params Vector3[] path)
        {
            foreach (var at in path) { StrafeMan_Controller.playerComponent.SetPosition(at); Engine.RunFrames(10); }
        }

        // After round 0 the airlock's connector lets the player in: walking through it cuts the rest short and, on
        // leaving its end trigger for the room beyond, starts round 1 there, whose closet lets out its waves; once they
        // are dead the branch is complete and the rest runs, and coming back through the connector starts round 2 in
        // the hub while the finished room is cleaned up and removed. (The win needs round 10: five such branches.)
        [Fact]
        public void MurderzoneConnectorLeadsToRoundOneInItsRoomAndBackToRoundTwoInTheHub()
        {
            var mz = EnterArena();
            var hub = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0];
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            Engine.RunSeconds(12f);
            Kill(); Engine.RunSeconds(3f); Kill(); Engine.RunSeconds(3f);   // round 0's two waves
            var c = mz.Connections.Single();
            var room = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes.Last();
            Walk(c.EntranceTrigger.transform.position);
            Assert.False(mz.TimerRunning);
            Walk(c.ExitTrigger.transform.position, c.EndTrigger.transform.position, room.transform.position + Vector3.up);

            Assert.Equal(1, mz.CurrentRound);
            Assert.Same(c, mz.ActiveRoundConnection);
            Assert.Same(room, c.ChallengeRoom);
            Engine.RunSeconds(4f);
            var wave = Object.FindObjectsOfType<Enemy_Controller>().Where(e => e.GetComponent<HealthHandler>().health > 0).ToArray();
            Assert.Equal(3, wave.Length);
            Assert.All(wave, e => Assert.True(room.myBasicBounds.bounds.Contains(e.transform.position + Vector3.up)));
            for (int k = 0; k < 6; k++) { Kill(); Engine.RunSeconds(3f); }
            Assert.Null(mz.ActiveRoundConnection);
            Assert.True(c.BranchCompleted && mz.TimerRunning);
            Assert.Equal(2, StrafeMan_Controller.playerComponent.RoomCompletePos.transform.childCount);

            Walk(c.ReenterTrigger.transform.position, hub.transform.position + Vector3.up);
            Assert.Equal(2, mz.CurrentRound);
            Assert.Same(hub, c.ChallengeRoom);
            Engine.RunSeconds(3f);
            Assert.True(room == null);
            Walk(hub.transform.position + new Vector3(-4f, 1f, -4f), mz.EndTrigger.transform.position);   // the stage's exit counts only from round 10
            Assert.False(mz.WonMurderzone);
        }
    }
}
