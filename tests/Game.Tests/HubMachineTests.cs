using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class HubMachineTests : SceneTest
    {
        // The player stood before a thing he works (as `goto` does), Interact held for the given frames once he has it in view.
        static void Use(GameObject go, int hold = 1)
        {
            Assert.True(HubMachines.StandBefore(go));
            Engine.RunFrames(15);
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(hold); UnityEngine.Input.SetButton("Interact", false);
            Engine.RunFrames(2);
        }

        static string Log(System.Action body)
        {
            var was = System.Console.Out;
            var log = new System.IO.StringWriter();
            System.Console.SetOut(log);
            try { body(); } finally { System.Console.SetOut(was); }
            return log.ToString();
        }

        // A save with every modifier unlocked; in the hub the mod machine's page arrow pressed twice, its Seed slot pressed on and
        // its last seed digit pressed once: the hub's teleporter builds level 1 from seed 00000001.
        [Fact]
        public void TheModMachinesButtonsTurnTheSeedOnAndDialADigitTheNextLevelIsBuiltFrom()
        {
            var level = LevelContentsTests.Run(1);
            for (int i = 0; i < 25; i++) STRAFESave.GetCachedSave().ModUnlocks[i] = true;
            var machine = Object.FindObjectOfType<ModMachine>();
            machine.gameObject.SetActive(false);   // the unlocks are read as the machine wakes
            machine.gameObject.SetActive(true);
            Use(machine.PageForward);
            Use(machine.PageForward);
            var slots = machine.GetComponentsInChildren<ModType>(true);
            Use(slots[20].gameObject);
            Assert.True(ModMachine.ModToSet == LevelGenManager.RunMod.Seed);
            Use(slots[32].gameObject);

            StrafeMan_Controller.playerComponent.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunFrames(30);
            for (int i = 0; i < 3000 && (level.isGenerating || level.isUnloading); i++) Engine.RunFrames(1);
            Assert.Equal(1, level.InUseSeed);
            Assert.Equal("00000001", LevelGenManager.lastSeed);
        }

        // The canyon teleporter's other parts saved; the Icarus part bought in a run, held Interact at its hub socket installs
        // it (saved, taken from the player), and the whole teleporter's pad, shown as the hub wakes, takes the player to level 4.
        [Fact]
        public void APartInstalledInItsSocketFinishesTheTeleporterWhosePadTakesThePlayerToItsLevel()
        {
            var save = STRAFESave.GetCachedSave();
            for (int i = 1; i < 4; i++) save.teleporterParts[i] = true;
            LevelContentsTests.Run(1);
            var me = StrafeMan_Controller.playerComponent;
            me.myEventHandler.AddItem.Try("IcarusTeleporterPart1", 1);
            var socket = Object.FindObjectsOfType<TeleporterShortcutControl>().Single(c => c.teleporterID == TeleporterShortcutControl.PartID.Canyon && c.thisPart == 0);
            Use(socket.transform.parent.gameObject, 120);
            Assert.True(STRAFESave.Load().teleporterParts[0]);
            Assert.Equal(0, me.myEventHandler.GetItemCount.Send("IcarusTeleporterPart1"));

            var shortcuts = GameObject.Find("Shortcuts");
            shortcuts.SetActive(false);
            shortcuts.SetActive(true);
            me.SetPosition(Object.FindObjectsOfType<ShortCutTeleporter>().Single().transform.position);
            for (int i = 0; i < 120 && LevelGenManager.CurrentLevel != 4; i++) Engine.RunFrames(1);
            Assert.Equal(4, LevelGenManager.CurrentLevel);
        }

        // The speed zone's level built from its terminal (the menu's level 1 left unfinished behind it, its vendor terminals
        // with it), then the scene reloaded: no exception is logged.
        [Fact]
        public void ASpeedzoneLevelsBuildAndASceneReloadLogNoException()
        {
            var log = Log(() =>
            {
                Assert.NotNull(SpeedzoneRunTests.EnterSpeedzone());
                SceneManager.LoadScene(0);
                Engine.RunFrames(5);
            });
            Assert.True(!log.Contains("Exception"), string.Join("\n", log.Split('\n').Where(l => l.Contains("Exception") || l.TrimStart().StartsWith("at "))));
        }

        // Level 1's save tube: its terminal pressed opens it, the player walks in and is drawn to its centre; the run is
        // quick-saved and the game goes back to the menu.
        [Fact]
        public void ALevelsSaveTubeQuickSavesTheRunAndGoesBackToTheMenu()
        {
            var level = LevelContentsTests.Run(1);
            int seed = level.InUseSeed;
            var tube = Object.FindObjectOfType<SaveTubeController>();
            Use(tube.transform.parent.GetComponentsInChildren<StrafeButton>().First(b => b.name.StartsWith("save_terminal")).gameObject);
            Engine.RunFrames(70);
            Assert.True(HubMachines.StandBefore(tube.gameObject));
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(90);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(420);
            var saved = STRAFESave.Load().quickSave;
            Assert.Equal(1, saved.CurrentLevel);
            Assert.Equal(seed, saved.Seed);
            Assert.True(MainMenuController.TheMainMenuController.isActiveAndEnabled);   // whose Play loads it (QuickSaveTests)
        }
    }
}
