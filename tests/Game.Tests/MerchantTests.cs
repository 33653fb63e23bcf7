using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.ExitTubeAndTriggerShotTests;

namespace Game.Tests
{
    public class MerchantTests : SceneTest
    {
        // The start on level 4 (the console's setLevel): Play, then the hub's teleporter into the canyon's start room.
        static StrafeMan_Controller CanyonLevel() => ZoneLevel(4);

        // The start on a level (the console's setLevel): Play, then the hub's teleporter into its start room; its enemies
        // then turned off, as an aggroed one near a merchant's door keeps it shut (MerchantTriggers.CheckForEnemies).
        internal static StrafeMan_Controller ZoneLevel(int level)
        {
            Tilde.DebugConsole.RunCommand("setLevel " + level);
            FirstScene.Load();
            Engine.RunFrames(400);
            StartTests.Press("Submit", 400);
            RunUntil(() => !LevelGenManager.TheLevelGenManager.isGenerating);
            var player = StrafeMan_Controller.playerComponent;
            var teleporter = Object.FindObjectOfType<teleportActions>();
            player.SetPosition(teleporter.transform.position);
            RunUntil(() => teleporter.teleported && player.allowMovement, 300);
            LevelEconomyTests.EnemiesOff();
            return player;
        }

        // Level 4's start room holds the canyon merchant's shop, stocked when the level is done (first case: the zone's
        // teleporter part). Before its sign with too few credits, Interact is refused and takes none; with enough, it takes
        // the price and the merchant throws the item out (on some seeds a closet's gluttons behind the shop are aggroed on
        // arrival: left on, they keep his door shut and the thrown item strikes it).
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

        // A robber shut in behind the canyon merchant's counter: in through his open door, he is shot and his door shuts
        // before the player; the back exit's panel, looked at with Interact, makes the door happy and robbed (its animator
        // forced open), the door opens to him and he walks out into the room.
        [Fact]
        public void TheCanyonShopsBackExitLetsARobberShutInWalkOut()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var player = CanyonLevel();
            var door = GameObject.Find("MerchantDoor").GetComponent<MerchantTriggers>();
            var shop = door.transform.parent;
            System.Func<float> depth = () => shop.InverseTransformPoint(player.transform.position).z;   // < 0: behind the counter
            player.SetPosition(shop.TransformPoint(new Vector3(0f, 0f, -0.8f)));
            Engine.RunFrames(10);
            GameObject.Find("CanyonMerchantMan").GetComponent<CosmoAttackListener>().Trigger();
            Engine.RunFrames(20);
            Assert.False(door.MerchantHappy);
            player.myCamera.SetRotation(new Vector2(0f, shop.eulerAngles.y));   // to the door
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(60);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(depth() < -0.2f, "shut in, yet at " + depth());
            for (int i = 0; i < 3 && !door.SuccessfullyRobbed; i++)   // pressed again as a player would: one CI run's press in many didn't take, cause not found
            {
                LevelEconomy.StandAtShop(GameObject.Find("MerchantExit"));
                Engine.RunFrames(10);
                StartTests.Press("Interact", 90);
            }
            Assert.True(door.MerchantHappy && door.SuccessfullyRobbed);
            Assert.True(door.GetComponent<Animator>().GetBool("ForceOpen"));
            player.SetPosition(shop.TransformPoint(new Vector3(0f, 0f, -0.8f)));
            RunUntil(() => !door.GetComponent<BoxCollider>().enabled, 300);   // it opens to him
            player.myCamera.SetRotation(new Vector2(0f, shop.eulerAngles.y));
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(60);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(depth() > 1f, "still behind the counter at " + depth());
            System.Console.WriteLine("robber's exit: " + sw.ElapsedMilliseconds + " ms");
        }

