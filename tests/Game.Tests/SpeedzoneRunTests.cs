using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class SpeedzoneRunTests : SceneTest
    {
        public SpeedzoneRunTests() { NextRun.Start(); }

        // The game scene with the DOS terminal opened from the main menu.
        internal static DOSScreenMenuController OpenTerminal()
        {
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
    
        // The speed zone room that this week's level brings in at its end room, entered from the terminal's menu.
        internal static TempSpeedZone EnterSpeedzone()
        {
            var dos = OpenTerminal();
            dos.SpeedZoneController.gameObject.SetActive(true);
            dos.SpeedZoneController.EnterSpeedzone();
            Engine.RunFrames(600);
            return StrafeMan_Controller.SpeedzoneRoom.GetComponent<TempSpeedZone>();
        }

        // The speed zone room on this week's level, its gun taken and the teleporter entered, the level cleared and the finish line crossed.
        static (TempSpeedZone zone, Enemy_Controller enemy) StartRun(System.Action beforeTeleport = null)
        {
            var zone = EnterSpeedzone();
            var enemy = Object.FindObjectOfType<SectrSpawner>().GetComponentInChildren<Enemy_Controller>(true);   // the start room's
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            beforeTeleport?.Invoke();
            StrafeMan_Controller.playerComponent.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunFrames(10);
            return (zone, enemy);
        }

        static void Finish(TempSpeedZone zone)
        {
            StrafeMan_Controller.playerComponent.SetPosition(zone.FinishLine.transform.position);
            Engine.RunFrames(10);
        }

        // Taking a gun lights the teleporter; entering it starts the run at the level's spawn point with the seeded
        // upgrades (7 + 5 per zone random ones, and 5 capacity and 5 damage); killing the level's enemies opens the zone's
        // door; the finish line ends the run, records the time as this week's best for the gun and puts the force field back.
        [Fact]
        public void SpeedzoneRunFromTeleporterToFinishLineRecordsTheWeeksBestTime()
        {
            var (zone, enemy) = StartRun();
            var events = StrafeMan_Controller.playerComponent.myEventHandler;
            Assert.True(zone.InGame);
            Assert.Equal(0, zone.Gun);
            Assert.Equal(GameObject.Find("SpeedzoneSpawnPosition").transform.position.z, StrafeMan_Controller.playerComponent.transform.position.z, 1);
            int[] stats = { events.AccuracyStat.Get(), events.CapacityStat.Get(), events.DamageStat.Get(), events.FireRateStat.Get() };
            Assert.Equal(17 + 5 * (LevelGenManager.CurrentLevel - 13), stats.Sum());
            Assert.True(stats[1] >= 5 && stats[2] >= 5);
            Engine.RunSeconds(2f);
            zone.OnMobDeath(enemy);
            Assert.Equal(100, StrafeMan_Controller.playerComponent.SpeedzoneUIElements.percentage);
            Assert.True((bool)typeof(TempSpeedZone).GetField("doorOpen", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(zone));
            Finish(zone);

            Assert.False(zone.InGame);
            var run = OnlineData.data.GetCurretSpeedzoneStats(0);
            Assert.Equal(1, run.attempts);
            Assert.InRange(run.bestTime, 1.9f, 2.3f);
            Assert.Equal(run.bestTime, run.firstTime);
            Assert.Equal(0, events.DamageStat.Get());
            Assert.True(zone.ForceField.activeSelf);
        }

        // Crossing the finish with under 89 percent of the level's enemies dead counts an attempt but records no time.
        [Fact]
        public void SpeedzoneFinishWithEnemiesLeftCountsAnAttemptButNoTime()
        {
            var (zone, _) = StartRun();
            Engine.RunSeconds(1f);
            Finish(zone);
            var run = OnlineData.data.GetCurretSpeedzoneStats(0);
            Assert.Equal(1, run.attempts);
            Assert.Equal(0f, run.bestTime);
            Assert.Equal(0f, run.currentRunTime);
        }

        // A level built from another seed than this week's is not raced: the teleporter reloads the first scene.
        [Fact]
        public void SpeedzoneRunOnALevelOfAnotherSeedReloadsTheFirstScene()
        {
            var (zone, _) = StartRun(() => { LevelGenManager.TheLevelGenManager.Seed = "12345"; LevelGenManager.TheLevelGenManager.SetUpSeed(); });
            Assert.True(zone == null);                          // the game scene, and the room in it, went with the reload
        }

        // Blood gallons poured into the murder zone menu fill its bars in order: 1500 of the 1000 + 2000 goals is level 1
        // with a quarter of the next bar, the first level's segments full, the second's upright segment 5/12 full and its
        // corner still hidden; the total is saved.
        [Fact]
        public void MurderzoneMenuExpFillsTheBloodBarsInOrderAndIsSaved()
        {
            var dos = OpenTerminal();
            var menu = (MurderZoneMenuController)typeof(DOSScreenMenuController).GetField("MurderZoneController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(dos);
            ModeScenes.BloodBars(menu);
            menu.gameObject.SetActive(true);
            Engine.RunFrames(5);
            menu.StartCoroutine(menu.AddEXP(1500f));
            Engine.RunSeconds(3f);

            Assert.Equal(1500f, menu.PlayerEXP);
            Assert.Equal(765f * 0.25f, menu.ProgressBar.sizeDelta.x, 1);
            var bars = menu.BloodBars;
            Assert.Equal(100f, bars[0].MyRect.sizeDelta.y, 1);
            Assert.Equal("corner11", bars[1].BarItself.sprite.name);
            Assert.Equal(100f * 500f / (2000f * 100f / 120f), bars[2].MyRect.sizeDelta.y, 1);
            Assert.False(bars[3].BarItself.gameObject.activeSelf);
            Assert.False(bars[4].BarItself.gameObject.activeSelf);
            Assert.Equal(1500f, STRAFESave.GetCachedSave().MurderzoneEXP);
        }
    }
}
