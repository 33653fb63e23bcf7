using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The parts the placed families' prefabs hold (play/EnemyParts.cs), taken from the start's registered assets.
    public class EnemyPartsTests : SceneTest
    {
        // Level 7's harvester, woken 8 m from the player, first lobs its spit (HarvesterProjectile), which falls on him
        // and hurts him before the harvester has come to swing.
        [Fact]
        public void CaveHarvesterLobsItsSpitOntoThePlayer()
        {
            var player = EnemyTests.Player();
            var at = new Vector3(0, 0, 2);
            Object.Instantiate(LevelContents.Harvester(), at, Quaternion.LookRotation(player.transform.position - at));
            var health = HealthHandler.getHandler(player);
            var shield = player.GetComponent<PkShield>();
            float before = health.health + shield.shield;
            bool thrown = false;
            for (int i = 0; i < 240 && health.health + shield.shield >= before; i++)
            {
                Engine.RunFrames(1);
                thrown |= Object.FindObjectsOfType<HarvesterProjectile>().Any();
            }
            Assert.True(thrown);
            Assert.Equal(before - 20f, health.health + shield.shield);   // the spit's 20, no swing yet
        }

        // The canyon's acid wretch, woken on its perch 20 m off and 10 m up, flies its path (AcidWretch_Path) to within
        // 8 m of the player before it lobs.
        [Fact]
        public void CanyonAcidWretchFliesItsPathToThePlayer()
        {
            var player = EnemyTests.Player();
            var wretch = Object.Instantiate(TallRooms.AcidWretch(), new Vector3(0, 10, 20), Quaternion.identity).GetComponent<Enemy_Controller>();
            Assert.IsType<AcidWretch_Path>(wretch.Pathing);
            wretch.ForceAggro();
            for (int i = 0; i < 600 && Vector3.Distance(wretch.transform.position, player.transform.position) > 8.5f; i++) Engine.RunFrames(1);
            Assert.InRange(Vector3.Distance(wretch.transform.position, player.transform.position), 0f, 8.5f);
        }
    }
}
