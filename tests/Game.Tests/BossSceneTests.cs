using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BossSceneTests : SceneTest
    {
        // The boss's animator plays the fight: the intro clip's event raises the shield and starts the stage cycle; in the slow
        // chutes stage the tube animation's event opens chutes that slide enemies down to the floor; in the wave stage the
        // turret animation's event raises one turret, whose rocket flies out straight, then turns on the player and blows up on him.
        [Fact]
        public void BossAnimationEventsSlideEnemiesDownTheChutesThenRaiseATurretWhoseRocketHomesOnThePlayer()
        {
            var player = EnemyTests.Player();
            var boss = BossFight.Build();
            var hp = HealthHandler.getHandler(player);
            Engine.RunFrames(120);
            Assert.True(boss.DamageBlocker.activeSelf);

            Enemy_Controller Rider() => Object.FindObjectsOfType<Enemy_Controller>().FirstOrDefault();
            while (Rider() == null && Time.time < 52f) Engine.RunFrames(1);
            var enemy = Rider();
            var chute = boss.Slides.Single(s => s.IsOpen);
            var end = chute.GetComponent<PlaygroundSplines.PlaygroundSpline>().GetPoint(1f);
            Assert.True(enemy.transform.position.y > 6f);                     // at the chute's mouth
            float slide = Time.time;
            while (enemy.transform.position.y > 0.05f && Time.time < slide + 5f) Engine.RunFrames(1);
            Assert.True(Vector3.Distance(enemy.transform.position, end) < 3.2f);   // slid down to the floor at the chute's end
            enemy.myHealth.sendDamage(player, enemy.myHealth, "Bullet", 1000f);   // shot, so only the rocket hurts the player below

            BossHomingRocket Rocket() => Object.FindObjectsOfType<BossHomingRocket>().FirstOrDefault();
            while (Rocket() == null && Time.time < 60f) Engine.RunFrames(1);
            Assert.Single(boss.Turrets, t => t.activePhase);                  // waves: one turret up
            var rocket = Rocket();
            Vector3 start = rocket.transform.position, last = start;
            Assert.True(Vector3.Angle(rocket.transform.forward, player.transform.position - start) > 20f);   // not launched at him
            float before = hp.health;
            while (rocket != null && Time.time < 64f) { last = rocket.transform.position; Engine.RunFrames(1); }
            Assert.True(rocket == null);
            Assert.True(Vector3.Distance(last, player.transform.position) < 3f);   // turned on him and blew up on him
            Assert.True(hp.health < before);
        }
    
        // The boss level: the boss generator loads the start and end rooms; the end room's scene holds the boss, who wakes
        // with the level and raises his shield as his intro plays.
        [Fact]
        public void BossLevelGeneratesAndTheBossInItsEndRoomWakes()
        {
            BossController boss = null;
            LevelRooms.Furnishings["End"] = room => boss = BossFight.Build();
            EnemyTests.Player();
            var manager = LevelRooms.BuildGenerator("1234", 12, geoType: typeof(BossGenerator));
            Engine.RunFrames(1);
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);
            Assert.Same(boss, Object.FindObjectOfType<BossController>());
            Engine.RunFrames(120);
            Assert.True(boss.DamageBlocker.activeSelf);
        }

        // No code of the game names AltEnemy_Controller, so only a scene holds it: placed there, it paths to the player on its
        // own, and when its health is gone it drops its scrap and dies.
        [Fact]
        public void AltEnemyInASceneWalksToThePlayerAndDropsScrapWhenKilled()
        {
            var player = EnemyTests.Player();
            var alt = AltEnemyPrefab.Build(new Vector3(0, 3, -5), 2);
            Engine.RunFrames(120);
            Assert.True(alt.transform.position.z > 5f);
            var hh = HealthHandler.getHandler(alt.gameObject);
            hh.sendDamage(player, hh, "Bullet", 1000f);
            Engine.RunFrames(2);
            Assert.Equal(2, Object.FindObjectsOfType<Rigidbody>().Count(r => r.name.StartsWith("scrapfab")));
            Assert.False(alt.enabled);
        }

        // A turret's rocket launched close to the player skips its straight flight: it starts out facing him, its random
        // roll turning it about its own nose only.
        [Fact]
        public void BossRocketLaunchedCloseToThePlayerStartsOutFacingHim()
        {
            var player = EnemyTests.Player();
            var go = new GameObject("BossHomingRocket");
            go.SetActive(false);
            go.transform.position = new Vector3(4f, 3f, 5f);
            var r = go.AddComponent<BossHomingRocket>();
            r.myHealth = go.AddComponent<HealthHandler>(); r.exploder = go.AddComponent<Exploder>(); r.rocketTrail = go.AddComponent<AudioSource>();
            r.Speed = 6f; r.FinalSpeed = 10f; r.MaxDeltaRotate = 360f; r.rocketRadius = 0.2f; r.Delay = 1f;
            BossHomingRocket.missleNum = 0;
            go.SetActive(true);
            Engine.RunFrames(1);
            Assert.InRange(Vector3.Angle(go.transform.forward, player.transform.position - go.transform.position), 0f, 1f);
        }
    }
}
