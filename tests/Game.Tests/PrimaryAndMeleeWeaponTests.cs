/*
 * Drives the player's weapons with simulated button presses and frame steps, then checks the
 * target's health, ammo counts and inventory. Each test builds a player with WeaponTests.Player,
 * adds guns through PlayerRig, arms one by name and presses Shoot through the Shoot helper. Frame
 * counts matter: several asserts only hold once enough frames have passed for a shot, swap or
 * pickup to resolve. Each class derives from SceneTest, so every test starts from a reset engine
 * and restored statics.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PrimaryAndMeleeWeaponTests : SceneTest
    {
        /// <summary>
        /// Holds Shoot for the given number of frames, then releases it without stepping again. A
        /// caller that needs the release to take effect must run more frames itself.
        /// </summary>
        static void Shoot(int frames)
        {
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(frames);
            UnityEngine.Input.SetButton("Shoot", false);
        }

        /// <summary>
        /// Four guns are armed in turn on one player and share one target, so the sections depend
        /// on their order. For example, the needler section resets the target's health, which the
        /// railgun left at 40.
        /// </summary>
        [Fact]
        public void EachOtherPrimaryGunFiresItsOwnWay()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddRailgun(player);
            PlayerRig.AddHeavyMachineGun(player);
            PlayerRig.AddPistol(player);
            PlayerRig.AddNeedler(player);

            // railgun: the beam hits at once, for its full damage, and is drawn from the muzzle to the hit
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 30f));
            PlayerRig.Arm(player, "StrafeRailgun");
            Shoot(1);
            Engine.RunFrames(1);
            // One frame after the shot the target is already at 40, so the beam needs no travel
            // time.
            Assert.Equal(40f, target.health);
            Assert.Equal("RailgunShot", target.lastDamage);
            // The single shot leaves 4 rounds.
            Assert.Equal(4, events.CurrentWeaponAmmoCount.Get());
            var beam = Object.FindObjectOfType<RailgunShot>().GetComponent<LineRenderer>();
            // The beam's far end lies at z 29.5 (compared to one decimal), half a unit short of
            // the target's position at 30, so it is drawn to the hit point.
            Assert.Equal(29.5f, beam.GetPosition(1).z, 1);
            // After 400 frames the beam object has removed itself.
            Engine.RunFrames(400);
            Assert.Null(Object.FindObjectOfType<RailgunShot>());

            // heavy machine gun: nothing leaves before it has spun up, then it fires faster than at rest
            var hmg = (HeavyMachineGun)PlayerRig.Arm(player, "StrafeHeavyMachineGun");
            // Twenty frames of holding Shoot only spin the gun up: all 100 rounds remain.
            Shoot(20);
            Assert.Equal(100, events.CurrentWeaponAmmoCount.Get());
            Shoot(120);
            // After 120 more frames it has spent more than ten rounds.
            Assert.True(events.CurrentWeaponAmmoCount.Get() < 90, "ammo " + events.CurrentWeaponAmmoCount.Get());
            // Once spun up, its firing interval is below 0.2 and its spread above 1.
            Assert.True(hmg.ProjectileFiringRate < 0.2f && hmg.ProjectileSpread > 1f);

            // pistol: its screen shows the rounds left; the last one spent, it swaps for its empty gun
            PlayerRig.Arm(player, "StrafePistol");
            // Two rounds, so the second shot empties it.
            events.CurrentWeaponAmmoCount.Set(2);
            Shoot(2);
            Engine.RunFrames(2);
            // After one shot the gun's TextMesh reads "1".
            Assert.Equal("1", player.GetComponentInChildren<TextMesh>().text);
            Engine.RunFrames(30);
            Shoot(2);
            Engine.RunFrames(40);
            // With its last round spent, the loaded pistol leaves the inventory and the NoAmmo
            // variant is armed.
            Assert.Equal(0, events.GetItemCount.Send("StrafePistol"));
            Assert.Equal("StrafePistolNoAmmo", events.CurrentWeaponName.Get());

            // needler: the round sticks in what it hits and bursts only once Shoot is let go
            target.health = 100f;
            PlayerRig.Arm(player, "StrafeNeedler");
            // Shoot stays held through both waits below, so the round must survive the whole hold.
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(40);
            var round = Object.FindObjectOfType<NeedlerBullet>();
            Assert.NotNull(round);
            // The round is parented to the target's transform, which is how it sticks.
            Assert.Equal(target.transform, round.transform.parent);
            Assert.True(target.health < 100f);
            Engine.RunFrames(40);
            Assert.NotNull(round);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(2);
            // The comparison uses Unity's overloaded ==, which is true for a destroyed object;
            // Assert.Null checks the plain reference and would fail here.
            Assert.True(round == null);
        }
    
        [Fact]
        public void PickupsFillAmmoAndShieldAndTheNumberKeysPickFromTheGunsInInventoryOrder()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // The near pickup is about 1.4 from the player and the far one 5, so only the near one
            // is within collection reach.
            var near = new GameObject("Ammo").AddComponent<Ammo>();
            near.transform.position = new Vector3(1f, 0f, 1f);
            var far = new GameObject("Ammo").AddComponent<Ammo>();
            far.transform.position = new Vector3(0f, 0f, 5f);
            Engine.RunFrames(2);
            Assert.Equal(50 + 25, events.GetItemCount.Send("Ammo"));   // the 50 the player starts with, and the near pickup
            // Both checks use Unity's == so that a destroyed pickup counts as null.
            Assert.True(near == null);
            Assert.False(far == null);

            // food heals the player, no further than its maximum
            var health = player.GetComponent<HealthHandler>();
            // 90 plus the food's 25 would be 115, so reaching 100 shows the heal is capped at the
            // maximum.
            health.health = 90f;
            var food = new GameObject("Food").AddComponent<FoodPickUp>();
            food.HealAmount = 25;
            // A mono clip of 441 samples at 44100 Hz lasts 0.01 s, just enough to give the pickup
            // a sound to play.
            food.sound = AudioClip.Create("bite", 441, 1, 44100, false);
            food.transform.position = new Vector3(0f, 1f, 0f);
            Engine.RunFrames(2);
            Assert.Equal(100f, health.health);
            Assert.True(food == null);

            // a battery tops the shield up only while it is below its maximum
            events.Shield.Set(events.MaxShield.Get() - 30f);
            float shield = events.Shield.Get();
            var battery = new GameObject("Battery");
            // The trigger collider is what lets the player's overlap register as a pickup.
            battery.AddComponent<SphereCollider>().isTrigger = true;
            battery.AddComponent<Battery>().count = 25;
            battery.transform.position = new Vector3(0f, 1f, 0f);
            Engine.RunFrames(3);
            Assert.Equal(shield + 25f, events.Shield.Get());
            Assert.True(battery == null);

            // choosing the railgun as primary puts the inventory in the game's order; key 4 picks the power-up held
            PlayerRig.AddRailgun(player);
            PlayerRig.AddPistol(player);
            // Setting the primary weapon is what reorders m_WeaponTypes; the assert reads the
            // order straight afterwards.
            player.GetComponent<StrafeMan_Controller>().PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
            var order = player.GetComponent<vp_SimpleInventory>().m_WeaponTypes.ConvertAll(w => w.Name);
            Assert.True(order.IndexOf("StrafeShotgun") < order.IndexOf("StrafeRailgun") && order.IndexOf("StrafeRailgun") < order.IndexOf("StrafePistol")
                && order.IndexOf("StrafePistol") < order.IndexOf("StrafeBazooka"), string.Join(",", order));
            PlayerRig.Arm(player, "StrafeShotgun");
            // Marking the pistol as held with 12 loaded rounds makes it selectable by its key.
            var pistol = player.GetComponent<vp_SimpleInventory>().GetWeaponStatus("StrafePistol");
            pistol.Have = 1; pistol.LoadedAmmo = 12;
            // Key 4 is pressed for one frame, then 30 frames allow the swap to finish.
            UnityEngine.Input.SetKey(KeyCode.Alpha4, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.Alpha4, false);
            Engine.RunFrames(30);
            Assert.Equal("StrafePistol", events.CurrentWeaponName.Get());
        }

        // Keys 8, 9 and 0 pick their weapon groups as the other number keys do; in play (debugging not allowed) they leave
        // the player's health and movement as they were.
        [Fact]
        public void TheNumberKeysEightNineAndZeroLeaveThePlayersStats()
        {
            var player = WeaponTests.Player();
            var man = player.GetComponent<StrafeMan_Controller>();
            PlayerRig.Arm(player, "StrafeShotgun");
            man.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            var health = HealthHandler.getHandler(player);
            // The stats are read before the keys so the later asserts compare against the
            // untouched values.
            float max = health.MaxHealth, jump = man.MotorJumpForce, acceleration = man.MotorAcceleration;
            // Each key is held for one frame and then given ten frames to act.
            foreach (var key in new[] { KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0 })
            {
                UnityEngine.Input.SetKey(key, true);
                Engine.RunFrames(1);
                UnityEngine.Input.SetKey(key, false);
                Engine.RunFrames(10);
            }
            Assert.Equal(max, health.MaxHealth);
            Assert.Equal(jump, man.MotorJumpForce);
            Assert.Equal(acceleration, man.MotorAcceleration);
        }
    
        /// <summary>
        /// The combo damage works out as follows: the right and left punches take 10 each and the
        /// uppercut takes 20, so 100 drops to 90 and then to 60.
        /// </summary>
        [Fact]
        public void TheFistsPunchRightLeftThenUpperCutForDoubleAndHoldingShootPunchesOnce()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddFists(player);
            // The target stands 1.2 ahead, inside the fists' reach.
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 1.2f));
            PlayerRig.Arm(player, "MeleeFists");

            Shoot(1);
            Engine.RunFrames(30);
            Assert.Equal(90f, target.health);
            Assert.Equal("MeleeFists", target.lastDamage);
            Shoot(1);
            Engine.RunFrames(30);
            Shoot(1);
            Engine.RunFrames(60);
            Assert.Equal(60f, target.health);

            // after the combo's pause, a held button throws one punch only
            Engine.RunFrames(90);
            // Shoot is held for 90 frames, yet health drops only from 60 to 50: one punch.
            Shoot(90);
            Engine.RunFrames(30);
            Assert.Equal(50f, target.health);
            // The four punches are each counted both as a shot and as a hit.
            Assert.Equal(4, events.BulletsShotThisLevel.Get());
            Assert.Equal(4, events.HitsThisLevel.Get());
        }
    
        [Fact]
        public void TheSpentPistolIsThrownSpinningAndHurtsWhatItStrikes()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddPistol(player);
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 6f));
            PlayerRig.Arm(player, "StrafePistolNoAmmo");
            // With one round loaded, the spent pistol's shot throws it.
            events.CurrentWeaponAmmoCount.Set(1);

            Shoot(2);
            var pistol = Object.FindObjectOfType<Pistol_Throw>();
            Assert.NotNull(pistol);
            // The angular velocity magnitude is in radians per second, so more than 50 means fast
            // spin.
            Assert.True(pistol.GetComponent<Rigidbody>().angularVelocity.magnitude > 50f);
            // The loop steps one frame at a time, for at most 40 frames, until the thrown pistol
            // first hurts the target.
            for (int i = 0; i < 40 && target.health == 100f; i++) Engine.RunFrames(1);
            Assert.Equal(50f, target.health);
            Assert.Equal("Thrown Pistol", target.lastDamage);
            Engine.RunFrames(60);
            // Once the throw is over, the shotgun is armed again.
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
        }
    
        [Fact]
        public void ASpentGunSwungAsAClubBreaksOnTheBlowAndLeavesTheInventory()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddSwingingGun(player, "StrafeGenericShotgunNoAmmo");
            player.GetComponent<StrafeMan_Controller>().PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            // The target stands 2.5 ahead, within the club's swing.
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 2.5f));
            PlayerRig.Arm(player, "StrafeGenericShotgunNoAmmo");

            Shoot(2);
            Engine.RunFrames(30);
            // One blow takes 75 of the target's health.
            Assert.Equal(25f, target.health);
            Assert.Equal("Swinging Gun", target.lastDamage);
            // The "(Clone)" suffix is the name Unity gives instantiated objects, so this finds the
            // spawned broken model.
            Assert.NotNull(GameObject.Find("StrafeGenericShotgunNoAmmoBroken(Clone)"));
            Engine.RunFrames(30);
            // The broken gun leaves the inventory.
            Assert.Equal(0, events.GetItemCount.Send("StrafeGenericShotgunNoAmmo"));
        }
    }
}
