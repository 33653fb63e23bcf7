/*
 * Checks that a quick save made in one run is restored into a later one. Run builds a player, HUD
 * and level-gen manager for a given level and seed. NextRun.Start, called by the constructor and
 * again mid-test, drops the cached save, so the load has to read what was written to disk.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class QuickSaveTests : SceneTest
    {
        public QuickSaveTests() { NextRun.Start(); }

        /// <summary>
        /// The LevelGen object is left inactive, so the LevelGenManager's own Awake never runs and
        /// the test alone sets its seed, used-level list, level and mod set before five frames
        /// settle the player.
        /// </summary>
        static StrafeMan_Controller Run(int level, int seed)
        {
            var player = PlayerRig.Build(Vector3.zero);
            PlayerHud.Add(player);
            var go = new GameObject("LevelGen");
            go.SetActive(false);
            LevelGenManager.TheLevelGenManager = go.AddComponent<LevelGenManager>();
            LevelGenManager.TheLevelGenManager.SetSeed(seed);
            LevelGenManager.TheLevelGenManager.LevelsUsed = new List<LevelUse>();
            LevelGenManager.CurrentLevel = level;
            LevelGenManager.CurrentMod = new ModSet();
            Engine.RunFrames(5);
            return player.GetComponent<StrafeMan_Controller>();
        }

        [Fact]
        public void QuickSaveAtTheTubeIsLoadedIntoTheNextRunsPlayer()
        {
            var man = Run(4, 777);
            PlayerRig.Arm(man.gameObject, "StrafeShotgun", 12);
            man.hh.health = 60f;
            man.GetComponent<PkShield>().shield = 30f;
            man.myEventHandler.AddItem.Try(new object[] { "Scrap", 321 });
            man.myEventHandler.DamageStat.Set(2);
            LivesCounter.Lives = 2;
            Assert.True(STRAFESave.CreateQuickSave(false));    // leaving level 4 saves level 5

            // The restart is followed by level 1 and zero lives, so every value asserted
            // afterwards has to come from the save.
            NextRun.Start();
            LevelGenManager.CurrentLevel = 1;
            LivesCounter.Lives = 0;
            man = Run(1, 1);
            Assert.True(STRAFESave.LoadQuickSaveLevelGen());
            Assert.True(STRAFESave.LoadQuickSavePlayer());
            Assert.Equal(5, LevelGenManager.CurrentLevel);
            Assert.Equal("778", LevelGenManager.TheLevelGenManager.Seed);   // the next seed, so a reload isn't the same level
            Assert.Equal(2, LivesCounter.Lives);
            Assert.Equal(60f, man.hh.health);
            Assert.Equal(30f, man.GetComponent<PkShield>().shield);
            Assert.Equal(321, man.myEventHandler.GetItemCount.Send("Scrap"));
            Assert.Equal(12, man.myEventHandler.GetItemCount.Send("Ammo"));
            Assert.Equal(2, man.myEventHandler.DamageStat.Get());
        }

        [Fact]
        public void ShortGameSkipsTheBossLevelsAndAClassicMidSaveComesBackAtFullHealth()
        {
            // The run is at level 2 with ShortGame on, and the save records level 4, so level 3 is
            // skipped.
            var man = Run(2, 5);
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.ShortGame);
            STRAFESave.CreateQuickSave(false);
            Assert.Equal(4, STRAFESave.GetCachedSave().quickSave.CurrentLevel);

            LevelGenManager.CurrentMod.Clear();
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.StandardFPS);
            man.hh.health = 20f;
            // A backup list is given before a mid-save (the second true).
            LevelGenManager.TheLevelGenManager.BackUpOfLevelsUsedForMidSave = new List<LevelUse>();
            STRAFESave.CreateQuickSave(true, true);
            Assert.True(STRAFESave.LoadQuickSaveFully());
            // The 20 health set before the classic mid-save comes back as 100.
            Assert.Equal(100f, man.hh.health);
            Assert.Equal("5", LevelGenManager.TheLevelGenManager.Seed);   // classic runs replay their seed
        }
    }
}
