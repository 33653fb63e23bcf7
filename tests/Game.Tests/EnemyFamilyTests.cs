using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EnemyFamilyTests : SceneTest
    {
        [Fact]
        public void BrickTakesDamageOnlyThroughItsTummyScaledUntilReckless()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Build(typeof(Brick_Controller), new Vector3(0, 0, -10), 100f);
            var reckless = new SharedBool();
            go.AddComponent<BehaviorTree>().SetVariable("Reckless", reckless);
            var tummy = new GameObject("Tummy");
            tummy.transform.SetParent(go.transform, false);
            var part = tummy.AddComponent<TummyBodyPart>();
            go.SetActive(true);
            Engine.RunFrames(3);
            var health = HealthHandler.getHandler(go);

            health.sendDamage(player, health, "Bullet", 50f);
            Assert.Equal(100f, health.health);                 // armoured everywhere else
            part.sendDamage(player, part, "Bullet", 50f, false);
            Assert.Equal(90f, health.health);                  // 50 x 0.2 while careful
            reckless.Value = true;
            part.sendDamage(player, part, "Bullet", 50f, false);
            Assert.Equal(40f, health.health);
        }

        [Fact]
        public void RifleSoldierSeesPlayerAndFiresAProjectileAtHimWithMuzzleFlash()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Build(typeof(SoldierRifle_Controller), new Vector3(0, 0, 2));
            var soldier = go.GetComponent<SoldierRifle_Controller>();
            soldier.MuzzleFlash = new GameObject("MuzzleFlash");
            soldier.MuzzleFlash.SetActive(false);
            EnemyPrefabs.RangedTree(go, PlayerRig.Placeholder("RifleBullet", 0));
            go.SetActive(true);

            Engine.RunFrames(10);
            Assert.True(soldier.CurrentlyRangedAttacking);
            go.SendMessage("AE_OnRangedAttack", 0);

            var bullet = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "RifleBullet(Clone)");
            Assert.InRange(Vector3.Angle(bullet.transform.forward, player.transform.position + Vector3.up - bullet.transform.position), 0f, 10f);
            Assert.True(soldier.MuzzleFlash.activeSelf);
        }
    }
}
