/*
 * Tests single game scripts apart from a full scene. PluginsPlayer builds a minimal player and
 * registers it in StrafeMan_Controller's static references; Clear undoes that when each test is
 * disposed. Each test builds its objects inactive, wires their fields, and only then activates
 * them, so the scripts wake with their references in place. It then steps Engine by frames or
 * seconds before asserting on health, stats, positions or queries.
 */
using System;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The player as far as these jobs look at it: its event handler, health and stat tracking on the root, a camera
    // looking down +z, and the StrafeMan_Controller kept on an inactive child (its own start is the player job's).
    static class PluginsPlayer
    {
        public static StrafeMan_Controller Make(Vector3 position)
        {
            var root = new GameObject("Player");
            root.transform.position = position;
            var events = root.AddComponent<vp_FPPlayerEventHandler>();
            var health = root.AddComponent<HealthHandler>();
            root.AddComponent<StatTracking>();
            var cam = new GameObject("Camera");
            cam.transform.SetParent(root.transform, false);
            var body = new GameObject("Body");
            // The body is deactivated before the controller is added, so the controller's Awake
            // and Start never run; its references are filled in by hand below.
            body.SetActive(false);
            body.transform.SetParent(root.transform, false);
            var player = body.AddComponent<StrafeMan_Controller>();
            player.myEventHandler = events;
            player.hh = health;
            player.myCameraComponent = cam.AddComponent<Camera>();
            // All three static player references point at this one player; Clear resets them after
            // each test so no later test finds one left over.
            StrafeMan_Controller.OriginalStrafeman = player;
            StrafeMan_Controller.playerComponent = player;
            StrafeMan_Controller.playerGameObject = root;
            return player;
        }

        public static void Clear()
        {
            StrafeMan_Controller.OriginalStrafeman = null;
            StrafeMan_Controller.playerComponent = null;
            StrafeMan_Controller.playerGameObject = null;
        }
    }

    public class PluginJobTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Clears the static player references first, then runs the scene's own Dispose.
        /// </summary>
        void IDisposable.Dispose() { PluginsPlayer.Clear(); Dispose(); }

        [Fact]
        public void ArmourTakesTheHitsAndBreaksOffAfterItsTimer()
        {
            PluginsPlayer.Make(Vector3.zero);
            var enemy = new GameObject("Enemy").AddComponent<HealthHandler>();
            var armourObject = new GameObject("Helmet");
            // The armour is built inactive so its health and proxy are wired before it wakes.
            armourObject.SetActive(false);
            var armourHealth = armourObject.AddComponent<HealthHandler>();
            armourHealth.health = 20f;
            var armour = armourObject.AddComponent<ArmorBreak>();
            armour.myHealth = armourHealth;
            armour.myHealthProxy = enemy;
            armourObject.SetActive(true);
            Engine.RunFrames(1);

            var shooter = new GameObject("Shooter");
            // The armour holds 20: the first 15-point hit leaves the enemy at 100, and the second
            // empties the armour to 0 while none of the 10 beyond it reaches the enemy.
            enemy.sendDamage(shooter, enemy, "Bullet", 15f);
            Assert.Equal(100f, enemy.health);
            enemy.sendDamage(shooter, enemy, "Bullet", 15f);
            Assert.Equal(0f, armourHealth.health);
            Assert.Equal(100f, enemy.health);

            // The broken armour lasts past 0.1 s but is gone by 0.2 s, after which hits land on
            // the enemy: 100 − 15 = 85.
            Engine.RunSeconds(0.1f);
            Assert.True(armourObject != null);
            Engine.RunSeconds(0.1f);
            Assert.True(armourObject == null);
            enemy.sendDamage(shooter, enemy, "Bullet", 15f);
            Assert.Equal(85f, enemy.health);
        }

        [Fact]
        public void PlayerStatEventsReachStatTrackingAndOnlyGainsFeedTheTotals()
        {
            var events = PluginsPlayer.Make(Vector3.zero).myEventHandler;
            Engine.RunFrames(1);

            // HitsThisLevel goes 0 → 1 → 3 and the total grows by each gain, 1 + 2 = 3; the reset
            // to 0 adds nothing and the step back to 1 adds 1, giving 4.
            events.HitsThisLevel.Set(events.HitsThisLevel.Get() + 1);
            events.HitsThisLevel.Set(events.HitsThisLevel.Get() + 2);
            Assert.Equal(3, events.TotalHits.Get());
            events.HitsThisLevel.Set(0);
            events.HitsThisLevel.Set(1);
            Assert.Equal(1, events.HitsThisLevel.Get());
            Assert.Equal(4, events.TotalHits.Get());

            // Kills going from 0 to 4 feed TotalKills the same way.
            events.KillsThisLevel.Set(4);
            Assert.Equal(4, events.TotalKills.Get());
        }

        [Fact]
        public void InteractPressSlidesTheButtonInAndUnlocksTheDoor()
        {
            PluginsPlayer.Make(Vector3.zero);
            var doorObject = new GameObject("MerchantDoor");
            doorObject.SetActive(false);
            var door = doorObject.AddComponent<MerchantTriggers>();
            var button = new GameObject("DoorButton");
            button.SetActive(false);
            button.transform.position = new Vector3(0, 1, 3);
            // The tween slides the button from z 3 to 3.2 over 0.25 s; with autoPlay off it stays
            // at 3 until the press plays it.
            var tween = button.AddComponent<DOTweenAnimation>();
            tween.animationType = DOTweenAnimationType.LocalMove;
            tween.endValueV3 = new Vector3(0, 1, 3.2f);
            tween.duration = 0.25f;
            tween.autoPlay = false;
            var unlock = button.AddComponent<BurbsDoorUnlock>();
            unlock.door = door;
            button.SetActive(true);
            Engine.RunFrames(2);
            Assert.Equal(3f, button.transform.localPosition.z, 3);

            // One frame of Interact must both set the merchant door's flags and start the tween;
            // 0.3 s later, past the 0.25 s duration, the parentless button sits at 3.2.
            UnityEngine.Input.SetButton("Interact", true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton("Interact", false);
            Assert.True(door.MerchantHappy && door.SuccessfullyRobbed);
            Engine.RunSeconds(0.3f);
            Assert.Equal(3.2f, button.transform.localPosition.z, 3);
        }

        [Fact]
        public void DamageGateTaskHoldsOffHitsUntilTheTreesThresholdIsMet()
        {
            PluginsPlayer.Make(Vector3.zero);
            var enemyObject = new GameObject("Enemy");
            enemyObject.SetActive(false);
            var health = enemyObject.AddComponent<HealthHandler>();
            var controller = enemyObject.AddComponent<Enemy_Controller>();
            controller.myHealth = health;
            var treeObject = new GameObject("Brain");
            treeObject.SetActive(false);
            var tree = treeObject.AddComponent<BehaviorTree>();
            // The tree's Threshold (25) and Enemy variables are shared by name with the task's
            // fields, so the task reads them from the tree.
            tree.SetVariable("Threshold", new SharedInt());
            tree.SetVariableValue("Threshold", 25);
            tree.SetVariable("Enemy", new SharedEnemyController { Value = controller });
            tree.GetBehaviorSource().RootTask = new AccumulatedDamage
            {
                EnemyController = new SharedEnemyController { Name = "Enemy", IsShared = true },
                DamageNeeded = new SharedInt { Name = "Threshold", IsShared = true }
            };
            treeObject.SetActive(true);
            Engine.RunFrames(2);

            var shooter = new GameObject("Shooter");
            // 10 and then 20 add up to 30, past the threshold of 25, yet neither hit lowers
            // health; only the next 10 lands, taking it to 90.
            health.sendDamage(shooter, health, "Bullet", 10f);
            health.sendDamage(shooter, health, "Bullet", 20f);
            Assert.Equal(100f, health.health);
            health.sendDamage(shooter, health, "Bullet", 10f);
            Assert.Equal(90f, health.health);
        }

        [Fact]
        public void EnemyPathAsksItsSeekerForAPathToTheTargetAndTurnsAlongIt()
        {
            var target = new GameObject("Target");
            target.transform.position = new Vector3(0, 0, 20);
            var enemy = new GameObject("Enemy");
            enemy.SetActive(false);
            enemy.AddComponent<Seeker>();
            var path = enemy.AddComponent<Enemy_Path>();
            path.target = target.transform;
            // The enemy starts at the origin facing +x (yaw 90), with the target 20 units away
            // along +z.
            enemy.transform.rotation = Quaternion.Euler(0, 90, 0);
            enemy.SetActive(true);
            Engine.RunSeconds(1f);

            // After a second the path must run from the origin to the target, the direction must
            // point along +z, and the enemy must have turned to within 10° of yaw 0.
            Assert.NotNull(path.CurrentPath);
            var points = path.CurrentPath.vectorPath;
            Assert.Equal(Vector3.zero, points[0]);
            Assert.Equal(target.transform.position, points[points.Count - 1]);
            Assert.True(path.TargetDirection.z > 0 && Mathf.Abs(path.TargetDirection.x) < 0.01f);
            Assert.InRange(Mathf.DeltaAngle(enemy.transform.eulerAngles.y, 0), -10f, 10f);
        }

        [Fact]
        public void StrafeManagerTracksWhichSectorThePlayerIsIn()
        {
            var player = PluginsPlayer.Make(new Vector3(2, 1, 2));
            StrafeManager._Instantiate();
            var room = new GameObject("Room");
            room.SetActive(false);
            // The 10 × 4 × 10 box centred on the origin spans x and z from −5 to 5, so the player
            // at (2, 1, 2) is inside it and at x 20 is outside.
            room.AddComponent<BoxCollider>().size = new Vector3(10, 4, 10);
            var sector = room.AddComponent<SECTR_Sector>();
            room.SetActive(true);
            Engine.RunFrames(2);
            Assert.True(StrafeManager.IsPlayerWithinSector(sector));

            StrafeMan_Controller.playerGameObject.transform.position = new Vector3(20, 1, 2);
            Engine.RunFrames(2);
            Assert.False(StrafeManager.IsPlayerWithinSector(sector));
        }

        // The room's octree (made as FinalizePlacement makes it) answers the spawn spacing checks of the enemies' spawn tests.
        [Fact]
        public void RoomOctreeKeepsSpawnsApartByTheirTypesDistance()
        {
            var roomObject = new GameObject("Room");
            roomObject.SetActive(false);
            var room = roomObject.AddComponent<LevelNode1>();
            room.RuntimeSpawnables = new System.Collections.Generic.Dictionary<Type, System.Collections.Generic.List<GameObject>>();
            // An octree 30 wide around the origin with a minimum node size of 0.5; the turret at
            // (4, 0, 4) is then handed to the room by giveOwner under its type.
            room.myOctree = new PointOctree<GameObject>(30f, Vector3.zero, 0.5f);
            var turret = new GameObject("Turret");
            turret.SetActive(false);
            turret.transform.position = new Vector3(4, 0, 4);
            turret.AddComponent<Turret_Controller>();
            room.giveOwner(typeof(Turret_Controller), turret);

            var types = new[] { typeof(Turret_Controller), typeof(Glutton_Controller) };
            // The point (5, 0, 5) lies about 1.41 from the turret, so a required turret spacing of
            // 3 fails and one of 1 passes; (−8, 0, −8), about 17 away, passes even at 3.
            Assert.False(room.HasSufficientSpace(new Vector3(5, 0, 5), types, new[] { 3f, 1f }));
            Assert.True(room.HasSufficientSpace(new Vector3(5, 0, 5), types, new[] { 1f, 3f }));
            Assert.True(room.HasSufficientSpace(new Vector3(-8, 0, -8), types, new[] { 3f, 3f }));
        }
    }
}
