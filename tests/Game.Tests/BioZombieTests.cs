using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Level 4's bio zombie, taken from the start's registered assets: a killing blow it survives lays it down (its
    // animator's fake death), its get-up clip's event stands it up again, and it comes back at the player.
    public class BioZombieTests : SceneTest
    {
        static float Life() => HealthHandler.getHandler(StrafeMan_Controller.playerGameObject).health + StrafeMan_Controller.playerComponent.GetComponent<PkShield>().shield;

        [Fact]
        public void FakedDeathGetsUpAndFightsOn()
        {
            var player = EnemyTests.Player().transform;
            var at = player.position + new Vector3(0, 0, -7);
            var zombie = Object.Instantiate(LevelContents.BioZombie(), at, Quaternion.LookRotation(player.position - at)).GetComponent<BioZombie_Controller>();
            var animator = zombie.GetComponent<Animator>();
            var health = HealthHandler.getHandler(zombie.gameObject);
            Engine.RunFrames(30);   // it wakes, sees him and comes

            Strafe_Utils.applyAudioAggro(zombie.transform.position, 20f, 3f);   // the noise of a shotgun round where it hits
            health.sendDamage(StrafeMan_Controller.playerGameObject, health, "Bullet", 1000f);
            int frames = 0;
            for (; frames < 120 && !animator.GetCurrentAnimatorStateInfo(0).IsName("FakeDeath"); frames++) Engine.RunFrames(1);
            Assert.True(zombie.GetTransientBool("performFakeDeath"));
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("FakeDeath"), "the zombie did not lie down");
            var lying = zombie.transform.position;
            float before = Life();
            Engine.RunFrames(60);
            Assert.Equal(lying, zombie.transform.position);   // it lies still, striking nothing
            Assert.Equal(before, Life());

            for (frames = 0; frames < 600 && zombie.GetTransientBool("performFakeDeath"); frames++) Engine.RunFrames(1);
            Assert.False(zombie.GetTransientBool("performFakeDeath"), "the zombie did not get up");
            Assert.Equal(14, zombie.gameObject.layer);
            for (frames = 0; frames < 300 && Life() >= before; frames++) Engine.RunFrames(1);
            Assert.True(Life() < before, "the zombie, up, did not strike the player");
            Assert.False(zombie.isDead);
        }
    }
}
