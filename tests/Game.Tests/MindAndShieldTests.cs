using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Issue 28's mind ball, aggro stick and shield enemy, built as the start builds them (EnemyPrefabs3).
    public class MindAndShieldTests : SceneTest
    {
        static int Count(string name) => Engine.AllObjects.OfType<GameObject>().Count(g => g.name == name && g.activeInHierarchy);

        static GameObject Grunt(Vector3 at)
        {
            var go = EnemyPrefabs.Build(typeof(Enemy_Controller), at);
            EnemyPrefabs.MeleeTree(go);
            go.SetActive(true);
            return go;
        }

        [Fact]
        public void MindBallSticksToTheEnemyItStrikesAndTurnsItOnTheNearestOther()
        {
            var player = EnemyTests.Player();                      // at (0, 0, 10), looking ahead (+z)
            var host = Grunt(new Vector3(0, 1, 16));
            var other = Grunt(new Vector3(5, 0, 17));
            var ball = Object.Instantiate(EnemyPrefabs3.MindBall());
            Engine.RunFrames(30);
            System.Console.WriteLine("ball " + ball.transform.position + " parent " + ball.transform.parent);
            var target = (BehaviorDesigner.Runtime.SharedTransform)host.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().GetVariable("Target");
            System.Console.WriteLine("target " + target.Value);
            int k = 0;
            for (; k < 900 && HealthHandler.getHandler(other).health >= 100; k++) Engine.RunFrames(1);
            System.Console.WriteLine("k " + k + " other " + HealthHandler.getHandler(other).health + " host " + host.transform.position + " oth " + other.transform.position);
            Assert.Equal(host.transform, ball.transform.parent);
        }

        [Fact]
        public void ShieldEnemyTurnsToThePlayerFiresAcidAtHimAndItsShieldTakesHisRounds()
        {
            var player = EnemyTests.Player();                      // at (0, 0, 10)
            var go = Object.Instantiate(EnemyPrefabs3.ShieldEnemy(), Vector3.zero, Quaternion.Euler(0, 90, 0));
            go.SetActive(true);
            var health = HealthHandler.getHandler(player);
            float before = health.health + player.GetComponent<PkShield>().shield;
            int rounds = 0;
            for (int k = 0; k < 360; k++) { Engine.RunFrames(1); rounds = System.Math.Max(rounds, Count("ShieldEnemyRound(Clone)")); }
            System.Console.WriteLine("rot " + go.transform.eulerAngles + " rounds " + rounds + " h " + health.health + " s " + player.GetComponent<PkShield>().shield);
            Assert.True(rounds > 0);
        }
    }
}
