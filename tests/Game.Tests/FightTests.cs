using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class FightTests : SceneTest
    {
        // The gun taken in the hub as the start's `goto` does, loaded from the common Ammo.
        static vp_FPPlayerEventHandler Take(string choice)
        {
            StrafeMan_Controller.playerComponent.SetPosition(GameObject.Find(choice).transform.position);
            Engine.RunFrames(30);
            Press("Reload", 60);
            return StrafeMan_Controller.playerComponent.myEventHandler;
        }

        // Level 13 from the start builds without the generator's exception; the shotgun's shots at each cog bring the boss
        // down, and his door opens.
        [Fact]
        public void BossLevelBuildsAndTheShotgunsShotsAtItsCogsKillTheBossAndOpenItsDoor()
        {
            Assert.DoesNotContain("ArgumentOutOfRangeException", ServiceJobTests.CaptureLog(() => LevelContentsTests.Run(13, "31")));
            PkShield.godMode(new[] { "1" });
            Take("ShotgunChoice");
            var boss = UnityEngine.Object.FindObjectOfType<BossController>();
            var health = boss.GetComponent<BossHealthHandler>();
            var door = boss.Door.transform.GetChild(0);
            float shut = door.position.y;
            UnityEngine.Input.SetButton("Shoot", true);
            foreach (var cog in health.CogHealths)
                for (int i = 0; i < 600 && cog.health > 0; i++)
                {
                    if (i % 45 == 0) LevelEnemyContents.StandBefore(cog.gameObject);
                    Engine.RunFrames(1);
                }
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(90);
            Assert.Equal(0f, health.health);
            Assert.True(boss.GetComponent<Animator>() == null);   // dead: he stops animating
            Assert.True(door.position.y > shut + 3f);
        }

        // The railgun taken in the speed zone loads from the common Ammo, fires, and its secondary (the charged orb) fires.
        [Fact]
        public void SpeedzoneRailgunReloadsFiresAndItsSecondaryFires()
        {
            NextRun.Start();
            SpeedzoneRunTests.EnterSpeedzone();
            var events = Take("PickStrafeRailgun");
            Assert.Equal("StrafeRailgun", events.CurrentWeaponName.Get());
            int loaded = events.CurrentWeaponAmmoCount.Get();
            Assert.True(loaded > 0);
            Press("Shoot", 10);
            Assert.Equal(loaded - 1, events.CurrentWeaponAmmoCount.Get());
            Press("Reload", 90);
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(30);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Railgunsecondary>(), o => o.gameObject.activeInHierarchy);   // the orb grows before the muzzle
            Assert.True(events.CurrentWeaponAmmoCount.Get() < loaded);
            UnityEngine.Input.SetButton("Secondary", false);
        }

        // The machine gun taken in the hub and its tri-shot fire picked by the console come without an exception; its
        // secondary launches its barrel round.
        [Fact]
        public void MachineGunAndItsTriShotAreTakenWithoutAnExceptionAndItsSecondaryFires()
        {
            LevelContentsTests.Run(13, "31");   // the smallest level: the hub and its guns are the same
            vp_FPPlayerEventHandler events = null;
            var log = ServiceJobTests.CaptureLog(() =>
            {
                events = Take("MachinegunChoice");
                Tilde.DebugConsole.RunCommand("setPrimary 1");
                Engine.RunFrames(5);
            });
            Assert.DoesNotContain("Exception", log);
            Assert.Equal("StrafeMachineGun", events.CurrentWeaponName.Get());
            int loaded = events.CurrentWeaponAmmoCount.Get();
            Press("Secondary", 5);
            Assert.True(events.CurrentWeaponAmmoCount.Get() < loaded);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<secondary_MachineGun>(), o => o.gameObject.activeInHierarchy && o.GetComponent<Rigidbody>().velocity.magnitude > 20f);   // launched
        }
    

        // Level 4 from the start: the player stands 2 s in a pool of blood on a room's floor, then walks out of it: his
        // bloody footprints are stamped into the floor's blood map, without an exception.
        [Fact]
        public void WalkingOutOfBloodOnLevel4StampsFootprintsWithoutAnException()
        {
            LevelContentsTests.Run(4, "2");
            PkShield.godMode(new[] { "1" });
            var player = StrafeMan_Controller.playerComponent;
            var floor = UnityEngine.Object.FindObjectsOfType<BloodMapTexture>().First(m => m.name == "Floor" && m.transform.root.name != "Start");
            player.SetPosition(floor.GetComponent<Collider>().bounds.center + Vector3.up * 0.5f);
            Engine.RunFrames(10);
            var pool = new Matrix4x4();   // a 64-px splat under his feet, as a blood drop lands
            pool.SetRow(3, player.transform.position + Vector3.up * 0.25f);
            pool.SetRow(2, Vector3.down); pool.SetRow(1, Vector3.forward); pool.SetRow(0, Vector3.right);
            BloodMapUtil.Draw_Image(ref pool, BloodMapUtil.GetRandomSplat(BloodMapUtil.SplatSize._64), null, BloodMapPixel.Blood);
            int before = BloodMaps.BloodTexels(floor);
            Assert.True(before > 0);
            var log = ServiceJobTests.CaptureLog(() =>
            {
                Engine.RunFrames(150);
                UnityEngine.Input.SetAxis("Vertical", 1f);
                Engine.RunFrames(60);
                UnityEngine.Input.SetAxis("Vertical", 0f);
            });
            Assert.DoesNotContain("Exception", log);
            Assert.True(BloodMaps.BloodTexels(floor) > before, "texels " + before);
        }
    }
}
