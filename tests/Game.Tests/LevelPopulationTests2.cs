using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelPopulationTests2 : SceneTest
    {
        static readonly string[] Rooms = { "Start", "End", "Hall", "Long Hall", "Corner Left", "Corner Right", "Tee", "Cross", "Big Room", "Closet" };

        // Every room prefab holds glutton spots baked on its floor (its section builder holds no closet there).
        static GameObject FurnishGluttons()
        {
            var player = StrafeMan_Controller.playerComponent.gameObject;   // the enemies' sounds go to the player's enemy mixer
            player.AddComponent<PlayerSounds>();
            EnemyPrefabs.JoinPlayer(player);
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
    }
}
