using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests3 : SceneTest
    {
        static void Press(string button, int frames)
        {
            UnityEngine.Input.SetButton(button, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton(button, false);
            Engine.RunFrames(frames);
        }

        [Fact]
        public void AGrenadeBurstsOnWhatHasHealthAndOnTheFloorOnlyWhenItsFuseRunsOut()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddGrenadeLauncher(player);
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 6f));
            PlayerRig.Arm(player, "StrafeGrenadeLauncher");
            var drum = player.GetComponentInChildren<GrenadeLauncherControl>().transform;

            Press("Shoot", 20);
            Assert.Equal(5, events.CurrentWeaponAmmoCount.Get());
            Assert.Null(Object.FindObjectOfType<ShotgunGrenade>());
            Assert.Equal("Grenade", target.lastDamage);
            Assert.True(target.health < 100f, "target " + target.health);
            Assert.Equal(Quaternion.identity, drum.localRotation);
            Engine.RunFrames(30);                                     // half a second after the shot the drum turns
            Assert.NotEqual(Quaternion.identity, drum.localRotation);

            Object.Destroy(target.gameObject);
            Press("Shoot", 70);                                       // it lands on the floor, a second in flight
            var grenade = Object.FindObjectOfType<ShotgunGrenade>();
            Assert.True(grenade.GetComponent<Exploder>().isFuseStarted);
            Engine.RunFrames(60);
            Assert.Null(Object.FindObjectOfType<ShotgunGrenade>());
        }
    }
}
