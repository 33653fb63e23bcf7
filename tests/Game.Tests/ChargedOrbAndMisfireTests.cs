/*
 * Runs the railgun's charged-orb secondary fire and the plasma gun's misfire through simulated
 * button presses and frame steps, checking where each shot sits, how the orb grows and spends
 * ammo, how each damage type ends it, and what an early release does. Each test builds a player
 * rig, adds the weapons, arms one by name, then holds and releases "Secondary". BeforeMuzzle gives
 * the expected resting point for every position check.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChargedOrbAndMisfireTests : SceneTest
    {
        /// <summary>
        /// Expected point: 0.4 units along the camera's forward from the object GameObject.Find
        /// returns for "muzzle", plus an offset turned by the camera's rotation, so a view-space
        /// offset (the misfire's 0.1 up) is checked in world space.
        /// </summary>
        static Vector3 BeforeMuzzle(Vector3 offset = default)
        {
            var cam = StrafeMan_Controller.playerComponent;
            return GameObject.Find("muzzle").transform.position + cam.CameraForward * 0.4f + cam.myCameraComponent.transform.rotation * offset;
        }

        /// <summary>
        /// The orb must stay pinned at the hold point both after 20 frames and 25 frames later,
        /// while its scale passes 1.5 times the earlier scale and its Damage passes 1.5. On release
        /// it must be gone within 30 frames, leaving a small burst that hurts the target 12 units
        /// ahead.
        /// </summary>
        [Fact]
        public void TheChargedOrbGrowsHeldBeforeTheMuzzleAndOnReleaseFliesAndBurstsByItsSize()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddRailgun(player);
            PlayerRig.AddChargedOrb(player);
            var enemy = WeaponTests.Target(new Vector3(0f, 1.75f, 12f));
            // The target is put on the Enemies layer before any shot is fired.
            enemy.gameObject.layer = LayerNumber.Enemies;
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.Arm(player, "StrafeRailgun");

            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(20);
            var orb = Object.FindObjectOfType<Railgunsecondary>();
            Assert.True(Vector3.Distance(BeforeMuzzle(), orb.transform.position) < 0.01f, "at " + orb.transform.position);
            float scale = orb.transform.localScale.x;
            Engine.RunFrames(25);
            Assert.True(Vector3.Distance(BeforeMuzzle(), orb.transform.position) < 0.01f, "crept to " + orb.transform.position);
            Assert.True(orb.transform.localScale.x > scale * 1.5f && orb.Damage > 1.5f, "scale " + orb.transform.localScale.x);
            Assert.Equal(2, events.CurrentWeaponAmmoCount.Get());          // 3 of 5 for the shot

            UnityEngine.Input.SetButton("Secondary", false);
            Engine.RunFrames(30);
            Assert.Null(Object.FindObjectOfType<Railgunsecondary>());
            Assert.NotNull(GameObject.Find("OrbExplosionSmall(Clone)"));
            Assert.True(enemy.health < 100f, "enemy " + enemy.health);
        }

        /// <summary>
        /// The targets at 3.5 and 6 units separate the two blast sizes: a plasma hit's burst
        /// reaches only the near one, and the rail shot's larger blast reaches the far one.
        /// </summary>
        [Fact]
        public void TheOrbShrugsOffDamageAPlasmaHitBurstsItTheRailBeamSetsItOffAndLetGoTooSoonItFizzles()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddRailgun(player);
            PlayerRig.AddChargedOrb(player);
            var near = WeaponTests.Target(new Vector3(0f, 1.75f, 3.5f));
            var far = WeaponTests.Target(new Vector3(0f, 1.75f, 6f));
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.Arm(player, "StrafeRailgun");

            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(20);
            var health = Object.FindObjectOfType<Railgunsecondary>().GetComponent<HealthHandler>();
            // A plain "Damage" hit of 50 sets off no burst.
            health.sendDamage(player, health, "Damage", 50f);
            Assert.Null(GameObject.Find("OrbExplosionSmall(Clone)"));
            health.sendDamage(player, health, "Plasma", 50f);               // a 3-unit burst, the orb unharmed
            Assert.NotNull(GameObject.Find("OrbExplosionSmall(Clone)"));
            Assert.True(near.health < 100f && far.health == 100f, "near " + near.health);
            // After the plasma burst the orb's health stands at exactly 1.
            Assert.Equal(1f, health.health);
            health.sendDamage(player, health, "RailgunShot", 50f);          // the beam goes through: its death blast, 6 units
            Engine.RunFrames(2);
            Assert.NotNull(GameObject.Find("OrbExplosion(Clone)"));
            Assert.Null(Object.FindObjectOfType<Railgunsecondary>());
            Assert.True(far.health < 100f, "far " + far.health);

            UnityEngine.Input.SetButton("Secondary", false);
            Engine.RunFrames(40);
            // Ammo is set back to 5 so the second, short charge has enough to start.
            events.CurrentWeaponAmmoCount.Set(5);
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(20);
            UnityEngine.Input.SetButton("Secondary", false);               // let go at a third of a second: it fizzles
            Engine.RunFrames(5);
            Assert.NotNull(GameObject.Find("OrbFizzle(Clone)"));
            Assert.Null(Object.FindObjectOfType<Railgunsecondary>());
        }

        /// <summary>
        /// The same 0.1-up offset is given to AddMisfire and to BeforeMuzzle, so the check follows
        /// the misfire's own placement. After a 2-frame tap and 20 frames the shot must still be
        /// there.
        /// </summary>
        [Fact]
        public void AMisfireStaysBeforeTheMuzzle()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddPlasmaGun(player);
            PlayerRig.AddMisfire(player, "StrafePlasmaGun", new Vector3(0f, 0.1f, 0f));
            PlayerRig.Arm(player, "StrafePlasmaGun");
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Secondary", false);
            Engine.RunFrames(20);
            var shot = Object.FindObjectOfType<PlasmaMisfire>();
            Assert.True(Vector3.Distance(BeforeMuzzle(new Vector3(0f, 0.1f, 0f)), shot.transform.position) < 0.01f, "at " + shot.transform.position);
        }
    }
}
