using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class PizzaTests : SceneTest
    {
        // From the start: the hub's pizza hands picked up and worked through their four phases, the fifth press opens Pete's
        // door, closes the eyes and loads level 26, where Pete stands on the start room's marker with the player put away;
        // the pause menu's Exit leaves the mini game, rebuilds level 1 and gives the player back the hub.
        [Fact]
        public void ThePizzaHandsOpenPetesDoorIntoHisLevelWhosePauseExitGivesTheHubBack()
        {
            var player = MiniGameTests4.Hub();
            player.SetPosition(GameObject.Find("PizzaHandsPickup").transform.position);
            Engine.RunFrames(60);
            Assert.Equal("PizzaHands", player.myEventHandler.CurrentWeaponName.Get());
            var door = GameObject.Find("PetesDoor").transform;
            float shut = door.position.y;
            for (int i = 0; i < 5; i++) Press("Interact", 70);
            Assert.True(door.Find("DoorOpenFlag/DoorOpenLight").gameObject.activeSelf);

            var gen = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && (LevelGenManager.CurrentLevel != PizzaLevels.FirstLevel || gen.isGenerating); i++) Engine.RunFrames(1);
            Engine.RunFrames(120);
            var pete = PizzaManController.ThePizzaMan;
            Assert.False(gen.isGenerating);
            Assert.Equal(LevelGenManager.eCurrentZone.Pete, LevelGenManager.CurrentZone);
            Assert.True(Vector3.Distance(gen.CurrentGeoGenerator.PlacedNodes[0][0].transform.Find("PizzaStart").position, pete.transform.position) < 0.2f);
            Assert.False(player.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Teleporter Trigger"));
            Assert.Equal(shut + 3f, door.position.y, 1);
            Assert.Equal("PETE_INTRO", pete.Dialogue.DialogueText.text);

            Press("Pause", 1);
            Press("Backward/Down", 1);
            Press("Submit", 1);
            Assert.True(pete == null);
            for (int i = 0; i < 3000 && (LevelGenManager.CurrentLevel != 1 || gen.isGenerating); i++) Engine.RunFrames(1);
            Assert.True(player.gameObject.activeSelf && player.HudGameObject.activeSelf);
            Assert.NotNull(GameObject.Find("Teleporter Trigger"));
            Assert.NotNull(GameObject.Find("MutatorScreen(Clone)"));
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
