using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class JobyTests : SceneTest
    {
        // The player on a floor in a level, armed with the shotgun, the carried barrel and Joby of the game scene's rig, facing
        // a level's Joby (its asset) at two thirds of its health; Interact on it past its first two seconds takes it up.
        static (GameObject player, JobyInHands hands) CarryJoby()
        {
            var player = ShortcutAndBarrelTests.PlayerInLevel();
            PlayerRig.AddBarrelThrow(player);
            var hands = PlayerRig.AddStrafeJoby(player);
            PlayerRig.Arm(player, "StrafeShotgun");
            var joby = Object.Instantiate(LevelContents.Joby(), new Vector3(0f, 0f, 1.5f), Quaternion.Euler(0f, 180f, 0f));
            var hh = joby.GetComponent<HealthHandler>();
            hh.health = hh.MaxHealth * 2f / 3f;
            joby.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().enabled = false;   // it stands still to be taken
            joby.SetActive(true);
            Engine.RunFrames(140);
            Press("Interact", 30);
            return (player, hands);
        }

        // The Joby's grab hands the StrafeJoby weapon over (its hits from its health: 2 of 3) and the Joby is gone from the
        // level; a hit on the player is taken by the Joby in his hands, and Secondary throws it back down as a hurt Joby with
        // the hits it has left, the shotgun back in hand.
        [Fact]
        public void AGrabbedJobyIsCarriedShieldsThePlayerAndIsThrownBackDown()
        {
            var (player, hands) = CarryJoby();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            Assert.Equal("StrafeJoby", events.CurrentWeaponName.Get());
            Assert.Equal(2, StrafeMan_Controller.playerComponent.jobyHits);
            Assert.Empty(Object.FindObjectsOfType<Joby_Controller>());
            var me = HealthHandler.getHandler(player);
            me.sendDamage(player, me, "Bullet", 10f);
            Engine.RunFrames(5);
            Assert.Equal(100f, me.health);
            Assert.Equal(1, StrafeMan_Controller.playerComponent.jobyHits);
            Press("Secondary", 60);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("StrafeJoby"));
            var thrown = Object.FindObjectsOfType<Joby_Controller>().Single();
            Assert.Equal(thrown.GetComponent<HealthHandler>().MaxHealth / 3f, thrown.GetComponent<HealthHandler>().health, 2);
            // Its eye shows the frame its eye bone stands on, as the model's animation moves it: z 2.5, the third.
            thrown.transform.Find("EyeBone").localPosition = new Vector3(0f, 0f, 2.5f);
            Engine.RunFrames(1);
            Assert.Equal(new Vector2(0f, 0.5f), thrown.GetComponentInChildren<JobyEyeAnimation>().mat.material.mainTextureOffset);
        }

        // At the boss, Interact with the Joby in hand before the boss's front gives it over: the gun is back, the cutscene
        // plays, and 2.5 s on the boss is dead by the Joby, its turrets stopped, the room's engines stopped (their lights
        // out) and the save holds the Joby's win.
        [Fact]
        public void TheCarriedJobyHandedToTheBossBeatsIt()
        {
            var (player, _) = CarryJoby();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var boss = JobyBoss.Add(BossFight.Build());
            boss.transform.position = new Vector3(0f, 0f, 6f);
            boss.gameObject.SetActive(true);
            Engine.RunFrames(30);
            Press("Interact", 30);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("StrafeJoby"));
            Engine.RunSeconds(3f);
            Assert.True(boss.GetComponent<BossHealthHandler>().JobyKilled);
            Assert.True(boss.GetComponent<BossHealthHandler>().health <= 0f);
            Assert.All(boss.Turrets, t => Assert.False(t.activePhase));
            Assert.All(boss.GetComponentsInChildren<CogController>(), c => Assert.False(c.myLight.enabled));
            Assert.True(STRAFESave.GetCachedSave().jobyWin);
        }
    }
}
