/*
 * Exercises single enemy families, built from test prefabs or level assets and placed relative to
 * the player that EnemyTests.Player stands at z 10. Each test activates its enemy, runs a few
 * frames so its start-up code runs, then drives it through sendDamage calls, animation-event
 * messages sent with SendMessage, or direct controller calls. The results are read from health
 * values, layers, the save's counters and spawned objects, which Count finds by their exact
 * "(Clone)" names across Engine.AllObjects.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EnemyFamilyTests : SceneTest
    {
        [Fact]
        public void BrickTakesDamageOnlyThroughItsTummyScaledUntilReckless()
        {
            var player = EnemyTests.Player();
            var go = Object.Instantiate(LevelContents.Brick(), new Vector3(0, 0, -10), Quaternion.identity);   // as level 4 places him
            // The tree's "Reckless" variable is held so the test can flip it later and switch the
            // tummy from scaled to full damage.
            var reckless = (SharedBool)go.GetComponent<BehaviorTree>().GetVariable("Reckless");
            var part = go.GetComponentInChildren<TummyBodyPart>();
            // Lets the enemy's start-up run before its health handler is fetched and read.
            Engine.RunFrames(3);
            var health = HealthHandler.getHandler(go);

            // A hit on the main handler rather than the tummy part is expected to leave the full
            // 100.
            health.sendDamage(player, health, "Bullet", 50f);
            Assert.Equal(100f, health.health);                 // armoured everywhere else
            part.sendDamage(player, part, "Bullet", 50f, false);
            Assert.Equal(90f, health.health);                  // 50 x 0.2 while careful
            reckless.Value = true;
            part.sendDamage(player, part, "Bullet", 50f, false);
            // Once reckless the whole 50 lands: 90 - 50 = 40.
            Assert.Equal(40f, health.health);
        }

        [Fact]
        public void BrickAreaAttackHitsThePlayerOnceWithItsRangedDamage()
        {
            var player = EnemyTests.Player();
            // The player stands at z 10, so z 8 puts Brick 2 m from him.
            var go = Object.Instantiate(LevelContents.Brick(), new Vector3(0, 0, 8), Quaternion.identity);   // 2 m off: full damage
            Engine.RunFrames(1);
            var health = HealthHandler.getHandler(player);
            // Health and shield are summed so the check holds whichever of the two absorbs the
            // blow.
            float before = health.health + player.GetComponent<PkShield>().shield;

            // The animation-event handler is called directly and once, so exactly one application
            // of 45 is measured.
            go.GetComponent<Brick_Controller>().AE_ApplyAoEDamage();
            Assert.Equal(before - 45f, health.health + player.GetComponent<PkShield>().shield);
        }

        [Fact]
        public void RifleSoldierSeesPlayerAndFiresAProjectileAtHimWithMuzzleFlash()
        {
            var player = EnemyTests.Player();
            // At z 2 the soldier stands 8 m from the player.
            var go = EnemyPrefabs.Build(typeof(SoldierRifle_Controller), new Vector3(0, 0, 2));
            var soldier = go.GetComponent<SoldierRifle_Controller>();
            soldier.MuzzleFlash = new GameObject("MuzzleFlash");
            soldier.MuzzleFlash.SetActive(false);
            // The placeholder's name is what the spawned clone is later found by:
            // "RifleBullet(Clone)".
            EnemyPrefabs.RangedTree(go, PlayerRig.Placeholder("RifleBullet", 0));
            go.SetActive(true);

            // Ten frames let the tree see the player and enter its ranged attack before the fire
            // event is sent.
            Engine.RunFrames(10);
            Assert.True(soldier.CurrentlyRangedAttacking);
            // Stands in for the animation event that releases the round.
            go.SendMessage("AE_OnRangedAttack", 0);

            // Single also asserts that exactly one round was spawned.
            var bullet = Engine.AllObjects.OfType<GameObject>().Single(g => g.name == "RifleBullet(Clone)");
            // Aims at a point 1 m above the player's feet; the round's forward must lie within 10
            // degrees of it.
            Assert.InRange(Vector3.Angle(bullet.transform.forward, player.transform.position + Vector3.up - bullet.transform.position), 0f, 10f);
            Assert.True(soldier.MuzzleFlash.activeSelf);
        }

        // A shot whose attack does not wait for its end event is reported once, not again by the end event.
        [Fact]
        public void RifleSoldiersShotIsReportedOnceOverItsAttackAndEndEvents()
        {
            EnemyTests.Player();
            var go = EnemyPrefabs.Build(typeof(SoldierRifle_Controller), new Vector3(0, 0, 2));
            var soldier = go.GetComponent<SoldierRifle_Controller>();
            soldier.MuzzleFlash = new GameObject("MuzzleFlash");
            EnemyPrefabs.RangedTree(go, PlayerRig.Placeholder("RifleBullet", 0));
            go.SetActive(true);
            int shots = 0;
            // Counts every raise of the event, so a second report from the end event would show as
            // 2.
            soldier.OnRangedAttack += () => shots++;

            Engine.RunFrames(10);
            Assert.True(soldier.CurrentlyRangedAttacking);
            go.SendMessage("AE_OnRangedAttack", 0);
            // The end event follows the attack event, in the order the animation would send them.
            go.SendMessage("AE_OnRangedAttackEnd", 0);
            Assert.Equal(1, shots);
        }

        /// <summary>
        /// Instantiate appends "(Clone)" to a copy's name, so passing that full name counts only
        /// spawned copies.
        /// </summary>
        static int Count(string name) => Engine.AllObjects.OfType<GameObject>().Count(g => g.name == name);

        [Fact]
        public void MitchSparksOnArmouredPartsAndBleedsOnceOnBareOnes()
        {
            EnemyTests.Player();
            var go = EnemyPrefabs.Build(typeof(Mitch_Controller), new Vector3(0, 0, 0));
            var mitch = go.GetComponent<Mitch_Controller>();
            // Only index 0 is filled, with a Helmet; the head hit is expected to spark and the arm
            // hit to bleed.
            mitch.ArmorPieces = new GameObject[6];
            mitch.ArmorPieces[0] = new GameObject("Helmet");
            mitch.sparksForArmor = PlayerRig.Placeholder("Sparks", 0);
            mitch.bodyshotblood = PlayerRig.Placeholder("Blood", 0);
            var head = EnemyPrefabs.BodyPart(go, "Head", new Vector3(0, 2.2f, 0)).transform;
            var arm = EnemyPrefabs.BodyPart(go, "Arm1", new Vector3(0, 1.5f, 0.7f)).transform;
            go.SetActive(true);
            Engine.RunFrames(2);

            foreach (var part in new[] { head, arm })
            {
                // Casting straight down from 5 m above makes the part the first collider the ray
                // reaches.
                Physics.Raycast(part.position + Vector3.up * 5, Vector3.down, out var hit);   // shot from above
                mitch.bulletHit(hit);
            }
            Assert.Equal(1, Count("Sparks(Clone)"));
            Assert.Equal(1, Count("Blood(Clone)"));
        }

        [Fact]
        public void BioZombieFakesDeathTwiceThenDiesLettingItsGibsGo()
        {
            var player = EnemyTests.Player();
            // The test expects health to stand at 50 after each faked death.
            var go = EnemyPrefabs.Build(typeof(BioZombie_Controller), new Vector3(0, 0, -20), 50f);
            var zombie = go.GetComponent<BioZombie_Controller>();
            var gibs = zombie.Gibs = EnemyPrefabs.Gibs(go);
            zombie.rocketBodyHit = PlayerRig.Placeholder("Splat", 0);
            go.SetActive(true);
            Engine.RunFrames(2);
            var health = HealthHandler.getHandler(go);
            for (int i = 0; i < 2; i++)
            {
                // 80 is more than the 50 left, yet health stays 50: the blow starts a faked death
                // rather than a real one.
                health.sendDamage(player, health, "Bullet", 80f);
                Engine.RunFrames(2);
                Assert.Equal(50f, health.health);
                Assert.Equal(29, go.layer);                      // lying still, out of the enemy layer
                zombie.AE_ResetBool("performFakeDeath");         // the get-up animation ends the act
                Engine.RunFrames(2);
            }
            // The third blow of 80, after two faked deaths, is the one that kills.
            health.sendDamage(player, health, "Bullet", 80f);
            Engine.RunFrames(2);
            // Unity's overloaded == reports a destroyed object as null.
            Assert.True(go == null);
            Assert.True(gibs.activeSelf);
            // With no parent the gibs outlive the destroyed body.
            Assert.Null(gibs.transform.parent);
        }

        [Fact]
        public void KilledJobyCountsInTheSaveAndShowsTheAchievementNotice()
        {
            var player = EnemyTests.Player();
            var notice = SaveTests.AddInstallingNotice();
            var go = EnemyPrefabs.Build(typeof(Joby_Controller), new Vector3(0, 0, -20));
            var gibs = go.GetComponent<Joby_Controller>().gibs = EnemyPrefabs.Gibs(go);
            // A bare tree is added without which the test does not let the Joby run.
            go.AddComponent<BehaviorTree>();
            go.SetActive(true);
            Engine.RunFrames(2);
            // Set after the start-up frames so the kill counts from 9 and the tally reaches 10.
            STRAFESave.GetCachedSave().JobiesKilled = 9;
            var health = HealthHandler.getHandler(go);
            health.sendDamage(player, health, "Bullet", 200f);
            Engine.RunFrames(2);
            Assert.True(go == null);
            Assert.True(gibs.activeSelf);
            Assert.Equal(10, STRAFESave.GetCachedSave().JobiesKilled);
            Assert.EndsWith("10/50", notice.MyText.text);       // the notice shows each tenth kill
        }

        [Fact]
        public void AcidWretchFiresThreeAcidBulletsShrugsOffOrangeAndBurstsIntoGibs()
        {
            var player = EnemyTests.Player();
            // The wretch hangs 6 m above the floor.
            var go = EnemyPrefabs.AcidWretch(new Vector3(0, 6, 0));
            var wretch = go.GetComponent<AcidWretch_Controller>();
            go.SetActive(true);
            Engine.RunFrames(2);

            // The three attack phases are called directly and in order, so no tree or animation is
            // needed to fire.
            wretch.StartDirectAttack();
            wretch.FireOffDirectAttack();
            wretch.EndAttack();
            Assert.Equal(3, Count("AcidTriBullet(Clone)"));
            // The first clone found is taken as the middle bullet; y is zeroed in both vectors so
            // the 6 m drop does not count against the 1 degree.
            var middle = Engine.AllObjects.OfType<GameObject>().First(g => g.name == "AcidTriBullet(Clone)").transform;
            var toPlayer = player.transform.position - go.transform.position;
            Assert.InRange(Vector3.Angle(new Vector3(middle.forward.x, 0, middle.forward.z), new Vector3(toPlayer.x, 0, toPlayer.z)), 0f, 1f);

            var health = HealthHandler.getHandler(go);
            // An "Orange" hit of 50 leaves all 100, while the 150 "Bullet" hit that follows kills.
            health.sendDamage(player, health, "Orange", 50f);
            Assert.Equal(100f, health.health);
            health.sendDamage(player, health, "Bullet", 150f);
            Engine.RunFrames(2);
            Assert.True(go == null);
            Assert.Equal(1, Count("AcidWretchGibs(Clone)"));
        }

        [Fact]
        public void BloodBagWakesNearThePlayerAndItsBurstPopsItsNeighbour()
        {
            var player = EnemyTests.Player();
            // The near bag is 3 m from the player; a and b lie 20 m off and 1.5 m apart, too far
            // to wake.
            var near = EnemyPrefabs.BloodBag(new Vector3(0, 0.5f, 7));
            var a = EnemyPrefabs.BloodBag(new Vector3(0, 0.5f, -10));
            var b = EnemyPrefabs.BloodBag(new Vector3(1.5f, 0.5f, -10));
            foreach (var g in new[] { near, a, b }) g.SetActive(true);
            Engine.RunFrames(5);
            Assert.True(near.GetComponent<BloodBag_Controller>().woken);
            Assert.False(a.GetComponent<BloodBag_Controller>().woken);
            near.SetActive(false);   // woken, it would roll on and pop on the player

            var health = HealthHandler.getHandler(a);
            // Only a is shot; b has to burst from a's blast within the next 30 frames.
            health.sendDamage(player, health, "Bullet", 50f);
            Engine.RunFrames(30);
            Assert.True(a == null && b == null);
            // Two gibs, one each for a and b; the near bag, disabled, does not burst.
            Assert.Equal(2, Count("BloodBagGibs(Clone)"));
        }

        [Fact]
        public void GluttonWithOneOfItsWeaponsSeesSeeksAndHacksThePlayerAndDiesByItsHead()
        {
            var player = EnemyTests.Player();
            // Registers the loot whose clones appear as "scrapfab(Clone)".
            EnemyPrefabs.Loot();
            var go = EnemyPrefabs.Glutton(typeof(Glutton_Controller), new Vector3(0, 0, 6));
            var glutton = go.GetComponent<Glutton_Controller>();
            // One scrap is expected to drop on death.
            glutton.scrapAmount = 1;
            go.SetActive(true);
            Engine.RunFrames(2);
            Assert.Equal(1, glutton.gluttonWeapons.Count(w => w.activeSelf));

            var playerHealth = HealthHandler.getHandler(player);
            float before = playerHealth.health;
            // Runs up to 300 frames until the player's health first drops.
            for (int k = 0; k < 300 && playerHealth.health == before; k++) Engine.RunFrames(1);
            Assert.InRange(Vector3.Distance(go.transform.position, player.transform.position), 0f, 3.5f);
            // Only health is read here, not the shield.
            Assert.Equal(before - 20f, playerHealth.health);   // the swing lands as it ends

            // The head is found among the body parts by its ID; Single asserts there is exactly
            // one.
            var head = go.GetComponentsInChildren<BodyPartHealth>().Single(p => p.bodyPartID == "Head");
            head.sendDamage(player, head, "Bullet", 500f);
            Engine.RunFrames(2);
            Assert.True(glutton.isDead);
            Assert.Equal(1, Count("scrapfab(Clone)"));
        }

        [Fact]
        public void Glutton2HeardComesToThePlayerHitsHimAndDiesByItsHead()
        {
            var player = EnemyTests.Player();
            // Placed at the origin, 10 m from the player.
            var go = EnemyPrefabs.Glutton(typeof(Glutton2_Controller), new Vector3(0, 0, 0));
            var glutton = go.GetComponent<Glutton2_Controller>();
            EnemyPrefabs.MeleeTree(go);
            go.SetActive(true);
            Engine.RunFrames(2);
            Assert.Equal(1, glutton.gluttonWeapons.Count(w => w.activeSelf));

            // A sound wakes it instead of sight.
            glutton.sendAudioAggro(1f);
            // 400 frames give it time to cross the 10 m and start its swing.
            Engine.RunFrames(400);
            Assert.InRange(Vector3.Distance(go.transform.position, player.transform.position), 0f, 3f);
            Assert.True(glutton.CurrentlyMeleeAttacking);

            glutton.Head.sendDamage(player, glutton.Head, "Bullet", 500f);
            Engine.RunFrames(2);
            Assert.True(glutton.isDead);
        }
    }
}
