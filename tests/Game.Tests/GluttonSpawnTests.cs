using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GluttonSpawnTests : SceneTest
    {
        static readonly string[] Rooms = { "Start", "End", "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room", "Closet" };

        // The level's player as the enemies find it (its sounds' enemy mixer, the object its Awake names), kept away.
        static GameObject JoinPlayer()
        {
            var player = StrafeMan_Controller.playerGameObject = StrafeMan_Controller.playerComponent.gameObject;
            player.AddComponent<PlayerSounds>();
            EnemyPrefabs.JoinPlayer(player);
            player.transform.position = Vector3.down * 1000;
            return player;
        }

        // Every room prefab holds glutton spots baked on its floor (its section builder holds no closet there).
        static GameObject FurnishGluttons()
        {
            JoinPlayer();
            var glutton = MurderArena.Glutton();
            glutton.GetComponent<Enemy_Controller>().DropChance = 0.5f;   // the prefab's scrap drop chance
            foreach (var name in Rooms)
                LevelRooms.Furnishings[name] = room => { room.gameObject.AddComponent<LevelNodeSectionBuilder>(); LevelRooms.BakeSpawner(room, glutton, 3f); };
            return glutton;
        }

        // A canyon level: the early spawner places its task's gluttons on baked spots before the graph scan, the enemy
        // spawner its own after it, and hands the level's scrap (325 a unit) and credits (5, 10, 10 for a holder's units,
        // over at most its credit drops) to the enemies in the level.
        [Fact]
        public void CanyonLevelSpawnsGluttonsOnBakedSpotsAndHandsThemTheLevelsScrapAndCredits()
        {
            var manager = LevelHost.NewManager("1234", 4);
            var glutton = FurnishGluttons();
            manager.EarlySpawnablesForPathing[3].ToSpawnInLevel.Add(new SpawnTask(glutton, 3, 3));
            var spawning = manager.EnemySpawner[3];
            spawning.ToSpawnInLevel.Add(new SpawnTask(glutton, 2, 2));
            spawning.scrapMin = 650; spawning.scrapMax = 651;
            spawning.creditsMin = 25; spawning.creditsMax = 26;
            spawning.creditDropsMin = 2; spawning.creditDropsMax = 3;
            var spots = new List<Vector3>();
            LevelGenManager.SubscribeToStep("Early Spawnable", () => spots.AddRange(Object.FindObjectsOfType<Spawner1>()
                .SelectMany(s => s.AllSpawns).Select(s => s.GetPositionInRoom())));
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var gluttons = Object.FindObjectsOfType<Glutton2_Controller>();
            Assert.Equal(5, gluttons.Length);
            Assert.All(gluttons, g => Assert.Contains(spots, p => Vector3.Distance(p, g.transform.position) < 0.01f));
            Assert.Equal(2, gluttons.Sum(g => g.scrapAmount));
            var holders = gluttons.Where(g => g.creditsAmount > 0).ToList();
            Assert.InRange(holders.Count, 1, 2);
            Assert.InRange(holders.Sum(g => new[] { 0, 5, 15, 25 }[g.creditsAmount]), 25, 34);
        }

        // Every room prefab holds an empty closet with its glutton spots baked in the closet's section.
        static LevelGenManager ClosetLevel(string seed = "1234", int level = 1, int firstPass = 3, int secondPass = 1, System.Type geoType = null)
        {
            LevelPopulation.Register();
            foreach (var name in Rooms)
                LevelRooms.Furnishings[name] = room => { MurderArena.Closet(room); room.GetComponentInChildren<MonsterCloset>().TypeOfTrigger = LevelMonsterClosetSpawner.ClosetTypes.None; };
            return LevelHost.NewManager(seed, level, firstPass, secondPass, geoType);
        }

        // The level's closet spawner: its number of closets, each filled with the level's gluttons.
        static LevelMonsterClosetSpawner FurnishClosets(LevelGenManager manager, int count)
        {
            var spawner = manager.MonsterClosetGenerator[manager.StartLevel - 1];
            spawner.minSpawn = spawner.maxSpawn = count;
            spawner.MonsterClosetContents.Add(new LevelMonsterClosetSpawner.MonsterClosetRate { toSpawn = MurderArena.Glutton() });
            return spawner;
        }

        // The closet spawner fills its number of closets, each of a type drawn by rate (a back-tracking one is no closet:
        // it stays empty), with gluttons hidden on the closet's spots; set up when the level is done, a death-or-pickup
        // closet with nothing to watch arms and lets its gluttons out as the player comes near.
        [Fact]
        public void ClosetSpawnerFillsClosetsWithHiddenGluttonsThatComeOutAsThePlayerNears()
        {
            var manager = ClosetLevel();
            var player = JoinPlayer();
            FurnishClosets(manager, 2).Types.Add(new LevelMonsterClosetSpawner.TypeRate { type = LevelMonsterClosetSpawner.ClosetTypes.BackTracking });
            var spots = new Dictionary<MonsterCloset, List<Vector3>>();   // the baked closet spots, which filling uses up
            LevelGenManager.SubscribeToStep("Break and flicker Lights", () => { foreach (var c in Object.FindObjectsOfType<MonsterCloset>())
                spots[c] = LevelMonsterClosetSpawner.GetClosetSpawns(c).Select(s => s.GetPositionInRoom()).ToList(); });
            manager.GenerateLevel();
            LevelHost.RunSteps(manager);

            var closets = Object.FindObjectsOfType<MonsterCloset>();
            var filled = closets.Where(c => c.TypeOfTrigger == LevelMonsterClosetSpawner.ClosetTypes.DeathOrPickup).ToList();
            Assert.Equal(2, filled.Count);
            Assert.Contains(closets, c => c.TypeOfTrigger == LevelMonsterClosetSpawner.ClosetTypes.BackTracking);
            Assert.All(closets.Except(filled), c => Assert.Empty(c.myInsides));
            foreach (var c in filled)
            {
                Assert.Equal(10, c.gameObject.layer);
                Assert.Equal(3, c.myInsides.Count);
                Assert.All(c.myInsides, g => Assert.False(g.activeSelf));
                Assert.All(c.myInsides, g => Assert.Contains(spots[c], p => Vector3.Distance(p, g.transform.position) < 0.01f));
            }

            var insides = filled[0].myInsides.ToList();
            player.transform.position = filled[0].transform.position + Vector3.back * 10;
            Engine.RunFrames(2);
            Assert.True(filled[0].isOpened);
            Assert.All(insides, g => Assert.True(g.activeSelf));
            Assert.False(filled[1].isOpened);
        }

        // The canyon blockade's level: a dead-end closet goes in a room one or two back from the end of a side branch.
        [Fact]
        public void DeadEndClosetGoesNearTheEndOfASideBranch()
        {
            var manager = ClosetLevel("1055", 4, 4, 2, typeof(LevelGeoGeneratorCanyonBlockade));
            CanyonRooms.Setup(manager);
            UnityEngine.Random.InitState(2);   // the blockade's room count is Unity's random, which the start room's merchant and the picked pods' bench and food also draw from: seed 2 lays a side branch the dead-end closet can take
            JoinPlayer();
            FurnishClosets(manager, 1).Types[0].type = LevelMonsterClosetSpawner.ClosetTypes.DeadEndReturn;
            bool done = false;
            LevelGenManager.SubscribeToStep("PickMonsterClosets", () => done = true);
            manager.GenerateLevel();
            for (int i = 0; i < 600 && !done; i++) Engine.RunFrames(1);

            var closet = Object.FindObjectsOfType<MonsterCloset>().Single(c => c.TypeOfTrigger != LevelMonsterClosetSpawner.ClosetTypes.None);
            Assert.Equal(LevelMonsterClosetSpawner.ClosetTypes.DeadEndReturn, closet.TypeOfTrigger);
            Assert.Equal(3, closet.myInsides.Count);
            var branch = manager.CurrentGeoGenerator.GetAllBranches.Skip(1).Single(b => b.Contains(closet.myLevelNode));
            Assert.InRange(branch.Count - 1 - branch.IndexOf(closet.myLevelNode), 1, 2);
        }
    }
}
