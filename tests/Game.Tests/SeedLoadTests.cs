using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SeedLoadTests : SceneTest
    {
        // A level-1 quick save (F5) whose level took the Tee, Cross and Big Room, the only rooms with a third doorway (as
        // seed 160526551's level does), loaded: the rebuild from its next seed lays a side branch and finishes, rather than
        // restarting its first step for ever on the rooms the save left unused.
        [Fact]
        public void ALevelOneSaveWhoseLevelTookTheBranchingRoomsLoads()
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = false;
            var used = new[] { "Tee", "Cross", "Big Room" }.Select(n => new LevelUse(SceneManager.BuildScenes.IndexOf("Room " + n), 1, n, LevelNode1.NodeClass.A));
            STRAFESave.GetCachedSave().quickSave = new QuickSave { Seed = 160526551, CurrentLevel = 1, Lives = 1, Levels = used.ToList(),
                Items = new List<vp_SimpleInventory.InventoryItemStatus>(), Weapons = new List<vp_SimpleInventory.InventoryWeaponStatus>() };
            LevelGenManager.LoadQuickSave = true;
            var player = FirstScene.BuildPlayer(new Vector3(0f, 1f, 500f)).GetComponent<StrafeMan_Controller>();
            player.LoadingBars = LevelRooms.Prefab("LoadingBars", bars => new GameObject("Tip").transform.SetParent(bars.transform));
            DoorPrefabs.KeyCardIcons(player.gameObject);
            FirstScene.BuildMusic();
            var manager = LevelRooms.BuildGenerator("", 1);
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            Assert.Equal(160526552, manager.InUseSeed);
            manager.GenerateLevel();
            LevelSetPieceTests2.RunUntil(() => manager.GetCurrentStep >= 2, 600);
            Assert.NotEmpty(manager.CurrentGeoGenerator.PlacedNodes[1]);
        }
    }
}
