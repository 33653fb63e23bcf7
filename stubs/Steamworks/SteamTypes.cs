// Stand-in for Steamworks.NET (Valve Steamworks wrapper): handle, id and callback struct types used by the game.
using System;

namespace Steamworks
{
	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public static readonly CSteamID Nil = new CSteamID();
		/// <summary>
		/// Only a zero value counts as invalid here, whereas Steamworks.NET's IsValid also checks
		/// the account type, universe and account id packed into the value.
		/// </summary>
		public bool IsValid() { return m_SteamID != 0; }
		public static explicit operator ulong(CSteamID id) { return id.m_SteamID; }
		public static explicit operator CSteamID(ulong id) { return new CSteamID(id); }
		public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
		public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
		public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
		public override bool Equals(object obj) { return obj is CSteamID && Equals((CSteamID)obj); }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct AppId_t : IEquatable<AppId_t>
	{
		public uint m_AppId;
		public AppId_t(uint id) { m_AppId = id; }
		public static readonly AppId_t Invalid = new AppId_t(0);
		public static explicit operator AppId_t(uint id) { return new AppId_t(id); }
		public static explicit operator uint(AppId_t id) { return id.m_AppId; }
		public static bool operator ==(AppId_t a, AppId_t b) { return a.m_AppId == b.m_AppId; }
		public static bool operator !=(AppId_t a, AppId_t b) { return a.m_AppId != b.m_AppId; }
		public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
		public override bool Equals(object obj) { return obj is AppId_t && Equals((AppId_t)obj); }
		public override int GetHashCode() { return m_AppId.GetHashCode(); }
		public override string ToString() { return m_AppId.ToString(); }
	}

	public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
	{
		public ulong m_SteamAPICall;
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
		public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall == b.m_SteamAPICall; }
		public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall != b.m_SteamAPICall; }
		public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
		public override bool Equals(object obj) { return obj is SteamAPICall_t && Equals((SteamAPICall_t)obj); }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
		public override string ToString() { return m_SteamAPICall.ToString(); }
	}

	public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t>
	{
		public ulong m_SteamLeaderboard;
		public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }
		public static bool operator ==(SteamLeaderboard_t a, SteamLeaderboard_t b) { return a.m_SteamLeaderboard == b.m_SteamLeaderboard; }
		public static bool operator !=(SteamLeaderboard_t a, SteamLeaderboard_t b) { return a.m_SteamLeaderboard != b.m_SteamLeaderboard; }
		public bool Equals(SteamLeaderboard_t other) { return m_SteamLeaderboard == other.m_SteamLeaderboard; }
		public override bool Equals(object obj) { return obj is SteamLeaderboard_t && Equals((SteamLeaderboard_t)obj); }
		public override int GetHashCode() { return m_SteamLeaderboard.GetHashCode(); }
		public override string ToString() { return m_SteamLeaderboard.ToString(); }
	}

	public struct SteamLeaderboardEntries_t : IEquatable<SteamLeaderboardEntries_t>
	{
		public ulong m_SteamLeaderboardEntries;
		public SteamLeaderboardEntries_t(ulong value) { m_SteamLeaderboardEntries = value; }
		public static bool operator ==(SteamLeaderboardEntries_t a, SteamLeaderboardEntries_t b) { return a.m_SteamLeaderboardEntries == b.m_SteamLeaderboardEntries; }
		public static bool operator !=(SteamLeaderboardEntries_t a, SteamLeaderboardEntries_t b) { return a.m_SteamLeaderboardEntries != b.m_SteamLeaderboardEntries; }
		public bool Equals(SteamLeaderboardEntries_t other) { return m_SteamLeaderboardEntries == other.m_SteamLeaderboardEntries; }
		public override bool Equals(object obj) { return obj is SteamLeaderboardEntries_t && Equals((SteamLeaderboardEntries_t)obj); }
		public override int GetHashCode() { return m_SteamLeaderboardEntries.GetHashCode(); }
		public override string ToString() { return m_SteamLeaderboardEntries.ToString(); }
	}

	/// <summary>
	/// Only a few EResult values are declared, with the same numbers as in Steamworks.NET, so any
	/// other result code has no name in this stub.
	/// </summary>
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3, k_EResultInvalidParam = 8, k_EResultFileNotFound = 9 }
	public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodNone = 0, k_ELeaderboardSortMethodAscending = 1, k_ELeaderboardSortMethodDescending = 2 }
	public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNone = 0, k_ELeaderboardDisplayTypeNumeric = 1, k_ELeaderboardDisplayTypeTimeSeconds = 2, k_ELeaderboardDisplayTypeTimeMilliSeconds = 3 }
	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone = 0, k_ELeaderboardUploadScoreMethodKeepBest = 1, k_ELeaderboardUploadScoreMethodForceUpdate = 2 }
	public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal = 0, k_ELeaderboardDataRequestGlobalAroundUser = 1, k_ELeaderboardDataRequestFriends = 2, k_ELeaderboardDataRequestUsers = 3 }

	/// <summary>
	/// Lacks the m_hUGC field that Steamworks.NET's LeaderboardEntry_t carries for content attached
	/// to an entry.
	/// </summary>
	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
		public int m_cDetails;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public int m_nScore;
		public byte m_bScoreChanged;
		public int m_nGlobalRankNew;
		public int m_nGlobalRankPrevious;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
		public CSteamID m_steamIDUser;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}
}
