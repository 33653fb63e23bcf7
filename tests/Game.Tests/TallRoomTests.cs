using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TallRoomTests : SceneTest
    {
        // Level 1 from the start (the other enemies kept still): a rifle soldier the player stands before sees him, its
        // animator's shot fires its round, which hurts him.
        [Fact]
        public void IcarusRifleSoldierShootsThePlayer()
        {
            LevelContentsTests.Run(1);
            var soldier = Object.FindObjectsOfType<SoldierRifle_Controller>().First(s => s.name.EndsWith("(Clone)"));
            foreach (var other in Object.FindObjectsOfType<Enemy_Controller>().Where(e => e != soldier)) other.gameObject.SetActive(false);
            var health = HealthHandler.getHandler(StrafeMan_Controller.playerGameObject);
            var shield = StrafeMan_Controller.playerComponent.GetComponent<PkShield>();
            float before = health.health + shield.shield;
            LevelEnemyContents.StandBefore(soldier.gameObject);
            Engine.RunFrames(120);
            Assert.Equal("Damage", health.lastDamage);                   // its round's hit
            Assert.True(health.health + shield.shield < before);
        }
    }
}
