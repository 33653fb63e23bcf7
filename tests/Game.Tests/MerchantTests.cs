using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelSetPieceTests2;

namespace Game.Tests
{
    public class MerchantTests : SceneTest
    {
        // The start on level 4 (the console's setLevel): Play, then the hub's teleporter into the canyon's start room.
        static StrafeMan_Controller CanyonLevel()
        {
            Tilde.DebugConsole.RunCommand("setLevel 4");
            FirstScene.Load();
            Engine.RunFrames(400);
            StartTests.Press("Submit", 400);
            RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);
            var player = StrafeMan_Controller.playerComponent;
            var teleporter = Object.FindObjectOfType<teleportActions>();
            player.SetPosition(teleporter.transform.position);
            RunUntil(() => teleporter.teleported && player.allowMovement, 300);
            return player;
        }

        // Level 4's start room holds the canyon merchant's shop, stocked when the level is done (first case: the zone's
        // teleporter part). Before its sign with too few credits, Interact is refused and takes none; with enough, it takes
        // the price and the merchant throws the item out.
        [Fact]
        public void TheCanyonMerchantSellsForCreditsAndRefusesTooFew()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var player = CanyonLevel();
            var sign = GameObject.Find("MerchantSign0").GetComponent<MerchantItemSelect>();
            Assert.Equal("Start", sign.GetComponentInParent<LevelNode1>().name);
            Assert.Equal(StrafeMan_Controller.itemPool.storeItems[14].cost, sign.itemCost);
            var credits = player.myEventHandler;
            credits.AddItem.Try(new object[] { "Credit", sign.itemCost - 1 });
            LevelEconomy.StandAtShop(sign.gameObject);
            Engine.RunFrames(20);
                        StartTests.Press("Interact", 60);
            Assert.Equal(sign.itemCost - 1, credits.GetItemCount.Send("Credit"));
            credits.AddItem.Try(new object[] { "Credit", 11 });
            StartTests.Press("Interact", 90);
            Assert.Equal(10, credits.GetItemCount.Send("Credit"));
            var part = sign.myItem.GetComponentInChildren<InventoryItem>().ItemName;
            Assert.Equal(1, credits.GetItemCount.Send(part));   // thrown out by the merchant, to the player before him
            System.Console.WriteLine("merchant sale: " + sw.ElapsedMilliseconds + " ms");
        }
    }
}
