using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class LevelSeedTests : SceneTest
    {
        // Walks the player into a new hub teleporter and waits out the unload and rebuild; the rebuilt level's rooms.
        static List<string> Teleport()
        {
            var level = LevelGenManager.TheLevelGenManager;
            var teleporter = MiniGameScenes.BuildTeleporter(StrafeMan_Controller.playerComponent.transform.position);
            for (int i = 0; i < 3000 && !(teleporter.teleported && !level.isGenerating && !level.isUnloading && StrafeMan_Controller.playerComponent.allowMovement); i++) Engine.RunFrames(1);
            Engine.RunFrames(5);
            Assert.Equal(level.GetTotalSteps, level.GetCurrentStep);
            return level.CurrentGeoGenerator.PlacedNodes.SelectMany(b => b).Select(n => n.name + " " + n.transform.position + " " + n.transform.eulerAngles).ToList();
        }

        // A run started from the menu; in the hub the mod machine, all unlocked, is paged to its third page, Seed
        // (slot 20) switched on and digits dialled (slot 6 twice, slot 12 eleven times: "0200000B"). The hub teleporter reads
        // them as hex: the level is rebuilt from that number, the seed kept for display is the digits again, and the same
        // digits build the same level again.
        [Fact]
        public void TheTeleporterBuildsTheLevelFromTheSeedDialledOnTheModMachine()
        {
            FirstScene.Register();
            SceneManager.LoadScene(0);
            SceneManager.ProcessPendingLoads();
            Engine.RunFrames(400);
            Press("Submit", 30);
            var level = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && level.isGenerating; i++) Engine.RunFrames(1);
            var hub = ModeScenes.Hub().transform.position;
            for (int i = 0; i < 25; i++) STRAFESave.GetCachedSave().ModUnlocks[i] = true;
            var machine = UnityEngine.Object.FindObjectOfType<ModMachine>();
            machine.gameObject.SetActive(false);   // the unlocks are read as the machine wakes
            machine.gameObject.SetActive(true);
            var slots = machine.GetComponentsInChildren<ModType>(true);
            machine.SetPageRelative(1);
            machine.SetPageRelative(1);
            machine.ToggleSeed(slots[20].gameObject);
            Assert.All(slots.Skip(25), d => Assert.True(d.gameObject.activeInHierarchy));
            for (int i = 0; i < 2; i++) machine.IncrementSeed(slots[26].gameObject);
            for (int i = 0; i < 11; i++) machine.IncrementSeed(slots[32].gameObject);
            StrafeMan_Controller.playerComponent.SetPosition(hub + Vector3.up);

            var first = Teleport();
            Assert.Equal(1, LevelGenManager.CurrentLevel);
            Assert.Equal(0x0200000B, level.InUseSeed);
            Assert.Equal("0200000B", LevelGenManager.lastSeed);
            Assert.NotEmpty(first);
            Assert.Equal(first, Teleport());
        }
    }
}
