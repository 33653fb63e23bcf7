/*
 * Drives the menu for a daily seeded mode: it shows a Steam leaderboard for a chosen day and tab,
 * the player's class and experience, and a one-time tutorial popup. It also starts loading the
 * level for today's seed. OnEnable caches the child headers and buttons, fetches the list of days,
 * resets the tab and date, and requests today's boards. Update then rebuilds the ten visible rows
 * every frame from whatever the leaderboard controller has downloaded. EnterStrafezone starts the
 * LoadStrafezone coroutine, which subscribes LevelComplete to the generator's DoneGenerating event
 * to finish the transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.UI;
using GUI_Objects;

public class StrafeZoneMenuController : SubFullOptionsMenuController {

	/// <summary>
	/// True while the tutorial popup blocks input; Update clears it on the first key or click.
	/// </summary>
	bool ShowingPopup = false;
	public GameObject TutorialPopup;

	/// <summary>
	/// Selects the source list: 0 is global, 1 is friends, any other value reads the personal
	/// scores.
	/// </summary>
	int boardTab;
	public Header[] boardTabHeaders;

	public List<BoardInfo> boardInfoGlobal;
	public List<BoardInfo> boardInfoFriends;
	public List<BoardInfo> boardInfoPersonal;

	/// <summary>
	/// Twelve localization keys, indexed by the month number minus one.
	/// </summary>
	string[] MonthKeys = { "0470", "0471", "0472", "0473", "0474", "0475", "0476", "0477", "0478", "0479", "0480", "0481" };
	string dateString = string.Empty;
	/// <summary>
	/// Index into Dates; UpdateDate keeps it clamped to the list's range.
	/// </summary>
	int date = 0;
	List<System.DateTime> Dates;
	public Header dateLeftArrow;
	public Header dateRightArrow;
	public Text dateText;

	[System.Serializable]
	public struct BoardCells {
		public Text rank;
		public Text killer;
		public Text weapon;
		public Text level;
		public Text credits;
		public Text time;
	}
	public BoardCells[] leaderboardCells;
	public string[] classNames;
	public Text classText;
	public int playerEXP;
	public GameObject[] classEXPBars;

	[System.Serializable]
	public struct BoardInfo {
		public string killer;
		public string weapon;
		public int level;
		public int credits;
		public int time;
		public int GlobalRank;
	}

	/// <summary>
	/// The chosen header is always toggled, but another header is toggled only if it was marked as
	/// a tab, so each of those flips back exactly once.
	/// </summary>
	public void ChangeBoardTab(int tab) {
		boardTab = tab;
		for (int i = 0; i < boardTabHeaders.Length; i++) {
			if (i == tab) {
				boardTabHeaders[i].usedAsTab = true;
				boardTabHeaders[i].Toggle(null);

			} else {
				if (boardTabHeaders[i].usedAsTab) {
					boardTabHeaders[i].usedAsTab = false;
					boardTabHeaders[i].Toggle(null);

				}
			}
		}
		UpdateLeaderboardText();
	}

	void OnEnable() {
		// The headers and buttons are collected only on the first enable, so the same lists are
		// reused on later enables.
		if (myHeaders.Count == 0) {
			myHeaders.AddRange(GetComponentsInChildren<Header>());
		}
		if (myButtons.Count == 0) {
			myButtons.AddRange(GetComponentsInChildren<Button>());
		}
		if (!STRAFESave.GetCachedSave().StrafezonePopupSeen) {
			ShowingPopup = true;
			TutorialPopup.SetActive(true);
			for (int i = 0; i < myHeaders.Count; i++) {
				myHeaders[i].enabled = false;
			}
			for (int i = 0; i < myButtons.Count; i++) {
				myButtons[i].enabled = false;
			}
		} else {
			TutorialPopup.SetActive(false);
			for (int i = 0; i < myHeaders.Count; i++) {
				myHeaders[i].enabled = true;
			}
			for (int i = 0; i < myButtons.Count; i++) {
				myButtons[i].enabled = true;
			}
		}
		// Dates must be filled before UpdateDate and UpdateLeaderboardText, which both index into
		// it.
		Dates = OnlineData.data.GetAllDaysSinceLaunch();
		ChangeBoardTab(0);
		// Adding Count - 1 to a non-negative date always reaches or passes the last index, so the
		// clamp lands on the newest day.
		UpdateDate(Dates.Count - 1);
		UpdateExp();
		STRAFE_Leaderboard.TheLeaderboardController.ClearLocalLeaderboardData();
		// DailySeed returns a string, so it is parsed to an int for each request.
		STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(int.Parse(OnlineData.data.DailySeed()), STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
		STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(int.Parse(OnlineData.data.DailySeed()), STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.FRIENDS);
		STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(int.Parse(OnlineData.data.DailySeed()), STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
	}

	void UpdateExp() {
		playerEXP = STRAFESave.GetCachedSave().StrafezoneEXP;
		// Six experience points make one class: 14 points gives class index 2, shown as class 3,
		// with 14 - 12 = 2 bars lit.
		int currentClass = Mathf.FloorToInt(playerEXP / 6);
		if (currentClass + 1 >= 50) {
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HOT_SAUCE);
		}
		if (currentClass + 1 >= 100) {
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SPICE_KING);
		}
		// classNames must have an entry for every reachable class index.
		classText.text = LanguageManager.Instance.GetTextValue("0164") + " " + (currentClass + 1).ToString() + ": " + classNames[currentClass];
		for (int i = 0; i < 6; i++) {
			if (i < (playerEXP - (currentClass * 6))) {
				classEXPBars[i].SetActive(true);
			} else {
				classEXPBars[i].SetActive(false);
			}
		}
	}

	void Update() {
		if (ShowingPopup) {
			// Any key, the named buttons or a left click dismisses the popup; the seen flag is
			// saved so it never shows again.
			if (Input.anyKeyDown || Input.GetButtonDown("Jump") || Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel") || Input.GetMouseButtonDown(0)) {
				ShowingPopup = false;
				TutorialPopup.SetActive(false);
				STRAFESave.GetCachedSave().StrafezonePopupSeen = true;
				STRAFESave.Save(STRAFESave.GetCachedSave(), "/Save.STRAFE");
				for (int i = 0; i < myHeaders.Count; i++) {
					myHeaders[i].enabled = true;
				}
				for (int i = 0; i < myButtons.Count; i++) {
					myButtons[i].enabled = true;
				}
			}
		}
		// Runs every frame, so the rows follow downloads as they arrive.
		UpdateLeaderboardText();
	}

	void UpdateLeaderboardText() {
		// This new list is used only if boardTab is outside 0 to 2; otherwise boardInfo refers to
		// one of the public lists, and Clear below empties that list itself.
		List<BoardInfo> boardInfo = new List<BoardInfo>();
		if (boardTab == 0) {
			boardInfo = boardInfoGlobal;
		} else if (boardTab == 1) {
			boardInfo = boardInfoFriends;
		} else if (boardTab == 2) {
			boardInfo = boardInfoPersonal;
		}
		STRAFE_Leaderboard.FoundLeaderboardData leaderboard;
		// The board is looked up by a seed derived from the selected day, not from today's seed.
		int dateSeed = OnlineData.data.SeedFromDate(Dates[date]);
		leaderboard = STRAFE_Leaderboard.TheLeaderboardController.GetLeaderboardObject(dateSeed, STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE);
		// A zero handle with no request in flight means this day's board has not been fetched, so
		// all three views are requested.
		if (leaderboard.Leaderboard.m_SteamLeaderboard == 0 && !leaderboard.requestingLeaderboard) {
			STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(dateSeed, STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.FRIENDS);
			STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(dateSeed, STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.GLOBAL);
			STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(dateSeed, STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
		}
		// If the board exists and friends scores came back but personal ones did not, only the
		// personal view is requested again.
		if (leaderboard.Leaderboard.m_SteamLeaderboard != 0 && leaderboard.DownloadedScoresFriends.m_cEntryCount != 0 && leaderboard.DownloadedScoresPersonal.m_cEntryCount == 0) {
			STRAFE_Leaderboard.TheLeaderboardController.StartRequestingLeaderboard(dateSeed, STRAFE_Leaderboard.LeaderboardTypes.STRAFEZONE, STRAFE_Leaderboard.leaderboardRequestType.PERSONAL);
		}
		boardInfo.Clear();
		// The loop bound is the entry count of the board shown on the current tab.
		for (int score = 0; score < (boardTab == 0 ? leaderboard.DownloadedScoresGlobal.m_cEntryCount : boardTab == 1 ? leaderboard.DownloadedScoresFriends.m_cEntryCount : leaderboard.DownloadedScoresPersonal.m_cEntryCount); score++) {
			Steamworks.LeaderboardEntry_t entry = new Steamworks.LeaderboardEntry_t();
			int[] details = new int[2];
			if (boardTab == 0) {
				Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(leaderboard.DownloadedScoresGlobal.m_hSteamLeaderboardEntries, score, out entry, details, 2);
			} else if (boardTab == 1) {
				Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(leaderboard.DownloadedScoresFriends.m_hSteamLeaderboardEntries, score, out entry, details, 2);
			} else {
				Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(leaderboard.DownloadedScoresPersonal.m_hSteamLeaderboardEntries, score, out entry, details, 2);
			}
			// Entries with a zero Steam ID are skipped and take no row.
			if (entry.m_steamIDUser.m_SteamID != 0) {
				// Index 0 of the decoded score is credits and index 1 is time in seconds.
				int[] decodedScore = STRAFE_Leaderboard.TheLeaderboardController.DecodeSTRAFEZoneScore(entry.m_nScore);
				BoardInfo thisEntry = new BoardInfo {
					credits = decodedScore[0],
					killer = STRAFE_Leaderboard.TheLeaderboardController.FoundUsers[entry.m_steamIDUser.m_SteamID],
					GlobalRank = entry.m_nGlobalRank,
					weapon = ((StrafeMan_Controller.primaryGun)details[0]).ToString(),
					level = details[1],
					time = decodedScore[1]
				};
				boardInfo.Add(thisEntry);
			}
		}
		// Shows at most ten rows and blanks the rest, so leaderboardCells needs at least ten
		// entries.
		for (int i = 0; i < 10; i++) {
			if (boardInfo.Count > i) {
				leaderboardCells[i].rank.text = "#" + boardInfo[i].GlobalRank.ToString();
				leaderboardCells[i].killer.text = boardInfo[i].killer.ToUpper();
				leaderboardCells[i].weapon.text = boardInfo[i].weapon.ToUpper();
				// Levels come in groups of three: level 5 gives (4 / 3) + 1 = 2 and 4 % 3 + 1 = 2,
				// shown as "2-2"; level 3 shows "1-3".
				leaderboardCells[i].level.text = (((boardInfo[i].level - 1) / 3) + 1) + "-" + ((boardInfo[i].level - 1) % 3 + 1);
				leaderboardCells[i].credits.text = boardInfo[i].credits.ToString("n0", SettingsController.NumberFormatting);
				// A time of 125 seconds prints as "00:02:05".
				leaderboardCells[i].time.text = new System.TimeSpan(0, 0, boardInfo[i].time).ToString();
			} else {
				leaderboardCells[i].rank.text = string.Empty;
				leaderboardCells[i].killer.text = string.Empty;
				leaderboardCells[i].weapon.text = string.Empty;
				leaderboardCells[i].level.text = string.Empty;
				leaderboardCells[i].credits.text = string.Empty;
				leaderboardCells[i].time.text = string.Empty;
			}
		}
	}

	public void UpdateDate(int direction) {
		// A direction of 0 jumps to the newest day, and the arrows then step one day back or
		// forward.
		if (direction == 0) {
			date = Dates.Count - 1;
		}
		date += direction;
		if (date < 0) {
			date = 0;
		} else if (date >= Dates.Count) {
			date = Dates.Count - 1;
		}
		if (date > 0) {
			dateLeftArrow.gameObject.SetActive(true);
		} else {
			// Each arrow is deselected before it is hidden at either end of the range.
			dateLeftArrow.SelfDeselect(null);
			dateLeftArrow.gameObject.SetActive(false);
		}
		if (date < Dates.Count - 1) {
			dateRightArrow.gameObject.SetActive(true);
		} else {
			dateRightArrow.SelfDeselect(null);
			dateRightArrow.gameObject.SetActive(false);
		}
		dateString = LanguageManager.Instance.GetTextValue(MonthKeys[Dates[date].Month - 1]) + " " + Dates[date].Day.ToString() + " " + Dates[date].Year.ToString();
		dateText.text = dateString;
	}

	public void EnterStrafezone() {
		// Returns without loading unless the leaderboard version equals this exact float.
		if (STRAFE_Leaderboard.Version != 1.4f) {
			return;
		}
		if (STRAFE_Leaderboard.TheLeaderboardController.CanStartSTRAFEZONE()) {
			// loadingLevel stops a second click from starting another load coroutine.
			if (!loadingLevel) {
				StartCoroutine(LoadStrafezone());
			}
		} else {
			return;
		}
	}
	/// <summary>
	/// Set at the start of LoadStrafezone and cleared in LevelComplete.
	/// </summary>
	bool loadingLevel = false;
	/// <summary>
	/// Taken from the main menu when loading starts, then used in LevelComplete to play the wipe.
	/// </summary>
	DoomStyleWipe wipe;

	public DOSScreenMenuController baseMenu;
	public List<Header> myHeaders;
	public List<Button> myButtons;

	protected IEnumerator LoadStrafezone() {
		wipe = MainMenuController.TheMainMenuController.MainMenuDoomWipe;
		MainMenuController.TheMainMenuController.gameObject.SetActive(false);
		loadingLevel = true;
		LevelGenManager levelGen = LevelGenManager.TheLevelGenManager;
		// Any generation in progress is stopped before the current level is unloaded.
		if (levelGen.isGenerating) {
			levelGen.ForceStopLevelGen();
		}
		yield return new WaitForEndOfFrame();
		// The Hub's collider bounds are kept loaded while the level is unloaded.
		LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;
		levelGen.UnloadLevelForTeleport(false);
		// The level history is reset and today's seed is set, starting from level 1.
		LevelGenManager.TheLevelGenManager.LevelsUsed = new List<LevelUse>();
		LevelGenManager.TheLevelGenManager.Seed = OnlineData.data.DailySeed();
		LevelGenManager.TheLevelGenManager.SetUpSeed();
		LevelGenManager.CurrentLevel = 1;
		baseMenu.ConnectingBar.gameObject.SetActive(true);
		// Headers and buttons stay disabled while the level builds.
		for (int i = 0; i < myHeaders.Count; i++) {
			myHeaders[i].enabled = false;
		}
		for (int i = 0; i < myButtons.Count; i++) {
			myButtons[i].enabled = false;
		}
		LevelGenManager.isStrafeZone = true;
		levelGen.RebuildLevel();
		// LevelComplete runs when the rebuild reports that it is done.
		levelGen.DoneGenerating += LevelComplete;
	}

	public void LevelComplete() {
		// Unsubscribing first makes this handler run once per load.
		LevelGenManager.TheLevelGenManager.DoneGenerating -= LevelComplete;
		loadingLevel = false;
		// ReturnToMainMenu runs with NeedsToReloadMainGame false, and the flag is set back to true
		// right after.
		LevelGenManager.NeedsToReloadMainGame = false;
		baseMenu.ReturnToMainMenu();
		LevelGenManager.NeedsToReloadMainGame = true;
		wipe.DoIt(-1);
		MainMenuController.TheMainMenuController.enterGameSnap.TransitionTo(1);
		ControllerMapManager.PopRestriction();
	}

}
