/*
 * Builds the player the enemy tests fight and runs one generic enemy through its whole cycle:
 * asleep, woken by sound, seeking, hitting, dying and dropping loot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EnemyTests : SceneTest
    {
        // The player as the scene holds it, standing at z = 10 on a floor.
        internal static GameObject Player()
        {
            // The box is 1 m tall and centred at y -0.5, so its top lies at y 0.
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            var p = PlayerRig.Build(new Vector3(0, 0, 10));
            EnemyPrefabs.JoinPlayer(p);
            // Lets the rig start up before its component is reached.
            Engine.RunFrames(2);
            StrafeMan_Controller.playerComponent.iFrames = -1;
            return p;
        }

        [Fact]
        public void HeardEnemyWakesSeeksHitsPlayerAndDropsLootOnDeath()
        {
            var player = Player();
            EnemyPrefabs.Loot();
            // At z -15 the enemy is 25 m from the player.
            var go = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0, 0, -15));
            go.GetComponent<Enemy_Controller>().scrapAmount = 2;
            EnemyPrefabs.MeleeTree(go);
            go.SetActive(true);
            var enemy = go.GetComponent<Enemy_Controller>();

            Engine.RunFrames(60);
            Assert.Equal(-15f, go.transform.position.z, 1);   // asleep: too far to see, nothing heard

            // Asserts the call reports the enemy as woken.
            Assert.True(enemy.sendAudioAggro(1f));
            Engine.RunFrames(300);
            Assert.InRange(Vector3.Distance(go.transform.position, player.transform.position), 0f, 3f);
            Assert.True(enemy.CurrentlyMeleeAttacking);

            var playerHealth = HealthHandler.getHandler(player);
            float before = playerHealth.health;
            // One melee event takes exactly 10.
            go.SendMessage("AE_OnMeleeAttack", 0);
            Assert.Equal(before - 10f, playerHealth.health);

            var hh = HealthHandler.getHandler(go);
            hh.sendDamage(player, hh, "Bullet", 200f);
            Engine.RunFrames(2);
            Assert.True(enemy.isDead);
            // scrapAmount 2 yields two scrap clones.
            Assert.Equal(2, Engine.AllObjects.OfType<GameObject>().Count(g => g.name == "scrapfab(Clone)"));
        }
    }
}
