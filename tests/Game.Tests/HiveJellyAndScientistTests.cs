/*
 * Checks the enemy prefabs of the hives, the complex and the end sequence one at a time. Each test
 * makes the player with EnemyTests.Player, then builds the enemy with EnemyPrefabs or instantiates
 * a level asset and lets it run with Engine.RunFrames. Most outcomes are read from the scene
 * rather than from the enemy: the player's health and last damage, or how many copies of a named
 * prefab now exist. Shots, spawns and husks come from prefabs made with PlayerRig.Placeholder, so
 * they can be counted by name through Count. Objects from one test stay in the scene for the rest
 * of that test, so each count includes everything the test has made so far.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HiveJellyAndScientistTests : SceneTest
    {
        /// <summary>
        /// Unity names an instantiated copy after its source plus "(Clone)", so counting
        /// "Spawn(Clone)" counts only what was spawned and never the prefab itself.
        /// </summary>
        static int Count(string name) => Engine.AllObjects.OfType<GameObject>().Count(g => g.name == name);

        /// <summary>
        /// The jelly is given up to 600 frames to reach the player. Finding exactly one body and
        /// exactly 1 health lost shows it burst once, not on every frame of contact.
        /// </summary>
        [Fact]
        public void JellyFishDriftsToThePlayerAngersNearHimAndBurstsOnHimOnce()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Jelly(typeof(JellyFish), new Vector3(0, 1, 0));
            go.SetActive(true);
            var health = HealthHandler.getHandler(player);
            float before = health.health;
            // A destroyed object compares equal to null through Unity's overloaded operator, so
            // the loop stops on the burst. The 600-frame cap keeps a jelly that never arrives from
            // hanging the test.
            for (int k = 0; k < 600 && go != null; k++) Engine.RunFrames(1);
            Assert.True(go == null);
            Assert.Equal(1, Count("JellyBody(Clone)"));
            Assert.Equal(before - 1, health.health);
        }

        /// <summary>
        /// The hive has a stock of 3 and a cap of 2 out at once. Its first two spawns fill the cap,
        /// the third comes only after a slot is freed, and a zero-health hive is replaced by its
        /// husk.
        /// </summary>
        [Fact]
        public void WallHiveReleasesWhileItSeesThePlayerUpToItsCapsAndLeavesAHusk()
        {
            var player = EnemyTests.Player();
            var hive = EnemyPrefabs.WallHive(new Vector3(0, 2, 0), Quaternion.identity, PlayerRig.Placeholder("Spawn", 0));
            // The wait is set to 0.1 s in all three fields, so no random draw between min and max
            // can give a longer pause than 120 frames covers.
            hive.timeBetweenSpawns = hive.MinTimeBetweenSpawns = hive.MaxTimeBetweenSpawns = 0.1f;
            hive.maxSpawnedAtOnce = 2; hive.totalInside = 3;
            hive.gameObject.SetActive(true);
            Engine.RunFrames(120);
            Assert.Equal(2, Count("Spawn(Clone)"));                      // at most two out at once
            // Destroying one spawn frees a slot under the cap. The count stays at 2 because the
            // last bee in stock takes that slot.
            Object.Destroy(hive.mySpawns[0]);
            Engine.RunFrames(120);
            Assert.Equal(2, Count("Spawn(Clone)"));
            Assert.Equal(0f, hive.totalInside);                          // three in all
            // Health is set to 0 directly, with no damage event, so the hive must notice the death
            // itself. The two frames cover its death step and Unity's end-of-frame destroy.
            HealthHandler.getHandler(hive.gameObject).health = 0;
            Engine.RunFrames(2);
            Assert.True(hive == null);
            Assert.Equal(1, Count("DeadHive(Clone)"));
        }

        // The canyon's wall hive and old hive, as its levels place them, shot with the shotgun: its rounds strike each, which
        // dies by its own code and leaves its husk.
        [Fact]
        public void CanyonWallHivesShotWithTheShotgunDieAndLeaveTheirHusks()
        {
            // The player is given the shotgun before any hive exists. The same armed player then
            // serves both hives in turn.
            PlayerRig.Arm(EnemyTests.Player(), "StrafeShotgun");
            // The hives are placed 8 m apart so the first one's husk does not stand in the way of
            // shots at the second.
            foreach (var (asset, x) in new[] { (TallRooms.WallHive(), 0f), (TallRooms.OldHive(), 8f) })
            {
                var hive = Object.Instantiate(asset, new Vector3(x, 1, 0), Quaternion.identity);
                hive.transform.SetParent(null, true);
                for (int i = 0; i < 300 && hive != null; i++)
                {
                    // Every 30 frames the player is moved before the hive again and fires once, so
                    // up to 10 shots land within the 300 frames.
                    if (i % 30 == 0) { LevelEnemyContents.StandBefore(hive); StartTests.Press("Shoot", 0); }
                    Engine.RunFrames(1);
                }
                Assert.True(hive == null);
            }
            // The husk count covers both passes of the loop together, one husk for each hive.
            Assert.Equal(2, Count("DeadHive(Clone)"));
        }

        /// <summary>
        /// Ten frames are enough for the stalker to see a player 2 m ahead and start its ranged
        /// attack. The test then fires the animation's event by hand.
        /// </summary>
        [Fact]
        public void Stalker2SeesThePlayerFiresAtHimWithAMuzzleFlashAndFallsStill()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Stalker2(new Vector3(0, 0, 2), PlayerRig.Placeholder("StalkerBullet", 0));
            var s = go.GetComponent<Stalker2_Controller>();
            go.SetActive(true);
            Engine.RunFrames(10);
            Assert.True(s.CurrentlyRangedAttacking);
            go.SendMessage("AE_OnRangedAttack", 0);                      // the shot frame of its animation
            Assert.Equal(1, Count("StalkerBullet(Clone)"));
            Assert.True(s.MuzzleLight.enabled);
            // The muzzle light is lit by the shot and is off again within 12 frames.
            Engine.RunFrames(12);
            Assert.False(s.MuzzleLight.enabled);
            var health = HealthHandler.getHandler(go);
            // The 200 damage is sent as a bullet from the player, the same way a real hit arrives.
            health.sendDamage(player, health, "Bullet", 200f);
            Engine.RunFrames(2);
            Assert.False(s.enabled);                                     // a still corpse out of the enemies' layer
            Assert.Equal(29, go.layer);
        }

        /// <summary>
        /// The Railgun type is expected to give the behaviour tree's "Shooter Type" the value 3 and
        /// to show EndGuns[3], the fourth of five guns. With type 0, only EndGuns[0] shows.
        /// </summary>
        [Fact]
        public void EndLevelScientistArmsHisShooterTypesGunAndWieldsHisOwnOnCue()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Scientist(typeof(Scientist_Controller), new Vector3(0, 0, 2), PlayerRig.Placeholder("ScientistBullet", 0));
            var s = go.GetComponent<Scientist_Controller>();
            s.EndSequenceScientistType = Scientist_Controller.FinalScientistType.Railgun;
            go.SetActive(true);
            Engine.RunFrames(2);
            // Two frames let the controller write its type into the behaviour tree's shared
            // variable before it is read.
            Assert.Equal(3, ((SharedInt)go.GetComponent<BehaviorTree>().GetVariable("Shooter Type")).Value);
            Assert.Equal(new[] { false, false, false, true, false }, s.EndGuns.Select(g => g.activeSelf));
            var gun = go.transform.Find("Holster/Gun");
            // The wield and holster animation events move the same Gun transform between the Hand
            // and Holster parents, which the parent name shows.
            go.SendMessage("AE_WieldGun");
            Assert.Equal("Hand", gun.parent.name);
            go.SendMessage("AE_HolsterGun");
            Assert.Equal("Holster", gun.parent.name);
            s.setEndLevelWeapons(0);                                     // the end sequence hands him the shotgun instead
            Assert.Equal(new[] { true, false, false, false, false }, s.EndGuns.Select(g => g.activeSelf));
        }

        /// <summary>
        /// A carrier either finds a ceiling to cling to or removes itself. From its perch it only
        /// deals melee damage once its animation's blow event has fired.
        /// </summary>
        [Fact]
        public void CarrierClingsUnderTheCeilingOrDespawnsAndItsMeleeHitsAPlayerInFront()
        {
            var player = EnemyTests.Player();
            var ceiling = new GameObject("Ceiling");
            // The box is 10 wide in x and 30 deep in z around the origin. It covers the carrier at
            // (0, 8) but not the one at x 30, which lies past its edge at x 5.
            ceiling.AddComponent<BoxCollider>().size = new Vector3(10, 1, 30);
            ceiling.transform.position = new Vector3(0, 4, 0);
            var go = EnemyPrefabs.Carrier(new Vector3(0, 1, 8));
            var lost = EnemyPrefabs.Carrier(new Vector3(30, 1, 8));      // nothing to cling to
            go.SetActive(true); lost.SetActive(true);
            Engine.RunFrames(2);
            Assert.True(lost == null);
            // The ceiling's centre is at y 4 and it is 1 thick, so its underside is at 3.5. The
            // expected height is 3.5 - 2 - 0.83 = 0.67, checked to 2 decimals.
            Assert.Equal(3.5f - 2f - 0.83f, go.transform.position.y, 2);
            Assert.True(go.GetComponent<Animator>().GetBool("IdleCeiling"));

            var c = go.GetComponent<Carrier_Controller>();
            var health = HealthHandler.getHandler(player);
            float before = health.health;
            // Starting the attack alone deals no damage. The damage waits for OnMeleeHit and then
            // takes exactly MeleeAttackDamage off the player's health.
            c.StartMeleeAttack();
            Assert.False(c.ApplyMeleeDamage());                          // waits for the blow of its animation
            go.SendMessage("OnMeleeHit");
            Assert.True(c.ApplyMeleeDamage());
            Assert.Equal(before - c.MeleeAttackDamage, health.health);
        }

        [Fact]
        public void PopUpTurretRisesInItsPhaseFiresItsPatternDriftingEachPassAndSinksWhenKilled()
        {
            var player = EnemyTests.Player();
            // The turret rises only while activePhase is set. While risen its collider is solid,
            // and once down it is a trigger again.
            var t = EnemyPrefabs.PopUpTurret(new Vector3(5, 0, 0), PlayerRig.Placeholder("PopBullet", 0), true, false, true, false);
            t.activePhase = true;
            t.gameObject.SetActive(true);
            Engine.RunFrames(30);
            Assert.False(t.myCollider.isTrigger);                         // risen: solid
            // Angles collects the y rotation of every live bullet, rounded and sorted, so the
            // order they spawned in and float noise do not affect the comparison.
            float[] Angles() => Engine.AllObjects.OfType<GameObject>().Where(g => g.name == "PopBullet(Clone)")
                .Select(g => Mathf.Round(g.transform.eulerAngles.y)).OrderBy(a => a).ToArray();
            Engine.RunFrames(42);                                         // 1.2 s: first volley of each pass
            Assert.Equal(new[] { 0f, 180f }, Angles());
            Engine.RunFrames(30);                                         // next pass turned by the drift once
            // The second pass adds bullets at 10 and 190 next to the first pass's 0 and 180. That
            // is a 10° drift for each pass, applied to both bullets of the pattern.
            Assert.Equal(new[] { 0f, 10f, 180f, 190f }, Angles());

            // A killed turret sinks. Its collider goes back to a trigger so the player can pass
            // over it.
            HealthHandler.getHandler(t.gameObject).health = 0;
            Engine.RunFrames(2);
            Assert.True(t.Down);
            Assert.True(t.myCollider.isTrigger);
        }

        [Fact]
        public void PopUpTurretLoweredBeforeItsFirstVolleyDoesNotFire()
        {
            var player = EnemyTests.Player();
            var t = EnemyPrefabs.PopUpTurret(new Vector3(5, 0, 0), PlayerRig.Placeholder("PopBullet", 0), true, false, true, false);
            t.activePhase = true;
            t.gameObject.SetActive(true);
            Engine.RunFrames(30);                                         // risen, its first volley due at 0.9 s
            // Clearing the phase after 30 frames lowers the turret before its first volley. The 60
            // frames that follow check that the pending volley is dropped and not fired from
            // below.
            t.activePhase = false;
            Engine.RunFrames(2);
            Assert.True(t.Down);
            Engine.RunFrames(60);
            Assert.Empty(Engine.AllObjects.OfType<GameObject>().Where(g => g.name == "PopBullet(Clone)"));
        }

        [Fact]
        public void WarMachineAimsAtThePlayerTurnsItsBodyWhenHeIsPastItsAimAndSparksWhenHit()
        {
            var player = EnemyTests.Player();
            // The machine faces -x, so the target it is handed lies to its right, beyond what its
            // aim alone can reach.
            var go = EnemyPrefabs.WarMachine(Vector3.zero, Quaternion.LookRotation(Vector3.left), player.transform);
            go.SetActive(true);
            Engine.RunFrames(2);
            // Aim X is compared as a fraction of 45: 44.5/45 is about 0.989, to 3 decimals.
            Assert.Equal(44.5f / 45f, go.GetComponent<Animator>().GetFloat("Aim X"), 3);   // on its right, past the aim range
            Engine.RunFrames(120);
            // After 120 frames the body has turned to within 12° of +z, and the aim has settled
            // back near its centre.
            Assert.InRange(Vector3.Angle(go.transform.forward, Vector3.forward), 0f, 12f);
            Assert.InRange(go.GetComponent<Animator>().GetFloat("Aim X"), -0.3f, 0.3f);

            var health = HealthHandler.getHandler(go);
            // One hit makes one spark at once, with no frame run in between.
            health.sendDamage(player, health, "Bullet", 10f);
            Assert.Equal(1, Count("Spark(Clone)"));
        }

        /// <summary>
        /// Placed 20 m behind and 6 m up, the big jelly fades out while it has no target. A noise
        /// wakes it only when it is loud enough.
        /// </summary>
        [Fact]
        public void BigJellyFishHidesUntilHeardThenShowsItselfAndShrugsOffShotsUntilMad()
        {
            var player = EnemyTests.Player();
            var go = EnemyPrefabs.Jelly(typeof(BigJellyFish), new Vector3(0, 6, -20));
            var big = go.GetComponent<BigJellyFish>();
            go.SetActive(true);
            var skin = go.GetComponentInChildren<SkinnedMeshRenderer>();
            Engine.RunFrames(80);
            Assert.False(skin.enabled);                                   // faded out with no target
            big.sendAudioAggro(1.5f, player, "Default");                   // too quiet
            Engine.RunFrames(300);
            Assert.False(skin.enabled);
            // The same level of 1.5 that failed as "Default" counts as 3 as "Player", and this
            // time it is heard.
            big.sendAudioAggro(1.5f, player, "Player");                    // the player's own noise counts double
            Engine.RunFrames(300);
            Assert.True(skin.enabled);
            var start = go.transform.position;
            var health = HealthHandler.getHandler(go);
            health.sendDamage(player, health, "Bullet", 5f);
            // After a 5-point hit the jelly is expected to keep 10 health. Within 30 frames it is
            // also expected to have moved closer to the player.
            Assert.Equal(10f, health.health);
            Engine.RunFrames(30);
            Assert.True(Vector3.Distance(go.transform.position, player.transform.position) < Vector3.Distance(start, player.transform.position));
        }

        [Fact]
        public void OldHiveReleasesSeekingJelliesUpToItsCapWhileThePlayerIsNear()
        {
            var player = EnemyTests.Player();
            // Both hives release JellyAi copies with a cap of 2. Only the near hive should release
            // any.
            var far = EnemyPrefabs.OldHive(new Vector3(0, 2, 50), EnemyPrefabs.JellyAi());
            var hive = EnemyPrefabs.OldHive(new Vector3(0, 2, 0), EnemyPrefabs.JellyAi());
            hive.maxSpawnedAtOnce = far.maxSpawnedAtOnce = 2;
            hive.gameObject.SetActive(true); far.gameObject.SetActive(true);
            Engine.RunFrames(600);
            // The filter counts only JellyFishAi copies named "JellyAi(Clone)", so the spawned
            // jellies from both hives are counted together.
            var jellies = Engine.AllObjects.OfType<JellyFishAi>().Where(j => j.name == "JellyAi(Clone)").ToList();
            Assert.Equal(2, jellies.Count);                                // the far hive (40 away) keeps still
            Assert.All(jellies, j => Assert.True(j.canMove));             // let out seeking
            HealthHandler.getHandler(hive.gameObject).health = 0;
            Engine.RunFrames(2);
            Assert.Equal(1, Count("DeadHive(Clone)"));
        }

        [Fact]
        public void CowardScientistOnlySpawnsInAFloorCorner()
        {
            EnemyTests.Player();
            var go = EnemyPrefabs.Scientist(typeof(ScientistCoward_Controller), Vector3.zero, PlayerRig.Placeholder("ScientistBullet", 0));
            // The first wall is centred at x -1.5 and 1 wide, so its face is at x -1. The second
            // is centred at z 21.5 and 1 deep, so its face is at z 21. Together they make a corner
            // near (0, 20).
            foreach (var (pos, size) in new[] { (new Vector3(-1.5f, 2, 20), new Vector3(1, 4, 10)), (new Vector3(0, 2, 21.5f), new Vector3(10, 4, 1)) })
            {
                var wall = new GameObject("Wall");
                wall.AddComponent<BoxCollider>().size = size;
                wall.transform.position = pos;
            }
            // GetCorner takes a spawner and its node, so both go on one bare GameObject.
            var spawner = new GameObject("Room").AddComponent<Spawner1>();
            spawner.MyNode = spawner.gameObject.AddComponent<LevelNode1>();
            // At probes the floor from 1 m up, straight down, and asks the scientist's GetCorner
            // for a spawn at the point it hits.
            ValidSpawn At(float x, float z)
            {
                Physics.Raycast(new Vector3(x, 1, z), Vector3.down, out RaycastHit hit, 5f);
                return go.GetComponent<ScientistCoward_Controller>().GetCorner(hit.point, hit, spawner.MyNode, spawner);
            }
            Assert.NotNull(At(0, 20));                                    // walls left and ahead
            Assert.Null(At(6, 15));                                       // open floor
            // A level's bake probes the floor from above it: the spot is pushed out to 1 m from each wall by the side rays'
            // own distances, not by the probe's height.
            Physics.Raycast(new Vector3(0.3f, 2.5f, 20.3f), Vector3.down, out RaycastHit high, 5f);
            var spot = go.GetComponent<ScientistCoward_Controller>().GetCorner(high.point, high, spawner.MyNode, spawner);
            Assert.Equal(0f, spot.Position.x, 3);                         // 1 m off the left wall's face (x -1)
            Assert.Equal(20f, spot.Position.z, 3);                        // 1 m off the wall ahead (z 21)
        }

        // The complex's coward scientist, as the start joins him (Launchers.Join), 4 m before the player, facing him: he
        // shoots his round at the player and lobs his grenade, and a killing blow ends him.
        [Fact]
        public void CowardScientistShootsAndThrowsAtThePlayerAndCanBeKilled()
        {
            var player = EnemyTests.Player();
            Launchers.Join(player);
            // The scientist is turned toward the player as he spawns, so he sees the player
            // without turning.
            var at = new Vector3(0, 0, 6);
            var go = Object.Instantiate(ComplexEnemies.CowardAsset(), at, Quaternion.LookRotation(player.transform.position - at));
            var hh = HealthHandler.getHandler(player);
            bool shot = false;
            // The flag is set with |=, so a round that was seen once counts even if it is gone by
            // the time the grenade lands.
            for (int i = 0; i < 400 && hh.lastDamage != "GrenadeHazmat"; i++) { Engine.RunFrames(1); shot |= Count("ScientistBullet(Clone)") > 0; }
            Assert.True(shot);
            Assert.Equal("GrenadeHazmat", hh.lastDamage);
            // The killing blow goes to the Core child's own health handler, not to the root
            // object's.
            var core = HealthHandler.getHandler(go.transform.Find("Core").gameObject);   // his chest, as a round finds it
            core.sendDamage(player, core, "Bullet", 1000f);
            Engine.RunFrames(2);
            Assert.True(go.GetComponent<Enemy_Controller>().isDead);
        }

        /// <summary>
        /// A zone skin puts the first alternate texture on the stalker and shows its skull.
        /// DontOverride keeps the untextured material, and that stalker still registers in the
        /// level.
        /// </summary>
        [Fact]
        public void Stalker2TakesItsZonesSkinAndSkullButLeavesADontOverrideSkin()
        {
            EnemyTests.Player();
            // Make gives each stalker a renderer with a plain Standard material, three 2×2
            // textures and a hidden skull. It runs 10 frames so the stalker's start takes effect
            // before anything is checked.
            GameObject Make(Enemy_Controller.SkinType skin)
            {
                var go = EnemyPrefabs.Stalker2(new Vector3(0, 0, 2), PlayerRig.Placeholder("StalkerBullet", 0));
                go.transform.Find("RigRoot").gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                var s = go.GetComponent<Stalker2_Controller>();
                s.Skin = skin;
                s.altTextures = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
                s.Skull.SetActive(false);
                go.SetActive(true);
                Engine.RunFrames(10);
                return go;
            }
            var canyon = Make(Enemy_Controller.SkinType.Canyon);
            // The canyon stalker is read through .material, the renderer's own material, because
            // the skin is applied there.
            Assert.Same(canyon.GetComponent<Stalker2_Controller>().altTextures[0], canyon.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture);
            Assert.True(canyon.GetComponent<Stalker2_Controller>().Skull.activeSelf);
            var kept = Make(Enemy_Controller.SkinType.DontOverride);
            // The DontOverride stalker is read through sharedMaterial, which still has no texture
            // of its own.
            Assert.Null(kept.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.mainTexture);
            Assert.Contains(kept.GetComponent<Stalker2_Controller>(), Enemy_Controller.EnemiesInLevel);   // its start ran through
        }

        // The level's generator gives a placed stalker its zone's skin before its first frame, and its start skins it again:
        // its kill reward grows by the skin once (Athena: twice the 3 it had).
        [Fact]
        public void Stalker2SkinnedByTheGeneratorBeforeItsStartGrowsItsRewardOnce()
        {
            EnemyTests.Player();
            var go = EnemyPrefabs.Stalker2(new Vector3(0, 0, 2), PlayerRig.Placeholder("StalkerBullet", 0));
            go.transform.Find("RigRoot").gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var s = go.GetComponent<Stalker2_Controller>();
            s.altTextures = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
            s.MurderzoneValue = 3f;
            // SetActive runs Awake at once, but Start waits for the next frame. The generator's
            // SetSkin call therefore lands between the two, as it does for a placed stalker.
            go.SetActive(true);
            s.Skin = Enemy_Controller.SkinType.Athena;
            s.SetSkin();                                                 // as PlacedByGeneration does
            Engine.RunFrames(10);
            Assert.Contains(s, Enemy_Controller.EnemiesInLevel);         // its start ran through
            // 3 becomes 6 and not 12, so only one of the two skinning passes raised the reward.
            Assert.Equal(6f, s.MurderzoneValue);
        }

        [Fact]
        public void PathJellyChargesThePlayerWhenCloseAndBurstsOnHimWhenKilled()
        {
            var player = EnemyTests.Player();
            var prefab = EnemyPrefabs.JellyAi();
            // The aggro is set on the prefab before instantiating, so the copy starts out already
            // mad at 6.
            prefab.GetComponent<JellyFishAi>().PissedAggro = 6f;
            // The jelly starts 5 m off and facing away, so it must turn round before it can come
            // on.
            var go = Object.Instantiate(prefab, new Vector3(0, 1, 5), Quaternion.LookRotation(Vector3.back));
            Engine.RunFrames(90);
            Assert.True(Vector3.Distance(go.transform.position, player.transform.position) < 4f);   // turned round and came on
            var health = HealthHandler.getHandler(player);
            float before = health.health;
            HealthHandler.getHandler(go).health = 0;
            Engine.RunFrames(1);
            // On death the jelly is deactivated rather than destroyed: it goes inactive after one
            // frame and leaves one body. The player loses exactly 1 health.
            Assert.False(go.activeSelf);
            Assert.Equal(1, Count("JellyBody(Clone)"));
            Assert.Equal(before - 1, health.health);
        }
    }
}
