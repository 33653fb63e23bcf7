/*
 * Derives daily and weekly map seeds, launch-relative counts and countdowns from Steam's server
 * clock, and records Speedzone run results. Every date here starts from GetServerDateTime, which
 * turns Steam's server real time into a DateTime shifted back seven hours. Seeds are that date's
 * year followed by its day of year, and weekly ones first step back to Monday. Start publishes the
 * instance in the static data field. When a run ends, SaveRunData checks for a first or best time;
 * if so, UpdateBestRunStats collects and zeroes the player's per-level counters and the time is
 * uploaded, then the cached save is written.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System;
using UnityEngine.UI;

public class OnlineData : MonoBehaviour
{
    /// <summary>
    /// Set by Start to the most recently started instance, and null until then.
    /// </summary>
    public static OnlineData data;
    public string[] PossibleQuotes;
    public string[] WeeklySeedOverrides;
    public string[] DailySeedOverrides;
    /// <summary>
    /// WeeksSinceLaunch first moves this date back to a Monday, while DaysSinceLaunch uses it as
    /// is.
    /// </summary>
    readonly DateTime LaunchDate = new DateTime(2017,7,1);

    void Start()
    {
        data = this;
    }

    public struct BoardInfo
    {
        public string name;
        public float time;

        public BoardInfo(string n, float t)
        {
            name = n;
            time = t;
        }
    }

    public struct SpeedzoneLeaderboard
    {
        public List<BoardInfo> boardInfoShotgun;
        public List<BoardInfo> boardInfoMachinegun;
        public List<BoardInfo> boardInfoRailgun;
    }

    /// <summary>
    /// A class rather than a struct, so methods below that edit a passed-in instance change the
    /// caller's object.
    /// </summary>
    [Serializable]
    public class SpeedzoneStats
    {
        public int Seed;
        public int WeaponUsed;
        public float currentRunTime;
        public int kills;
        public int killPercent;
        public int headshots;
        public int accuracy;
        public float airtime;
        public int gunsUsed;
        public string mostDanger;
        public float bloodSpilled;
        public string ratingClass;
        public float firstTime;
        public float bestTime;
        public float lastTime;
        public string zoneName;
        public int attempts;
    }
    /// <summary>
    /// Appends 666 as text to the Monday seed, so Monday 3 July 2017 (day 184) gives "2017184666";
    /// callers below parse it back to an int.
    /// </summary>
    public string WeeklySeed(int WeeksToSubtract = 0)
    {
        return SeedFromRelativeDate(0, WeeksToSubtract, true) + "666";
    }

    public string DailySeed()
    {
        DateTime TheDay = GetServerDateTime();

        // No zero padding, so day 5 of 2017 yields "20175" while day 182 yields "2017182"; this
        // date is not moved to Monday.
        return TheDay.Year.ToString() + TheDay.DayOfYear.ToString();
    }

    public int GetCurrentWeeklySeed()
    {
        return SeedFromRelativeDate(0, 0, true);
    }

    public int SeedFromDate(DateTime DT)
    {
        return Int32.Parse(DT.Year.ToString() + DT.DayOfYear.ToString());
    }


    //This function get a date, be default Monday,  a certain number of days or weeks before today and returns a seed back in YYYYDDD format (DDD = DayOfYear)
    //This is the same function the developers use for generating the Daily and Weekly Custom-Maps
    public int SeedFromRelativeDate(int DayInthePast, int WeeksInThePast, bool forceMonday = false)
    {
        DateTime EST = GetServerDateTime();

        if (forceMonday)
        {
            while (EST.DayOfWeek != DayOfWeek.Monday)
            {
                EST = EST.Subtract(new System.TimeSpan(1, 0, 0, 0));
            }
        }

        // Applied after the Monday snap, so Wednesday 5 July 2017 with forceMonday and one week
        // back goes to 3 July, then 26 June, giving 2017177.
        EST = EST.Subtract(new System.TimeSpan(DayInthePast + (WeeksInThePast * 7), 0, 0, 0));
        return Int32.Parse(EST.Year.ToString() + EST.DayOfYear.ToString());
    }

    public DateTime GetServerDateTime()
    {
        // Unix epoch plus Steam's server seconds, shifted back a fixed seven hours; every date and
        // seed in this class comes from this value, so changing the offset moves every day
        // boundary.
        DateTime x = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        x = x.AddSeconds(SteamUtils.GetServerRealTime());
        x = x.Subtract(new System.TimeSpan(7, 0, 0));
        return x;
    }

    public DateTime GetServerToday()
    {
        DateTime ServerDate = GetServerDateTime();
        // Drops the time of day so day counts and the equality loop in GetAllDaysSinceLaunch
        // compare whole midnights.
        ServerDate = new DateTime(ServerDate.Year, ServerDate.Month, ServerDate.Day);
        return ServerDate;
    }

    public DateTime GetServerDateTimeForWeek(int WeeksInThePast = 0)
    {
        DateTime EST = GetServerDateTime();

        // Walks back zero to six days to this week's Monday, then steps whole weeks and truncates
        // to midnight.
        while (EST.DayOfWeek != DayOfWeek.Monday)
        {
            EST = EST.Subtract(new System.TimeSpan(1, 0, 0, 0));
        }

        EST = EST.Subtract(new System.TimeSpan((WeeksInThePast) * 7, 0, 0, 0));
        EST = new DateTime(EST.Year, EST.Month, EST.Day);
        return EST;
    }

    public int WeeksSinceLaunch(int WeeksToSubtract = 0)
    {
        DateTime TheMomentInTimeYouWantToCompareToLaunch = GetServerToday();
        TheMomentInTimeYouWantToCompareToLaunch = TheMomentInTimeYouWantToCompareToLaunch.AddDays(-7 * (WeeksToSubtract));

        DateTime TheMomentInTimeThatSTRAFEReleased = LaunchDate;
        // Aligns launch to the preceding Monday, 26 June 2017, so counts change on Mondays; on 10
        // July 2017 the gap is 14 days, giving 2.
        while (TheMomentInTimeThatSTRAFEReleased.DayOfWeek != DayOfWeek.Monday)
        {
            TheMomentInTimeThatSTRAFEReleased = TheMomentInTimeThatSTRAFEReleased.AddDays(-1);
        }

        //TIL there is an easier way to get the number of weeks in between two days.
        //It's still a float, so we need to round it first

        return Mathf.FloorToInt((float)(TheMomentInTimeYouWantToCompareToLaunch - TheMomentInTimeThatSTRAFEReleased).TotalDays / 7f);
    }

    public int DaysSinceLaunch()
    {
        DateTime A = GetServerToday();

        DateTime B = LaunchDate;


        // Counts from 1 July 2017 itself, not its Monday, so 3 July 2017 gives 2.
        return Mathf.FloorToInt((float)(A - B).TotalDays);
    }

    public double TimeUntilNewWeeklySeed()
    {
        DateTime A = GetServerDateTime();
        DateTime B = GetServerToday();

        if(B.DayOfWeek == DayOfWeek.Monday)
        {
            B = B.AddDays(7); //HACK, we give 7 days, so that it would show the NEXT monday instead of being stuck at 00:00:00 if called on a monday
        }else{
            while (B.DayOfWeek != DayOfWeek.Monday)
            {
                B = B.AddDays(1);
            }
        }

        // Always positive and at most seven days; from Saturday 18:00 it is 30 hours, or 108000
        // seconds.
        var time = (B - A).TotalSeconds;
        return time;
    }

    public SpeedzoneStats GetCurretSpeedzoneStats(int Weapon)
    {
        // The current weekly seed, 666 suffix included, is the stats key for this weapon.
        var Stats = STRAFESave.GetStatsForLeaderboard(int.Parse(WeeklySeed()), Weapon);

        return Stats;
    }

    public SpeedzoneStats GetSpeedZoneStatsForWeek(int WeeksInThePast, int Weapon)
    {
        // Same key shape as the current week, built from the Monday WeeksInThePast weeks back.
        int TheWeeklySeed = int.Parse(WeeklySeed(WeeksInThePast));
        var Stats = STRAFESave.GetStatsForLeaderboard(TheWeeklySeed, Weapon);
        return Stats;
    }

    public SpeedzoneLeaderboard GetSpeedzoneLeaderboardInfo(int Tab)
    {
        // Tab is not read, so every call returns three empty lists.
        SpeedzoneLeaderboard board = new SpeedzoneLeaderboard();

        board.boardInfoMachinegun = new List<BoardInfo>();
        board.boardInfoShotgun = new List<BoardInfo>();
        board.boardInfoRailgun = new List<BoardInfo>();

        return board;
    }

    public void SaveRunData(SpeedzoneStats stats, int Weapon)
    {
        // Refers to the same object as stats, so time fields set here change the caller's object.
        SpeedzoneStats currentRun = stats;

        //Nothing existed, so set [FirstTime] and [BestTime] as Now.
        if (currentRun.firstTime == 0)
        {
            // A zero firstTime is taken to mean no earlier run has been recorded.
            currentRun.firstTime = currentRun.currentRunTime;
            currentRun.bestTime = currentRun.currentRunTime;
            // Per-level stats are collected and reset only on first or best runs; slower runs
            // leave those counters as they are.
            UpdateBestRunStats(currentRun);
            SaveRunDataToServer(currentRun, Weapon);
        }
        else if (currentRun.currentRunTime < currentRun.bestTime)
        {
            currentRun.bestTime = currentRun.currentRunTime;
            UpdateBestRunStats(currentRun);
            SaveRunDataToServer(currentRun, Weapon);
        }
        else
        {
            //Save [LastTime] and nothing else (except for it, we don't care)
            currentRun.lastTime = stats.lastTime;
            currentRun.currentRunTime = stats.currentRunTime;
        }

        // Reached on every branch, including runs that set no record.
        STRAFESave.SaveCachedSave();
    }

    public void UpdateBestRunStats(SpeedzoneStats stats)
    {
        //Get all the stats
        stats.kills = StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Get();
        // Each counter is read before it is zeroed, so this Get-then-Set order matters.
        StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Set(0);
        stats.headshots = StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Get();
        StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Set(0);
        int BulletsShot = StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Get();
        int BulletsHit = 0;
        // Skips the division when no shots were fired; otherwise the percentage is truncated, so 7
        // hits from 20 shots gives 35.
        if (BulletsShot != 0)
        {
            BulletsHit = (int)(((float)StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() / (float)BulletsShot) * 100);
        }
        else
        {
            BulletsHit = 0;
        }

        stats.accuracy = BulletsHit;
        stats.killPercent = StrafeMan_Controller.playerComponent.SpeedzoneUIElements.percentage;

        StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(0);
        StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Set(0);

        stats.bloodSpilled = BloodMapUtil.GallonsOfBloodSpilled;
        // Takes AirTime from the first TempSpeedZone that the scene search returns.
        stats.airtime = UnityEngine.Object.FindObjectOfType<TempSpeedZone>().AirTime;

        // Cleared only after the gallons value has been copied into stats above.
        BloodMapUtil._GallonsOfBloodSpilled = 0;
    }

    public void SaveRunDataToServer(SpeedzoneStats stats, int Weapon)
    {
      // Only the run time and weapon are uploaded; the other stats stay in the local object.
      STRAFE_Leaderboard.TheLeaderboardController.UploadtoSPEEDZoneLeaderboard(stats.currentRunTime, Weapon);
    }

    public long TotalPlayersKilled()
    {
      return -666 ;
    }

    public void AddToPlayersKilled()
    {
    }


    public List<DateTime> GetAllDaysSinceLaunch()
    {
        // The start is seven days before today, not the launch date, so the list holds eight
        // midnights, oldest first and ending today.
        DateTime TheMomentInTimeThatSTRAFEReleased = GetServerToday().Subtract(new System.TimeSpan(7,0,0,0));
        DateTime now = GetServerToday();
        List<DateTime> AllDays = new List<DateTime>();
        AllDays.Add(now);
        while (now != TheMomentInTimeThatSTRAFEReleased)
        {
            now = now.AddDays(-1);
            // Inserting at the front keeps ascending order; the loop ends because both dates are
            // whole midnights exactly seven days apart.
            AllDays.Insert(0, now);
        }

        return AllDays;
    }
}
