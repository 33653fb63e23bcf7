/*
 * Tests the player's weapons in a live scene. Each test builds a floor and player rig, arms a
 * weapon by name and drives the Shoot, Secondary or Reload button through Engine frames. It then
 * checks ammo and clip counts through the player's vp_FPPlayerEventHandler, and health on
 * box-collider targets. The button is always set, held for a few frames and released, and further
 * frames let projectiles travel before anything is asserted.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests : SceneTest
    {
        /// <summary>
        /// Builds the floor before the rig: a 1-high box centred at y -0.5 spans -1 to 0, so its
        /// top is at 0 where the rig at the origin stands.
        /// </summary>
        internal static GameObject Player()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            return PlayerRig.Build(Vector3.zero);
        }

        /// <summary>
        /// A 3×3×1 box centred on the given point with 100 health, so tests can read any hit as a
        /// drop below 100.
        /// </summary>
        internal static HealthHandler Target(Vector3 at)
        {
            var go = new GameObject("Target");
            go.transform.position = at;
            go.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);
            var health = go.AddComponent<HealthHandler>();
            health.health = 100f;
            return health;
        }

        [Fact]
        public void TheShotgunSpendsAShellAndItsPelletsHurtTheTargetInFront()
        {
            var player = Player();
            // At 1.75 high and 10 ahead on z, the target sits straight in front of the rig built
            // at the origin.
            var target = Target(new Vector3(0f, 1.75f, 10f));
            var shooter = PlayerRig.Arm(player, "StrafeShotgun");
            Assert.IsType<StrafeShotGunShooter>(shooter);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // A freshly armed shotgun holds 8 shells, so one trigger pull leaves 7.
            Assert.Equal(8, events.CurrentWeaponAmmoCount.Get());

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Shoot", false);
            // The 20 extra frames give the pellets time to reach the target 10 units away.
            Engine.RunFrames(20);

            Assert.Equal(7, events.CurrentWeaponAmmoCount.Get());
            Assert.True(target.health < 100f, "health " + target.health);
            Assert.Equal("Damage", target.lastDamage);
        }

        // With the level's UFPS pool about (LevelGenManager makes it), the second shell's pellets fly and hurt as the first's.
        [Fact]
        public void TheShotgunsSecondShellHurtsTheTargetAsTheFirstDid()
        {
            LevelRooms.Register();
            Object.Instantiate(Resources.Load("UFPS Pool", typeof(GameObject)));
            var player = Player();
            var target = Target(new Vector3(0f, 1.75f, 10f));
            // Raised to 1000 so two shells at 80 each leave it alive: 920 after the first shot,
            // 840 after the second.
            target.health = 1000f;
            PlayerRig.Arm(player, "StrafeShotgun");
            for (int shot = 1; shot <= 2; shot++)
            {
                UnityEngine.Input.SetButton("Shoot", true);
                Engine.RunFrames(2);
                UnityEngine.Input.SetButton("Shoot", false);
                // The 90 frames let each shell's pellets land and the gun ready itself before the
                // next pull.
                Engine.RunFrames(90);
                Assert.Equal(1000f - 80f * shot, target.health);
            }
        }

        [Fact]
        public void AnEmptyGunDryFiresAndReloadFillsItFromTheClips()
        {
            var player = Player();
            var shooter = PlayerRig.Arm(player, "StrafeShotgun", clips: 10);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // With the clip emptied, a pull spawns no ShotgunBullet, which is the dry fire.
            events.CurrentWeaponAmmoCount.Set(0);
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.Empty(Object.FindObjectsOfType<ShotgunBullet>());

            UnityEngine.Input.SetButton("Reload", true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton("Reload", false);
            Assert.True(events.Reload.Active);
            // The reload stays active for up to 60 frames before the counts are read.
            Engine.RunFrames(60);
            Assert.False(events.Reload.Active);
            Assert.Equal(8, events.CurrentWeaponAmmoCount.Get());
            Assert.Equal(2, events.CurrentWeaponClipCount.Get());
        }

        [Fact]
        public void TheMachineGunsSpreadBloomsWhileHeldAndSettlesOnceReleased()
        {
            var player = Player();
            var mg = (StrafeMachineGunShooter)PlayerRig.Arm(player, "StrafeMachineGun");
            // The resting spread is taken before firing, so the bloom and the settle are measured
            // against it.
            float rest = mg.ProjectileSpread;
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(40);
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.True(mg.ProjectileSpread > rest + 1f, "spread " + mg.ProjectileSpread);
            Assert.True(player.GetComponent<vp_FPPlayerEventHandler>().CurrentWeaponAmmoCount.Get() < 27);
            Engine.RunFrames(90);
            Assert.Equal(rest, mg.ProjectileSpread);
        }

        [Fact]
        public void TheBazookasRocketHurtsWhatIsNearItsBlastLessFartherOutAndTheSpentLauncherSwapsForItsEmptyThatIsSwung()
        {
            var player = Player();
            // The wall takes the direct hit. The near target is 3 to the side and the far one 8 to
            // the side, both at 9.5, so only the near one is inside the blast.
            var wall = Target(new Vector3(0f, 1.75f, 10f));
            var near = Target(new Vector3(3f, 1.75f, 9.5f));
            var far = Target(new Vector3(8f, 1.75f, 9.5f));
            PlayerRig.Arm(player, "StrafeBazooka");
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // One round means the single shot spends the launcher and triggers the swap to its
            // empty.
            events.CurrentWeaponAmmoCount.Set(1);

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(60);

            Assert.True(wall.health < 10f, "wall " + wall.health);
            Assert.True(near.health > wall.health && near.health < 80f, "near " + near.health);
            Assert.Equal(100f, far.health);
            Assert.Equal(0, events.GetItemCount.Send("StrafeBazooka"));
            Assert.Equal("StrafeBazookaNoAmmo", events.CurrentWeaponName.Get());
            StartTests.Press("Shoot", 90);   // its one swing, at nothing in reach
            Assert.Equal(0, events.GetItemCount.Send("StrafeBazookaNoAmmo"));
            // Once its swing is spent, the empty launcher is gone and the shotgun is back in hand.
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
        }

        [Fact]
        public void SecondaryFireSpendsSixTenthsOfTheClipInABurstAndDryFiresWhenLessIsLeft()
        {
            var player = Player();
            var target = Target(new Vector3(0f, 1.75f, 8f));
            PlayerRig.Arm(player, "StrafeShotgun");
            var events = player.GetComponent<vp_FPPlayerEventHandler>();

            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Secondary", false);
            Engine.RunFrames(30);
            // The burst spends 5 of the 8 shells, leaving 3.
            Assert.Equal(3, events.CurrentWeaponAmmoCount.Get());
            Assert.True(target.health < 100f, "health " + target.health);

            // After the 120-frame wait, 3 shells is less than the burst needs, so the second press
            // spends nothing and spawns no ShotgunSecondaryBullet.
            Engine.RunFrames(120);
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Secondary", false);
            Assert.Equal(3, events.CurrentWeaponAmmoCount.Get());
            Assert.Empty(Object.FindObjectsOfType<ShotgunSecondaryBullet>());
        }
    }
}
