using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class WeaponRoomTests : SceneTest
    {
        // Level 1 lays the weapon room on a room's free doorway and seals that doorway with a wall that takes only explosive
        // damage; the seed lights one special gun (seed 1: the devil daggers), taken by walking into it and fired.
        [Fact]
        public void WeaponRoomOnLevelOneOffersItsGunWhichIsTakenAndFired()
        {
            LevelContentsTests.Run(1, "1");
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
    }
}
