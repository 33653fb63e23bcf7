using System.Linq;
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
            var player = HubConsoleTests.Hub();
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

        // Level 26's exit room, laid on the entrance room, is the first exit: its trigger unloads the level but that room and
        // builds level 27 on from it (the exit door opens on Pete's line); level 27's new copy of the room, laid on it, is
        // sealed (the rubble), and Pete's bag check there, with fewer than ten bags, loses: the hub is given back.
        [Fact]
        public void PetesExitRoomBuildsLevel27OnFromItWhoseSealedRoomsBagCheckLosesWithTooFewBags()
        {
            var player = HubConsoleTests.Hub();
            player.SetPosition(GameObject.Find("PizzaHandsPickup").transform.position);
            Engine.RunFrames(60);
            for (int i = 0; i < 5; i++) Press("Interact", 70);
            var gen = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && (LevelGenManager.CurrentLevel != PizzaLevels.FirstLevel || gen.isGenerating); i++) Engine.RunFrames(1);
            Engine.RunFrames(120);
            Press("Submit", 10);
            var pete = PizzaManController.ThePizzaMan;
            var body = pete.GetComponent<vp_FPController>();
            var exit = PizzaExitController.FirstExit;
            var exitRoom = exit.transform.root.GetComponent<LevelNode1>();
            Assert.Same(gen.CurrentGeoGenerator.PlacedNodes[0][0], exitRoom.getNeighbors[0].neighborNode);

            body.SetPosition(exit.LevelGenTrigger.transform.position);
            for (int i = 0; i < 3000 && (LevelGenManager.CurrentLevel != PizzaLevels.FirstLevel + 1 || gen.isGenerating); i++) Engine.RunFrames(1);
            Engine.RunFrames(60);
            Assert.Same(exitRoom, gen.CurrentGeoGenerator.PlacedNodes[0][0]);
            Assert.Equal("PETE_LEVEL_END", pete.Dialogue.DialogueText.text);
            Press("Submit", 10);

            var sealedRoom = exitRoom.getNeighbors.Single().neighborNode.GetComponentInChildren<PizzaExitController>();
            Assert.NotSame(exit, sealedRoom);
            Assert.True(sealedRoom.CaveIn.activeSelf);
            body.SetPosition(sealedRoom.CaveIn.transform.Find("BagCheckTrigger").position);
            Engine.RunFrames(120);
            Assert.Equal("PETE_NOT_ENOUGH 0", pete.Dialogue.DialogueText.text);
            Press("Submit", 400);
            Assert.True(pete == null);
            Assert.False(LevelGenManager.WonWeltelix);
            for (int i = 0; i < 3000 && (LevelGenManager.CurrentLevel != 1 || gen.isGenerating); i++) Engine.RunFrames(1);
            Assert.True(player.gameObject.activeSelf);
        }
    }
}
