using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LauncherTests : SceneTest
    {
        // Level 1's power-up crate shot open and the gun it throws out walked into: wielded with its rounds loaded.
        static vp_FPPlayerEventHandler TakeCrateGun(string seed, string gun)
        {
            LevelContentsTests.Run(1, seed);
            var player = StrafeMan_Controller.playerComponent;
            var crate = Object.FindObjectsOfType<PowerUpCrate>().Single(c => c.name.EndsWith("(Clone)"));
            var hh = crate.GetComponent<HealthHandler>();
            hh.sendDamage(player.gameObject, hh, "Bullet", 50f);
            Engine.RunFrames(30);
            var pickup = Object.FindObjectsOfType<gunPickUp>().Single(p => p.transform.root.name.EndsWith("PowerUp(Clone)"));
            Assert.Equal(gun, pickup.gunName);
            player.SetPosition(pickup.transform.position);
            Engine.RunFrames(40);
            Assert.Equal(gun, player.myEventHandler.CurrentWeaponName.Get());
            return player.myEventHandler;
        }

        // The crate's sci-fi launcher (seed 4) fires one cluster round; while it flies the launcher holds back, and the next
        // Shoot splits it into four smaller rounds.
        [Fact]
        public void CrateScifiLauncherFiresAClusterRoundThatTheNextShootSplits()
        {
            var events = TakeCrateGun("4", "StrafeScifiShotgun");
            StartTests.Press("Shoot", 2);
            var round = Object.FindObjectsOfType<ScifiBullet>().Single();
            Assert.True(round.root);
            Assert.Equal(5, events.CurrentWeaponAmmoCount.Get());
            StartTests.Press("Shoot", 0);
            Assert.Equal(4, Object.FindObjectsOfType<ScifiBullet>().Count(b => !b.root));
            Assert.True(round == null);
            Assert.Equal(5, events.CurrentWeaponAmmoCount.Get());   // that Shoot split the round and fired nothing
        }

        // The crate's spinfusor (seed 2) flings a disc that bursts on the first thing it sweeps into.
        [Fact]
        public void CrateSpinfusorFlingsADiscThatBurstsOnWhatItMeets()
        {
            var events = TakeCrateGun("2", "StrafeGenericSpinfusor");
            StartTests.Press("Shoot", 1);
            Assert.Equal(7, events.CurrentWeaponAmmoCount.Get());
            var disc = Object.FindObjectsOfType<SpinFusor>().Single();
            Assert.True(disc.Speed > 0f);
            Engine.RunFrames(60);
            Assert.True(disc == null || disc.Speed == 0f);
            Assert.NotNull(GameObject.Find("SpinFusorExplosion"));
        }
        // The store's shoulder cannon, once its item is held (as level 1's vendor sells it, seed 4), fires its three charges
        // with one Shoot, a round a second, emptying the HUD's dots, and gets them back one each 2 s once the burst is over.
        [Fact]
        public void HeldShoulderCannonFiresItsThreeChargesWithOneShoot()
        {
            LevelContentsTests.Run(1, "4");
            var player = StrafeMan_Controller.playerComponent;
            player.myEventHandler.AddItem.Try(new object[] { "ShoulderCannon", 1 });
            Engine.RunFrames(2);
            var cannon = player.shoulderCannon;
            Assert.True(cannon.dotsImage.enabled);
            player.UnlockPlayer();   // the player's input, as the start hands it over once the level is entered
            StartTests.Press("Shoot", 1);
            Assert.True(player.usingShoulderCannon);
            Assert.Equal("ShoulderCannonDots2", cannon.dotsImage.material.mainTexture?.name);
            Engine.RunFrames(130);
            Assert.Same(cannon.dotsTextures[0], cannon.dotsImage.material.mainTexture);
            Engine.RunFrames(180);
            Assert.Same(cannon.dotsTextures[1], cannon.dotsImage.material.mainTexture);
        }
    }
}
