/*
 * Drives the speed zone menu. It shows a week of personal stats, three weapon leaderboards, a week
 * selector and a countdown to the next weekly seed, and it holds the button that builds and enters
 * the seeded level. OnEnable may show a one-time tutorial popup that locks the headers and
 * buttons, resets the view to the newest week and requests every leaderboard download. Update
 * redraws the boards and stats every frame, runs the countdown and dismisses the popup on any
 * input. A selected week becomes a seed index as WeeksSinceLaunch(0) + 1 - weekNumber, so the
 * newest week maps to index 0. EnterSpeedzone starts a coroutine that unloads the current level,
 * seeds the generator and builds a zone, and LevelComplete then places the player at the load-in
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using SmartLocalization;
using SharpNeat.Utility;
using GUI_Objects;

public class SpeedZoneMenuController : SubFullOptionsMenuController
{
    private bool ShowingPopup;
    public GameObject TutorialPopup;
    private bool loadingLevel = false;
    private DoomStyleWipe wipe;

    public DOSScreenMenuController baseMenu;

    /// <summary>
    /// Order matters: BoardInfoSets[i] and text slots i*5 to i*5+4 belong to TypesToRequest[i].
    /// This is shotgun, machinegun, railgun, the same weapon order statsTab uses.
    /// </summary>
    public static readonly STRAFE_Leaderboard.LeaderboardTypes[] TypesToRequest = { STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN };

    /// <summary>
    /// Static, so the three row lists are shared by every instance and outlive the menu being
    /// disabled. Each list is cleared and rebuilt on every UpdateLeaderboardText.
    /// </summary>
    protected static List<OnlineData.BoardInfo>[] _boardInfoSets = { new List<OnlineData.BoardInfo>(), new List<OnlineData.BoardInfo>(), new List<OnlineData.BoardInfo>() };

    public static List<OnlineData.BoardInfo>[] BoardInfoSets
    {
        get
        {
            return _boardInfoSets;
        }

        set
        {
            _boardInfoSets = value;
        }
    }

    /// <summary>
    /// Picks which download fills all three weapon boards: 0 global, 1 friends, any other value
    /// personal.
    /// </summary>
    private int boardTab;
    /// <summary>
    /// Index of the first entry shown, as returned by the scrollbar.
    /// </summary>
    private int scrollOffset;
    public Header[] boardTabHeaders;
    /// <summary>
    /// Five rank labels, one per visible row, filled only on the global tab.
    /// </summary>
    public Text[] boardNumbers;
    public ScrollbarController scrollbar;
    /// <summary>
    /// Needs at least 15 entries, since board i writes its five rows at index + i*5; the same holds
    /// for boardTimesTexts.
    /// </summary>
    public Text[] boardNamesTexts;
    public Text[] boardTimesTexts;

    /// <summary>
    /// Picks the weapon for stats and ranks: 0 shotgun, 1 machinegun, 2 railgun.
    /// </summary>
    private int statsTab;
    public Header[] statsTabHeaders;

    public Text killsText;
    public Text killPercentText;
    public Text headshotText;
    public Text accuracyText;
    public Text airtimeText;
    public Text gunsUsedText;
    public Text mostDangerousText;
    public Text bloodSpilledText;
    public Text classText;
    public Text firstTimeText;
    public Text bestTimeText;
    public Text lastTimeText;
    public Text TotalImprovementText;
    public Text friendsRankText;
    public Text globalRankText;
    public Text expTimerText;
    public Text weekText;
    public GameObject weekLeftArrow;
    public GameObject weekRightArrow;
    public Text zoneText;
    public Text attemptsText;

    public OnlineData.SpeedzoneStats Stats;
    public OnlineData.SpeedzoneLeaderboard Leaderboard;
    /// <summary>
    /// Starts at -1 so the first Update sees a changed offset and forces a redraw.
    /// </summary>
    private int lastScrollOffset = -1;

    /// <summary>
    /// Filled from children when empty. Used with myButtons to lock input while the popup shows or
    /// a level loads.
    /// </summary>
    public List<Header> myHeaders;
    public List<Button> myButtons;

    private void OnEnable()
    {
        // Only fills when the lists are empty, so enabling the menu again does not add duplicates.
        if (myHeaders.Count == 0)
        {
            myHeaders.AddRange(GetComponentsInChildren<Header>());
        }
        if (myButtons.Count == 0)
        {
            myButtons.AddRange(GetComponentsInChildren<Button>());
        }

        // Until the popup has been seen, every header and button stays disabled; Update unlocks
        // them on the first input.
        if (!STRAFESave.GetCachedSave().SpeedzonePopupSeen)
        {
            ShowingPopup = true;
            TutorialPopup.SetActive(true);
            for (int i = 0; i < myHeaders.Count; i++)
            {
                myHeaders[i].enabled = false;
            }
            for (int i = 0; i < myButtons.Count; i++)
            {
                myButtons[i].enabled = false;
            }
        }
        else
        {
            TutorialPopup.SetActive(false);
            for (int i = 0; i < myHeaders.Count; i++)
            {
                myHeaders[i].enabled = true;
            }
            for (int i = 0; i < myButtons.Count; i++)
            {
                myButtons[i].enabled = true;
            }
        }

        // Seconds until the weekly seed changes; UpdateExpirationTimer subtracts Time.deltaTime
        // from it.
        expTimer = OnlineData.data.TimeUntilNewWeeklySeed();
        Leaderboard = OnlineData.data.GetSpeedzoneLeaderboardInfo(0);
        // Direction 0 resets weekNumber to the newest week. This must run before ChangeBoardTab,
        // because the leaderboard redraw derives its seed from weekNumber.
        UpdateWeekArrows(0);
        // Opens on the personal board and the shotgun stats.
        ChangeBoardTab(2);
        ChangeStatsTab(0);
        UpdateStats();
        // Local data is cleared before three request kinds go out for each weapon, all using the
        // newest week's seed. int.Parse throws if the seed string is not an integer.
        STRAFE_Leaderboard.TheLeaderboardController.ClearLocalLeaderboardData();
        int levelSeed = int.Parse(OnlineData.data.WeeklySeed(0));
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN, STRAFE_Leaderboard.leaderboardRequestType.FRIENDS);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN, STRAFE_Leaderboard.leaderboardRequestType.FRIENDS);
        STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN, STRAFE_Leaderboard.leaderboardRequestType.FRIENDS);
    }

    public void UpdateStats()
    {
        // Stats for the selected week's seed index and the weapon picked by statsTab.
        Stats = OnlineData.data.GetSpeedZoneStatsForWeek(OnlineData.data.WeeksSinceLaunch(0) + 1 - weekNumber, statsTab);

        killsText.text = Stats.kills.ToString();
        killPercentText.text = (Stats.killPercent.ToString()) + "%";
        headshotText.text = Stats.headshots.ToString();
        accuracyText.text = Stats.accuracy.ToString() + "%";
        airtimeText.text = Stats.airtime.GetMinutes(false, -1f, false, true, false, false);
        gunsUsedText.text = Stats.gunsUsed.ToString();
        // Prefixing with string.Empty turns null into "", so both null and empty values fall back
        // to the placeholder text.
        mostDangerousText.text = (string.Empty + Stats.mostDanger) != string.Empty ? Stats.mostDanger.ToUpper() : LanguageManager.Instance.GetTextValue("0469");
        bloodSpilledText.text = Stats.bloodSpilled.ToString("n0",SettingsController.NumberFormatting) + " " + LanguageManager.Instance.GetTextValue("0609");
        classText.text = (string.Empty + Stats.ratingClass) != string.Empty ? Stats.ratingClass.ToUpper() : LanguageManager.Instance.GetTextValue("0469");
        firstTimeText.text = Stats.firstTime == 0 ? LanguageManager.Instance.GetTextValue("0469") : Stats.firstTime.GetMinutes(false, -1f, false, true, false, false);
        bestTimeText.text = Stats.bestTime == 0 ? LanguageManager.Instance.GetTextValue("0469") : Stats.bestTime.GetMinutes(false, -1f, false, true, false, false);
        // Shows currentRunTime, and falls back to the placeholder only when both attempts and
        // lastTime are zero.
        lastTimeText.text = Stats.attempts == 0 && Stats.lastTime == 0 ? LanguageManager.Instance.GetTextValue("0469") : Stats.currentRunTime.GetMinutes(false, -1f, false, true, false, false);
        // Needs two or more attempts. A first time of 90 s and a current run of 80 s gives -10 s.
        TotalImprovementText.text = Stats.attempts < 2 ? LanguageManager.Instance.GetTextValue("0469") : (Stats.currentRunTime - Stats.firstTime).GetMinutes(false, -1f, false, true, false, false);
        // Ranks always use the newest week's seed, whatever week is selected; statsTab picks the
        // weapon.
        if (statsTab == 0)
            globalRankText.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerGlobalRank(int.Parse(OnlineData.data.WeeklySeed(0)), STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN).ToString("n0", SettingsController.NumberFormatting);
        if (statsTab == 1)
            globalRankText.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerGlobalRank(int.Parse(OnlineData.data.WeeklySeed(0)), STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN).ToString("n0", SettingsController.NumberFormatting);
        if (statsTab == 2)
            globalRankText.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerGlobalRank(int.Parse(OnlineData.data.WeeklySeed(0)), STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN).ToString("n0", SettingsController.NumberFormatting);
        if (statsTab == 0)
            friendsRankText.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerFriendsRank(int.Parse(OnlineData.data.WeeklySeed(0)), STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN).ToString("n0", SettingsController.NumberFormatting);
        if (statsTab == 1)
            friendsRankText.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerFriendsRank(int.Parse(OnlineData.data.WeeklySeed(0)), STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN).ToString("n0", SettingsController.NumberFormatting);
        if (statsTab == 2)
            friendsRankText.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerFriendsRank(int.Parse(OnlineData.data.WeeklySeed(0)), STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN).ToString("n0", SettingsController.NumberFormatting);
        // A -1 rank from the lookup is caught here by its formatted text and swapped for the
        // placeholder.
        if (globalRankText.text == "-1")
        {
            globalRankText.text = LanguageManager.Instance.GetTextValue("0469");
        }
        if (friendsRankText.text == "-1")
        {
            friendsRankText.text = LanguageManager.Instance.GetTextValue("0469");
        }

        // The attempt count sums all three weapons for the selected week, not just the current
        // stats tab.
        int attempts = 0;
        for (int i = 0; i < 3; i++)
        {
            attempts += OnlineData.data.GetSpeedZoneStatsForWeek(OnlineData.data.WeeksSinceLaunch(0) + 1 - weekNumber,i).attempts;
        }
        attemptsText.text = attempts.ToString();
    }

    /// <summary>
    /// The chosen header is marked as a tab and toggled. Any other header still marked is unmarked
    /// and toggled once, so only one stays selected.
    /// </summary>
    public void ChangeBoardTab(int tab)
    {
        boardTab = tab;
        for (int i = 0; i < boardTabHeaders.Length; i++)
        {
            if (i == tab)
            {
                boardTabHeaders[i].usedAsTab = true;
                boardTabHeaders[i].Toggle(null);
            }
            else {
                if (boardTabHeaders[i].usedAsTab)
                {
                    boardTabHeaders[i].usedAsTab = false;
                    boardTabHeaders[i].Toggle(null);
                }
            }
        }
        
        scrollbar.currentPos.y = 2000;
        scrollbar.RecheckSizeAndPosition();
        // Rebuilding right after switching tabs shows the new download straight away, without
        // waiting for Update.
        Leaderboard = OnlineData.data.GetSpeedzoneLeaderboardInfo(boardTab);
        UpdateLeaderboardText();
    }
    /// <summary>
    /// Uses the same header handling as ChangeBoardTab, then refreshes stats so the ranks follow
    /// the new weapon.
    /// </summary>
    public void ChangeStatsTab(int tab)
    {
        statsTab = tab;
        for (int i = 0; i < statsTabHeaders.Length; i++)
        {
            if (i == tab)
            {
                statsTabHeaders[i].usedAsTab = true;
                statsTabHeaders[i].Toggle(null);
            }
            else {
                if (statsTabHeaders[i].usedAsTab)
                {
                    statsTabHeaders[i].usedAsTab = false;
                    statsTabHeaders[i].Toggle(null);
                }
            }
        }
        UpdateStats();
    }

    /// <summary>
    /// Boards and stats are rebuilt every frame, so downloads that finish later appear without
    /// extra calls.
    /// </summary>
    private void Update()
    {
        UpdateLeaderboardText();

        UpdateStats();

        UpdateExpirationTimer();

        if (ShowingPopup)
        {
            // Any key, the listed buttons or a left click dismisses the popup. The seen flag is
            // saved to disk so the popup stays hidden next time.
            if (Input.anyKeyDown || Input.GetButtonDown("Jump") || Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel") || Input.GetMouseButtonDown(0))
            {
                ShowingPopup = false;
                TutorialPopup.SetActive(false);
                STRAFESave.GetCachedSave().SpeedzonePopupSeen = true;
                STRAFESave.Save(STRAFESave.GetCachedSave(), "/Save.STRAFE");
                for (int i = 0; i < myHeaders.Count; i++)
                {
                    myHeaders[i].enabled = true;
                }
                for (int i = 0; i < myButtons.Count; i++)
                {
                    myButtons[i].enabled = true;
                }
            }
        }

        // The scroll range is the longest of the three lists. Because each list is padded, this is
        // at least 5 once a redraw has run.
        scrollbar.totalItems = Mathf.Max(BoardInfoSets[0].Count, BoardInfoSets[1].Count, BoardInfoSets[2].Count);
        scrollOffset = scrollbar.UpdateScrollOffset();
        // Redraws again only when the scroll position has moved since the last frame.
        if (scrollOffset != lastScrollOffset)
        {
            UpdateLeaderboardText();
            lastScrollOffset = scrollOffset;
        }
    }
    private void UpdateLeaderboardText()
    {
        // Leaves the rows untouched whenever any SpeedzoneLeaderboardController exists in the
        // scene.
        if (FindObjectOfType<SpeedzoneLeaderboardController>() != null)
        {
            return;
        }
        scrollbar.totalItems = Mathf.Max(BoardInfoSets[0].Count, BoardInfoSets[1].Count, BoardInfoSets[2].Count);
        scrollOffset = scrollbar.UpdateScrollOffset();

        STRAFE_Leaderboard.FoundLeaderboardData leaderboard;
        // Seed for the selected week, using the same index formula as UpdateStats.
        int levelSeed = int.Parse(OnlineData.data.WeeklySeed(OnlineData.data.WeeksSinceLaunch(0) + 1 - weekNumber));
        int i, j;
        LeaderboardEntry_t entry = new LeaderboardEntry_t();
        for (i = 0; i < 3; i++)
        {
            leaderboard = STRAFE_Leaderboard.TheLeaderboardController.GetLeaderboardObject(levelSeed, TypesToRequest[i]);
            // A leaderboard handle of zero with no request pending means the board was never
            // found. All three request kinds go out again for this weapon.
            if (leaderboard.Leaderboard.m_SteamLeaderboard == 0 && !leaderboard.requestingLeaderboard)
            {
                STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, TypesToRequest[i], STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
                STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, TypesToRequest[i], STRAFE_Leaderboard.leaderboardRequestType.FRIENDS);
                STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, TypesToRequest[i], STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
            }

            // If the board is known and friends have entries but the personal download is empty,
            // the personal request is repeated.
            if (leaderboard.Leaderboard.m_SteamLeaderboard != 0 && leaderboard.DownloadedScoresFriends.m_cEntryCount != 0 && leaderboard.DownloadedScoresPersonal.m_cEntryCount == 0)
            {
                STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(levelSeed, TypesToRequest[i], STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
            }

            BoardInfoSets[i].Clear();

            // The loop count comes from the download that matches the selected board tab.
            int entryCount = boardTab == 0 ? leaderboard.DownloadedScoresGlobal.m_cEntryCount : (boardTab == 1 ? leaderboard.DownloadedScoresFriends.m_cEntryCount : leaderboard.DownloadedScoresPersonal.m_cEntryCount);
            for (j = 0; j < entryCount; j++)
            {
                // A zero-length array with a detail count of 0 means no extra detail values are
                // read.
                int[] details = new int[0];//Don't actually need this here so don't bother initializing it
                if (boardTab == 0)
                {
                    SteamUserStats.GetDownloadedLeaderboardEntry(leaderboard.DownloadedScoresGlobal.m_hSteamLeaderboardEntries, j, out entry, details, 0);
                }
                else if (boardTab == 1)
                {
                    SteamUserStats.GetDownloadedLeaderboardEntry(leaderboard.DownloadedScoresFriends.m_hSteamLeaderboardEntries, j, out entry, details, 0);
                }
                else {
                    SteamUserStats.GetDownloadedLeaderboardEntry(leaderboard.DownloadedScoresPersonal.m_hSteamLeaderboardEntries, j, out entry, details, 0);
                }
                // Entries with a Steam ID of 0 are skipped and add no row.
                if (entry.m_steamIDUser.m_SteamID == 0)
                {
                    continue;
                }
                OnlineData.BoardInfo info = new OnlineData.BoardInfo();
                // The display name is looked up in FoundUsers by the entry's Steam ID.
                info.name = STRAFE_Leaderboard.TheLeaderboardController.FoundUsers[entry.m_steamIDUser.m_SteamID];
                // Scores are stored in milliseconds; dividing by 1000f keeps the fraction, so 83456
                // becomes 83.456 s.
                info.time = entry.m_nScore / 1000f;
                BoardInfoSets[i].Add(info);
            }
            // Each list is padded to five blank entries with time 0, which are later drawn as
            // empty rows.
            while (BoardInfoSets[i].Count < 5)
            {
                BoardInfoSets[i].Add(new OnlineData.BoardInfo(string.Empty, 0));
            }
        }

        // At most five rows are drawn. With scrollOffset 3, row 0 shows entry 3 and, on the global
        // tab, the label "#4".
        int bestTimeCount = Mathf.Clamp(scrollbar.totalItems, 0, 5);

        for (int index = 0; index < bestTimeCount; index++)
        {
            // Past the end of this list the row is blanked, so shorter boards show empty slots
            // while a longer one scrolls.
            if (BoardInfoSets[0].Count <= (index + scrollOffset))
            {
                boardNamesTexts[index].text = string.Empty;
                boardTimesTexts[index].text = string.Empty;
            }
            else
            {
                boardNamesTexts[index].text = BoardInfoSets[0][index + scrollOffset].name.ToUpper();
                // A time of 0 marks padding and is drawn as an empty string instead of a zero
                // time.
                if (BoardInfoSets[0][index + scrollOffset].time == 0)
                {
                    boardTimesTexts[index].text = string.Empty;
                }
                else {
                    boardTimesTexts[index].text = (BoardInfoSets[0][index + scrollOffset].time).GetMinutes(false, -1f, false, true, false, false);
                }
            }

            if (BoardInfoSets[1].Count <= (index + scrollOffset))
            {
                boardNamesTexts[index + 5].text = string.Empty;
                boardTimesTexts[index + 5].text = string.Empty;
            }
            else
            {
                boardNamesTexts[index + 5].text = BoardInfoSets[1][index + scrollOffset].name.ToUpper();
                if (BoardInfoSets[1][index + scrollOffset].time == 0)
                {
                    boardTimesTexts[index + 5].text = string.Empty;
                }
                else
                {
                    boardTimesTexts[index + 5].text = (BoardInfoSets[1][index + scrollOffset].time).GetMinutes(false, -1f, false, true, false, false);
                }
            }

            if (BoardInfoSets[2].Count <= (index + scrollOffset))
            {
                boardNamesTexts[index + 10].text = string.Empty;
                boardTimesTexts[index + 10].text = string.Empty;
            }
            else
            {
                boardNamesTexts[index + 10].text = BoardInfoSets[2][index + scrollOffset].name.ToUpper();
                if (BoardInfoSets[2][index + scrollOffset].time == 0)
                {
                    boardTimesTexts[index + 10].text = string.Empty;
                }
                else
                {
                    boardTimesTexts[index + 10].text = (BoardInfoSets[2][index + scrollOffset].time).GetMinutes(false, -1f, false, true, false, false);
                }
            }

            // Rank numbers follow the global order, so they are shown only on the global tab.
            if (boardTab == 0)
            {
                boardNumbers[index].text = "#" + (index + 1 + scrollOffset).ToString();
            }
            else
            {
                boardNumbers[index].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// One-based week counted from launch; the newest week is WeeksSinceLaunch(0) + 1.
    /// </summary>
    private int weekNumber = 1;
    /// <summary>
    /// Localization keys for the four zone names, picked by a seeded random.
    /// </summary>
    private string[] ZoneNames = { "0284", "0285", "0286", "0287" };

    /// <summary>
    /// Direction 0 jumps to the newest week; any other value is added to the current week with no
    /// clamping, so callers rely on the hidden arrows. If WeeksSinceLaunch(0) is 4, the newest week
    /// is 5, and direction -1 gives week 4 with both arrows shown.
    /// </summary>
    public void UpdateWeekArrows(int direction)
    {
        if (direction == 0)
        {
            weekNumber = OnlineData.data.WeeksSinceLaunch(0) + 1;
        }

        weekNumber += direction;

        if (weekNumber > 1)
        {
            weekLeftArrow.SetActive(true);
        }
        else {
            weekLeftArrow.SetActive(false);
        }

        if (weekNumber < (OnlineData.data.WeeksSinceLaunch(0) + 1))
        {
            weekRightArrow.SetActive(true);
        }
        else {
            weekRightArrow.SetActive(false);
        }
        
        weekText.text = weekNumber.ToString();

        UpdateStats();

        Leaderboard = OnlineData.data.GetSpeedzoneLeaderboardInfo(boardTab);
        // A new FastRandom built from the week's seed draws the zone name, so the same week always
        // shows the same name.
        int levelSeed = int.Parse(OnlineData.data.WeeklySeed(OnlineData.data.WeeksSinceLaunch(0) + 1 - weekNumber));
        FastRandom mazeRandom = new FastRandom(levelSeed);
        zoneText.text = LanguageManager.Instance.GetTextValue(ZoneNames.GetSeededRandom(mazeRandom.NextDouble()));
    }

    /// <summary>
    /// Overwritten in OnEnable before the countdown is shown.
    /// </summary>
    private double expTimer = 475580d;
    private void UpdateExpirationTimer()
    {
        expTimer -= Time.deltaTime;

        // At expiry, the direction newest - weekNumber added to weekNumber always lands on the
        // newest week. For example, week 3 with a newest week of 6 gives direction 3. The timer
        // then reloads.
        if (expTimer <= 0)
        {
            UpdateWeekArrows(OnlineData.data.WeeksSinceLaunch(0) + 1 - weekNumber);
            expTimer = OnlineData.data.TimeUntilNewWeeklySeed();
        }
        // Red at one day (86400 s) or less, orange at three days (259200 s) or less, green
        // otherwise.
        if (expTimer <= 86400d)
        {
            expTimerText.color = Color.red;
        }
        else if (expTimer <= 259200d)
        {
            expTimerText.color = new Color(1f, 0.645f, 0f);
        }
        else {
            expTimerText.color = Color.green;
        }

        expTimerText.text = ((float)expTimer).GetMinutes(true, -1f, true, false, false, false);
    }

    public void EnterSpeedzone()
    {
        // Entering is allowed only when the version equals 1.4f exactly; otherwise the call
        // returns with no feedback.
        if (STRAFE_Leaderboard.Version != 1.4f)
        {
            return;
        }
        // loadingLevel stops a second click from starting another load before LevelComplete clears
        // it.
        if (!loadingLevel)
        {
            StartCoroutine(LoadSpeedzone());
        }
    }

    /// <summary>
    /// Locks input, hides the main menu and stops any running generation. It waits for the end of a
    /// frame, then unloads everything outside the Hub bounds. It reseeds with the newest week,
    /// picks one of four zones and one of three starting-node offsets, and builds.
    /// </summary>
    protected IEnumerator LoadSpeedzone()
    {
        baseMenu.ConnectingBar.gameObject.SetActive(true);
        for (int i = 0; i < myHeaders.Count; i++)
        {
            myHeaders[i].enabled = false;
        }
        for (int i = 0; i < myButtons.Count; i++)
        {
            myButtons[i].enabled = false;
        }
        wipe = MainMenuController.TheMainMenuController.MainMenuDoomWipe;
        MainMenuController.TheMainMenuController.gameObject.SetActive(false);
        loadingLevel = true;
        LevelGenManager levelGen = LevelGenManager.TheLevelGenManager;
        if (levelGen.isGenerating)
        {
            levelGen.ForceStopLevelGen();
        }
        yield return new WaitForEndOfFrame();

        // Needs an active object named Hub with a BoxCollider; its bounds stay loaded during the
        // unload.
        LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;
        levelGen.UnloadLevelForTeleport(false);
        LevelGenManager.TheLevelGenManager.LevelsUsed = new List<LevelUse>();
        LevelGenManager.TheLevelGenManager.Seed = OnlineData.data.WeeklySeed(0);
        LevelGenManager.TheLevelGenManager.SetUpSeed();
        // The zone is drawn from LevelGenManager.Random only after SetUpSeed has applied the
        // weekly seed.
        StrafeMan_Controller.SpeedZone = new int[] { 0, 1, 2, 3 }.GetSeededRandom<int>(LevelGenManager.Random.NextDouble());
        // BuildNextLevel adds one, so zones 0–3 build level indices 14–17.
        LevelGenManager.CurrentLevel = 13 + StrafeMan_Controller.SpeedZone;

        // A value of -1 means the original starting node was never saved. Saving it once means
        // later entries add the 0 to 2 offset to the original, not to an already shifted node. An
        // original of 5 gives 5, 6 or 7.
        if (LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.trueStartingNode == -1)
        {
            LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.trueStartingNode = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.startingNode;
        }
        LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.startingNode = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.trueStartingNode + new int[] { 0, 1, 2 }.GetSeededRandom(LevelGenManager.Random.NextDouble());
        
        levelGen.BuildNextLevel();
        // Subscribed after BuildNextLevel returns; LevelComplete removes this handler again.
        levelGen.DoneGenerating += LevelComplete;
    }

    /// <summary>
    /// After a 0.2 s delay it unsubscribes and clears loadingLevel. It moves the player to the
    /// SpeedZoneLoadIn object's position and yaw, then returns to the main menu. The built level
    /// must contain a SpeedZoneLoadIn.
    /// </summary>
    private void LevelComplete()
    {
        vp_Timer.In(0.2f, delegate ()
        {
            LevelGenManager.TheLevelGenManager.DoneGenerating -= LevelComplete;
            loadingLevel = false;
            GameObject OriginGO = FindObjectOfType<SpeedZoneLoadIn>().gameObject;
            MainMenuController.TheMainMenuController.enterGameSnap.TransitionTo(1);
            StrafeMan_Controller.playerComponent.transform.position = OriginGO.transform.position;
            StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0, OriginGO.transform.rotation.eulerAngles.y), true, true);
            // NeedsToReloadMainGame is false only while ReturnToMainMenu runs, then set back to
            // true.
            LevelGenManager.NeedsToReloadMainGame = false;
            baseMenu.ReturnToMainMenu();
            LevelGenManager.NeedsToReloadMainGame = true;
            wipe.DoItInvisible(-1);
            ControllerMapManager.PopRestriction();
        });
    }
}
