/*
 * Hits a boss arena's cog health handlers and checks that the boss's own health follows them down.
 * Each damage milestone zeroes one stage's breakables and drops panels as rigidbodies. At death
 * the animator goes and the damage blocker drops. A second case checks that the died callbacks run
 * once after a Joby kill. Both cases build the arena with 100 cog health and 12 panels, and run
 * two frames before touching its handlers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BossTests : SceneTest
    {
        [Fact]
        public void CogDamageCrossesEachMilestoneBreakingStagesDroppingPanelsThenKillsTheBoss()
        {
            var player = EnemyTests.Player();
            var boss = EnemyPrefabs.BossArena(cogHealth: 100f, panels: 12);
            var health = boss.GetComponent<BossHealthHandler>();
            Engine.RunFrames(2);
            var cogs = health.CogHealths;
            int Fallen() => Engine.AllObjects.OfType<Rigidbody>().Count(r => r.name.StartsWith("Panel"));

            cogs[0].sendDamage(player, cogs[0], "Bullet", 50f);
            Engine.RunFrames(2);
            // The first 50 on a cog lowers the boss's health to 150 and breaks stage 1 only, so
            // stage 2 is still at 100.
            Assert.Equal(150f, health.health);
            Assert.All(boss.Stage1Breakables, h => Assert.Equal(0f, h.health));
            Assert.Equal(100f, boss.Stage2Breakables[0].health);

            cogs[1].sendDamage(player, cogs[1], "Bullet", 50f);
            // Sixty frames let the panels of stage 2 fall. Three are down here, and all twelve
            // once the boss dies.
            Engine.RunFrames(60);
            Assert.All(boss.Stage2Breakables, h => Assert.Equal(0f, h.health));
            Assert.Equal(3, Fallen());

            cogs[0].sendDamage(player, cogs[0], "Bullet", 50f);
            Engine.RunFrames(2);
            Assert.True(boss.GetComponent<Animator>() != null);
            cogs[1].sendDamage(player, cogs[1], "Bullet", 50f);
            // The fourth 50 takes the boss's health to 0.
            Engine.RunFrames(120);
            Assert.Equal(0f, health.health);
            Assert.All(boss.Stage4Breakables, h => Assert.Equal(0f, h.health));
            Assert.Equal(12, Fallen());
            Assert.False(boss.DamageBlocker.activeSelf);
            Assert.True(boss.GetComponent<Animator>() == null);   // dead: the boss stops animating, the door opens
        }

        [Fact]
        public void BossKilledByTheJobyDiesOnceHoweverOftenItIsHitAfter()
        {
            var player = EnemyTests.Player();
            var boss = EnemyPrefabs.BossArena(cogHealth: 100f, panels: 12);
            var health = boss.GetComponent<BossHealthHandler>();
            Engine.RunFrames(2);
            int deaths = 0;
            health.DiedCallbacks += () => deaths++;
            health.JobyKilled = true;

            health.sendDamage(player, health, "Joby", 1000f);
            Engine.RunFrames(2);
            // A hit on the dead boss must not raise the count.
            health.sendDamage(player, health, "Bullet", 1000f);
            Engine.RunFrames(2);
            Assert.Equal(1, deaths);
        }
    }
}
