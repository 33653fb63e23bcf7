/*
 * Drives player items and secondary weapons through simulated input. Each test builds a player
 * with the WeaponTests or PlayerRig helpers, adds what the item needs, then presses or holds
 * buttons while Engine steps frames. It judges the result by health, ammo, HUD icons and spawned
 * objects. Shoot and Press hold a button for a set number of frames before releasing it, and
 * PlayerInLevel and Item supply an idle level generator and ground pickups. Order matters in
 * places: the primary is chosen after the player has started, and each pickup gets frames to be
 * taken before the next is placed.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class PlayerItemTests : SceneTest
    {
        /// <summary>
        /// Holds Shoot down for the given number of frames and releases it afterwards, so the
        /// button is up again when the caller goes on.
        /// </summary>
        static void Shoot(int frames)
        {
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(frames);
            UnityEngine.Input.SetButton("Shoot", false);
        }

        [Fact]
        public void AfterTheClubBreaksTheChosenPrimaryIsWieldedAndFires()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            // The no-ammo generic shotgun is added as a swinging weapon; arming it last makes it
            // the weapon wielded for the first shot.
            PlayerRig.AddSwingingGun(player, "StrafeGenericShotgunNoAmmo");
            var target = WeaponTests.Target(new Vector3(0f, 1.75f, 2.5f));
            PlayerRig.Arm(player, "StrafeShotgun");
            // the primary is chosen after the player's Start, which clears it (chosen before, the club falls back to no weapon)
            player.GetComponent<StrafeMan_Controller>().PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            PlayerRig.Arm(player, "StrafeGenericShotgunNoAmmo");

            // The first shot is a swing of that weapon: the test expects it to leave the target at
            // 25 and then hand over to the chosen primary, already wielded.
            Shoot(2);
            Engine.RunFrames(60);
            Assert.Equal(25f, target.health);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.True(events.CurrentWeaponWielded.Get());
            // A second shot, now from the shotgun, must lower the target again and leave 7 in its
            // ammo count.
            Shoot(2);
            Engine.RunFrames(20);
            Assert.Equal(7, events.CurrentWeaponAmmoCount.Get());
            Assert.True(target.health < 25f, "health " + target.health);
            // the weapon-key strip marks the primary as held and selected, the spent club as gone
            var keys = Object.FindObjectOfType<GunKeysUI>();
            var icon = keys.WeaponIcons["StrafeShotgun"];
            Assert.Same(icon.GetComponent<WeaponUI>().active, icon.GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Equal(0.2f, keys.WeaponIcons["StrafeGenericShotgun"].GetComponent<UnityEngine.UI.Image>().color.a);
        }

        [Fact]
        public void CrouchingHalvesThePlayerAndALowCeilingKeepsHimDownUntilHeWalksOut()
        {
            var player = WeaponTests.Player();
            var cc = player.GetComponent<CharacterController>();
            var ceiling = new GameObject("Ceiling");
            ceiling.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 4f);
            ceiling.transform.position = new Vector3(0f, 1.35f, 4f);   // its underside 1.1 up, from z 2 to 6
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Crouch", true);
            Engine.RunFrames(2);
            // Two frames of Crouch bring the controller from its standing 1.8 down to 0.9, which
            // fits under the ceiling's 1.1 underside.
            Assert.Equal(0.9f, cc.height);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            // Walks forward until the player is at z 4, the middle of the ceiling's 2 to 6 span;
            // the loop gives up after 300 frames.
            for (int i = 0; i < 300 && player.transform.position.z < 4f; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            UnityEngine.Input.SetButton("Crouch", false);
            // Crouch is released under the ceiling, where standing to 1.8 would not fit below 1.1,
            // so the height must stay 0.9.
            Engine.RunFrames(10);
            Assert.Equal(0.9f, cc.height);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            // Walks on to z 7, a unit past the ceiling's far edge at 6, where there is room to
            // stand.
            for (int i = 0; i < 300 && player.transform.position.z < 7f; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(2);
            Assert.Equal(1.8f, cc.height);
            Assert.Equal(0f, player.transform.position.y, 1);
        }

        // the player in a level (whose generator, kept idle, the items read)
        static GameObject PlayerInLevel()
        {
            // The object is deactivated before the manager is added, so Unity calls none of its
            // Awake, Start or Update; the static reference is set by hand instead.
            var level = new GameObject("LevelGen");
            level.SetActive(false);
            LevelGenManager.TheLevelGenManager = level.AddComponent<LevelGenManager>();
            return WeaponTests.Player();
        }


        /// <summary>
        /// Builds a ground pickup of one unit at the given point, using the same string for item
        /// name and description with description display off; the tests place it at the player's
        /// position to have it taken.
        /// </summary>
        static InventoryItem Item(string name, Vector3 at, bool consumable = false)
        {
            var go = new GameObject(name);
            go.transform.position = at;
            var item = go.AddComponent<InventoryItem>();
            item.ItemName = name; item.Quantity = 1; item.consumable = consumable; item.allowDescription = false; item.usingIcarusRail = false;
            item.Description = name;
            return item;
        }

        [Fact]
        public void ConsumablesCycleWithTheItemKeysAndASqueezedBloodBagHealsThenGivesBackTheGun()
        {
            var player = PlayerInLevel();
            var icons = PlayerRig.AddConsumables(player);
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            var consumables = player.GetComponent<ConsumablesController>();
            PlayerRig.Arm(player, "StrafeShotgun");
            // Each pickup gets two frames to be taken before the next is placed, and the row must
            // then list them in pickup order.
            Item("StrafeBloodbag", player.transform.position);
            Engine.RunFrames(2);
            Item("StrafeTripBomb", player.transform.position);
            Engine.RunFrames(2);
            Assert.Equal(new[] { "StrafeBloodbag", "StrafeTripBomb" }, icons.actives.ConvertAll(a => a.name));

            // The first NextItem swaps the shotgun out for the blood bag, keeps the shotgun's name
            // to return to, and lights the bag's icon with its On material.
            Press("NextItem");
            Assert.Equal("StrafeBloodbag", events.CurrentWeaponName.Get());
            Assert.Equal("StrafeShotgun", consumables.prevWeaponName);
            Assert.Equal("StrafeBloodbagOn", icons.actives[0].GetComponent<MeshRenderer>().material.name);
            // A second press moves to the trip bomb and turns the bag's icon back to its plain
            // material; a third wraps around to the bag.
            Press("NextItem");
            Assert.Equal("StrafeTripBomb", events.CurrentWeaponName.Get());
            Assert.Equal("StrafeBloodbag", icons.actives[0].GetComponent<MeshRenderer>().material.name);
            Press("NextItem");
            Assert.Equal("StrafeBloodbag", events.CurrentWeaponName.Get());

            var health = player.GetComponent<HealthHandler>();
            // Holding Shoot for 180 frames uses the bag: health goes from 40 to 90, and the
            // shotgun is wielded again.
            health.health = 40f;
            Press("Shoot", 180);
            Assert.Equal(90f, health.health);
            Assert.Equal("StrafeShotgun", events.CurrentWeaponName.Get());
            Assert.Equal(0, events.GetItemCount.Send("StrafeBloodbag"));     // its last charge spent, the bag leaves the row
            Assert.Equal(new[] { "StrafeTripBomb" }, icons.actives.ConvertAll(a => a.name));
        }

        [Fact]
        public void APickedUpItemShowsItsHudIconWhichLightsWhileTheItemIsInUse()
        {
            var player = PlayerInLevel();
            // Registers a HUD icon for the boots under the double-jump use case; the row stays
            // empty until the boots are picked up.
            PlayerRig.AddItemIcon(player, "DoubleJumpBoots", ItemIconController.useCase.DoubleJump);
            Engine.RunFrames(30);
            var icons = Object.FindObjectOfType<ItemIconController>();
            Assert.Empty(icons.actives);
            Item("DoubleJumpBoots", player.transform.position);
            Engine.RunFrames(2);
            var icon = Assert.Single(icons.actives);
            Assert.Equal("DoubleJumpBoots", icon.GetComponent<MeshRenderer>().sharedMaterial.name);
            Assert.Contains(icons.statsScreen.items, i => i.inventoryString == "DoubleJumpBoots");
            // An alpha of 0.3 is the dim state of an item held but not in use.
            Assert.Equal(0.3f, icon.GetComponent<MeshRenderer>().material.color.a, 2);

            Press("Jump", 10);
            Press("Jump", 1);                 // the boots' second jump, in the air
            // The second jump puts the boots in use, lighting the icon to full alpha.
            Assert.Equal(1f, icon.GetComponent<MeshRenderer>().material.color.a, 2);
        }

        // With the ground pound item, Jump held in the air for half a second pounds: landing sets off its blast once.
        [Fact]
        public void TheGroundPoundHeldInTheAirSetsOffItsBlastOnLanding()
        {
            var player = PlayerInLevel();
            var man = player.GetComponent<StrafeMan_Controller>();
            // The blast object is named GroundPoundBlast, so each spawn shows up as a
            // GroundPoundBlast(Clone) that can be counted at the end.
            man.GroundPoundExplosion = PlayerRig.Placeholder("GroundPoundBlast", 0);
            var inv = player.GetComponent<vp_SimpleInventory>();
            // The inventory gets a GroundPound type it may hold one of, and its status dictionary
            // is nulled with it; the count check below confirms the pickup was then recorded.
            inv.m_ItemTypes.Add(new vp_SimpleInventory.InventoryItemStatus { Name = "GroundPound", CanHave = 1 });
            inv.m_ItemStatusDictionary = null;
            Item("GroundPound", player.transform.position);
            Engine.RunFrames(30);
            Assert.Equal(1, man.myEventHandler.GetItemCount.Send("GroundPound"));

            // Moved 8 units up so there is time in the air; the two frames let the move take
            // effect before Jump is pressed.
            man.SetPosition(new Vector3(0f, 8f, 0f));
            Engine.RunFrames(2);
            Press("Jump", 1);                 // a fresh press in the air
            UnityEngine.Input.SetButton("Jump", true);
            // Jump stays held through the fall, for at most 300 frames, until the controller
            // reports ground; exactly one blast clone is expected after landing.
            for (int i = 0; i < 300 && !man.Grounded; i++) Engine.RunFrames(1);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Jump", false);
            Engine.RunFrames(30);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "GroundPoundBlast(Clone)");
        }

        [Fact]
        public void AClusterBombSplitsOnTheSecondPressIntoBombletsThatBurstOnWhatTheyStrike()
        {
            var player = WeaponTests.Player();
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            PlayerRig.AddClusterBombs(player, "StrafeMachineGun");
            var wall = WeaponTests.Target(new Vector3(0f, 1.5f, 6f));
            PlayerRig.Arm(player, "StrafeMachineGun");

            // Ten frames of Secondary throw one root bomb that has already travelled past z 1.
            Press("Secondary", 10);
            var bomb = Object.FindObjectOfType<ClusterBomb>();
            Assert.True(bomb.root && bomb.transform.position.z > 1f);
            Assert.Equal(12, events.CurrentWeaponAmmoCount.Get());    // 60 % of the clip of 30
            Press("Secondary", 1);                                     // splits, and fires nothing new
            var bomblets = Object.FindObjectsOfType<ClusterBomb>();
            // The split leaves two bomblets, none of them a root, and the ammo count unchanged at
            // 12.
            Assert.Equal(2, bomblets.Length);
            Assert.All(bomblets, b => Assert.False(b.root));
            Assert.Equal(12, events.CurrentWeaponAmmoCount.Get());
            // Within 60 frames the bomblets have burst and been removed, and the wall has taken
            // damage recorded as Cluster Bomb.
            Engine.RunFrames(60);
            Assert.Empty(Object.FindObjectsOfType<ClusterBomb>());
            Assert.True(wall.health < 100f, "wall " + wall.health);
            Assert.Equal("Cluster Bomb", wall.lastDamage);
        }

        [Fact]
        public void DyingInTheSpeedZoneRespawnsThePlayerAtItsStartWhole()
        {
            // A fresh run is started and the speed zone entered through SpeedzoneRunTests' helper
            // before the player is armed and moved to the zone's teleporter trigger.
            NextRun.Start();
            var zone = SpeedzoneRunTests.EnterSpeedzone();
            PlayerRig.Arm(StrafeMan_Controller.playerGameObject, "StrafeShotgun");
            StrafeMan_Controller.playerComponent.SetPosition(zone.TriggerTeleporter.transform.position);
            Engine.RunFrames(10);
            var man = StrafeMan_Controller.playerComponent;
            var health = man.GetComponent<HealthHandler>();
            // 1000 Fire damage, far past the 100 health, kills the player outright.
            health.sendDamage(man.gameObject, health, "Fire", 1000f);
            for (int i = 0; i < 3000 && health.health <= 0f; i++) Engine.RunFrames(1);   // dead: the stats screen and its blood wipe

            // After the respawn, health and shield are both back at 100 and the player stands
            // exactly on the zone's StartingPositionPlaceholder.
            Assert.Equal(100f, health.health);
            Assert.Equal(100f, man.myEventHandler.Shield.Get());
            Assert.False(zone.InGame);                                        // the run is over, its zone ready for the next
            Assert.Equal(zone.StartingPositionPlaceholder.transform.position, man.transform.position);
        }

        [Fact]
        public void TheBlackHoleProbeSticksToAWallAndTheHoleOpenedThereCrushesTheEnemiesInReach()
        {
            var player = WeaponTests.Player();
            PlayerRig.AddBlackHoles(player, "StrafeMachineGun");
            EnemyPrefabs.JoinPlayer(player);
            var wall = WeaponTests.Target(new Vector3(0f, 1.75f, 10f));
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(2f, 0f, 8f));
            enemy.SetActive(true);
            PlayerRig.Arm(player, "StrafeMachineGun");

            // Thirty frames of Secondary fire a probe that ends up parented to the wall it struck.
            Press("Secondary", 30);
            var probe = Object.FindObjectOfType<BlackHoleProbe>();
            Assert.Equal(wall.transform, probe.transform.parent);
            Press("Secondary", 10);                                   // one probe at a time
            Assert.Single(Object.FindObjectsOfType<BlackHoleProbe>());
            // One frame of the right mouse button opens the black hole.
            UnityEngine.Input.SetMouseButton(1, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetMouseButton(1, false);
            Assert.NotNull(Object.FindObjectOfType<BlackHole>());
            // After 90 frames the hole has closed and the enemy near the wall is dead, its last
            // damage recorded as BlackHole.
            Engine.RunFrames(90);
            Assert.Null(Object.FindObjectOfType<BlackHole>());
            var hh = enemy.GetComponent<HealthHandler>();
            Assert.True(hh.health <= 0f, "enemy " + hh.health);
            Assert.Equal("BlackHole", hh.lastDamage);
        }
    }
}
