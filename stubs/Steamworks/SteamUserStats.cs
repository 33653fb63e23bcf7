// Stand-in for Steamworks.NET (Valve Steamworks wrapper): SteamUserStats - achievements, stats and leaderboards kept in memory for the run; each achievement unlocked is shown, as the overlay does, once the stats are stored.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private class Board
		{
			public SteamLeaderboard_t Handle;
			public string Name;
			public ELeaderboardSortMethod Sort;
			public ELeaderboardDisplayType Display;
			public readonly Dictionary<ulong, KeyValuePair<int, int[]>> Scores = new Dictionary<ulong, KeyValuePair<int, int[]>>();
		}

		private struct Row { public LeaderboardEntry_t Entry; public int[] Details; }

		private static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();
		// Unlocked since the last StoreStats: the overlay shows each once the stats are stored.
		private static readonly List<string> s_newlyUnlocked = new List<string>();
		private static readonly Dictionary<string, int> s_intStats = new Dictionary<string, int>();
		private static readonly Dictionary<string, float> s_floatStats = new Dictionary<string, float>();
		private static readonly List<Board> s_boards = new List<Board>();
		private static readonly Dictionary<ulong, List<Row>> s_downloads = new Dictionary<ulong, List<Row>>();
		private static ulong s_nextDownload = 1;

		/// <summary>
		/// SteamAPI.Shutdown calls this, so achievements, stats and boards are lost when the Steam
		/// session ends, whereas Steam keeps them on its servers.
		/// </summary>
		internal static void Clear()
		{
			s_achievements.Clear();
			s_newlyUnlocked.Clear();
			s_intStats.Clear();
			s_floatStats.Clear();
			s_boards.Clear();
			s_downloads.Clear();
		}

		private static ulong GameId { get { return SteamUtils.GetAppID().m_AppId; } }

		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.IsInitialized) return false;
			SteamDispatch.Post(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.GetSteamID() });
			return true;
		}

		public static bool StoreStats()
		{
			if (!SteamAPI.IsInitialized) return false;
			foreach (string name in s_newlyUnlocked) Console.WriteLine("[Steam overlay] Achievement unlocked: " + name);
			s_newlyUnlocked.Clear();
			SteamDispatch.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
			return true;
		}

		/// <summary>
		/// While the API is up, any non-null name answers true, and a name never set reads as not
		/// achieved, whereas Steam answers false for a name the app does not define or before the
		/// user's stats have arrived.
		/// </summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			s_achievements.TryGetValue(pchName, out pbAchieved);
			return SteamAPI.IsInitialized && pchName != null;
		}

		/// <summary>
		/// No RequestCurrentStats is needed first and any name is accepted, whereas Steam refuses
		/// both until the user's stats have arrived and refuses names the app does not define.
		/// </summary>
		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.IsInitialized || pchName == null) return false;
			bool had;
			if (!(s_achievements.TryGetValue(pchName, out had) && had) && !s_newlyUnlocked.Contains(pchName)) s_newlyUnlocked.Add(pchName);
			s_achievements[pchName] = true;
			return true;
		}

		public static bool ClearAchievement(string pchName)
		{
			if (!SteamAPI.IsInitialized || pchName == null) return false;
			s_achievements[pchName] = false;
			return true;
		}

		/// <summary>
		/// A stat is found only after SetStat has stored it during this session, whereas Steam
		/// answers with the value saved for the user or the stat's defined default.
		/// </summary>
		public static bool GetStat(string pchName, out int pData)
		{
			return s_intStats.TryGetValue(pchName, out pData) && SteamAPI.IsInitialized;
		}

		public static bool GetStat(string pchName, out float pData)
		{
			return s_floatStats.TryGetValue(pchName, out pData) && SteamAPI.IsInitialized;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (!SteamAPI.IsInitialized || pchName == null) return false;
			s_intStats[pchName] = nData;
			return true;
		}

		public static bool SetStat(string pchName, float fData)
		{
			if (!SteamAPI.IsInitialized || pchName == null) return false;
			s_floatStats[pchName] = fData;
			return true;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			if (!SteamAPI.IsInitialized) return SteamAPICall_t.Invalid;
			Board b = s_boards.Find(x => x.Name == pchLeaderboardName);
			return SteamDispatch.Complete(new LeaderboardFindResult_t { m_hSteamLeaderboard = b != null ? b.Handle : new SteamLeaderboard_t(), m_bLeaderboardFound = (byte)(b != null ? 1 : 0) });
		}

		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			if (!SteamAPI.IsInitialized) return SteamAPICall_t.Invalid;
			if (pchLeaderboardName != null && s_boards.Find(x => x.Name == pchLeaderboardName) == null)
				s_boards.Add(new Board { Handle = new SteamLeaderboard_t((ulong)s_boards.Count + 1), Name = pchLeaderboardName, Sort = eLeaderboardSortMethod, Display = eLeaderboardDisplayType });
			return FindLeaderboard(pchLeaderboardName);
		}

		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			if (!SteamAPI.IsInitialized) return SteamAPICall_t.Invalid;
			Board b = Find(hSteamLeaderboard);
			var result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
			if (b != null)
			{
				ulong me = SteamUser.GetSteamID().m_SteamID;
				result.m_bSuccess = 1;
				result.m_nGlobalRankPrevious = RankOf(b, me);
				KeyValuePair<int, int[]> old;
				bool had = b.Scores.TryGetValue(me, out old);
				bool keep = had && eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest && !Better(b, nScore, old.Key);
				if (!keep)
				{
					int n = pScoreDetails == null ? 0 : Math.Max(0, Math.Min(Math.Min(cScoreDetailsCount, 64), pScoreDetails.Length));
					int[] details = new int[n];
					if (n > 0) Array.Copy(pScoreDetails, details, n);
					b.Scores[me] = new KeyValuePair<int, int[]>(nScore, details);
					result.m_bScoreChanged = (byte)(!had || old.Key != nScore ? 1 : 0);
				}
				result.m_nGlobalRankNew = RankOf(b, me);
			}
			return SteamDispatch.Complete(result);
		}

		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			if (!SteamAPI.IsInitialized) return SteamAPICall_t.Invalid;
			List<Row> all = Ranked(Find(hSteamLeaderboard));
			List<Row> rows;
			switch (eLeaderboardDataRequest)
			{
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
					rows = all.FindAll(r => r.Entry.m_nGlobalRank >= nRangeStart && r.Entry.m_nGlobalRank <= nRangeEnd);
					break;
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
					int mine = all.FindIndex(r => r.Entry.m_steamIDUser == SteamUser.GetSteamID());
					rows = mine < 0 ? new List<Row>() : all.FindAll(r => r.Entry.m_nGlobalRank - 1 >= mine + nRangeStart && r.Entry.m_nGlobalRank - 1 <= mine + nRangeEnd);
					break;
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
					// No friends list locally: the user alone.
					rows = all.FindAll(r => r.Entry.m_steamIDUser == SteamUser.GetSteamID());
					break;
				default:
					rows = new List<Row>();
					break;
			}
			return Downloaded(hSteamLeaderboard, rows);
		}

		public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
		{
			if (!SteamAPI.IsInitialized) return SteamAPICall_t.Invalid;
			var users = new HashSet<CSteamID>();
			for (int i = 0; prgUsers != null && i < Math.Min(cUsers, prgUsers.Length); i++) users.Add(prgUsers[i]);
			return Downloaded(hSteamLeaderboard, Ranked(Find(hSteamLeaderboard)).FindAll(r => users.Contains(r.Entry.m_steamIDUser)));
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = new LeaderboardEntry_t();
			List<Row> rows;
			if (!s_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out rows) || index < 0 || index >= rows.Count)
				return false;
			pLeaderboardEntry = rows[index].Entry;
			if (pDetails != null)
				Array.Copy(rows[index].Details, pDetails, Math.Min(Math.Min(cDetailsMax, pDetails.Length), rows[index].Details.Length));
			return true;
		}

		private static Board Find(SteamLeaderboard_t h) { return s_boards.Find(x => x.Handle == h); }

		private static bool Better(Board b, int a, int than)
		{
			return b.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? a < than : a > than;
		}

		private static List<Row> Ranked(Board b)
		{
			var rows = new List<Row>();
			if (b == null) return rows;
			foreach (var kv in b.Scores)
				rows.Add(new Row { Details = kv.Value.Value, Entry = new LeaderboardEntry_t { m_steamIDUser = new CSteamID(kv.Key), m_nScore = kv.Value.Key, m_cDetails = kv.Value.Value.Length } });
			rows.Sort((x, y) => Better(b, x.Entry.m_nScore, y.Entry.m_nScore) ? -1 : Better(b, y.Entry.m_nScore, x.Entry.m_nScore) ? 1 : 0);
			for (int i = 0; i < rows.Count; i++) { Row r = rows[i]; r.Entry.m_nGlobalRank = i + 1; rows[i] = r; }
			return rows;
		}

		private static int RankOf(Board b, ulong user)
		{
			var rows = Ranked(b);
			int i = rows.FindIndex(r => r.Entry.m_steamIDUser.m_SteamID == user);
			return i < 0 ? 0 : i + 1;
		}

		private static SteamAPICall_t Downloaded(SteamLeaderboard_t board, List<Row> rows)
		{
			var handle = new SteamLeaderboardEntries_t(s_nextDownload++);
			s_downloads[handle.m_SteamLeaderboardEntries] = rows;
			return SteamDispatch.Complete(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = board, m_hSteamLeaderboardEntries = handle, m_cEntryCount = rows.Count });
		}
	}
}
