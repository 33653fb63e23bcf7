/*
 * Scene tests for the mind ball, aggro stick and shield enemy. Each test places the player with
 * EnemyTests.Player, builds enemies or prefabs, runs the engine a set number of frames, then
 * checks parenting, the behaviour tree's Target variable, health or spawned rounds. Enemies are
 * switched on only after their melee tree is attached. The aggro stick tests poll isStuck one
 * frame at a time up to a cap, so later waits are measured from the landing. The shield tests
 * count rounds by clone name on every frame and keep the highest count, so rounds destroyed before
 * the loop ends still count.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The mind ball, aggro stick and shield enemy, built as the start builds them (MindAndShieldPrefabs).
    public class MindAndShieldTests : SceneTest
    {
        /// <summary>
        /// Builds an Enemy_Controller at the given point, attaches the melee behaviour tree and
        /// only then activates it. The tests read that tree's Target variable afterwards.
        /// </summary>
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
            EnemyTests.Player();                                   // at (0, 0, 10), looking ahead (+z)
            var host = Grunt(new Vector3(0, 1, 14));   // met by the ball before its seek takes it aside
            var other = Grunt(new Vector3(5, 0, 17));
            // Instantiated without a position, so the ball starts wherever its prefab puts it.
            var ball = Object.Instantiate(MindAndShieldPrefabs.MindBall());
            Engine.RunFrames(30);
            // The ball must now be a child of the grunt it hit, not free in the scene.
            Assert.Equal(host.transform, ball.transform.parent);
            // With only two grunts in the scene, the nearest other enemy can only be the second
            // grunt. The host's tree must have switched its Target to it.
            Assert.Equal(other.transform, ((SharedTransform)host.GetComponent<BehaviorTree>().GetVariable("Target")).Value);
        }

        [Fact]
        public void AggroStickLandsLitAndPullsTheNewGluttonsOffThePlayerOntoItsSpot()
        {
            var player = EnemyTests.Player();                      // at (0, 0, 10), looking ahead (+z)
            var glutton = EnemyPrefabs.Glutton(typeof(Glutton2_Controller), new Vector3(6, 0, 14));   // off the throw
            EnemyPrefabs.MeleeTree(glutton);
            glutton.SetActive(true);
            // Ten frames let the glutton's tree settle on a target before the stick exists, so the
            // next assert shows it starts on the player.
            Engine.RunFrames(10);
            var target = (SharedTransform)glutton.GetComponent<BehaviorTree>().GetVariable("Target");
            Assert.Equal(player.transform, target.Value);
            var stick = Object.Instantiate(MindAndShieldPrefabs.AggroStick()).GetComponentInChildren<AggroStickControl>();
            // Gives the stick at most 180 frames to land and stops on the first frame it is stuck.
            for (int k = 0; k < 180 && !stick.isStuck; k++) Engine.RunFrames(1);
            // Landed alone is not enough: its effect object must also be shown.
            Assert.True(stick.isStuck && stick.effect.activeSelf);
            Engine.RunFrames(12);
            // The same SharedTransform read before is checked again, so a change here means the
            // tree swapped Target away from the player.
            Assert.NotEqual(player.transform, target.Value);
            // The new target is a spot within 2 units of where the stick landed.
            Assert.True(Vector3.Distance(target.Value.position, stick.transform.position) < 2f);
        }

        // The lure's time out, it falls and its spot goes with it: the gluttons it pulled take the player as their target again.
        [Fact]
        public void AggroStickThatFellTakesItsSpotAwayAndTheGluttonsGoBackToThePlayer()
        {
            var player = EnemyTests.Player();                      // at (0, 0, 10), looking ahead (+z)
            var glutton = EnemyPrefabs.Glutton(typeof(Glutton2_Controller), new Vector3(6, 0, 14));
            EnemyPrefabs.MeleeTree(glutton);
            glutton.SetActive(true);
            Engine.RunFrames(10);
            var target = (SharedTransform)glutton.GetComponent<BehaviorTree>().GetVariable("Target");
            var stick = Object.Instantiate(MindAndShieldPrefabs.AggroStick()).GetComponentInChildren<AggroStickControl>();
            // Stops on the landing frame, so the 900 frames below count from the moment it stuck.
            for (int k = 0; k < 180 && !stick.isStuck; k++) Engine.RunFrames(1);
            Engine.RunFrames(900);                                   // its 10 s are out
            Assert.True(stick.hasFallen);
            // Once the stick has fallen, the glutton's Target is back on the player's transform.
            Assert.Equal(player.transform, target.Value);
        }

        [Fact]
        public void ShieldEnemyTurnsToThePlayerFiresAcidAtHimAndItsShieldTakesBlastsFromTheFront()
        {
            var player = EnemyTests.Player();                      // at (0, 0, 10)
            // Yaw 90 faces the enemy along +x, away from the player at +z. Facing him means
            // turning back to the identity rotation.
            var go = Object.Instantiate(MindAndShieldPrefabs.ShieldEnemy(), Vector3.zero, Quaternion.Euler(0, 90, 0));
            go.SetActive(true);
            var health = HealthHandler.getHandler(player);
            var shield = player.GetComponent<PkShield>();
            // Health and shield are summed, so damage soaked by either one still shows as a drop.
            float before = health.health + shield.shield;
            int rounds = 0;
            for (int k = 0; k < 300; k++)
            {
                Engine.RunFrames(1);
                // The peak count of live rounds over the 300 frames. A round that hit and vanished
                // still counts.
                rounds = System.Math.Max(rounds, Engine.AllObjects.OfType<GameObject>().Count(g => g.name == "ShieldEnemyRound(Clone)"));
            }
            // Within 3 degrees of identity, which means facing +z towards the player.
            Assert.True(Quaternion.Angle(go.transform.rotation, Quaternion.identity) < 3f);   // turned to him
            Assert.True(rounds > 0);
            Assert.True(health.health + shield.shield < before);
            var own = HealthHandler.getHandler(go);
            // At z = 3 the blast is in front of the enemy, which now faces +z.
            var front = new GameObject("Blast") { transform = { position = new Vector3(0, 1, 3) } };
            own.sendDamage(front, own, "Explosion", 30f, true);
            // The shield takes the frontal 30-point explosion, so health stays at 100.
            Assert.Equal(100f, own.health);
            front.transform.position = new Vector3(0, 1, -3);
            // The same blast from z = -3 comes from behind and is not blocked.
            own.sendDamage(front, own, "Explosion", 30f, true);
            // Worked: 100 - 30 = 70, the full hit.
            Assert.Equal(70f, own.health);
        }

        // Switched off in the middle of a volley and on again (its coroutines stopped with it), the shield enemy takes aim
        // and fires at the player again.
        [Fact]
        public void ShieldEnemySwitchedOffMidVolleyFiresAgainOnceBackOn()
        {
            EnemyTests.Player();                                   // at (0, 0, 10)
            var go = Object.Instantiate(MindAndShieldPrefabs.ShieldEnemy(), Vector3.zero, Quaternion.Euler(0, 90, 0));
            go.SetActive(true);
            // Waits up to 300 frames for the first round, so the switch-off below lands
            // mid-volley.
            for (int k = 0; k < 300 && !Engine.AllObjects.OfType<GameObject>().Any(g => g.name == "ShieldEnemyRound(Clone)"); k++) Engine.RunFrames(1);
            go.SetActive(false);
            // Clears rounds already in flight, so any counted later were fired after reactivation.
            // ToList copies the matches first because objects are destroyed while iterating.
            foreach (var round in Engine.AllObjects.OfType<GameObject>().Where(g => g.name == "ShieldEnemyRound(Clone)").ToList()) Object.Destroy(round);
            // Ten frames spent inactive, so the stopped coroutines stay stopped for a while.
            Engine.RunFrames(10);
            go.SetActive(true);
            int rounds = 0;
            // A 600-frame window gives the re-enabled enemy time to turn, aim and fire again.
            for (int k = 0; k < 600; k++)
            {
                Engine.RunFrames(1);
                rounds = System.Math.Max(rounds, Engine.AllObjects.OfType<GameObject>().Count(g => g.name == "ShieldEnemyRound(Clone)"));
            }
            Assert.True(rounds > 0);
        }
    }
}
