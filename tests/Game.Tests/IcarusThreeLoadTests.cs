using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class IcarusThreeLoadTests : SceneTest
    {
        // A level-3 quick save whose level took 16 of Icarus's rooms, loaded: the rebuild's room list (AdjustValidNodes,
        // refilled from the used rooms) finishes, the level is laid, and the load stands the player in its loading-in tube,
        // on the floor of Icarus Three's start room.
        [Fact]
        public void ALevelThreeSaveLoadsIntoTheStartRoom()
        {
            LevelGenManager.TheLevelGenManager = null;
            LevelGenManager.forcedLevel = -1;
            LevelGenManager.QuickRestart = false;
            var player = FirstScene.BuildPlayer(new Vector3(0f, 1f, 500f)).GetComponent<StrafeMan_Controller>();
            player.LoadingBars = LevelRooms.Prefab("LoadingBars", bars => new GameObject("Tip").transform.SetParent(bars.transform));
            DoorPrefabs.KeyCardIcons(player.gameObject);
            MiniGameScenes.GiveHubParts(player.gameObject);
            FirstScene.BuildMusic();
            new GameObject("Teleporter").AddComponent<teleportActions>();
            STRAFESave.GetCachedSave().quickSave = new QuickSave { Seed = 1395863909, CurrentLevel = 3, Lives = 1, Levels = new List<LevelUse>(),
                Items = new List<vp_SimpleInventory.InventoryItemStatus>(), Weapons = new List<vp_SimpleInventory.InventoryWeaponStatus>() };
            LevelGenManager.LoadQuickSave = true;
            var manager = ZoneLevels.BuildGenerator("");   // its Awake reads the save; the zone's room scenes are registered with it
            manager.LevelsUsed.AddRange(Enumerable.Range(IcarusRooms.StartScene + 1, 16).Select(i => new LevelUse(i, 1, SceneManager.BuildScenes[i], LevelNode1.NodeClass.A)));
            manager.mixReset = FirstScene.Snapshot("MixReset");
            Engine.RunFrames(1);
            manager.GenerateLevel();
            LevelSetPieceTests2.RunUntil(() => !LevelGenManager.LoadQuickSave, 6000);
            var geo = Assert.IsType<LevelGeoGeneratorIcarusThree>(manager.CurrentGeoGenerator);
            Assert.NotNull(geo.StartNode.GetComponentInChildren<SaveTubeController>());
            Engine.RunFrames(30);
            Assert.True(geo.StartNode.GetComponent<BoxCollider>().bounds.Contains(player.transform.position + Vector3.up), player.transform.position.ToString());
        }
    }
}
