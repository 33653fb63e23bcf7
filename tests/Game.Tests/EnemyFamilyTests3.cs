using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EnemyFamilyTests3 : SceneTest
    {
        static int Count(string name) => Engine.AllObjects.OfType<GameObject>().Count(g => g.name == name);

        [Fact]
        public void JellyFishDriftsToThePlayerAngersNearHimAndBurstsOnHimOnce()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Jelly(typeof(JellyFish), new Vector3(0, 1, 0));
            go.SetActive(true);
            var health = HealthHandler.getHandler(player);
            float before = health.health;
            for (int k = 0; k < 600 && go != null; k++) Engine.RunFrames(1);
            Assert.True(go == null);
            Assert.Equal(1, Count("JellyBody(Clone)"));
            Assert.Equal(before - 1, health.health);
        }
    }
}
