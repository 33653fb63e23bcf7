using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class HubReturnTests : SceneTest
    {
        // Pete's levels from the hub: level 26, its exit room's unload (which keeps that room, the whitelisted Hub and the
        // teleporter) building level 27, whose bag check is lost; the player given back stands on the hub's floor.
        [Fact]
        public void ThePlayerGivenBackAfterPetesBagCheckStandsOnTheHubsFloor()
        {
            FirstScene.Load();
            RunUntil(() => Object.FindObjectOfType<PeteLoader>() != null, 600);
            var gen = LevelGenManager.TheLevelGenManager;
            RunUntil(() => gen.CurrentGeoGenerator.PlacedNodes.Count > 0 && gen.CurrentGeoGenerator.PlacedNodes[0].Count > 0, 1200);   // level 1's first room, behind the menu
            var player = StrafeMan_Controller.playerComponent;
            PeteLoader.TheLoader.StartLoadPete();   // as the pizza hands' fifth press at Pete's door starts it
            RunUntil(() => LevelGenManager.CurrentLevel == PizzaLevels.FirstLevel && !gen.isGenerating);
            Engine.RunFrames(120);
            StartTests.Press("Submit", 10);   // Pete's intro, which holds the time
            PizzaExitController.FirstExit.StartGen();   // as its trigger starts it
            RunUntil(() => LevelGenManager.CurrentLevel == PizzaLevels.FirstLevel + 1 && !gen.isGenerating);
            Engine.RunFrames(60);
            StartTests.Press("Submit", 10);   // Pete's line at the exit room
            var sealedRoom = PizzaExitController.FirstExit.transform.root.GetComponent<LevelNode1>().getNeighbors.Single().neighborNode.GetComponentInChildren<PizzaExitController>();
            PizzaManController.ThePizzaMan.GetComponent<vp_FPController>().SetPosition(sealedRoom.CaveIn.transform.Find("BagCheckTrigger").position);
            Engine.RunFrames(120);
            StartTests.Press("Submit", 1);   // the bag check's line: lost with no bags, the hub given back 5 s later
            RunUntil(() => player.gameObject.activeSelf, 600);
            Engine.RunFrames(5);
            Assert.True(player.GetComponent<vp_FPController>().Grounded);
            Assert.InRange(player.transform.position.y, 199.5f, 200.5f);
        }
    }
}
