using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SeedLoadTests : SceneTest
    {
        // Sets up a start's quick-save load of the given save: the player with his loading bars and key-card icons, the music.
        static StrafeMan_Controller LoadSave(QuickSave save)
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = false;
            save.Lives = 1;
            save.Items = new List<vp_SimpleInventory.InventoryItemStatus>();
            save.Weapons = new List<vp_SimpleInventory.InventoryWeaponStatus>();
            STRAFESave.GetCachedSave().quickSave = save;
            LevelGenManager.LoadQuickSave = true;
            var player = FirstScene.BuildPlayer(new Vector3(0f, 1f, 500f)).GetComponent<StrafeMan_Controller>();
            player.LoadingBars = LevelRooms.Prefab("LoadingBars", bars => new GameObject("Tip").transform.SetParent(bars.transform));
            DoorPrefabs.KeyCardIcons(player.gameObject);
            FirstScene.BuildMusic();
            return player;
        }

        // A level-1 quick save (F5) whose level took the Tee, Cross and Big Room, the only rooms with a third doorway (as
        // seed 160526551's level does), loaded: the rebuild from its next seed lays a side branch and finishes, rather than
        // restarting its first step for ever on the rooms the save left unused.
        [Fact]
        public void ALevelOneSaveWhoseLevelTookTheBranchingRoomsLoads()
        {
            var used = new[] { "Tee", "Cross", "Big Room" }.Select(n => new LevelUse(SceneManager.BuildScenes.IndexOf("Room " + n), 1, n, LevelNode1.NodeClass.A));
            LoadSave(new QuickSave { Seed = 160526551, CurrentLevel = 1, Levels = used.ToList() });
            var manager = LevelRooms.BuildGenerator("", 1);
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            Assert.Equal(160526552, manager.InUseSeed);
            manager.GenerateLevel();
            ExitTubeAndTriggerShotTests.RunUntil(() => manager.GetCurrentStep >= 2, 600);
            Assert.NotEmpty(manager.CurrentGeoGenerator.PlacedNodes[1]);
        }

        // A level-3 quick save whose level took 16 of Icarus's rooms, loaded: the rebuild's room list (AdjustValidNodes,
        // refilled from the used rooms) finishes, the level is laid, and the load stands the player in its loading-in tube,
        // on the floor of Icarus Three's start room.
        [Fact]
        public void ALevelThreeSaveLoadsIntoTheStartRoom()
        {
            var player = LoadSave(new QuickSave { Seed = 1395863909, CurrentLevel = 3, Levels = new List<LevelUse>() });
            MiniGameScenes.GiveHubParts(player.gameObject);
            new GameObject("Teleporter").AddComponent<teleportActions>();
            var manager = ZoneLevels.BuildGenerator("");   // its Awake reads the save; the zone's room scenes are registered with it
            manager.LevelsUsed.AddRange(Enumerable.Range(IcarusRooms.StartScene + 1, 16).Select(i => new LevelUse(i, 1, SceneManager.BuildScenes[i], LevelNode1.NodeClass.A)));
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            manager.GenerateLevel();
            ExitTubeAndTriggerShotTests.RunUntil(() => !LevelGenManager.LoadQuickSave, 6000);
            var geo = Assert.IsType<LevelGeoGeneratorIcarusThree>(manager.CurrentGeoGenerator);
            Assert.NotNull(geo.StartNode.GetComponentInChildren<SaveTubeController>());
            Engine.RunFrames(30);
            Assert.True(geo.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
        }
    }
}
