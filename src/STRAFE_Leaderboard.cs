using UnityEngine;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Front for the Steam boards of the weekly speed zone (one board per weapon) and the daily STRAFE
/// zone, one board per seed: finds or creates a board, downloads its global, friends and personal
/// views, uploads speed-zone times and keeps the names of the users it has seen.
/// </summary>
public class STRAFE_Leaderboard : MonoBehaviour {

	public static readonly float Version = LevelGenManager.Gameversion;

	public enum LeaderboardTypes { SPEEDZONEShOTGUN, SPEEDZONEMACHINEGUN, SPEEDZONERAILGUN, STRAFEZONE }
	public enum leaderboardRequestType { PERSONAL, GLOBAL, FRIENDS }

	public class FoundLeaderboardData {
		public SteamLeaderboard_t Leaderboard;
		public bool requestingLeaderboard;
		public LeaderboardScoresDownloaded_t DownloadedScoresGlobal;
		public LeaderboardScoresDownloaded_t DownloadedScoresFriends;
		public LeaderboardScoresDownloaded_t DownloadedScoresPersonal;
		// Work that waits for the board handle.
		internal readonly List<System.Action> pending = new List<System.Action>();
	}

	// Rows of the global view fetched at once.
	public int GlobalEntriesToDownload = 100;

	public Dictionary<ulong, string> FoundUsers = new Dictionary<ulong, string>();
	public bool ScoreUploading { get; private set; }

	static STRAFE_Leaderboard controller;
	readonly Dictionary<string, FoundLeaderboardData> boards = new Dictionary<string, FoundLeaderboardData>();

	public static STRAFE_Leaderboard TheLeaderboardController {
		get {
			if (controller == null) {
				new GameObject("STRAFE_Leaderboard").AddComponent<STRAFE_Leaderboard>();
			}
			return controller;
		}
	}

	void Awake() {
		if (controller != null && controller != this) {
			Destroy(gameObject);
			return;
		}
		controller = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (controller == this) {
			controller = null;
		}
	}

	static string BoardName(int seed, LeaderboardTypes type) {
		return type.ToString().ToUpperInvariant() + "_" + seed;
	}

	public FoundLeaderboardData GetLeaderboardObject(int seed, LeaderboardTypes type) {
		FoundLeaderboardData data;
		if (!boards.TryGetValue(BoardName(seed, type), out data)) {
			data = new FoundLeaderboardData();
			boards[BoardName(seed, type)] = data;
		}
		return data;
	}

	public void ClearLocalLeaderboardData() {
		boards.Clear();
	}

	// Runs the work once the board's handle is known, finding (or creating) the board first.
	void WithBoard(int seed, LeaderboardTypes type, System.Action work) {
		FoundLeaderboardData data = GetLeaderboardObject(seed, type);
		if (data.Leaderboard.m_SteamLeaderboard != 0) {
			work();
			return;
		}
		data.pending.Add(work);
		if (data.requestingLeaderboard) {
			return;
		}
		data.requestingLeaderboard = true;
		// Speed-zone times: lowest first, in milliseconds. STRAFE zone: highest packed score first.
		SteamAPICall_t call = type == LeaderboardTypes.STRAFEZONE
			? SteamUserStats.FindOrCreateLeaderboard(BoardName(seed, type), ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric)
			: SteamUserStats.FindOrCreateLeaderboard(BoardName(seed, type), ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds);
		CallResult<LeaderboardFindResult_t>.Create((result, ioFailure) => {
			data.requestingLeaderboard = false;
			List<System.Action> waiting = new List<System.Action>(data.pending);
			data.pending.Clear();
			if (ioFailure || result.m_bLeaderboardFound == 0) {
				Debug.LogWarning("Leaderboard " + BoardName(seed, type) + " not found");
				if (waiting.Count > 0) ScoreUploading = false;
				return;
			}
			data.Leaderboard = result.m_hSteamLeaderboard;
			foreach (System.Action w in waiting) w();
		}).Set(call);
	}

