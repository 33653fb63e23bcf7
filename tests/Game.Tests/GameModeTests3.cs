using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class GameModeTests3 : SceneTest
    {
        public GameModeTests3() { NextRun.Start(); }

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

        // After a finish the speed zone's level is unloaded and rebuilt from its saved layout (the same rooms in the same
        // places, the end room's scene loaded again beside the old one's kept shell), and the teleporter is on for the next run.
        [Fact]
        public void SpeedzoneFinishRebuildsTheSavedLayoutForASecondRun()
        {
            var dos = OpenTerminal();
            dos.SpeedZoneController.gameObject.SetActive(true);
            dos.SpeedZoneController.EnterSpeedzone();
            Engine.RunFrames(600);
            var zone = ModeScenes.SpeedzoneRoom(new Vector3(0f, 0f, 300f));
            var enemy = ModeScenes.SpawnedEnemy(new Vector3(0f, 1f, 20f));
            zone.gameObject.SetActive(true);
            Engine.RunFrames(5);
            ModeScenes.Upgradable(PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun"), 6);
            Engine.RunFrames(30);
            string Layout() => string.Join(";", LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes.Select(n => n.name + n.transform.position));
            var first = Layout();
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunFrames(10);
            zone.OnMobDeath(enemy);
            player.SetPosition(zone.FinishLine.transform.position);
            var log = Capture(() => Engine.RunFrames(900));

            Assert.DoesNotContain("Exception", log);
            Assert.False(LevelGenManager.TheLevelGenManager.isGenerating);
            Assert.Equal(first, Layout());
            Assert.NotNull(zone.TriggerTeleporter.triggerCallbacks);   // the teleporter is on again for the next run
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
