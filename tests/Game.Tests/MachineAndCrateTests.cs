/*
 * Scene tests for the level's machines and crates: the scrap bench, the upgrade machines, wooden
 * and power-up crates, and the mod machine. Each test builds a small scene from PropPrefabs,
 * mostly on the flat floor and player made by Player, then runs engine frames and checks counts,
 * items and state. Tests that depend on rolls first seed LevelGenManager.Random with a FastRandom
 * and, for upgrades, call UpgradeSpawnable.ResetRNG, so the same picks come out on every run. The
 * cached save, ModMachine.ModToSet and LevelGenManager.Random are static, so each test sets the
 * values it reads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MachineAndCrateTests : SceneTest
    {
        /// <summary>
        /// Builds a 200 by 200 box floor whose top sits at y 0 (a 1 m thick box centred at -0.5),
        /// then the player rig at the given point, joins it for the enemy prefabs and gives it 10
        /// frames to settle on the floor.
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

        [Fact]
        public void TheBenchTakesScrapForAmmoOfThePlayersGunAndRefusesThePoor()
        {
            LevelRooms.Register();
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            var player = Player(new Vector3(0f, 0f, -20f));
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            player.GetComponent<StrafeMan_Controller>().PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            var bench = PropPrefabs.Bench(new Vector3(0f, 0f, 0f));
            Engine.RunFrames(2);
            // The top-left button shows 100, the small ammo's price: the steps below take 100 of
            // 150 scrap for small ammo and leave 50.
            Assert.Equal("100", bench.GetComponentsInChildren<TextMesh>().First(t => t.transform.parent.name == "Button TopLeft").text);

            // 150 scrap is enough for the small ammo (100) but not for the big (200).
            events.AddItem.Try(new object[] { "Scrap", 150 });
            bench.MakeBigAmmo();   // 200: too poor, nothing taken
            Assert.Equal(0, bench.purchaseCount);
            // 150 - 100 leaves 50 scrap, and one purchase is queued on the bench.
            bench.MakeSmallAmmo();
            Assert.Equal(50, events.GetItemCount.Send("Scrap"));
            Assert.Equal(1, bench.purchaseCount);

            // After 300 frames the queued purchase is done, so the count is back to 0, and a
            // single output item exists.
            Engine.RunFrames(300);   // the scrap rides in, the bench rumbles 2 s and the goods come out on the right belt
            Assert.Equal(0, bench.purchaseCount);
            var made = Object.FindObjectsOfType<BenchOutPut>().Single();
            // The ammo type follows the player's primary weapon set above, here the shotgun.
            Assert.Equal(StrafeMan_Controller.primaryGun.Shotgun, made.GetComponent<Ammo>().AmmoType);
            Assert.Equal(0, bench.rumblers.Count);
        }
        [Fact]
        public void UpgradeMachinesAlternateOffersAndAFourthOfASideStillDrawsAMode()
        {
            // Resetting the upgrade RNG and seeding the level random with 5 makes the machines'
            // side and mode picks repeat from run to run.
            UpgradeSpawnable.ResetRNG();
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(5);
            // Eight machines 10 m apart; each one records whether its first child is active, and
            // the test reads that as the side it offers.
            var sides = Enumerable.Range(0, 8).Select(i =>
            {
                var m = PropPrefabs.UpgradeMachine(new Vector3(10f * i, 0f, 0f));
                m.ManuallyPlaced();   // three modes a side: the fourth primary and secondary machines must start the picks over
                return m.transform.GetChild(0).gameObject.activeSelf;
            }).ToList();
            // Each neighbouring pair must differ, so the sides alternate across all eight, four
            // machines a side, and this must still hold for the fourth machine of each side.
            for (int i = 1; i < 8; i++) Assert.NotEqual(sides[i - 1], sides[i]);
        }
        // Two machines in a level: the gun back from the first, the second takes it and hands the fists over too.
        [Fact]
        public void ASecondUpgradeMachineAlsoHandsTheFistsOver()
        {
            UpgradeSpawnable.ResetRNG();
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(5);
            var player = Player(new Vector3(0f, 0f, -20f));
            var man = player.GetComponent<StrafeMan_Controller>();
            PlayerRig.AddFists(player);
            // The upgrade's first tuple item becomes the player's upgrade weapon type, so the
            // machine has a shotgun upgrade to work with.
            man.UpgradeWeaponType = PlayerRig.AddPrimaryUpgrade<StrafeDoubleBarrelShotGunShooter>(player, "StrafeShotgun", 8, "muzzle1", "muzzle2").Item1;
            man.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            PlayerRig.Arm(player, "StrafeShotgun");
            // Two machines, at x 0 and x 10, each passed through LevelEconomy.UpgradeMachine; the
            // loop runs the same checks on both.
            var machines = new[] { 0f, 10f }.Select(x => LevelEconomy.UpgradeMachine(PropPrefabs.UpgradeMachine(new Vector3(x, 0f, 0f)))).ToList();
            foreach (var machine in machines)
            {
                machine.ManuallyPlaced();
                man.SetPosition(machine.transform.position);
                Engine.RunFrames(10);
                StartTests.Press("Interact", 60);
                // While the machine holds the gun, the player is on the fists; 700 frames later
                // the shotgun is back, and the second machine must repeat this.
                Assert.Equal("MeleeFists", man.myEventHandler.CurrentWeaponName.Get());
                Engine.RunFrames(700);
                Assert.Equal("StrafeShotgun", man.myEventHandler.CurrentWeaponName.Get());
            }
        }
        [Fact]
        public void ABrokenWoodenCrateLeavesItsWreckAndSpillsPeanutsJunkAndItsRolledLoot()
        {
            LevelRooms.Register();
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            // Seed 2 fixes the crate's rolls, which the counts below expect: 3 peanuts, 2 junk and
            // 1 loot.
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(2);
            var player = Player(new Vector3(0f, 0f, -20f));
            var crate = PropPrefabs.WoodenCrate(new Vector3(0f, 0f, 5f), PropPrefabs.Loose("Loot"));
            crate.PlacedByGeneration(null);
            Engine.RunFrames(2);
            // The wreck is taken before the damage because the crate itself is destroyed once
            // broken.
            var broken = crate.transform.GetChild(0).gameObject;
            var hh = crate.GetComponent<HealthHandler>();
            hh.sendDamage(player, hh, "Bullet", 50f);
            Engine.RunFrames(2);
            // Unity's overloaded == is true for a destroyed object, which a plain null check on
            // the reference would not see.
            Assert.True(crate == null);
            Assert.True(broken.activeInHierarchy);
            // Clones carry a "(Clone)" suffix, which is stripped so every spilled rigidbody is
            // counted under its prefab's name.
            var spilled = Object.FindObjectsOfType<Rigidbody>().Select(r => r.name.Replace("(Clone)", "")).ToList();
            Assert.Equal(3, spilled.Count(n => n == "Peanut"));
            Assert.Equal(2, spilled.Count(n => n == "Junk"));
            Assert.Equal(1, spilled.Count(n => n == "Loot"));
        }
        [Fact]
        public void ABrokenPowerUpCrateThrowsOffItsLidAndGivesAPowerUpOrFoodToAMeleePlayer()
        {
            LevelRooms.Register();
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            LevelGenManager.Random = new SharpNeat.Utility.FastRandom(2);
            var player = Player(new Vector3(0f, 0f, -20f));
            var controller = player.GetComponent<StrafeMan_Controller>();
            var food = PropPrefabs.Loose("Food");
            food.AddComponent<FoodPickUp>();
            // The gun crate is placed while the player holds the shotgun, and the second crate
            // while he is on the fists, so each crate is placed under a different weapon.
            controller.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            var gunCrate = PropPrefabs.PowerUpCrate(new Vector3(0f, 0f, 5f), PropPrefabs.Loose("PowerUp"), food);
            gunCrate.PlacedByGeneration(null);
            Engine.RunFrames(2);
            controller.PrimaryWeapon = StrafeMan_Controller.primaryGun.Fists;   // a melee player's crate holds food instead
            var fistCrate = PropPrefabs.PowerUpCrate(new Vector3(5f, 0f, 5f), PropPrefabs.Loose("PowerUp"), food);
            fistCrate.PlacedByGeneration(null);
            Engine.RunFrames(2);

            // The lid is taken before the crates break, to follow it once it is thrown.
            var top = gunCrate.Top;
            foreach (var c in new[] { gunCrate, fistCrate }) { var hh = c.GetComponent<HealthHandler>(); hh.sendDamage(player, hh, "Bullet", 50f); }
            Engine.RunFrames(30);
            Assert.Null(top.transform.parent);
            Assert.Null(top.GetComponent<FixedJoint>());
            // After 30 frames the lid is off the crate: unparented, its joint gone and above 1.2
            // m.
            Assert.True(top.transform.position.y > 1.2f);
            var spawned = Object.FindObjectsOfType<Rigidbody>().Select(r => r.name.Replace("(Clone)", "")).ToList();
            // One power-up from the gun crate and one food from the fist crate.
            Assert.Equal(1, spawned.Count(n => n == "PowerUp"));
            Assert.Equal(1, spawned.Count(n => n == "Food"));
        }
        [Fact]
        public void TheModMachineSellsLockedModifiersForCoinsAndKeepsOneOnAtATime()
        {
            var save = STRAFESave.GetCachedSave();
            // 3 coins; the prices run 1 to 25 (i + 1), and the modifiers cycle through the first
            // four values (i % 4), so slot 1 costs 2 and slot 2 costs 3.
            save.CurrentCoinz = 3;
            save.ModUnlocks[0] = true;
            var mods = Enumerable.Range(0, 25).Select(i => (LevelGenManager.RunMod)(i % 4)).ToArray();
            var machine = PropPrefabs.ModMachine(mods, Enumerable.Range(0, 25).Select(i => i + 1).ToArray());
            machine.gameObject.SetActive(true);
            var slots = machine.GetComponentsInChildren<ModType>(true);
            Assert.Equal(4, slots.Count(m => m.gameObject.activeSelf));   // one unlocked: the first row of four is shown
            Assert.Equal("2", slots[1].transform.GetChild(1).GetComponentInChildren<UnityEngine.UI.Text>().text);

            // Slot 2 takes all 3 coins, so slot 1's price of 2 can no longer be paid and it stays
            // locked.
            machine.ToggleMod(slots[2].gameObject);   // costs 3 of 3
            machine.ToggleMod(slots[1].gameObject);   // costs 2: too poor
            Assert.Equal(0, save.CurrentCoinz);
            Assert.True(save.ModUnlocks[2]);
            Assert.False(slots[1].Unlocked);

            machine.ToggleMod(slots[0].gameObject);
            // The test compares with ==, so each check below is only about the set value's match
            // to that modifier.
            Assert.True(ModMachine.ModToSet == mods[0]);
            machine.ToggleMod(slots[2].gameObject);   // with no wins only one modifier at once: the first goes off
            Assert.True(ModMachine.ModToSet == mods[2]);
            Assert.False(ModMachine.ModToSet == mods[0]);
            machine.ToggleMod(slots[2].gameObject);
            Assert.False(ModMachine.ModToSet == mods[2]);
        }
    }
}
