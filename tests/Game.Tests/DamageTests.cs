/*
 * Tests of HealthHandler on a player that carries a PkShield: how the shield absorbs a hit and
 * lets the rest through, the damage overlay flash, a death handled only once and recorded in the
 * save, and an enemy dying when no player exists. The Player helper registers the rooms and a
 * LevelGenManager, so the player's death handling has a manager to report to.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DamageTests : SceneTest
    {
        internal static GameObject Player()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            LevelRooms.Register();
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            var player = PlayerRig.Build(Vector3.zero);
            Engine.RunFrames(10);
            return player;
        }

        [Fact]
        public void TheShieldTakesAHitBeforeHealthAndTheOverflowHurts()
        {
            var player = Player();
            var health = player.GetComponent<HealthHandler>();
            var shield = player.GetComponent<PkShield>();
            var enemy = new GameObject("Grunt");

            // The whole 40 hit lands on the shield and health stays at 100.
            health.sendDamage(enemy, health, "Bullet", 40f);
            Assert.Equal(70f, shield.shield);
            Assert.Equal(100f, health.health);

            Engine.RunFrames(30);
            shield.shield = 2f;
            // With the shield at 2, the hit empties it and health drops from 100 to 86. Only 14 of
            // the remaining 38 damage reaches health.
            health.sendDamage(enemy, health, "Bullet", 40f);
            Assert.Equal(0f, shield.shield);
            Assert.Equal(86f, health.health);
        }

        // A hit that leaves health above 30 flashes the damage overlay, which then fades.
        [Fact]
        public void AHitAboveThirtyHealthFlashesTheDamageOverlay()
        {
            var player = Player();
            var health = player.GetComponent<HealthHandler>();
            // With the shield emptied, the 10 damage goes straight to health and leaves it above
            // the 30 threshold.
            player.GetComponent<PkShield>().shield = 0f;
            var overlay = player.GetComponent<TempHealthAnimator>().screenEffects[7];
            Engine.RunFrames(2);

            health.sendDamage(new GameObject("Grunt"), health, "Bullet", 10f);
            Engine.RunFrames(3);
            Assert.InRange(health.health, 31f, 99f);
            Assert.True(overlay.enabled);
            Assert.True(overlay.color.a > 0.5f);
        }

        [Fact]
        public void DeathIsHandledOnceAndRecordsTheRunInTheSave()
        {
            var player = Player();
            var health = player.GetComponent<HealthHandler>();
            int deaths = 0;
            health.DiedCallbacks += () => deaths++;
            int plays = STRAFESave.GetCachedSave().TotalPlays;

            // A second lethal hit after death must not fire DiedCallbacks again or record a second
            // run.
            health.sendDamage(player, health, "Fire", 1000f);
            health.sendDamage(player, health, "Fire", 1000f);

            Assert.Equal(0f, health.health);
            Assert.Equal(1, deaths);
            Assert.Equal(plays + 1, STRAFESave.GetCachedSave().TotalPlays);
            // The save stores the damage type in upper case, so "Fire" becomes "FIRE".
            Assert.Equal("FIRE", STRAFESave.GetCachedSave().LastKilledBy);
        }

        [Fact]
        public void AnEnemyDiesWhileNoPlayerIsThere()
        {
            // No player rig is built here, so the enemy's death runs while no player exists.
            var enemy = new GameObject("Grunt").AddComponent<HealthHandler>();
            int deaths = 0;
            enemy.DiedCallbacks += () => deaths++;

            enemy.sendDamage(new GameObject("Barrel"), enemy, "Barrel", 1000f);

            Assert.Equal(0f, enemy.health);
            Assert.Equal(1, deaths);
        }
    }
}
