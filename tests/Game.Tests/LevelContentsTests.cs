using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelContentsTests : SceneTest
    {
        // The start's game scene at the given level (as `console setLevel` asks before it starts), Play pressed, run to its end;
        // a seed, from the save folder's seeds.txt as the game reads it, fixes the layout for a test that needs a given room.
        internal static LevelGenManager Run(int level, string seed = null)
        {
            LevelGenManager.forcedLevel = level;
            if (seed != null) System.IO.File.WriteAllText(Application.persistentDataPath + "/seeds.txt", seed);
            FirstScene.Load();
            Engine.RunFrames(400);
            StartTests.Press("Submit");
            var manager = LevelGenManager.TheLevelGenManager;
            for (int i = 0; i < 30000 && manager.isGenerating; i++) Engine.RunFrames(1);   // steps run on a slice of real time: a loaded machine takes more frames
            Assert.False(manager.isGenerating);
            return manager;
        }

        // The canyon's first level (or the level after the given one), reached as the teleporter does: the level unloaded,
        // the next one built.
        internal static void Canyon(LevelGenManager manager, int before = 3)
        {
            manager.UnloadLevelForTeleport();
            for (int i = 0; i < 30000 && manager.isUnloading; i++) Engine.RunFrames(1);
            LevelGenManager.CurrentLevel = before;
            manager.BuildNextLevel();
            for (int i = 0; i < 30000 && manager.isGenerating; i++) Engine.RunFrames(1);   // steps run on a slice of real time: a loaded machine takes more frames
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

        // Level 1's plain key card lies at the side branch's tail; touched, it opens the end room's door of its colour (the
        // door of Icarus Four's vendor room).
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
            Canyon(manager);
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

        // Icarus's rooms hold their grunt under a SECTR spawner: started with the room, it holds the level's scrap; the
        // player come into its room, looking at the spawner, lets it out, and dead it drops that scrap as pieces.
        [Fact]
        public void IcarusRoomGruntHeldByItsSpawnerHoldsScrapAndDropsIt()
        {
            Run(1, "1");
            var spawner = Object.FindObjectsOfType<SectrSpawner>().Where(s => s.Armed && s.transform.GetChild(0).GetComponent<Mitch_Controller>() != null)   // a grunt's, not a drone's
                .OrderByDescending(s => s.transform.GetChild(0).GetComponent<Mitch_Controller>().scrapAmount).First();
            var holder = spawner.transform.GetChild(0).GetComponent<Mitch_Controller>();
            Assert.False(holder.gameObject.activeSelf);
            Assert.True(holder.scrapAmount > 0);
            LevelEnemyContents.StandBefore(spawner.gameObject);
            Engine.RunFrames(2);
            Assert.True(holder.gameObject.activeInHierarchy);
            var player = StrafeMan_Controller.playerComponent.myEventHandler;
            int scrap = player.GetItemCount.Send("Scrap");
            var health = HealthHandler.getHandler(holder.gameObject);
            health.sendDamage(StrafeMan_Controller.playerGameObject, health, "Bullet", 10000f);
            Engine.RunFrames(2);
            Assert.True(holder.isDead);
            Assert.Equal(holder.scrapAmount, Object.FindObjectsOfType<Scrap>().Count(p => p.gameObject.activeInHierarchy)
                + (player.GetItemCount.Send("Scrap") - scrap) / 75);   // dropped, or already walked into by the player 3 m away
        }

        // From the start: the shotgun taken in the hub, reloaded from the shared Ammo; in the canyon the player stands
        // before the glutton holding the most scrap and fires until it dies: its scrap falls as pieces.
        [Fact]
        public void HubShotgunKillsACanyonEnemyThatDropsItsScrap()
        {
            var manager = Run(1, "1");
            StrafeMan_Controller.playerComponent.SetPosition(GameObject.Find("ShotgunChoice").transform.position);
            Engine.RunFrames(30);
            Canyon(manager);
            StartTests.Press("Reload", 60);
            var hud = StrafeMan_Controller.playerComponent.HudGameObject.GetComponent<HudAnimator>();
            Assert.Equal(8, hud.LoadedAmmo.Num);

            var holder = Object.FindObjectsOfType<Glutton2_Controller>().Where(e => e.name.EndsWith("(Clone)")).OrderByDescending(e => e.scrapAmount).First();
            if (holder.scrapAmount == 0)   // the level's draws (which vary with the frames its steps took) gave the gluttons none: one share moved to it
            {
                var other = Object.FindObjectsOfType<Enemy_Controller>().First(e => e.scrapAmount > 0);
                other.scrapAmount--;
                holder.scrapAmount++;
            }
            var player = StrafeMan_Controller.playerComponent.myEventHandler;
            int scrap = player.GetItemCount.Send("Scrap");
            UnityEngine.Input.SetButton("Shoot", true);
            for (int i = 0; i < 900 && !holder.isDead; i++)
            {
                if (i % 45 == 0) LevelEnemyContents.StandBefore(holder.gameObject);
                if (hud.LoadedAmmo.Num == 0) StartTests.Press("Reload", 40);   // the clip spent: reloaded from the Ammo
                Engine.RunFrames(1);
            }
            UnityEngine.Input.SetButton("Shoot", false);
            Assert.True(holder.isDead);
            Assert.True(hud.LoadedAmmo.Num + hud.ClipCount.Num < 50);   // shots spent from the Ammo
            Assert.Equal(holder.scrapAmount, Object.FindObjectsOfType<Scrap>().Count(p => p.gameObject.activeInHierarchy)
                + (player.GetItemCount.Send("Scrap") - scrap) / 75);   // dropped, or already walked into by the player
        }

        // The canyon's monster closets, picked by the level's closet spawner, hide the zone's gluttons on their baked spots.
        [Fact]
        public void CanyonClosetsHideTheirGluttons()
        {
            Canyon(Run(1, "1"));
            var closets = Object.FindObjectsOfType<MonsterCloset>().Where(c => c.myInsides.Count > 0).ToList();
            Assert.NotEmpty(closets);
            Assert.All(closets, c => Assert.Equal(LevelMonsterClosetSpawner.ClosetTypes.DeathOrPickup, c.TypeOfTrigger));
            Assert.All(closets.SelectMany(c => c.myInsides), g => { Assert.NotNull(g.GetComponent<Glutton2_Controller>()); Assert.False(g.activeSelf); });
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