        // The cave's merchant (level 7's start room): refused with too few credits; with enough, his first case's hammer
        // knocks the bought item out to the buyer, who takes it; behind his counter (the steal area) the other case's item
        // is taken by walking to it, unpaid; shot, he shuts his door on the robber, whose press of the shop's button makes
        // it happy and robbed again.
        [Fact]
        public void TheCaveMerchantSellsIsRobbedAndHisButtonLetsTheRobberOut()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var player = ZoneLevel(7);
            var signs = new[] { GameObject.Find("MerchantSign0"), GameObject.Find("MerchantSign1") }.Select(s => s.GetComponent<MerchantItemSelect>()).ToArray();
            Assert.Equal("BurbsMerchant", signs[0].transform.parent.name);
            var items = signs.Select(s => s.myItem.GetComponentInChildren<InventoryItem>()).ToArray();
            Assert.False(items[0].canPickup);
            var credits = player.myEventHandler;
            credits.AddItem.Try(new object[] { "Credit", signs[0].itemCost - 1 });
            LevelEconomy.StandAtShop(signs[0].gameObject);
            Engine.RunFrames(20);
            StartTests.Press("Interact", 60);
            Assert.Equal(signs[0].itemCost - 1, credits.GetItemCount.Send("Credit"));   // too few: refused
            credits.AddItem.Try(new object[] { "Credit", 1 });
            StartTests.Press("Interact", 150);   // the hammer swings, the item is knocked down onto its case and taken
            Assert.Equal(0, credits.GetItemCount.Send("Credit"));
            Assert.Equal(1, credits.GetItemCount.Send(items[0].ItemName));
            var door = GameObject.Find("MerchantDoor").GetComponent<MerchantTriggers>();
            var shop = door.transform.parent;
            player.SetPosition(shop.TransformPoint(new Vector3(0f, 0f, 1.2f)));
            RunUntil(() => !door.GetComponent<BoxCollider>().enabled, 300);   // his door opens to the player
            player.myCamera.SetRotation(new Vector2(0f, shop.eulerAngles.y + 180f));
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(25);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(20);
            Assert.True(shop.InverseTransformPoint(player.transform.position).z < -0.5f, "not behind the counter: " + shop.InverseTransformPoint(player.transform.position));
            Assert.Equal(1, credits.GetItemCount.Send(items[1].ItemName));   // stolen
            GameObject.Find("BurbsMerchantMan").GetComponent<CosmoAttackListener>().Trigger();
            Engine.RunFrames(20);
            Assert.False(door.MerchantHappy);
            LevelEconomy.StandAtShop(GameObject.Find("MerchantExit"));
            Engine.RunFrames(5);
            StartTests.Press("Interact", 10);
            Assert.True(door.MerchantHappy && door.SuccessfullyRobbed);
            System.Console.WriteLine("cave merchant: " + sw.ElapsedMilliseconds + " ms");
        }

        // The key card door (its leaf on its lift, as the level's end room holds it): walked into shut, it stops the player
        // before the doorway; its card touched, the leaf rises clear of the doorway and the player walks through.
        [Fact]
        public void TheKeyCardDoorsRaisedLeafLetsThePlayerThroughItsDoorway()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            GameObject.Find("Floor").transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(new Vector3(0f, 0f, 2f));
            EnemyPrefabs.JoinPlayer(player);
            SaveTests.AddInstallingNotice();
            DoorPrefabs.KeyCardIcons(player);
            var door = DoorPrefabs.KeyDoor("Blocker", new Vector3(0f, 0f, 5f));
            door.SetColor(0);
            var card = DoorPrefabs.KeyCard(new Vector3(10f, 1f, 0f), 0);
            Engine.RunFrames(10);
            var man = StrafeMan_Controller.playerComponent;
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(60);
            Assert.InRange(man.transform.position.z, 3f, 5f);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            man.SetPosition(card.transform.position);
            Engine.RunFrames(120);
            Assert.True(door.GetComponentInChildren<ScriptedMovement>().transform.position.y > 2.9f);
            man.SetPosition(new Vector3(0f, 0f, 2f));
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(60);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(man.transform.position.z > 6f, "stopped at z " + man.transform.position.z);
            System.Console.WriteLine("doorway: " + sw.ElapsedMilliseconds + " ms");
        }

        // A severed head on the floor inside its key card's touch sphere: the player 1.2 m from it, looking at it (`goto
        // Head(Clone)`), presses Interact and holds it as his head key card.
        [Fact]
        public void AHeadLookedAtIsTakenWithInteract()
        {
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            GameObject.Find("Floor").transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(new Vector3(0f, 0f, 0f));
            EnemyPrefabs.JoinPlayer(player);
            SaveTests.AddInstallingNotice();
            MiniGameScenes.GiveDescriptionText(StrafeMan_Controller.playerComponent);
            var card = new GameObject("KeyCard");   // a head card: the card's touch sphere round the head it shows
            card.transform.position = new Vector3(0f, 0.5f, 1.2f);
            var touch = card.AddComponent<SphereCollider>();
            touch.isTrigger = true; touch.radius = 1f;
            var head = PropPrefabs.Head(new Vector3(0f, 0.15f, 1.2f), 0);
            head.transform.SetParent(card.transform, true);
            Engine.RunFrames(130);   // a head under 2 s old is not taken
            LevelEconomy.StandAtShop(head.gameObject);
            Engine.RunFrames(10);
            StartTests.Press("Interact");
            Assert.Equal(1, StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("HeadKeyCards"));
        }
    }
}
