using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HazmatGrenadeTests : SceneTest
    {
        // Level 10's scientist, as the start joins him (Launchers.Join), put 6 m before the player, facing him: after his shot he lobs
        // his hazmat grenade, which bursts on the player and shoves him off his spot.
        [Fact]
        public void ComplexScientistLobsAHazmatGrenadeThatBurstsOnThePlayer()
        {
            var player = EnemyTests.Player();
            Launchers.Join(player);
            var at = new Vector3(0, 0, 4);
            Object.Instantiate(LevelContents.Scientist(), at, Quaternion.LookRotation(player.transform.position - at));
            var hh = HealthHandler.getHandler(player);
            var spot = player.transform.position;
            for (int i = 0; i < 400 && hh.lastDamage != "GrenadeHazmat"; i++) Engine.RunFrames(1);
            Assert.Equal("GrenadeHazmat", hh.lastDamage);
            Engine.RunFrames(30);
            Assert.True(Vector3.Distance(player.transform.position, spot) > 0.5f);
        }
    }
}
