using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SpentGunTests : SceneTest
    {
        // Level 2 (seed 4) lays a weapon corpse; once the player has a primary its drop gives a gun outside that family
        // (the homing machine gun), taken by walking in; emptied, it is its stab club, which kills the enemy before it.
        [Fact]
        public void WeaponCorpseDropsAGunWhoseSpentFormStabsAnEnemy()
        {
            LevelContentsTests.Run(2, "4");
            var player = StrafeMan_Controller.playerComponent;
            var events = player.myEventHandler;
            Assert.NotNull(GameObject.Find("WeaponCorpse(Clone)"));
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            Engine.RunFrames(2);
            var drop = Object.FindObjectsOfType<gunPickUp>().Single(p => p.name.EndsWith("Drop(Clone)"));
            Assert.Equal("StrafeHomingMachineGun", drop.gunName);
            player.SetPosition(drop.transform.position);
            Engine.RunFrames(40);
            Assert.Equal("StrafeHomingMachineGun", events.CurrentWeaponName.Get());
            events.SetLoadedAmmo.Try("StrafeHomingMachineGun", 0);   // fired dry
            Engine.RunFrames(60);
            Assert.Equal("StrafeHomingMachineGunNoAmmo", events.CurrentWeaponName.Get());
            var cam = player.myCameraComponent.transform;
            var target = WeaponTests.Target(cam.position + player.CameraForward * 2f);   // an enemy's body, standing still
            target.gameObject.layer = LayerNumber.Enemies;
            foreach (var body in Object.FindObjectsOfType<Collider>())   // the level's own enemies, which its draws may stand nearer in the stab's path
                if (body.gameObject.layer == LayerNumber.Enemies && body.transform.root != target.transform.root) body.enabled = false;
            StartTests.Press("Shoot", 30);
            Assert.Equal(0f, target.health);
            Engine.RunFrames(60);   // the club given up a second after the stab
            Assert.Equal(0, events.GetItemCount.Send("StrafeHomingMachineGunNoAmmo"));
        }

        // The plasma gun's empty form: Shoot throws it, a grenade that bursts once landed, and the primary is back.
        [Fact]
        public void SpentPlasmaGunIsThrownAndBursts()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddPlasmaGun(player);
            PlayerRig.Arm(player, "StrafePlasmaGunNoAmmo");
            StartTests.Press("Shoot", 10);
            Assert.NotNull(Object.FindObjectOfType<PlasmaGunThrow>());
            Engine.RunFrames(180);
            Assert.Null(Object.FindObjectOfType<PlasmaGunThrow>());
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("PlasmaGunBlast"));
            Assert.Equal("StrafeShotgun", player.GetComponent<vp_FPPlayerEventHandler>().CurrentWeaponName.Get());
        }

        // The bazooka's spent launcher swung at what stands within reach: 75 damage, and the launcher is gone.
        [Fact]
        public void SpentBazookaIsSwungAsAClub()
        {
            var player = WeaponTests.Player();
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 1.2f));
            PlayerRig.Arm(player, "StrafeBazookaNoAmmo");
            StartTests.Press("Shoot", 40);
            Assert.Equal(25f, target.health);
            Assert.Equal(0, player.GetComponent<vp_FPPlayerEventHandler>().GetItemCount.Send("StrafeBazookaNoAmmo"));
        }
    }
}
