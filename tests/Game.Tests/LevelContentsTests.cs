using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelContentsTests : SceneTest
    {
        // The start's game scene at the given level (as `console setLevel` asks before it starts), Play pressed, run to its end.
        internal static LevelGenManager Run(int level)
        {
            LevelGenManager.forcedLevel = level;
            FirstScene.Load();
            Engine.RunFrames(400);
            StartTests.Press("Submit");
            var manager = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 3000 && manager.isGenerating; i++) Engine.RunFrames(1);
            Assert.False(manager.isGenerating);
            return manager;
        }

        static int Placed<T>() where T : Component { return Object.FindObjectsOfType<T>().Count(c => c.name.EndsWith("(Clone)")); }

        // Level 1 (Icarus) spawns its task's grunts, rifle soldiers and crates on the placed rooms' baked spots.
        [Fact]
        public void IcarusLevelSpawnsItsEnemiesAndCratesInItsRooms()
        {
            var manager = Run(1);
            var rooms = manager.CurrentGeoGenerator.CurrentlyPlacedNodes;
            Assert.InRange(Placed<Mitch_Controller>(), 3, 5);
            Assert.InRange(Placed<SoldierRifle_Controller>(), 2, 3);
            Assert.InRange(Placed<ScrapCrate>(), 1, 2);
            Assert.All(Object.FindObjectsOfType<Enemy_Controller>().Where(e => e.name.EndsWith("(Clone)")), e => Assert.Contains(rooms,
                r => r.GetComponent<BoxCollider>().bounds.Contains(e.transform.position)));
        }

        // Level 1's key card lies at the side branch's tail; touched, it opens the end room's door of its colour.
        [Fact]
        public void IcarusKeyCardOpensTheEndRoomsDoor()
        {
            Run(1);
            var card = Object.FindObjectsOfType<TestKeyCard>().Single(c => c.name.EndsWith("(Clone)"));
            var door = GameObject.Find("Blocker").GetComponent<KeyDoor>();
            Assert.True(door.BufferBlocker != null);
            StrafeMan_Controller.playerComponent.SetPosition(card.transform.position);
            Engine.RunFrames(120);
            Assert.True(card.PickedUp);
            Assert.True(door.BufferBlocker == null);
            Assert.True(door.GetComponentInChildren<ScriptedMovement>().transform.localPosition.y > 2f);
        }

        // The canyon's first level, reached as the teleporter does (the level unloaded, the next one built), places its
        // enemies early, so the level's scrap goes to them; one shot dead drops its share as scrap pieces.
        [Fact]
        public void CanyonEnemiesHoldTheLevelsScrapAndDropItWhenKilled()
        {
            var manager = Run(1);
            manager.UnloadLevelForTeleport();
            for (int i = 0; i < 3000 && manager.isUnloading; i++) Engine.RunFrames(1);
            LevelGenManager.CurrentLevel = 3;
            manager.BuildNextLevel();
            for (int i = 0; i < 3000 && manager.isGenerating; i++) Engine.RunFrames(1);
            var enemies = Object.FindObjectsOfType<Enemy_Controller>().Where(e => e.name.EndsWith("(Clone)")).ToList();
            Assert.Contains(enemies, e => e is Glutton2_Controller);
            Assert.InRange(enemies.Sum(e => e.scrapAmount), 3, 5);   // 975 to 1625 in units of 325

            var holder = enemies.OfType<Glutton2_Controller>().OrderByDescending(e => e.scrapAmount).First();
            var health = HealthHandler.getHandler(holder.gameObject);
            health.sendDamage(StrafeMan_Controller.playerGameObject, health, "Bullet", 10000f);
            Engine.RunFrames(2);
            Assert.True(holder.isDead);
            Assert.Equal(holder.scrapAmount, Object.FindObjectsOfType<Scrap>().Count(p => p.gameObject.activeInHierarchy));
        }

        // The start's player holds the upgraded fires: with the shotgun in hand, the console's setPrimary 1 picks the
        // double barrel (as the upgrade machine does) and setPrimary 0 the gun's own fire again.
        [Fact]
        public void ConsoleSetPrimaryPicksTheShotgunsDoubleBarrel()
        {
            Run(1);
            var player = StrafeMan_Controller.playerGameObject;
            PlayerRig.Arm(player, "StrafeShotgun");
            var gun = player.GetComponentInChildren<UpgradeWeaponTypes>();
            Tilde.DebugConsole.RunCommand("setPrimary 1");
            Assert.True(gun.GetComponent<StrafeDoubleBarrelShotGunShooter>().enabled);
            Assert.False(gun.GetComponent<StrafeShotGunShooter>().enabled);
            Tilde.DebugConsole.RunCommand("setPrimary 0");
            Assert.False(gun.GetComponent<StrafeDoubleBarrelShotGunShooter>().enabled);
        }
    }
}
