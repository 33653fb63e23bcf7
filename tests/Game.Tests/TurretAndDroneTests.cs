/*
 * Checks enemy controllers built by EnemyPrefabs: each test creates a player with
 * EnemyTests.Player, builds an enemy, runs frames, and checks what its behavior tree or controller
 * produced. Most enemies are built inactive and switched on by the test. Every hit goes through
 * HealthHandler.sendDamage with a source, a damage-type string and an amount, so the tests also
 * check which types an enemy ignores and what each death spawns. Count scans all engine objects
 * for GameObjects with an exact name. The tests use it to count bullet, pop-up, plug and drop
 * clones.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TurretAndDroneTests : SceneTest
    {
        /// <summary>
        /// The match is exact, so names must include the "(Clone)" that Instantiate appends.
        /// </summary>
        static int Count(string name) => Engine.AllObjects.OfType<GameObject>().Count(g => g.name == name);

        [Fact]
        public void HarvesterKnowsCaveFromSunIgnoresFallsAndPopsTwoGibsOnDeath()
        {
            var player = EnemyTests.Player();
            EnemyPrefabs.Sun(new Vector3(90, 0, 0));                       // straight down
            var roof = new GameObject("Roof");
            roof.AddComponent<BoxCollider>().size = new Vector3(3, 1, 3);
            // The 3 by 1 by 3 box at height 5 covers x from -1.5 to 1.5. It shades the harvester
            // at (0, 0, -10) from the downward sun, while the one at x = 8 stays in the open;
            // after 3 frames only the first reads In Cave.
            roof.transform.position = new Vector3(0, 5, -10);
            var caved = EnemyPrefabs.Harvester(new Vector3(0, 0, -10));
            var open = EnemyPrefabs.Harvester(new Vector3(8, 0, -10));
            caved.SetActive(true); open.SetActive(true);
            Engine.RunFrames(3);
            bool InCave(GameObject g) => ((SharedBool)g.GetComponent<BehaviorTree>().GetVariable("In Cave")).Value;
            Assert.True(InCave(caved));
            Assert.False(InCave(open));

            // A 50-point "falling" hit leaves health at 100, because the harvester takes no fall
            // damage. A 200-point Bullet then kills it.
            var health = HealthHandler.getHandler(open);
            health.sendDamage(player, health, "falling", 50f);
            Assert.Equal(100f, health.health);
            // The gib spawners are collected before the killing shot, so their isSpawned flags can
            // be read afterwards. Two must be spawned, along with one HarvesterPopUp.
            var gibs = open.GetComponentsInChildren<GibSpawner>();
            health.sendDamage(player, health, "Bullet", 200f);
            Engine.RunFrames(2);
            Assert.Equal(2, gibs.Count(g => g.isSpawned));
            Assert.Equal(1, Count("HarvesterPopUp(Clone)"));
        }

        // A popped gib node with no gib pieces of its own lets out its plug once, not on every frame after.
        [Fact]
        public void HarvestersPoppedGibsLetOutOnePlugEach()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Harvester(new Vector3(8, 0, -10));
            // Every gib node, inactive ones included, gets a placeholder plug. Ten frames after
            // death, two HarvesterPlug clones must exist, one per node.
            foreach (var gib in go.GetComponentsInChildren<GibSpawner>(true)) gib.Plug.GO = PlayerRig.Placeholder("HarvesterPlug", 0);
            go.SetActive(true);
            Engine.RunFrames(3);

            var health = HealthHandler.getHandler(go);
            health.sendDamage(player, health, "Bullet", 200f);
            Engine.RunFrames(10);
            Assert.Equal(2, Count("HarvesterPlug(Clone)"));
        }

        [Fact]
        public void WalkingTurretSeesThePlayerFiresAtHimWithAFlashAndBurstsIntoParts()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.WalkingTurret(typeof(Turret_Controller), new Vector3(0, 0, 0));
            var turret = go.GetComponent<Turret_Controller>();
            go.SetActive(true);
            // Polls up to 120 frames for the first TurretBullet. Single then fails if more than
            // one exists by that frame.
            for (int k = 0; k < 120 && Count("TurretBullet(Clone)") == 0; k++) Engine.RunFrames(1);
            var bullet = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "TurretBullet(Clone)");
            // The turret is at the origin, and its bullet's forward must lie within 5 degrees of
            // world forward.
            Assert.InRange(Vector3.Angle(bullet.transform.forward, Vector3.forward), 0f, 5f);
            // The muzzle flash is on at the shot and off 12 frames later.
            Assert.True(turret.myMuzzleFlash.activeSelf);
            Engine.RunFrames(12);
            Assert.False(turret.myMuzzleFlash.activeSelf);

            var health = HealthHandler.getHandler(go);
            health.sendDamage(player, health, "Bullet", 200f);
            Engine.RunFrames(2);
            // Unity's overloaded == makes a destroyed object equal null. The death must also leave
            // two parentless rigidbodies whose names start with Part.
            Assert.True(go == null);
            Assert.Equal(2, Engine.AllObjects.OfType<Rigidbody>().Count(r => r.name.StartsWith("Part") && r.transform.parent == null));
        }

        [Fact]
        public void NewTurretTurnsItsHeadToItsTargetAndFiresAtMostOncePerHalfSecond()
        {
            var player = EnemyTests.Player();
            // The turret stands at (10, 0, 10), and the player's transform is passed as its
            // target.
            var go = EnemyPrefabs.TurretNew(new Vector3(10, 0, 10), player.transform);
            var turret = go.GetComponent<TurretNew_Controller>();
            go.SetActive(true);
            Engine.RunFrames(40);
            // After 40 frames the head faces world left (-x) to within 2 degrees.
            Assert.InRange(Vector3.Angle(turret.HeadTransform.forward, Vector3.left), 0f, 2f);
            // Two Shoot2 calls in the same frame produce one bullet, because the half-second limit
            // blocks the second. That bullet aims at a point 0.3 above the player's position.
            turret.Shoot2(); turret.Shoot2();
            Assert.Equal(1, Count("TurretBullet(Clone)"));
            var bullet = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "TurretBullet(Clone)");
            Assert.InRange(Vector3.Angle(bullet.transform.forward, player.transform.position + Vector3.up * 0.3f - go.transform.position), 0f, 2f);
            Assert.True(turret.myMuzzleFlash.activeSelf);

            go.GetComponent<BehaviorTree>().enabled = false;              // switched off: shots pass harmlessly
            var health = HealthHandler.getHandler(go);
            // A 50-point Bullet hit on the switched-off turret leaves health at 100.
            health.sendDamage(player, health, "Bullet", 50f);
            Assert.Equal(100f, health.health);
        }

        // A new turret with no death parts, or with two, dies once: it reports its death once and is gone.
        [Fact]
        public void NewTurretDiesOnceWhateverItsDeathParts()
        {
            var player = EnemyTests.Player();
            // Runs the same kill twice, first with no death prefabs and then with two copies of
            // one placeholder. DeathCallback must fire exactly once, and the object must be
            // destroyed 3 frames after the hit.
            foreach (int parts in new[] { 0, 2 })
            {
                var go = EnemyPrefabs.TurretNew(new Vector3(10, 0, 10), player.transform);
                var turret = go.GetComponent<TurretNew_Controller>();
                turret.DeathPrefabs = Enumerable.Repeat(PlayerRig.Placeholder("TurretNewParts", 0), parts).ToArray();
                int deaths = 0;
                turret.DeathCallback = e => deaths++;
                go.SetActive(true);
                Engine.RunFrames(2);
                var health = HealthHandler.getHandler(go);
                health.sendDamage(player, health, "Bullet", 200f);
                Engine.RunFrames(3);
                Assert.True(go == null);
                Assert.Equal(1, deaths);
            }
        }

        // The merchant angered (it holds for the run), the new turrets placed after wear his skin and fire his bullet.
        [Fact]
        public void NewTurretOfAnAngeredMerchantFiresHisBullet()
        {
            var player = EnemyTests.Player();
            // Angry is static and is set before the turret is built. After 40 frames, its one shot
            // is a MerchantBullet clone.
            Merchant_Controller.Angry = true;
            var go = EnemyPrefabs.TurretNew(new Vector3(10, 0, 10), player.transform);
            go.SetActive(true);
            Engine.RunFrames(40);
            go.GetComponent<TurretNew_Controller>().Shoot2();
            Assert.Equal(1, Count("MerchantBullet(Clone)"));
        }

        [Fact]
        public void TrappyDroneWakesRisesDashesAwayAndEscapesOrDropsItsBatteryWhenKilled()
        {
            var player = EnemyTests.Player();
            // One drone is placed at (0, 1, 0) and another 30 units back. After 70 frames only the
            // near one has risen, to between 4 and 4.5, while the far one is still at y = 1.
            var go = EnemyPrefabs.TrappyDrone(new Vector3(0, 1, 0));
            var far = EnemyPrefabs.TrappyDrone(new Vector3(0, 1, -30));
            go.SetActive(true); far.SetActive(true);
            Engine.RunFrames(70);
            Assert.Equal(1f, far.transform.position.y, 3);                 // never saw the player
            Assert.InRange(go.transform.position.y, 4f, 4.5f);             // geared up and hovering
            // The distance is measured horizontally, because y is zeroed on both points. The rise
            // therefore does not count toward the required 4 units.
            var start = go.transform.position;
            Engine.RunFrames(200);
            Assert.True(Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(go.transform.position.x, 0, go.transform.position.z)) > 4f);
            Engine.RunFrames(300);
            // At 570 frames (70 + 200 + 300) the near drone shows its particle effect and its box
            // collider is off.
            Assert.True(go.GetComponent<TrappyDroneController>().ParticleEffect.activeSelf);   // escaping
            Assert.False(go.GetComponent<BoxCollider>().enabled);

            // A 50-point Bullet hit destroys the far drone, which never woke, and leaves exactly
            // one BatteryPack.
            var health = HealthHandler.getHandler(far);
            health.sendDamage(player, health, "Bullet", 50f);
            Engine.RunFrames(2);
            Assert.True(far == null);
            Assert.Equal(1, Count("BatteryPack(Clone)"));
        }
        [Fact]
        public void StalkerLooksAtItsTargetShootsFromItsHeadAndMakesForItsWaypointsWhenCrowded()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Stalker(new Vector3(6, 0, 0));
            var stalker = go.GetComponent<Stalker_Controller>();
            // The waypoint is added before activation. The path target is set to the player 2
            // frames after activation, and Shoot is called by hand 3 frames after that.
            stalker.WayPoints.Add(new GameObject("WayPoint0"));
            go.SetActive(true);
            Engine.RunFrames(2);
            go.GetComponent<Enemy_Path>().target = player.transform;
            Engine.RunFrames(3);
            stalker.Shoot();
            var bullet = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "StalkerBullet(Clone)");
            // The bullet must point within 5 degrees of a spot 0.6 above the player's position.
            Assert.InRange(Vector3.Angle(bullet.transform.forward, player.transform.position + Vector3.up * 0.6f - bullet.transform.position), 0f, 5f);

            player.transform.position = go.transform.position + Vector3.forward * 2f;   // within its flee distance
            Engine.RunFrames(2);
            // Two frames after the player comes close, the path target is the waypoint and Seek is
            // active.
            Assert.Equal("WayPoint0", go.GetComponent<Enemy_Path>().target.name);
            Assert.True(go.GetComponent<Enemy_EventHandler>().Seek.Active);
        }
        [Fact]
        public void RifleSurvivorShootsThePlayerWithAFlashAndDropsItsRifleOnDeath()
        {
            var player = EnemyTests.Player();
            // The bullet prefab is a placeholder named SurvivorBullet, so its clone can be found
            // by name.
            var go = EnemyPrefabs.SurvivorRifle(new Vector3(0, 0, 2), PlayerRig.Placeholder("SurvivorBullet", 0));
            var survivor = go.GetComponent<SurvivorRifle_Controller>();
            go.SetActive(true);
            Engine.RunFrames(10);
            Assert.True(survivor.CurrentlyRangedAttacking);
            // The ranged-attack animation event is sent by hand to fire. The bullet must point
            // within 10 degrees of a spot 1 unit above the player.
            go.SendMessage("AE_OnRangedAttack", 0);
            var bullet = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "SurvivorBullet(Clone)");
            Assert.InRange(Vector3.Angle(bullet.transform.forward, player.transform.position + Vector3.up - bullet.transform.position), 0f, 10f);
            // The first Light among its children is the flash: on at the shot, off 15 frames
            // later.
            var flash = go.GetComponentInChildren<Light>();
            Assert.True(flash.enabled);
            Engine.RunFrames(15);
            Assert.False(flash.enabled);

            var health = HealthHandler.getHandler(go);
            health.sendDamage(player, health, "Bullet", 200f);
            Engine.RunFrames(2);
            // After death a RifleDrop object is active, and the Rifle object has been moved under
            // it.
            var drop = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "RifleDrop");
            Assert.True(drop.activeInHierarchy);
            Assert.Equal("RifleDrop", GameObject.Find("Rifle").transform.parent.name);
        }
        [Fact]
        public void MerchantTurretStandsIdleUntilActivatedThenFiresAndShrugsOffItsOwnPlasma()
        {
            var player = EnemyTests.Player();
            var gen = new GameObject("LevelGen");
            gen.SetActive(false);
            // The inactive LevelGen object makes its LevelGenManager the static singleton before
            // the turret is built.
            LevelGenManager.TheLevelGenManager = gen.AddComponent<LevelGenManager>();
            var go = EnemyPrefabs.WalkingTurret(typeof(Turret_Controller_Merchant), new Vector3(0, 0, 0));
            var turret = go.GetComponent<Turret_Controller_Merchant>();
            go.SetActive(true);
            // For 120 frames without activation there is no bullet and z is still 0, so the turret
            // neither fires nor walks.
            Engine.RunFrames(120);
            Assert.Equal(0, Count("TurretBullet(Clone)"));
            Assert.Equal(0f, go.transform.position.z, 2);

            turret.Activated = true;
            // Once Activated is set, the test polls up to 180 frames for the first bullet.
            for (int k = 0; k < 180 && Count("TurretBullet(Clone)") == 0; k++) Engine.RunFrames(1);
            Assert.Equal(1, Count("TurretBullet(Clone)"));
            var health = HealthHandler.getHandler(go);
            // Plasma damage from itself is ignored. The 10-point Bullet hit then leaves 90, so
            // health was 100 and the plasma took nothing.
            health.sendDamage(go, health, "Plasma - TurretMerchant", 50f);
            health.sendDamage(player, health, "Bullet", 10f);
            Assert.Equal(90f, health.health);
        }
        [Fact]
        public void BossCycleDropsItsShieldEvery22SecondsThenRaisesItWithTheNextStagesAttack()
        {
            EnemyTests.Player();
            var boss = EnemyPrefabs.BossArena();
            // The boss's turret list is replaced by two bare TurretControllers, each inactive with
            // activePhase set.
            boss.Turrets = new TurretController[2];
            for (int i = 0; i < 2; i++)
            {
                var t = new GameObject("BossTurret" + i);
                t.SetActive(false);                                        // resting in the ceiling
                boss.Turrets[i] = t.AddComponent<TurretController>();
                boss.Turrets[i].activePhase = true;
            }
            Engine.RunFrames(2);
            boss.SendMessage("EnableDamageBlockerInt", 1);                 // the intro animation raises the shield
            Assert.True(boss.DamageBlocker.activeSelf);
            // The timeline runs at 60 frames a second. The shield is down at 22.5 s with both
            // turrets' activePhase off, up at 28.5 s, down at 44.5 s and up at 50.5 s, with both
            // turrets then on pattern 1. The two drops are 22 s apart.
            Engine.RunFrames(22 * 60 + 30);
            Assert.False(boss.DamageBlocker.activeSelf);                   // slow chutes: shield down, turrets off
            Assert.All(boss.Turrets, t => Assert.False(t.activePhase));
            Engine.RunFrames(6 * 60);
            Assert.True(boss.DamageBlocker.activeSelf);
            Engine.RunFrames(16 * 60);
            Assert.False(boss.DamageBlocker.activeSelf);                   // wave turrets
            Engine.RunFrames(6 * 60);
            Assert.True(boss.DamageBlocker.activeSelf);
            Assert.All(boss.Turrets, t => Assert.Equal(1, t.currentPattern));
        }
    }
}
