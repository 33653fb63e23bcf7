/*
 * Checks the two companions through scene tests that step frames and press simulated buttons. The
 * turret buddy is spawned directly to test its throw from the muzzle and how close Interact must
 * be; it is then bought from level 1's vendor on seed 7, wielded with NextItem and thrown with
 * Shoot. The empathy drone is placed beside an enemy to test following, firing and hiding through
 * the static EmpathyDroneControl.Hide flag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CompanionTests : SceneTest
    {
        /// <summary>
        /// One frame after spawning the buddy must be within 0.5 of the muzzle, and 20 frames later
        /// it must be farther along +z.
        /// </summary>
        [Fact]
        public void TurretBuddyIsThrownFromTheMuzzleAndSwitchedOffUpCloseWithInteract()
        {
            var player = EnemyTests.Player();
            var muzzle = GameObject.Find("muzzle").transform.position;
            var bud = Object.Instantiate(EnemyPrefabs.TurretBuddy());
            Engine.RunFrames(1);
            Assert.True(Vector3.Distance(bud.transform.position, muzzle) < 0.5f);
            Engine.RunFrames(20);
            Assert.True(bud.transform.position.z > muzzle.z);       // flies out the way the player looks
            var item = bud.GetComponent<InventoryItem>();

            // Kinematic, so the positions set below stay put instead of moving under physics
            // between frames.
            bud.GetComponent<Rigidbody>().isKinematic = true;
            bud.transform.position = player.transform.position + new Vector3(0, 1.75f, 8f);   // too far
            // One frame held and one released: at 8 units the item stays disabled.
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false); Engine.RunFrames(1);
            Assert.False(item.enabled);

            // At 2 units the same press enables the item and turns every screen off.
            bud.transform.position = player.transform.position + new Vector3(0, 1.75f, 2f);   // in the sights, close by
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false);
            Assert.True(item.enabled);
            Assert.All(bud.GetComponent<TurretBuddyController>().screens, s => Assert.False(s.activeSelf));
        }

        // Level 1 from the start (seed 7): the vendor's terminal sells the turret buddy; bought and taken it joins the
        // consumables, NextItem wields it, Shoot throws it and it shoots the enemy before it; what was held comes back.
        [Fact]
        public void TheVendorsTurretBuddyIsBoughtWieldedThrownAndShootsAnEnemy()
        {
            LevelContentsTests.Run(1, "7");
            var pos = Object.FindObjectOfType<MerchantPOS>();
            int i = System.Array.FindIndex(pos.ItemHangers, h => h.Item.name == "StrafeTurretBuddy");
            var player = StrafeMan_Controller.playerComponent;
            var events = player.myEventHandler;
            // Credits equal to the hanger item's cost are added, exactly enough for the purchase.
            events.AddItem.Try(new object[] { "Credit", pos.ItemHangers[i].Item.cost });
            var terminal = pos.Computers[i].transform.position;
            // The player stands 1.2 units in front of the chosen terminal at the POS's height and
            // turns to face it, so Interact reaches that terminal.
            player.SetPosition(new Vector3(terminal.x, pos.transform.position.y, terminal.z) + pos.transform.forward * 1.2f);
            player.myCamera.SetRotation(new Vector2(0f, Quaternion.LookRotation(-pos.transform.forward).eulerAngles.y));
            Engine.RunFrames(10);
            var item = pos.ItemHangers[i].GetComponentInChildren<InventoryItem>();
            StartTests.Press("Interact", 300);
            // Standing on the dispensed item picks it up.
            player.SetPosition(item.transform.position);
            Engine.RunFrames(5);
            Assert.Equal(1, events.GetItemCount.Send("StrafeTurretBuddy"));

            // Turns round to face along the POS's forward, where the enemy is placed 6 units
            // ahead.
            player.myCamera.SetRotation(new Vector2(0f, Quaternion.LookRotation(pos.transform.forward).eulerAngles.y));
            foreach (var other in Object.FindObjectsOfType<Enemy_Controller>()) Object.Destroy(other.gameObject);   // the room cleared: its one target
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), player.transform.position + pos.transform.forward * 6f);
            enemy.SetActive(true);
            // Remembered so the check after the throw can see that the held weapon is restored.
            var held = events.CurrentWeaponName.Get();
            StartTests.Press("NextItem");
            Assert.Equal("StrafeTurretBuddy", events.CurrentWeaponName.Get());
            StartTests.Press("Shoot", 240);
            var bud = Assert.Single(Object.FindObjectsOfType<TurretBuddyController>());   // thrown: the pool's copy of the prefab
            Assert.Null(bud.transform.parent);
            Assert.True(HealthHandler.getHandler(enemy).health < 100f);
            Assert.Equal(held, events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("StrafeTurretBuddy"));   // its one charge thrown
        }

        [Fact]
        public void CompanionDroneFollowsOverThePlayerShootsAVisibleEnemyAndHidesOnHisBody()
        {
            // The drone starts off to the side at (4, 1, 10); 240 frames after the player steps 2
            // units forward it must be within 1.5 of the point 3.2 above him.
            var player = EnemyTests.Player();
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0, 0, 2));
            enemy.SetActive(true);
            var drone = EnemyPrefabs.EmpathyDrone(new Vector3(4, 1, 10));
            drone.SetActive(true);
            Engine.RunFrames(5);
            player.transform.position += Vector3.forward * 2f;      // the player moves off: the drone makes for his head
            Engine.RunFrames(240);
            Assert.InRange(Vector3.Distance(drone.transform.position, player.transform.position + Vector3.up * 3.2f), 0f, 1.5f);
            Assert.True(HealthHandler.getHandler(enemy).health < 100f);
            Assert.True(drone.GetComponentsInChildren<Transform>().Any(t => t.name == "DroneFlash(Clone)"));

            // A static flag: once set, the drone's mesh must be hidden within 120 frames.
            EmpathyDroneControl.Hide = true;
            Engine.RunFrames(120);
            Assert.False(drone.GetComponentInChildren<MeshRenderer>().enabled);
        }
    }
}
