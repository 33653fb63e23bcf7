using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The enemies that the first levels left unplaced, as the start's levels now hold them.
    public class EnemyPlacementTests : SceneTest
    {
        // An enemy from the asset a level's spawn task holds, placed before the player (who stands at z 10, facing it).
        static GameObject Placed(GameObject asset, Vector3 at)
        {
            var go = Object.Instantiate(asset, at, Quaternion.identity);
            go.transform.SetParent(null, true);
            return go;
        }

        // The complex's acid survivor screams at the player, runs at him and blows itself up by him.
        [Fact]
        public void ComplexAcidSurvivorScreamsRunsAtThePlayerAndBlowsUp()
        {
            var player = EnemyTests.Player();
            var go = Placed(EnemyPrefabs2.AcidSurvivorAsset(), new Vector3(0, 0, 0));
            var acid = go.GetComponent<SurvivorAcid_Controller>();
            Engine.RunFrames(60);
            Assert.Equal(0f, go.transform.position.z, 1);   // still screaming
            Engine.RunFrames(120);
            Assert.True(acid.AngerHasEnded);
            Assert.Equal("SurvivorAcid", HealthHandler.getHandler(player).lastDamage);   // its blast
            Assert.True(GameObject.Find("ExplodedLegs").activeInHierarchy);
            Assert.InRange(go.transform.position.z, 5f, 10f);
        }

        // The ranged survivor lays its laser on the player for a second, then its round hits him.
        [Fact]
        public void ComplexRangedSurvivorFocusesItsLaserThenShootsThePlayer()
        {
            var player = EnemyTests.Player();
            var go = Placed(EnemyPrefabs2.RangedSurvivorAsset(), new Vector3(0, 0, 3));
            Engine.RunFrames(30);
            Assert.True(go.transform.Find("Gun/LaserSight").gameObject.activeInHierarchy);
            Assert.Equal("", HealthHandler.getHandler(player).lastDamage);
            Engine.RunFrames(60);
            Assert.NotEqual("", HealthHandler.getHandler(player).lastDamage);   // its round
        }
    }
}
