using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests2 : SceneTest
    {
        static void Shoot(int frames, string button = "Shoot")
        {
            UnityEngine.Input.SetButton(button, true);
            Engine.RunFrames(frames);
            UnityEngine.Input.SetButton(button, false);
        }

        [Fact]
        public void AfterTheClubBreaksTheChosenPrimaryIsWieldedAndFires()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddSwingingGun(player, "StrafeGenericShotgunNoAmmo");
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 2.5f));
            PlayerRig.Arm(player, "StrafeShotgun");
            // the primary is chosen after the player's Start, which clears it (chosen before, the club falls back to no weapon)
            player.GetComponent<StrafeMan_Controller>().PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            PlayerRig.Arm(player, "StrafeGenericShotgunNoAmmo");

            Shoot(2);
            Engine.RunFrames(60);
            Assert.Equal(25f, target.health);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.True(events.CurrentWeaponWielded.Get());
            Shoot(2);
            Engine.RunFrames(20);
            Assert.Equal(7, events.CurrentWeaponAmmoCount.Get());
            Assert.True(target.health < 25f, "health " + target.health);
            // the weapon-key strip marks the primary as held and selected, the spent club as gone
            var keys = Object.FindObjectOfType<GunKeysUI>();
            var icon = keys.WeaponIcons["StrafeShotgun"];
            Assert.Same(icon.GetComponent<WeaponUI>().active, icon.GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Equal(0.2f, keys.WeaponIcons["StrafeGenericShotgun"].GetComponent<UnityEngine.UI.Image>().color.a);
        }

        [Fact]
        public void CrouchingHalvesThePlayerAndALowCeilingKeepsHimDownUntilHeWalksOut()
        {
            var player = WeaponTests.Player();
            var cc = player.GetComponent<CharacterController>();
            var ceiling = new GameObject("Ceiling");
            ceiling.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 4f);
            ceiling.transform.position = new Vector3(0f, 1.35f, 4f);   // its underside 1.1 up, from z 2 to 6
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Crouch", true);
            Engine.RunFrames(2);
            Assert.Equal(0.9f, cc.height);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            while (player.transform.position.z < 4f) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            UnityEngine.Input.SetButton("Crouch", false);
            Engine.RunFrames(10);
            Assert.Equal(0.9f, cc.height);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            while (player.transform.position.z < 7f) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(2);
            Assert.Equal(1.8f, cc.height);
            Assert.Equal(0f, player.transform.position.y, 1);
        }
    }
}