	public void StartRequestingLeaderboard(int seed, LeaderboardTypes type, leaderboardRequestType request) {
		if (!SteamManager.Initialized) {
			return;
		}
		WithBoard(seed, type, () => {
			FoundLeaderboardData data = GetLeaderboardObject(seed, type);
			SteamAPICall_t call;
			if (request == leaderboardRequestType.GLOBAL) {
				call = SteamUserStats.DownloadLeaderboardEntries(data.Leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, GlobalEntriesToDownload);
			} else if (request == leaderboardRequestType.FRIENDS) {
				call = SteamUserStats.DownloadLeaderboardEntries(data.Leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 0, 0);
			} else {
				call = SteamUserStats.DownloadLeaderboardEntries(data.Leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0);
			}
			CallResult<LeaderboardScoresDownloaded_t>.Create((scores, ioFailure) => {
				if (ioFailure) {
					return;
				}
				RememberUsers(scores);
				if (request == leaderboardRequestType.GLOBAL) {
					data.DownloadedScoresGlobal = scores;
				} else if (request == leaderboardRequestType.FRIENDS) {
					data.DownloadedScoresFriends = scores;
				} else {
					data.DownloadedScoresPersonal = scores;
				}
			}).Set(call);
		});
	}

	void RememberUsers(LeaderboardScoresDownloaded_t scores) {
		for (int i = 0; i < scores.m_cEntryCount; i++) {
			LeaderboardEntry_t entry;
			if (SteamUserStats.GetDownloadedLeaderboardEntry(scores.m_hSteamLeaderboardEntries, i, out entry, null, 0)) {
				FoundUsers[entry.m_steamIDUser.m_SteamID] = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
			}
		}
	}

	// The weekly board of the weapon used gets the run's time in milliseconds, the best one kept.
	public void UploadtoSPEEDZoneLeaderboard(float time, int weapon) {
		if (!SteamManager.Initialized || weapon < 0 || weapon > (int)LeaderboardTypes.SPEEDZONERAILGUN) {
			return;
		}
		int seed = int.Parse(OnlineData.data.WeeklySeed(0));
		LeaderboardTypes type = (LeaderboardTypes)weapon;
		int score = Mathf.RoundToInt(time * 1000f);
		ScoreUploading = true;
		WithBoard(seed, type, () => {
			SteamAPICall_t call = SteamUserStats.UploadLeaderboardScore(GetLeaderboardObject(seed, type).Leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, new int[] { weapon }, 1);
			CallResult<LeaderboardScoreUploaded_t>.Create((uploaded, ioFailure) => {
				ScoreUploading = false;
			}).Set(call);
		});
	}

	// Rank of the user on the whole board, from the personal view; -1 when not ranked.
	public int GetPlayerGlobalRank(int seed, LeaderboardTypes type) {
		LeaderboardEntry_t entry;
		int index = FindLocalUser(GetLeaderboardObject(seed, type).DownloadedScoresPersonal, out entry);
		return index < 0 ? -1 : entry.m_nGlobalRank;
	}

	// Place of the user among friends, from the friends view; -1 when not ranked.
	public int GetPlayerFriendsRank(int seed, LeaderboardTypes type) {
		LeaderboardEntry_t entry;
		int index = FindLocalUser(GetLeaderboardObject(seed, type).DownloadedScoresFriends, out entry);
		return index < 0 ? -1 : index + 1;
	}

	static int FindLocalUser(LeaderboardScoresDownloaded_t scores, out LeaderboardEntry_t entry) {
		CSteamID me = SteamUser.GetSteamID();
		for (int i = 0; i < scores.m_cEntryCount; i++) {
			if (SteamUserStats.GetDownloadedLeaderboardEntry(scores.m_hSteamLeaderboardEntries, i, out entry, null, 0) && entry.m_steamIDUser == me) {
				return i;
			}
		}
		entry = new LeaderboardEntry_t();
		return -1;
	}

	// A STRAFE-zone score packs the credits above 17 bits and, below them, the seconds taken
	// counted down from the largest time, so on a board sorted high to low more credits rank
	// first and, for equal credits, the faster run. Answers { credits, seconds }.
	const int TimeBits = 17;
	const int MaxTime = (1 << TimeBits) - 1;

	public int[] DecodeSTRAFEZoneScore(int score) {
		return new int[] { score >> TimeBits, MaxTime - (score & MaxTime) };
	}

	// The daily zone starts once today's board is known, so the run can be ranked on it.
	public bool CanStartSTRAFEZONE() {
		if (!SteamManager.Initialized || OnlineData.data == null) {
			return false;
		}
		FoundLeaderboardData today = GetLeaderboardObject(int.Parse(OnlineData.data.DailySeed()), LeaderboardTypes.STRAFEZONE);
		return today.Leaderboard.m_SteamLeaderboard != 0;
	}
}
