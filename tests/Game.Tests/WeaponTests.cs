using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests : SceneTest
    {
        static GameObject Player()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            return PlayerRig.Build(Vector3.zero);
        }

        static HealthHandler Target(Vector3 at)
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
            var target = Target(new Vector3(0f, 1.75f, 10f));
            var shooter = PlayerRig.Arm(player, "StrafeShotgun");
            Assert.IsType<StrafeShotGunShooter>(shooter);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            Assert.Equal(8, events.CurrentWeaponAmmoCount.Get());

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(20);

            Assert.Equal(7, events.CurrentWeaponAmmoCount.Get());
            Assert.True(target.health < 100f, "health " + target.health);
            Assert.Equal("Damage", target.lastDamage);
        }

        [Fact]
        public void AnEmptyGunDryFiresAndReloadFillsItFromTheClips()
        {
            var player = Player();
            var shooter = PlayerRig.Arm(player, "StrafeShotgun", clips: 10);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            events.CurrentWeaponAmmoCount.Set(0);
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.Empty(Object.FindObjectsOfType<ShotgunBullet>());

            UnityEngine.Input.SetButton("Reload", true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton("Reload", false);
            Assert.True(events.Reload.Active);
            Engine.RunFrames(60);
            Assert.False(events.Reload.Active);
            Assert.Equal(8, events.CurrentWeaponAmmoCount.Get());
            Assert.Equal(2, events.CurrentWeaponClipCount.Get());
        }
    }
}
