/*
 * Tests the game's online leaderboards, its weekly and daily seeds, the local five-place board and
 * achievements. They run against the Steam API without a live server. The constructor starts a
 * fresh run before each test, and AddOnlineData adds the OnlineData component and runs one frame
 * before its seeds are read. Uploads and board requests finish only after a few frames, so each
 * test advances the engine before it reads results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LeaderboardTests : SceneTest
    {
        public LeaderboardTests() { NextRun.Start(); }

        /// <summary>
        /// Builds the OnlineData component on a new object; the one frame lets it run its start-up
        /// before any seed is asked for.
        /// </summary>
        static OnlineData AddOnlineData()
        {
            var online = new GameObject("OnlineData").AddComponent<OnlineData>();
            Engine.RunFrames(1);
            return online;
        }

        [Fact]
        public void SpeedZoneTimeIsUploadedToTheWeeklyBoardAndRanked()
        {
            var online = AddOnlineData();
            int seed = int.Parse(online.WeeklySeed(0));
            var boards = STRAFE_Leaderboard.TheLeaderboardController;
            // The time is given in seconds, and the board should report it in milliseconds with
            // the fraction gone: 65.4321 becomes 65432.
            boards.UploadtoSPEEDZoneLeaderboard(65.4321f, (int)STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN);
            Assert.True(boards.ScoreUploading);
            Engine.RunFrames(3);
            Assert.False(boards.ScoreUploading);

            // The personal and global requests both have to arrive before the rank and the
            // downloaded entries can be read.
            boards.StartRequestingLeaderboard(seed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
            boards.StartRequestingLeaderboard(seed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
            Engine.RunFrames(3);
            Assert.Equal(1, boards.GetPlayerGlobalRank(seed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN));
            // Nothing was uploaded or requested on the railgun board for this seed, so it answers
            // -1 for no rank.
            Assert.Equal(-1, boards.GetPlayerGlobalRank(seed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN));
            var global = boards.GetLeaderboardObject(seed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN).DownloadedScoresGlobal;
            LeaderboardEntry_t entry;
            Assert.True(SteamUserStats.GetDownloadedLeaderboardEntry(global.m_hSteamLeaderboardEntries, 0, out entry, null, 0));
            Assert.Equal(65432, entry.m_nScore);         // milliseconds
            Assert.True(boards.FoundUsers.ContainsKey(entry.m_steamIDUser.m_SteamID));

            // The daily STRAFE zone opens only once today's board is known.
            Assert.False(boards.CanStartSTRAFEZONE());
            boards.StartRequestingLeaderboard(int.Parse(online.DailySeed()), STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
            Engine.RunFrames(3);
            Assert.True(boards.CanStartSTRAFEZONE());
        }

        [Fact]
        public void WeeklySeedIsLastMondayOnServerTimeAndDailySeedToday()
        {
            var online = AddOnlineData();
            // Shifting UTC back seven hours gives the server's calendar day, so all seeds below
            // are built from this value.
            var server = DateTime.UtcNow.AddHours(-7);      // the day turns at 07:00 UTC
            var monday = server;
            while (monday.DayOfWeek != DayOfWeek.Monday) monday = monday.AddDays(-1);
            // A weekly seed is the year, then the day of the year, then "666"; for example, day 45
            // gives the year followed by "45666".
            Assert.Equal(monday.Year + "" + monday.DayOfYear + "666", online.WeeklySeed());
            var before = monday.AddDays(-14);
            // WeeklySeed(n) goes back n whole weeks, so 2 is the Monday fourteen days before.
            Assert.Equal(before.Year + "" + before.DayOfYear + "666", online.WeeklySeed(2));
            Assert.Equal(server.Year + "" + server.DayOfYear, online.DailySeed());
            // The wait until the next weekly seed is in seconds and can't exceed one week, which
            // is 604800.
            Assert.InRange(online.TimeUntilNewWeeklySeed(), 0, 7 * 86400);

            // The run's stats are kept in the save under that week's seed.
            var stats = online.GetCurretSpeedzoneStats(1);
            Assert.Equal(int.Parse(online.WeeklySeed()), stats.Seed);
            stats.attempts = 3;
            STRAFESave.SaveCachedSave();
            // The fresh run and new OnlineData have to read the attempts back from the saved file,
            // not from memory.
            NextRun.Start();
            online = AddOnlineData();
            Assert.Equal(3, online.GetCurretSpeedzoneStats(1).attempts);
            // Zone 2 was never touched, so its stats start at zero.
            Assert.Equal(0, online.GetCurretSpeedzoneStats(2).attempts);
        }

        [Fact]
        public void LocalBoardKeepsTheFiveFastestAndIsReadBackFromItsFile()
        {
            // The type is found by name in the game assembly, and its static members are reached
            // through reflection.
            var type = typeof(STRAFESave).Assembly.GetType("LocalLeaderboardData");
            Func<string, object[], object> call = (m, a) => type.GetMethod(m, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, a);
            float[] times = { 90f, 70f, 120f, 60f, 80f, 100f, 130f };
            var ranks = new List<int>();
            foreach (var t in times) ranks.Add((int)call("AddShotgunTime", new object[] { "ZONE", t }));
            // Each rank is the index in the sorted list. For example, 80 joins 60, 70, 90 and 120
            // at index 2. Then 100 lands at 4, and the list is cut back to five.
            Assert.Equal(new[] { 0, 0, 2, 0, 2, 4, -1 }, ranks.ToArray());   // 100 pushes 120 off; 130 never gets on
            call("AddRailgunTime", new object[] { null, 55f });
            call("SaveData", null);

            // Clearing the cached data makes the next property read load the board from its file.
            type.GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var shotgun = (List<LeaderboardNameTimePair>)type.GetProperty("LocalShotgunBoard").GetValue(null);
            Assert.Equal(new[] { 60f, 70f, 80f, 90f, 100f }, shotgun.ConvertAll(p => p.Time).ToArray());
            var rail = (List<LeaderboardNameTimePair>)type.GetProperty("LocalRailgunBoard").GetValue(null);
            // The railgun time was stored with a null name and reads back with an empty one.
            Assert.Equal("", rail[0].Name);
        }

        [Fact]
        public void AchievementUnlockedInPlayGoesThroughSteamAndIsReadBack()
        {
            FirstScene.Load();                                   // the game scene holds the manager
            Engine.RunFrames(400);
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.STRADDICTED));
            SettingsController.TotalDeaths = 999;
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.STRADDICTED));
            // STRADDICTED unlocks at 1000 deaths and not at 999.
            SettingsController.TotalDeaths = 1000;
            Assert.True(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.STRADDICTED));
            bool got;
            Assert.True(SteamUserStats.GetAchievement("STRADDICTED", out got) && got);

            // Without a manager awake, the static calls answer false and do nothing.
            UnityEngine.Object.DestroyImmediate(AchievementManager.Instance.gameObject);
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.STRADDICTED));
        }
    }
}
