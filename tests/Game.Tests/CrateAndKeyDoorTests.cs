/*
 * Scene tests that drive props and doors through real engine frames: how a scrap crate takes
 * damage and shakes, a sale at a merchant terminal, the reach of a thrown barrel's blast, the head
 * key door's scanner, and the colours that key cards give to key doors. Most tests build a player
 * on a floor with the Player helper and spawn props from PropPrefabs or DoorPrefabs. They then
 * apply damage or Interact presses and run frames before they assert. Press is the shared input
 * step. HeadKeyDoorWithScanner sets up a seeded manager before the door spawns its scanner.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrateAndKeyDoorTests : SceneTest
    {
        /// <summary>
        /// Builds a 200 by 200 box floor centred at y = -0.5 with height 1, so its top is at y = 0.
        /// It builds the player at the given point, joins it to the enemy prefabs and runs 10
        /// frames so the rig settles.
        /// </summary>
        static GameObject Player(Vector3 at)
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(at);
            EnemyPrefabs.JoinPlayer(player);
            Engine.RunFrames(10);
            return player;
        }

        /// <summary>
        /// Counts the Scrap objects alive in the scene, which is how the crate tests measure spill.
        /// </summary>
        static int LiveScrap() { return Object.FindObjectsOfType<Scrap>().Length; }

        [Fact]
        public void BreakingAScrapCratePopsItsLidAndEachFurtherHitSpillsScrap()
        {
            var player = Player(new Vector3(0f, 0f, -20f));
            var crate = PropPrefabs.ScrapCrate(new Vector3(0f, 0.5f, 5f));
            Engine.RunFrames(5);
            var hh = crate.myHealth;
            // A 150 hit is not lethal, so the lid stays on and no scrap appears.
            hh.sendDamage(player, hh, "Bullet", 150f);
            Engine.RunFrames(2);
            Assert.Equal(0, LiveScrap());

            hh.sendDamage(player, hh, "Bullet", 300f);   // lethal: pops the lid, throws the first scrap
            Engine.RunFrames(30);
            Assert.Equal(1, LiveScrap());
            Assert.NotNull(crate.CrateTop.GetComponent<HealthHandler>());
            // Once the lid pops, the crate's health is reset to TotalHealthForScrapCrate, and
            // later hits count down from there.
            Assert.Equal(crate.TotalHealthForScrapCrate, hh.health);

            // the crate weighs each hit against the health it had before it: 170 crosses 320 and 240, spilled on the next hit
            hh.sendDamage(player, hh, "Bullet", 170f);
            Engine.RunFrames(2);
            Assert.Equal(1, LiveScrap());
            // Ten more damage spills two scrap at once, taking the count from 1 to 3, and exactly
            // one layer is hidden.
            hh.sendDamage(player, hh, "Bullet", 10f);
            Engine.RunFrames(2);
            Assert.Equal(3, LiveScrap());
            Assert.Equal(1, crate.layers.Count(l => !l.activeSelf));
        }

        // Hits on the popped crate quicker than its half-second shake (automatic fire) shake it in turn, and it settles
        // where it stood.
        [Fact]
        public void AScrapCrateHitAgainWhileShakingSettlesWhereItStood()
        {
            var player = Player(new Vector3(0f, 0f, -20f));
            var crate = PropPrefabs.ScrapCrate(new Vector3(0f, 0.5f, 5f));
            Engine.RunFrames(5);
            var hh = crate.myHealth;
            hh.sendDamage(player, hh, "Bullet", 450f);   // pops the lid; from then on each hit shakes the crate
            Engine.RunSeconds(1f);
            var stood = crate.transform.position;
            // Three hits land 9 frames apart. Each one starts inside the previous shake, so the
            // shakes overlap, and the 1e-4 check below catches any drift left over.
            for (int i = 0; i < 3; i++)
            {
                hh.sendDamage(player, hh, "Bullet", 10f);
                Engine.RunFrames(9);
            }
            Engine.RunSeconds(1f);
            Assert.True(Vector3.Distance(stood, crate.transform.position) < 1e-4f, crate.transform.position.ToString("F4"));
        }

        [Fact]
        public void InteractingWithAMerchantTerminalBuysItsItemForCreditsAndTheHangerBringsItOut()
        {
            // The merchant needs registered rooms and a LevelGenManager in the scene. The player
            // stands 1.5 units from the terminal at the origin.
            LevelRooms.Register();
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            var player = Player(new Vector3(0f, 0f, -1.5f));
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            var pos = PropPrefabs.Merchant(new Vector3(0f, 0f, 0f), 1);
            Engine.RunFrames(2);
            // The item is priced at 30, which the terminal's text shows. While it hangs unbought
            // it cannot be picked up.
            pos.SetItem(PropPrefabs.StoreItem("Ammo", 30), 0);
            Engine.RunFrames(2);
            var item = pos.ItemHangers[0].PhysicsHook.GetComponentInChildren<InventoryItem>();
            Assert.Equal("30", pos.Computers[0].GetComponentInChildren<TextMesh>().text);
            Assert.False(item.canPickup);

            events.AddItem.Try(new object[] { "Credit", 20 });
            Press();
            Assert.False(pos.ItemHangers[0].BeenPurchased);   // too poor: nothing taken
            Assert.Equal(20, events.GetItemCount.Send("Credit"));

            // The player now holds 40 credits. Buying takes the 30 price and leaves 10, which the
            // assertion below checks.
            events.AddItem.Try(new object[] { "Credit", 20 });
            Press();
            Assert.True(pos.ItemHangers[0].BeenPurchased);
            Assert.Equal(10, events.GetItemCount.Send("Credit"));
            Engine.RunFrames(260);   // after 4 s on the hook the item may be taken: the player beside it takes it
            Assert.True(item == null);
            Assert.Equal(50 + 1, events.GetItemCount.Send("Ammo"));
            // After the sale the terminal no longer carries its NickAnimator.
            Assert.Null(pos.Computers[0].GetComponentInChildren<NickAnimator>());

            Press();   // a bought item is not sold again
            Assert.Equal(10, events.GetItemCount.Send("Credit"));
        }

        [Fact]
        public void AThrownBarrelExplodesOnTheEnemyItHitsAndDamagesWhatIsNearButNotFar()
        {
            var player = Player(new Vector3(0f, 0f, -20f));
            SaveTests.AddInstallingNotice();
            // One enemy stands 6 units straight ahead of the barrel's path and the other 30 units
            // to the side, outside the blast.
            var near = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0f, 0f, 6f), 200f);
            var far = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(30f, 0f, 6f), 200f);
            near.SetActive(true); far.SetActive(true);
            var barrel = PropPrefabs.Barrel(new Vector3(0f, 1f, 0f));
            Engine.RunFrames(5);
            // as BarrelThrow releases it: set to go off on its next touch, flung forward
            barrel.explodeNextCollision = true;
            barrel.GetComponent<Rigidbody>().AddForce(Vector3.forward * 3000f, ForceMode.Impulse);
            // Keep the broken model now, because the barrel object is destroyed when it explodes.
            var broken = barrel.broken;
            Engine.RunFrames(60);

            // Unity's overloaded equality makes a destroyed object compare equal to null.
            Assert.True(barrel == null);
            Assert.True(broken.activeSelf);
            Assert.True(near.GetComponent<HealthHandler>().health < 200f);
            Assert.Equal(200f, far.GetComponent<HealthHandler>().health);
            Assert.Equal(1, STRAFESave.GetCachedSave().BarrelsBlownUp);
        }

        // The head key door in a level being built, its scanner spawned at a doorway before a wall.
        static (KeyDoor door, Scanner scanner) HeadKeyDoorWithScanner()
        {
            LevelRooms.Register();
            var manager = new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            // The scanner spawn needs the manager to have one LevelEnemySpawning in its
            // EnemySpawner array.
            manager.EnemySpawner = new[] { manager.gameObject.AddComponent<LevelEnemySpawning>() };
            // A fixed seed of 3 makes the spawn deterministic across runs.
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(3);
            var wall = new GameObject("Wall");
            // A thin wall, 0.1 thick and 6 long, stands at x = -1.05 beside the doorway, which
            // sits at the origin under a Room parent.
            wall.AddComponent<BoxCollider>().size = new Vector3(0.1f, 4f, 6f);
            wall.transform.position = new Vector3(-1.05f, 2f, 2.5f);
            var door = PropPrefabs.HeadKeyDoor(Vector3.zero);
            var doorway = new GameObject("DoorWay");
            doorway.transform.SetParent(new GameObject("Room").transform, false);
            // SpawnScanner reports success with true. FindObjectOfType below then assumes exactly
            // one scanner exists.
            Assert.True(door.SpawnScanner(doorway.AddComponent<DoorWay1>()));
            var scanner = Object.FindObjectOfType<Scanner>();
            return (door, scanner);
        }

        [Fact]
        public void TheMatchingSeveredHeadShownToTheScannerOpensItsKeyDoor()
        {
            var (door, scanner) = HeadKeyDoorWithScanner();
            // The door registers itself as the static KeyDoor.HeadKeyDoor.
            Assert.Same(door, KeyDoor.HeadKeyDoor);

            var player = Player(new Vector3(scanner.transform.position.x, 0f, 1f));
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            // The head is given the scanner's ChosenFace so that showing it makes a match, and it
            // is placed in front of the player at the scanner's x.
            var head = PropPrefabs.Head(new Vector3(scanner.transform.position.x, 1.75f, 2f), scanner.ChosenFace);
            var leaf = door.GetComponentInChildren<ScriptedMovement>();
            Engine.RunFrames(130);   // a head is not grabbed in its first 2 s
            // The first press grabs the head, which becomes the HeadKeyCards weapon with a count
            // of 1.
            Press();
            Assert.Equal("HeadKeyCards", events.CurrentWeaponName.Get());
            Assert.Equal(1, events.GetItemCount.Send("HeadKeyCards"));
            Press();   // shown to the scanner behind it: the face matches, the card is used up and the door opens 1.5 s later
            Assert.Equal(0, events.GetItemCount.Send("HeadKeyCards"));
            // Right after the card is used the blocker is still there. The 120 frames that follow
            // outlast the 1.5 s delay.
            Assert.True(door.BufferBlocker != null);
            Engine.RunFrames(120);
            Assert.True(door.BufferBlocker == null);
            Assert.True(leaf.transform.position.y > 2f);
        }

        [Fact]
        public void AnotherKeyDoorShutOffLeavesTheHeadDoorToOpenByItsScanner()
        {
            var (door, scanner) = HeadKeyDoorWithScanner();
            PropPrefabs.HeadKeyDoor(new Vector3(20f, 0f, 0f)).gameObject.SetActive(false);   // a door the level does not use
            // Deactivating the second door does not take the static HeadKeyDoor slot from the door
            // the level uses.
            Assert.Same(door, KeyDoor.HeadKeyDoor);

            var player = Player(new Vector3(scanner.transform.position.x, 0f, 1f));
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            PropPrefabs.Head(new Vector3(scanner.transform.position.x, 1.75f, 2f), scanner.ChosenFace);
            Engine.RunFrames(130);
            // The first press grabs the head and the second shows it to the scanner, as in the
            // test above.
            Press();
            Press();
            Engine.RunFrames(120);
            Assert.True(door.BufferBlocker == null);
        }

        // Two key cards placed in one StandardFPS pass roll two colours: the first paints Blocker, the second Blocker2.
        [Fact]
        public void TwoKeyCardsPlacedInOneStandardPassPaintBothKeyDoorsApart()
        {
            var manager = new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            // Reflection sets the private _GeneratingLevel field to true, so the manager counts as
            // generating while the cards are placed.
            typeof(LevelGenManager).GetField("_GeneratingLevel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(manager, true);
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.StandardFPS);
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(3);
            // Two key doors share the scene, named Blocker and Blocker2.
            var doors = new[] { DoorPrefabs.KeyDoor("Blocker", Vector3.zero), DoorPrefabs.KeyDoor("Blocker2", new Vector3(20f, 0f, 0f)) };
            var spawner = new GameObject("Room").AddComponent<Spawner1>();
            spawner.MyNode = spawner.gameObject.AddComponent<LevelNode1>();
            for (int i = 0; i < 2; i++)
            {
                // Both cards start with colour 0, so any difference afterwards comes from
                // placement.
                var card = DoorPrefabs.KeyCard(new Vector3(5f * i, 0f, 5f), 0);
                card.Laying = card.KeyCards[0];
                card.PlacedByGeneration(new ValidSpawn(card.gameObject, Quaternion.identity, card.transform.position, spawner.MyNode, spawner) { savedParams = new float[] { 1 } });
            }
            // A value of -1 would mean the second door was never given a colour.
            Assert.NotEqual(-1, doors[1]._MyColor);
            Assert.NotEqual(doors[0]._MyColor, doors[1]._MyColor);
        }

        /// <summary>
        /// Holds Interact for one frame, releases it, then runs 30 frames so the effect of the
        /// press settles before the test asserts.
        /// </summary>
        static void Press()
        {
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false); Engine.RunFrames(30);
        }
    }
}
