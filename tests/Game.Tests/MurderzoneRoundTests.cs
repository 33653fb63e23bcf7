using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;
using static Game.Tests.SpeedzoneRunTests;

namespace Game.Tests
{
    public class MurderzoneRoundTests : SceneTest
    {
        public MurderzoneRoundTests() { NextRun.Start(); }

        // After a finish the speed zone's level is unloaded and rebuilt from its saved layout (the same rooms in the same
        // places, the end room's scene loaded again beside the old one's kept shell), and the teleporter is on for the next run.
        [Fact]
        public void SpeedzoneFinishRebuildsTheSavedLayoutForASecondRun()
        {
            var zone = EnterSpeedzone();
            var enemy = Object.FindObjectOfType<SectrSpawner>().GetComponentInChildren<Enemy_Controller>(true);   // the start room's
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            string Layout() => string.Join(";", LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes.Select(n => n.name + n.transform.position));
            var first = Layout();
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunFrames(10);
            zone.OnMobDeath(enemy);
            player.SetPosition(zone.FinishLine.transform.position);
            var log = Capture(() => Engine.RunFrames(900));

            Assert.DoesNotContain("Exception", log);
            ExitTubeAndTriggerShotTests.RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);   // steps run on a slice of real time: a loaded machine takes more frames
            Assert.Equal(first, Layout());
            Assert.NotNull(zone.TriggerTeleporter.triggerCallbacks);   // the teleporter is on again for the next run
        }

        internal static MurderzoneController EnterArena()
        {
            var dos = OpenTerminal();
            var menu = (MurderZoneMenuController)typeof(DOSScreenMenuController).GetField("MurderZoneController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dos);
            menu.gameObject.SetActive(true);
            Engine.RunFrames(5);
            menu.EnterMurderzone();
            Engine.RunFrames(900);
            return MurderzoneController.TheMurderZoneController;
        }

        internal static void Kill(int n = 99)
        {
            foreach (var e in Object.FindObjectsOfType<Enemy_Controller>().Where(e => e.GetComponent<HealthHandler>().health > 0).Take(n))
                e.GetComponent<HealthHandler>().sendDamage(StrafeMan_Controller.playerGameObject, e.GetComponent<HealthHandler>(), "test", 1000f);
        }

        // The menu's entry builds the hub's arena level (18) and puts the player on its spawn point; the first primary gun
        // taken starts round 0 after a 10 s rest; the round's closet then lets out its enemies wave by wave, and once both
        // waves are dead the round ends: the banner goes up, the next rest runs and the connectors open for entry.
        [Fact]
        public void MurderzoneEntryRoundZeroWavesToTheFirstRest()
        {
            var mz = EnterArena();
            var player = StrafeMan_Controller.playerComponent;
            Assert.Equal(18, LevelGenManager.CurrentLevel);
            Assert.Same(mz, StrafeMan_Controller.MurderzoneRoom);
            var spawn = GameObject.Find("MurderzoneSpawnPosition").transform.position;
            Assert.True(Vector3.Distance(new Vector3(spawn.x, 0f, spawn.z), new Vector3(player.transform.position.x, 0f, player.transform.position.z)) < 0.1f);
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            Engine.RunSeconds(5f);
            Assert.True(mz.TimerRunning && !mz.AbleToSpawnEnemies);
            Engine.RunSeconds(7f);
            Assert.Equal(StrafeMan_Controller.primaryGun.Shotgun, player.PrimaryWeapon);
            Assert.Equal(3, Object.FindObjectsOfType<Enemy_Controller>().Length);   // the closet's three spots
            Kill(1);                                            // down to the wave threshold of 2
            Engine.RunSeconds(4f);
            Assert.Equal(5, Object.FindObjectsOfType<Enemy_Controller>().Count(e => e.GetComponent<HealthHandler>().health > 0));   // the second wave joined
            Kill();
            Engine.RunSeconds(0.2f);
            Assert.Equal(0, player.RoomCompletePos.transform.childCount);   // the room must read empty on two polls
            Assert.Equal(3 * MurderArena.Gallons * 2, player.MurderzoneUIElements.actualBlood);
            Engine.RunSeconds(5f);

            Assert.Equal(1, player.RoomCompletePos.transform.childCount);
            Assert.True(mz.TimerRunning);
            Assert.Equal(0, mz.CurrentRound);
            Assert.Null(mz.ActiveRoundConnection);
            Assert.All(mz.Connections, c => Assert.Equal("AllowEntry", typeof(MurderzoneConnection).GetField("CurrentState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(c).ToString()));
        }

        // The zone's enemies run at the player and hit him: one who does not shoot loses round 0 to its waves, on the zone's
        // death screen.
        [Fact]
        public void MurderzoneWavesKillAPlayerWhoDoesNotShoot()
        {
            EnterArena();
            var player = StrafeMan_Controller.playerComponent;
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            Engine.RunSeconds(45f);
            Assert.Equal("MELEE", player.hh.lastDamage);
            Assert.True(player.hh.health <= 0f);
            Assert.True(MurderzoneEndScreenController.Self.gameObject.activeInHierarchy);
        }

        static string Capture(System.Action body)
        {
            var was = System.Console.Out;
            var log = new System.IO.StringWriter();
            System.Console.SetOut(log);
            try { body(); } finally { System.Console.SetOut(was); }
            System.Console.Write(log.ToString());
            return log.ToString();
        }
    }
}
