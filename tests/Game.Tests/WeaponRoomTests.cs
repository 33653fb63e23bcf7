using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class WeaponRoomTests : SceneTest
    {
        // Level 1 lays the weapon room on a room's free doorway and seals that doorway with a wall that takes only explosive
        // damage; the seed lights one special gun (seed 4: the devil daggers), taken by walking into it and fired.
        [Fact]
        public void WeaponRoomOnLevelOneOffersItsGunWhichIsTakenAndFired()
        {
            LevelContentsTests.Run(1, "4");
            var room = Object.FindObjectOfType<PickSpecialGun>();
            Assert.Contains(room.GetComponent<LevelNode1>(), LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes);
            var wall = Object.FindObjectsOfType<HealthHandler>().Single(h => h.CompareTag("BloodBagWall"));
            wall.sendDamage(wall.gameObject, wall, "Bullet", 50f);
            Assert.Equal(1f, wall.health);
            var pickup = room.Guns.Select(g => g.toEnable).Single(g => g.activeSelf);
            Assert.Equal("DevilDaggerPickup", pickup.name);
            var player = StrafeMan_Controller.playerComponent;
            player.SetPosition(pickup.transform.position);
            Engine.RunFrames(40);
            Assert.Equal("DevilDagger", player.myEventHandler.CurrentWeaponName.Get());
            Assert.Equal(60, player.myEventHandler.CurrentWeaponAmmoCount.Get());
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(2);
            Assert.InRange(player.myEventHandler.CurrentWeaponAmmoCount.Get(), 50, 58);   // held: its rapid fire, a round each 0.08 s after 0.2 s
        }

        // Level 1's power-up crate shot open: the gun pickup it throws out.
        static gunPickUp OpenPowerUpCrate(StrafeMan_Controller player)
        {
            var crate = Object.FindObjectsOfType<PowerUpCrate>().Single(c => c.name.EndsWith("(Clone)"));
            var hh = crate.GetComponent<HealthHandler>();
            hh.sendDamage(player.gameObject, hh, "Bullet", 50f);
            Engine.RunFrames(30);
            return Object.FindObjectsOfType<gunPickUp>().Single(p => p.transform.root.name.EndsWith("PowerUp(Clone)"));
        }

        // Level 1's power-up crate, shot open, throws out the gun it rolled (seed 1: the plasma gun); walked into, it is
        // taken and wielded, and held Shoot fires it dry, when it gives way to the primary through its empty form.
        [Fact]
        public void PowerUpCrateThrowsOutAGunWhichIsTakenAndFiredDry()
        {
            LevelContentsTests.Run(1, "1");
            var player = StrafeMan_Controller.playerComponent;
            var gun = OpenPowerUpCrate(player);
            Assert.Equal("StrafePlasmaGun", gun.gunName);
            player.SetPosition(gun.transform.position);
            Engine.RunFrames(40);
            Assert.Equal("StrafePlasmaGun", player.myEventHandler.CurrentWeaponName.Get());
            Assert.Equal(20, player.myEventHandler.CurrentWeaponAmmoCount.Get());
            player.myEventHandler.SetLoadedAmmo.Try("StrafePlasmaGun", 2);   // its last two rounds
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(40);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(60);
            Assert.Equal(0, player.myEventHandler.GetItemCount.Send("StrafePlasmaGun"));
            Assert.NotEqual("StrafePlasmaGun", player.myEventHandler.CurrentWeaponName.Get());
        }

        // The crate's generic shotgun (seed 10) fired dry breaks into its club: the spent gun is wielded, and Secondary
        // throws it away, back to the primary (none chosen here: no weapon).
        [Fact]
        public void EmptiedGenericShotgunBecomesAClubThatIsThrown()
        {
            LevelContentsTests.Run(1, "10");
            var player = StrafeMan_Controller.playerComponent;
            var events = player.myEventHandler;
            var gun = OpenPowerUpCrate(player);
            Assert.Equal("StrafeGenericShotgun", gun.gunName);
            player.SetPosition(gun.transform.position);
            Engine.RunFrames(40);
            Assert.Equal(8, events.CurrentWeaponAmmoCount.Get());
            events.SetLoadedAmmo.Try("StrafeGenericShotgun", 2);   // its last two rounds
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(70);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(30);
            Assert.Equal("StrafeGenericShotgunNoAmmo", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("StrafeGenericShotgun"));
            StartTests.Press("Secondary", 60);
            Assert.NotNull(GameObject.Find("StrafeGenericShotgunNoAmmoDiscarded(Clone)"));
            Assert.Equal(0, events.GetItemCount.Send("StrafeGenericShotgunNoAmmo"));
        }
    }
}
