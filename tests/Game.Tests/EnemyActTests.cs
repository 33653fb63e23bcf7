using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The enemies the levels place, taken from the start's registered assets and put 5 m before the player: each wakes
    // and attacks him as its controller and tree say, and dies to his shots.
    public class EnemyActTests : SceneTest
    {
        static float Life() => HealthHandler.getHandler(StrafeMan_Controller.playerGameObject).health + StrafeMan_Controller.playerComponent.GetComponent<PkShield>().shield;

        // The enemy, placed facing the player, hurts him within the given frames; then the player's shots (as much damage
        // as they take, on the handler they hit) kill it.
        static Enemy_Controller Attacks(GameObject asset, Vector3 at, int frames = 300)
        {
            var go = Object.Instantiate(asset, at, Quaternion.LookRotation(StrafeMan_Controller.playerGameObject.transform.position - at));
            var enemy = go.GetComponent<Enemy_Controller>();
            float before = Life();
            for (int i = 0; i < frames && Life() >= before; i++) Engine.RunFrames(1);
            Assert.True(Life() < before, asset.name + " did not hurt the player");
            return enemy;
        }

        static void Dies(Enemy_Controller enemy, HealthHandler hit = null, int blows = 1)
        {
            hit = hit ?? HealthHandler.getHandler(enemy.gameObject);
            for (int i = 0; i < blows; i++)
            {
                hit.sendDamage(StrafeMan_Controller.playerGameObject, hit, "Bullet", 1000f);
                Engine.RunFrames(3);
            }
            Assert.True(enemy == null || enemy.isDead, enemy + " did not die");
        }

        // Level 10's scientist, rifle survivor, new turret and war machine fire their rounds at the player.
        [Fact]
        public void ComplexShootersTurretAndWarMachineShootThePlayer()
        {
            var player = EnemyTests.Player().transform;
            foreach (var asset in new[] { LevelContents.Scientist(), LevelContents.SurvivorRifle(), LevelContents.TurretNew(player), LevelContents.WarMachine(player) })
                Dies(Attacks(asset, new Vector3(0, 0, 5)));
        }

        // Level 4's Brick, bio zombie and glutton swing at the player (Brick dies by the tummy his shots reach), and the
        // acid wretch, woken, lobs its acid at him.
        [Fact]
        public void CanyonMeleeEnemiesHitThePlayerAndTheAcidWretchLobsAtHim()
        {
            EnemyTests.Player();
            Dies(Attacks(LevelContents.BioZombie(), new Vector3(0, 0, 7)), blows: 3);   // it fakes death twice
            Dies(Attacks(LevelContents.Glutton2(), new Vector3(0, 0, 7)));
            var brick = Attacks(LevelContents.Brick(), new Vector3(5, 0, 10));
            LevelEnemyContents.StandBefore(brick.gameObject);   // as `goto Brick(Clone)`: 3 m before him, looking at him
            var eye = StrafeMan_Controller.playerComponent.myCamera.transform;
            var hit = Physics.RaycastAll(eye.position, eye.forward, 10f).OrderBy(h => h.distance).First(h => h.transform.root != eye.root);
            Dies(brick, Assert.IsType<TummyBodyPart>(hit.collider.GetComponent<HealthHandler>()));
            var wretch = Object.Instantiate(TallRooms.AcidWretch(), new Vector3(0, 4, 2), Quaternion.identity);
            for (int i = 0; i < 300 && !Engine.AllObjects.OfType<GameObject>().Any(g => g.name == "AcidSplash(Clone)"); i++) Engine.RunFrames(1);
            Assert.Contains(Engine.AllObjects.OfType<GameObject>(), g => g.name == "AcidSplash(Clone)");
            Dies(wretch.GetComponent<Enemy_Controller>());
        }

        // Level 7's harvester seeks and strikes the player; a carrier on the wall behind it, the player in sight, drops
        // off, comes to him and strikes.
        [Fact]
        public void CaveHarvesterAndCarrierFromItsWallStrikeThePlayer()
        {
            EnemyTests.Player();
            Dies(Attacks(LevelContents.Harvester(), new Vector3(0, 0, 5)));
            var wall = new GameObject("Wall");
            wall.AddComponent<BoxCollider>().size = new Vector3(20, 10, 1);
            wall.transform.position = new Vector3(0, 5, 1);
            var carrier = Attacks(TallRooms.Carrier(), new Vector3(0, 4, 2), 600);
            Assert.True(carrier.transform.position.y < 1f);   // down off its wall
            Dies(carrier);
        }
    }
}
