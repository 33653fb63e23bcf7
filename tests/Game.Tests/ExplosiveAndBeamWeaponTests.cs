/*
 * Tests for the explosive and beam weapons, each run in a scene. A test builds a player with
 * WeaponTests.Player, adds a weapon through PlayerRig, arms it by name, and places targets or
 * walls. It then drives input with Press or Input.SetButton and advances time with
 * Engine.RunFrames, where the tests' own comments count 30 frames as half a second. Results are
 * read from ammo counts, the projectiles still alive, and the health and lastDamage of each
 * HealthHandler. RailgunAtEnemyBeforeWall gives the four railgun beam tests a shared setup, and
 * Peak measures the height of a jump.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class ExplosiveAndBeamWeaponTests : SceneTest
    {

        /// <summary>
        /// Two phases: a grenade that meets a target with health bursts at once, and one that meets
        /// only the floor waits for its fuse.
        /// </summary>
        [Fact]
        public void AGrenadeBurstsOnWhatHasHealthAndOnTheFloorOnlyWhenItsFuseRunsOut()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // The launcher is added before Arm, which selects it by its weapon name.
            PlayerRig.AddGrenadeLauncher(player);
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 6f));
            PlayerRig.Arm(player, "StrafeGrenadeLauncher");
            // The GrenadeLauncherControl's transform stands for the drum, whose local rotation
            // shows whether it has turned.
            var drum = player.GetComponentInChildren<GrenadeLauncherControl>().transform;

            // After 20 frames of Shoot no ShotgunGrenade is left, so the grenade burst on contact
            // rather than waiting for its fuse.
            Press("Shoot", 20);
            Assert.Equal(5, events.CurrentWeaponAmmoCount.Get());
            Assert.Null(Object.FindObjectOfType<ShotgunGrenade>());
            Assert.Equal("Grenade", target.lastDamage);
            Assert.True(target.health < 100f, "target " + target.health);
            // Right after the shot the drum is still at identity, which the next check compares
            // against.
            Assert.Equal(Quaternion.identity, drum.localRotation);
            Engine.RunFrames(30);                                     // half a second after the shot the drum turns
            Assert.NotEqual(Quaternion.identity, drum.localRotation);

            // With the target gone, the next grenade can only meet the floor.
            Object.Destroy(target.gameObject);
            Press("Shoot", 70);                                       // it lands on the floor, a second in flight
            var grenade = Object.FindObjectOfType<ShotgunGrenade>();
            // The grenade still exists with its fuse started, so hitting the floor started the
            // countdown without setting it off.
            Assert.True(grenade.GetComponent<Exploder>().isFuseStarted);
            Engine.RunFrames(60);
            Assert.Null(Object.FindObjectOfType<ShotgunGrenade>());
        }

        /// <summary>
        /// The C4 is thrown from the machine gun's secondary and sticks to a wall, then a grenade
        /// set off near it must set it off too.
        /// </summary>
        [Fact]
        public void AGrenadeFlyingCloseByAStuckC4BurstsThereAndItsBlastSetsTheC4Off()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddC4(player, "StrafeMachineGun");
            PlayerRig.AddGrenadeLauncher(player);
            var wall = new GameObject("Wall");
            wall.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 0.5f);
            // The wall is centred at z 6.25 and 0.5 deep, so its near face is at z 6.0, straight
            // ahead of the player.
            wall.transform.position = new Vector3(0f, 2f, 6.25f);
            PlayerRig.Arm(player, "StrafeMachineGun");

            Press("Secondary", 30);
            // Assert.Single also checks that C4.LivingC4 holds exactly one charge.
            var c4 = Assert.Single(C4.LivingC4);
            Assert.Equal(wall.transform, c4.transform.parent);
            PlayerRig.Arm(player, "StrafeGrenadeLauncher");
            StrafeMan_Controller.playerComponent.SetPosition(new Vector3(1.5f, 0f, 0f));   // its flight passes the charge aside
            Engine.RunFrames(2);
            Press("Shoot", 30);                                             // well before its fuse would run out
            // The test compares with == because Unity's equality reports a destroyed object as
            // null, which a plain reference check would not.
            Assert.True(c4 == null);
            Assert.Empty(C4.LivingC4);
            Assert.Null(Object.FindObjectOfType<ShotgunGrenade>());
        }

        /// <summary>
        /// The enemy stands off to the side, so hitting it needs the rockets to home in on it.
        /// </summary>
        [Fact]
        public void TheHomingSalvoLeavesFromFourMuzzlesAndTurnsOntoTheFlyingEnemyAside()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddHomingRockets(player, "StrafeMachineGun");
            EnemyPrefabs.JoinPlayer(player);
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(5f, 0f, 20f));
            // The enemy's layer is set to EnemiesFlying before the object is activated.
            enemy.layer = LayerNumber.EnemiesFlying;
            enemy.SetActive(true);
            PlayerRig.Arm(player, "StrafeMachineGun");

            // A single frame of Secondary is enough to launch the whole salvo of four.
            Press("Secondary", 1);
            var rockets = Object.FindObjectsOfType<DrunkenHomingRocket>();
            Assert.Equal(4, rockets.Length);
            // Four distinct spawn positions show that each rocket left from its own muzzle.
            Assert.Equal(4, rockets.Select(r => r.transform.position).Distinct().Count());
            Assert.Equal(0, DrunkenHomingRocket.missleNum);               // the cycle of muzzles is back at the first
            Assert.Same(enemy.GetComponent<Enemy_Controller>(), DrunkenHomingRocket.target);
            Assert.Equal(12, events.CurrentWeaponAmmoCount.Get());
            // After 120 frames the rockets must all be gone, so every one of them has burst.
            Engine.RunFrames(120);
            Assert.Empty(Object.FindObjectsOfType<DrunkenHomingRocket>());
            var hh = enemy.GetComponent<HealthHandler>();
            Assert.True(hh.health < 100f, "enemy " + hh.health);
            Assert.Equal("Bazooka", hh.lastDamage);
        }

        // A homing salvo fired at a wall whose health holds several colliders: each rocket's blast hurts it once, so the four
        // rockets take off at most four blasts' damage.
        [Fact]
        public void EachHomingRocketsBlastHurtsAWallOfSeveralCollidersOnce()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddHomingRockets(player, "StrafeMachineGun");
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0f, 1.75f, 8f);
            wall.AddComponent<BoxCollider>().size = new Vector3(10f, 4f, 1f);
            // Each plate is parented with worldPositionStays false, so it keeps a local position
            // of zero and sits at the wall's centre as one more collider under the same health.
            for (int i = 0; i < 3; i++) new GameObject("Plate" + i).AddComponent<BoxCollider>().transform.SetParent(wall.transform, false);
            var health = wall.AddComponent<HealthHandler>();
            // With 1000 health the four blasts cannot kill the wall, so the damage they do can be
            // measured.
            health.health = 1000f;
            PlayerRig.Arm(player, "StrafeMachineGun");

            Press("Secondary", 1);
            Assert.Equal(4, Object.FindObjectsOfType<DrunkenHomingRocket>().Length);
            Engine.RunFrames(120);
            Assert.Empty(Object.FindObjectsOfType<DrunkenHomingRocket>());
            Assert.Equal("Bazooka", health.lastDamage);
            // The range runs from 840 to 999: at least one point of damage, and at most four
            // blasts of 40 (4 × 40 = 160) taken off 1000.
            Assert.InRange(health.health, 1000f - 4 * 40f, 999f);
        }

        /// <summary>
        /// A mine is launched, sticks to the wall, arms after a delay, and is set off by the next
        /// press of Secondary.
        /// </summary>
        [Fact]
        public void ALaunchedMineSticksToTheWallArmsAndTheNextPressSetsItOff()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddMineLauncher(player, "StrafeMachineGun");
            var wall = WeaponTests.Target(new Vector3(0f, 1.75f, 6f));
            PlayerRig.Arm(player, "StrafeMachineGun");

            Press("Secondary", 30);
            var mine = Object.FindObjectOfType<Mine>();
            // It is stuck: parented to the wall, moved to the Static layer, and without a
            // Rigidbody.
            Assert.Equal(wall.transform, mine.transform.parent);
            Assert.Equal(LayerNumber.Static, mine.gameObject.layer);
            Assert.Null(mine.GetComponent<Rigidbody>());
            Assert.Equal(12, events.CurrentWeaponAmmoCount.Get());
            // The light is off at first and on after 60 frames, which marks the mine as armed.
            Assert.False(mine.myLight.enabled);
            Engine.RunFrames(60);
            Assert.True(mine.myLight.enabled);
            Assert.Equal("MineArmed", mine.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);

            Press("Secondary", 2);                                      // sets it off, and fires no second mine
            Assert.Null(Object.FindObjectOfType<Mine>());
            // The ammo count is still 12, so the second press used no round.
            Assert.Equal(12, events.CurrentWeaponAmmoCount.Get());
            // The mine's blast reports its damage as "C4".
            Assert.Equal("C4", wall.lastDamage);
            Assert.True(wall.health < 100f, "wall " + wall.health);
            Engine.RunFrames(20);
            // Twenty frames after the blast, the static Mine.Count is back to zero.
            Assert.Equal(0, Mine.Count);
        }

        /// <summary>
        /// The trip mine is used as an inventory item, so the player is built through PlayerInLevel
        /// with consumables added.
        /// </summary>
        [Fact]
        public void ATripMineFixedToTheWallArmsItsBeamAndBurstsAlongItWhenAnEnemyCrosses()
        {
            var player = PlayerInLevel();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddConsumables(player);
            PlayerRig.AddTripMines(player);
            var wall = new GameObject("Wall");
            wall.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 0.2f);
            // The wall is centred at z 0.8 and 0.2 deep, so its near face is at z 0.7.
            wall.transform.position = new Vector3(0f, 2f, 0.8f);
            PlayerRig.Arm(player, "StrafeShotgun");
            // This is a one-use StrafeTripBomb pickup. Its item name is what the later weapon-name
            // and item-count checks look for.
            var pickup = new GameObject("StrafeTripBomb").AddComponent<InventoryItem>();
            pickup.ItemName = pickup.Description = "StrafeTripBomb"; pickup.Quantity = 1; pickup.consumable = true; pickup.allowDescription = false;
            Engine.RunFrames(2);
            // NextItem cycles the held weapon to the trip bomb.
            Press("NextItem", 30);
            Assert.Equal("StrafeTripBomb", events.CurrentWeaponName.Get());

            Press("Secondary", 60);
            var mine = Object.FindObjectOfType<TripBombToss>();
            Assert.Equal(wall.transform, mine.transform.parent);
            Assert.Equal(0.5f, mine.transform.position.z, 2);              // 0.2 out from the wall's face
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());  // the mine placed, the gun comes back
            // Placing the mine used up the single item.
            Assert.Equal(0, events.GetItemCount.Send("StrafeTripBomb"));
            StrafeMan_Controller.playerComponent.SetPosition(new Vector3(4f, 0f, -3f));   // out of the beam's way
            // The mine has 180 frames to arm; arming is shown by its trip line and light both
            // being enabled.
            Engine.RunFrames(180);
            Assert.True(mine.tripLine.enabled && mine.myLight.enabled);

            // The enemy is in line with the mine at the same x and height, on the player's side of
            // the wall, and on the Enemies layer.
            var enemy = WeaponTests.Target(new Vector3(0f, 1.75f, -2f));
            enemy.gameObject.layer = LayerNumber.Enemies;
            Engine.RunFrames(3);
            // The == check again relies on Unity's equality, since the destroyed mine compares
            // equal to null.
            Assert.True(mine == null);
            Assert.Equal("TripBomb", enemy.lastDamage);
            Assert.True(enemy.health < 100f, "enemy " + enemy.health);
        }

        /// <summary>
        /// Holding Shoot charges the cannon and releasing it fires. The ball's speed decides how
        /// many flames it shows.
        /// </summary>
        [Fact]
        public void TheCannonChargesWhileShootIsHeldAndItsBallCrushesTheFlyingEnemyThenBurstsOnItsNextBounce()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var cannon = PlayerRig.AddCannon(player);
            var enemy = WeaponTests.Target(new Vector3(0f, 1.75f, 8f));
            enemy.gameObject.layer = LayerNumber.EnemiesFlying;
            PlayerRig.Arm(player, "SeriousCannon");
            var anim = cannon.GetComponentInParent<Animator>();

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(30);
            // After 30 frames of holding, RumbleSpeed reads 1.5, checked to one decimal place.
            Assert.Equal(1.5f, anim.GetFloat("RumbleSpeed"), 1);
            // No ball is fired while Shoot is still held.
            Assert.Null(Object.FindObjectOfType<Cannonball>());
            UnityEngine.Input.SetButton("Shoot", false);
            Engine.RunFrames(3);
            var ball = Object.FindObjectOfType<Cannonball>();
            Assert.Equal(new[] { true, true, false, false }, ball.Flames.Select(f => f.activeSelf));   // about 412 of speed: two flames
            // Firing resets RumbleSpeed to zero.
            Assert.Equal(0f, anim.GetFloat("RumbleSpeed"));
            Assert.Equal(4, events.CurrentWeaponAmmoCount.Get());
            Engine.RunFrames(120);
            Assert.Equal("Cannonball", enemy.lastDamage);
            // A health of zero or below means the ball's hit was lethal, and the ball itself is
            // gone by then.
            Assert.True(enemy.health <= 0f, "enemy " + enemy.health);
            Assert.True(ball == null);
        }

        // The player armed with the railgun and the given secondary, an enemy 8 ahead and a wall behind it (19.3 from the muzzle).
        static vp_FPPlayerEventHandler RailgunAtEnemyBeforeWall(System.Action<GameObject> addSecondary, out HealthHandler enemy)
        {
            var player = WeaponTests.Player();
            PlayerRig.AddRailgun(player);
            // The caller's lambda adds the secondary once the railgun is on the player.
            addSecondary(player);
            enemy = WeaponTests.Target(new Vector3(0f, 1.75f, 8f));
            enemy.gameObject.layer = LayerNumber.Enemies;
            var wall = new GameObject("Wall");
            wall.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 0.5f);
            // The wall's centre at z 20.25 and depth of 0.5 put its near face at z 20.
            wall.transform.position = new Vector3(0f, 2f, 20.25f);
            PlayerRig.Arm(player, "StrafeRailgun");
            // The event handler is returned so callers can read ammo counts and weapon names.
            return player.GetComponent<vp_FPPlayerEventHandler>();
        }

        [Fact]
        public void TheLightningBeamHurtsAllAlongItToTheWallWhileHeldAndDiesWithTheClip()
        {
            var events = RailgunAtEnemyBeforeWall(p => PlayerRig.AddLightning(p), out var enemy);

            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(20);
            var beam = Object.FindObjectOfType<Lightning>();
            // Nine vertices fit one every 2 units across 19.3: points at 0, 2, up to 16, plus the
            // end point.
            Assert.Equal(9, beam.LR.positionCount);                        // a vertex every 2 of the 19.3 from the muzzle to the wall
            Assert.Equal("lightning", enemy.lastDamage);
            // Damage comes in steps of 5, so the health left must be a multiple of 5.
            Assert.True(enemy.health < 100f && enemy.health % 5f == 0f, "enemy " + enemy.health);
            Assert.Equal(1, events.CurrentWeaponAmmoCount.Get());          // 3 of 5 for the shot, then one for three ticks
            Engine.RunFrames(60);
            Assert.Equal(0, events.CurrentWeaponAmmoCount.Get());
            Assert.Null(Object.FindObjectOfType<Lightning>());             // the clip dry, the beam is gone though still held
            // The button is released here because the SetButton state stays set until it is
            // changed.
            UnityEngine.Input.SetButton("Secondary", false);
        }

        // What the beam stops at (a target on the default layer, not an enemy it passes through) is hurt as much as the
        // enemy it pierces, not twice a tick.
        [Fact]
        public void TheLightningBeamHurtsWhatItStopsAtOnceATick()
        {
            // First run: the enemy is on the Enemies layer, which the beam passes through.
            RailgunAtEnemyBeforeWall(p => PlayerRig.AddLightning(p), out var pierced);
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(20);
            UnityEngine.Input.SetButton("Secondary", false);
            var piercedHealth = pierced.health;
            // Engine.Reset clears the scene, so the second run starts from the same state.
            Engine.Reset();

            RailgunAtEnemyBeforeWall(p => PlayerRig.AddLightning(p), out var stopped);
            // Layer 0 is the default layer, which makes the beam stop at the target instead of
            // passing through.
            stopped.gameObject.layer = 0;
            UnityEngine.Input.SetButton("Secondary", true);
            Engine.RunFrames(20);
            UnityEngine.Input.SetButton("Secondary", false);
            Assert.True(piercedHealth < 100f, "pierced " + piercedHealth);
            // Equal health in both runs means the stopping target took no extra hit in any tick.
            Assert.Equal(piercedHealth, stopped.health);
        }

        [Fact]
        public void TheChargedBeamFiresOnlyOnceFullyChargedAndHurtsAllAlongItForItsLife()
        {
            var events = RailgunAtEnemyBeforeWall(p => PlayerRig.AddChargedBeam(p), out var enemy);

            UnityEngine.Input.SetButton("Secondary", true);               // let go before it is full: nothing
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Secondary", false);
            // Sixty more frames with no Splaser show that letting go early never fires late.
            Engine.RunFrames(60);
            Assert.Null(Object.FindObjectOfType<Splaser>());
            UnityEngine.Input.SetButton("Secondary", true);
            // No beam after 40 frames of holding but one after 50 places the full charge between
            // 40 and 50 frames.
            Engine.RunFrames(40);
            Assert.Null(Object.FindObjectOfType<Splaser>());
            Engine.RunFrames(10);
            var beam = Object.FindObjectOfType<Splaser>();
            Assert.Equal(2, events.CurrentWeaponAmmoCount.Get());              // 3 of the clip of 5
            Assert.Equal(19.3f, beam.transform.localScale.z, 1);             // stretched to the wall
            // Seventy frames later the beam is gone even though Secondary is still held.
            Engine.RunFrames(70);
            UnityEngine.Input.SetButton("Secondary", false);
            Assert.Null(Object.FindObjectOfType<Splaser>());
            Assert.Equal("Splazer", enemy.lastDamage);
            Assert.Equal(60f, enemy.health);                                 // four ticks of 10 in its second of life
        }

        // What the charged beam stops at (a target on the default layer, not an enemy it passes through) is hurt as
        // much as the enemy it pierces, not twice a tick.
        [Fact]
        public void TheChargedBeamHurtsWhatItStopsAtOnceATick()
        {
            RailgunAtEnemyBeforeWall(p => PlayerRig.AddChargedBeam(p), out var stopped);
            stopped.gameObject.layer = 0;
            UnityEngine.Input.SetButton("Secondary", true);
            // The 120 frames cover both the charge and the whole life of the beam.
            Engine.RunFrames(120);
            UnityEngine.Input.SetButton("Secondary", false);
            Assert.Null(Object.FindObjectOfType<Splaser>());
            Assert.Equal("Splazer", stopped.lastDamage);
            Assert.Equal(60f, stopped.health);                               // four ticks of 10, as the pierced enemy
        }

        [Fact]
        public void AStickyBodySticksByItsNearestPointFlatOntoTheSurfaceAndRidesOnIt()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddStickyShot(player, "StrafeMachineGun");
            PlayerRig.Arm(player, "StrafeMachineGun");
            // The Floor object is found by name in the scene.
            var floor = GameObject.Find("Floor");

            Press("Secondary", 60);
            var sticky = Object.FindObjectOfType<JustPlainSticky>();
            Assert.True(sticky.hasStuck);
            Assert.Equal(floor.transform, sticky.transform.parent);
            Assert.True(sticky.GetComponent<Rigidbody>().isKinematic);
            var bottom = sticky.transform.Find("Bottom");
            // The Bottom child marks the body's nearest point. Its height of zero shows it was
            // placed exactly on the floor's surface.
            Assert.Equal(0f, bottom.position.y, 2);                         // its bottom point set on the floor
            Assert.Equal(-1f, bottom.forward.y, 2);
            var at = sticky.transform.position;
            // No frame is run, because a child transform follows its parent at once.
            floor.transform.position += Vector3.right;
            Assert.Equal(at + Vector3.right, sticky.transform.position);
        }

        [Fact]
        public void TheDoubleBarrelUpgradeFiresASpreadFromEachBarrelForOneShell()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // AddPrimaryUpgrade returns the upgrade and its shooter, set up on the shotgun with
            // two named muzzles.
            var (up, barrels) = PlayerRig.AddPrimaryUpgrade<StrafeDoubleBarrelShotGunShooter>(player, "StrafeShotgun", 8, "muzzle1", "muzzle2");
            // Four pellets per barrel at a 2-degree spread, so every pellet still hits the target
            // 10 units away.
            barrels.ProjectileCount = 4;
            barrels.ProjectileSpread = 2f;
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 10f));
            PlayerRig.Arm(player, "StrafeShotgun");
            up.SetPrimary(1);                                              // as the upgrade machine sets it

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton("Shoot", false);
            var pellets = Object.FindObjectsOfType<ShotgunBullet>();
            // The names are sorted, so the order returned by FindObjectsOfType does not matter.
            Assert.Equal(new[] { "muzzle1", "muzzle1", "muzzle1", "muzzle1", "muzzle2", "muzzle2", "muzzle2", "muzzle2" },
                pellets.Select(p => p.ForcedMuzzle.name).OrderBy(n => n));
            // One shell is spent for the eight pellets.
            Assert.Equal(7, events.CurrentWeaponAmmoCount.Get());
            Engine.RunFrames(30);
            Assert.Equal(20f, target.health);                              // all eight pellets of 10 strike
        }

        [Fact]
        public void TheTriShotUpgradeFiresItsCentreRoundStraightAndOneFromEachSideMuzzleAtTheSpread()
        {
            var player = WeaponTests.Player();
            var (up, tri) = PlayerRig.AddPrimaryUpgrade<MachinegunTriShotShooter>(player, "StrafeMachineGun", 30, "muzzleL", "muzzleR");
            tri.ProjectileCount = 3;
            tri.ProjectileSpread = 15f;
            tri.CrossHair = PlayerRig.Placeholder("CrossHair", 4);
            tri.CenterBullet = PlayerRig.Placeholder("CentreBullet", 0);
            var centre = tri.CenterBullet.AddComponent<ShotgunBullet>();
            centre.Damage = 20f; centre.Range = 100f; centre.bulletspeed = 200f;
            centre.m_ImpactPrefab = PlayerRig.Placeholder("BulletHole", 0);
            // This is the side offset at distance 10 for a 15-degree spread: 10 × tan 15° ≈ 2.68.
            // The outer targets are placed at x ±2.68.
            var side = 10f * Mathf.Tan(15f * Mathf.Deg2Rad);
            var targets = new[] { -side, 0f, side }.Select(x => WeaponTests.Target(new Vector3(x, 1.75f, 10.1f))).ToArray();
            // At 1.4 wide, each target catches only the round aimed at it.
            foreach (var t in targets) t.GetComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 0.2f);
            PlayerRig.Arm(player, "StrafeMachineGun");
            up.SetPrimary(1);

            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton("Shoot", false);
            var rounds = Object.FindObjectsOfType<ShotgunBullet>();
            // Only the side rounds carry a ForcedMuzzle; the centre round has none, so it is
            // filtered out here.
            Assert.Equal(new[] { "muzzleL", "muzzleR" }, rounds.Where(r => r.ForcedMuzzle != null).Select(r => r.ForcedMuzzle.name).OrderBy(n => n));
            Engine.RunFrames(30);
            // The centre target loses the centre round's 20 (100 − 20 = 80), and each side target
            // loses 8 (100 − 8 = 92).
            Assert.Equal(new[] { 92f, 80f, 92f }, targets.Select(t => t.health));
        }

        [Fact]
        public void ThePlasmaGunShowsItsCrosshairItsRoundsClimbTheWallBeforeThePlayerAndSpentItIsPutAway()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var gun = PlayerRig.AddPlasmaGun(player);
            // The wall stands 1.2 ahead, close enough for the rounds fired during the jump to hit
            // it.
            var wall = WeaponTests.Target(new Vector3(0f, 1.75f, 1.2f));
            PlayerRig.Arm(player, "StrafePlasmaGun");
            // The crosshair must be parented to the player's camera.
            Assert.Equal(player.GetComponentInChildren<Camera>().transform, gun.visibleCrosshair.transform.parent);

            // The plain jump is measured first, then the jump made while firing.
            float jump = Peak(player, false), climb = Peak(player, true);
            Assert.True(climb > jump + 0.2f, "jump " + jump + ", with the plasma " + climb);   // its rounds lift him up the wall
            Assert.Equal("Plasma", wall.lastDamage);
            Assert.True(wall.health < 100f && (100f - wall.health) % 12f == 0f, "wall " + wall.health);   // rounds of 12
            // The clip played is one of the three plasma sounds.
            Assert.Contains(gun.Audio.clip.name, new[] { "plasma1", "plasma2", "plasma3" });

            // Emptying the ammo starts the gun being put away.
            events.CurrentWeaponAmmoCount.Set(0);
            Engine.RunFrames(60);
            Assert.Equal(0, events.GetItemCount.Send("StrafePlasmaGun"));    // spent, swapped for its empty (thrown, it gives back the primary)
            Assert.Equal("StrafePlasmaGunNoAmmo", events.CurrentWeaponName.Get());
            // The == check relies on Unity's equality, since the destroyed crosshair compares
            // equal to null.
            Assert.True(gun.visibleCrosshair == null);
        }

        // the highest the player's feet reach in a jump, firing all the while or not
        static float Peak(GameObject player, bool shoot)
        {
            // Shoot is held for the whole jump when shoot is true.
            UnityEngine.Input.SetButton("Shoot", shoot);
            UnityEngine.Input.SetButton("Jump", true);
            // Jump is held for 2 frames, then released.
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Jump", false);
            float peak = 0f;
            // Over the next 90 frames the highest y is kept. Peak starts at 0, so a jump that
            // never rises above 0 returns 0.
            for (int i = 0; i < 90; i++) { Engine.RunFrames(1); peak = Mathf.Max(peak, player.transform.position.y); }
            UnityEngine.Input.SetButton("Shoot", false);
            // Thirty frames let the player land and the firing stop before the next measurement.
            Engine.RunFrames(30);
            return peak;
        }

        /// <summary>
        /// The LevelGenManager is added to an inactive object, so Unity does not call its Awake
        /// yet. The static reference is set before the player is built.
        /// </summary>
        static GameObject PlayerInLevel()
        {
            var level = new GameObject("LevelGen");
            level.SetActive(false);
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            return WeaponTests.Player();
        }
    }
}
