using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LevelExtrasTests : SceneTest
    {
        static LevelGenManager Run(string seed) { return LevelContentsTests.Run(1, seed); }

        // A fresh start's level 1 is laid while the loader scene is still the active one: its closets keep their hidden
        // gluttons through the loader's unload and the teleporter, and the player come near one lets them out.
        [Fact]
        public void FreshLevelOneClosetsKeepTheirGluttonsAndLetThemOut()
        {
            Run("4");
            var closet = Object.FindObjectsOfType<MonsterCloset>().First(c => c.myInsides.Count > 0);
            var gluttons = closet.myInsides.ToList();
            Assert.All(gluttons, g => { Assert.True(g != null); Assert.False(g.activeSelf); });
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(GameObject.Find("Teleporter").transform.position);
            Engine.RunFrames(200);
            player.SetPosition(closet.transform.position + Vector3.up);
            Engine.RunFrames(5);
            Assert.True(closet.isOpened);
            Assert.All(gluttons, g => Assert.True(g != null && g.activeSelf));
        }

        // A closet in the key card's room watches the card it shows (the pose placed: sitting or lying); taken, it is hidden.
        // Seed 5 puts such a closet there on level 1.
        [Fact]
        public void ClosetInTheKeyCardsRoomWatchesTheCard()
        {
            LevelContentsTests.Run(1, "5");
            var card = Object.FindObjectsOfType<TestKeyCard>().Single(c => c.name.EndsWith("(Clone)"));
            var closet = Object.FindObjectsOfType<MonsterCloset>().Single(c => c.willBeDeathOrPickup && c.myLevelNode.isKeyCardNode);
            var shown = Assert.Single(closet.DieOrPickup);
            Assert.Contains(shown, card.KeyCards);
            Assert.True(shown.activeSelf);
            StrafeMan_Controller.playerComponent.SetPosition(card.transform.position);
            Engine.RunFrames(60);
            Assert.True(card.PickedUp);
            Assert.False(shown.activeSelf);
        }
    
        // The travelling merchant (level 4's task made certain, as his own code does for one merchant level): held by his
        // spawner in a room's corner, let out when the player looks at it; once his room is clear and the player near, he
        // holds out a store item, which the player takes by walking into it: the AirBud (the only one the pool lets him
        // offer: the draws before him vary with the layout), which frees a copy of the companion drone the player prefab holds.
        [Fact]
        public void TravellingMerchantHoldsOutAStoreItemThePlayerTakes()
        {
            var manager = Run("27");
            var task = manager.EnemySpawner[3].ToSpawnInLevel.Single(t => t.Spawnable.GetComponent<TravelingMerchantSpawner>() != null);
            task.Min = task.Max = 1;
            var pool = StrafeMan_Controller.itemPool.storeItems;
            for (int i = 0; i < pool.Length; i++) pool[i].CanSpawnInBoxes = pool[i].name == "AirBud";
            LevelContentsTests.Canyon(manager);
            var spawner = Object.FindObjectsOfType<TravelingMerchantSpawner>().Single();
            var merchant = spawner.GetComponentInChildren<TravelingMerchant>(true);
            Assert.False(merchant.gameObject.activeSelf);
            LevelEnemyContents.StandBefore(spawner.gameObject);
            Engine.RunFrames(2);
            Assert.True(merchant.gameObject.activeInHierarchy);
            var animator = merchant.GetComponent<Animator>();
            var player = StrafeMan_Controller.playerComponent;
            var stand = player.transform.position;
            InventoryItem item = null;
            for (int i = 0; i < 3000 && item == null; i++)   // 8 s after the level, then until his room is clear; then held out
            {
                if (i % 30 == 0)   // the room cleared, and the hives that send bees at the player from other rooms
                    foreach (var enemy in Object.FindObjectsOfType<Enemy_Controller>().Cast<Component>().Concat(Object.FindObjectsOfType<Hive1>())) Object.Destroy(enemy.gameObject);
                player.SetPosition(stand);   // he waits where he stands (3 m off: near, yet out of reach of the food held out beside it)
                Engine.RunFrames(1);
                item = merchant.ItemHand.GetComponentInChildren<InventoryItem>();
            }
            Assert.True(animator.GetBool("PlayerClose"));
            Assert.NotNull(item);
            for (int i = 0; i < 60 && !animator.GetBool("ItemTaken"); i++)   // taken as the player walks into it
            {
                player.SetPosition(item.transform.position);
                Engine.RunFrames(1);
            }
            Assert.Equal(1, player.myEventHandler.GetItemCount.Send(item.ItemName));
            Assert.True(animator.GetBool("ItemTaken"));
            Assert.True(item.InTravelingMerchantHand);
            Assert.Equal("AirBud", item.ItemName);
            Engine.RunFrames(30);
            var bud = GameObject.Find("Current Air Bud");
            Assert.NotNull(bud.GetComponent<EmpathyDroneControl>());
            Assert.False(player.airBud.gameObject.activeSelf);
        }

        // With no store item left for him to offer, the travelling merchant still holds out his food.
        [Fact]
        public void TravellingMerchantWithNoItemToOfferHoldsOutHisFood()
        {
            var manager = Run("27");
            var task = manager.EnemySpawner[3].ToSpawnInLevel.Single(t => t.Spawnable.GetComponent<TravelingMerchantSpawner>() != null);
            task.Min = task.Max = 1;
            var pool = StrafeMan_Controller.itemPool.storeItems;
            for (int i = 0; i < pool.Length; i++) pool[i].CanSpawnInBoxes = false;
            LevelContentsTests.Canyon(manager);
            var spawner = Object.FindObjectsOfType<TravelingMerchantSpawner>().Single();
            var merchant = spawner.GetComponentInChildren<TravelingMerchant>(true);
            LevelEnemyContents.StandBefore(spawner.gameObject);
            Engine.RunFrames(2);
            var animator = merchant.GetComponent<Animator>();
            var player = StrafeMan_Controller.playerComponent;
            var stand = player.transform.position;
            var food = merchant.FoodHand.GetComponentInChildren<FoodPickUp>(true);
            for (int i = 0; i < 3000 && !food.gameObject.activeSelf; i++)
            {
                if (i % 30 == 0)
                    foreach (var enemy in Object.FindObjectsOfType<Enemy_Controller>().Cast<Component>().Concat(Object.FindObjectsOfType<Hive1>())) Object.Destroy(enemy.gameObject);
                player.SetPosition(stand);
                Engine.RunFrames(1);
            }
            Assert.True(animator.GetBool("PlayerClose"));
            Assert.True(food.gameObject.activeSelf);
            Assert.Null(merchant.ItemHand.GetComponentInChildren<InventoryItem>());
        }
    
        // The canyon's teleporter piece three (the save holds the piece before it, as the hub's shortcut enabler gives it):
        // the level places it in a room on an openable crate's spot, and the player walking into it takes the item that the
        // hub's socket installs.
        [Fact]
        public void CanyonLevelPlacesItsTeleporterPieceThePlayerTakes()
        {
            var manager = Run("1");
            LevelContentsTests.Canyon(manager);
            var piece = Object.FindObjectsOfType<TeleporterPiece>().Single(p => p.name.EndsWith("(Clone)"));
            Assert.Equal(TeleporterPiece.TeleID.three, piece.PieceID);
            Assert.Contains(manager.CurrentGeoGenerator.CurrentlyPlacedNodes, r => r.GetComponent<BoxCollider>().bounds.Contains(piece.transform.position));
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(piece.transform.position);
            Engine.RunFrames(30);
            Assert.Equal(1, player.myEventHandler.GetItemCount.Send("CanyonTeleporterPart3"));
        }
    }
}
