using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ZoneReloadTests : SceneTest
    {
        // The murder zone's arena built from its terminal, then the scene reloaded (as the pause menu's exit does): its
        // controller, switched off after the player, logs no exception.
        [Fact]
        public void TheMurderzonesArenaBuildsAndASceneReloadLogsNoException()
        {
            var was = System.Console.Out;
            var log = new System.IO.StringWriter();
            System.Console.SetOut(log);
            try
            {
                var dos = SpeedzoneRunTests.OpenTerminal();
                var menu = (MurderZoneMenuController)typeof(DOSScreenMenuController).GetField("MurderZoneController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dos);
                menu.gameObject.SetActive(true);
                Engine.RunFrames(5);
                menu.EnterMurderzone();
                for (int i = 0; i < 900 && (MurderzoneController.TheMurderZoneController == null || LevelGenManager.TheLevelGenManager.isGenerating); i++) Engine.RunFrames(1);
                Assert.NotNull(MurderzoneController.TheMurderZoneController);
                SceneManager.LoadScene(0);
                Engine.RunFrames(5);
            }
            finally { System.Console.SetOut(was); }
            Assert.DoesNotContain("Exception", log.ToString());
        }
    }
}
