using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HubShortcutTests : SceneTest
    {
        // In the hub the game's own key F7 saves every shortcut teleporter's parts; the hub's enabler, woken again as the
        // next start wakes it, shows the three pads, and the cave's pad takes the player to level 7.
        [Fact]
        public void TheGamesF7KeyFinishesTheShortcutPadsAndOneTakesThePlayerToItsLevel()
        {
            LevelContentsTests.Run(1);
            StartTests.Press(KeyCode.F7, 2);
            Assert.True(STRAFESave.Load().teleporterParts.All(p => p));

            var shortcuts = GameObject.Find("Shortcuts");
            shortcuts.SetActive(false);
            shortcuts.SetActive(true);
            var pads = Object.FindObjectsOfType<ShortCutTeleporter>();
            Assert.Equal(new[] { 4, 7, 10 }, pads.Select(p => p.levelToTeleportTo).OrderBy(l => l));
            StrafeMan_Controller.playerComponent.SetPosition(pads.Single(p => p.levelToTeleportTo == 7).transform.position);
            for (int i = 0; i < 120 && LevelGenManager.CurrentLevel != 7; i++) Engine.RunFrames(1);
            Assert.Equal(7, LevelGenManager.CurrentLevel);
        }
    }
}
