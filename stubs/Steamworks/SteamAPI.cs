// Stand-in for Steamworks.NET (Valve Steamworks wrapper): SteamAPI, SteamUtils, SteamUser, SteamFriends, SteamApps - a local client with no network; ownership answers "not owned".
using System;
using System.IO;

namespace Steamworks
{
	public static class SteamAPI
	{
		private static bool s_initialized;
		private static bool s_hooked;

		internal static bool IsInitialized { get { return s_initialized; } }

		public static bool Init()
		{
			if (!s_hooked)
			{
				s_hooked = true;
				UnityEngine.Engine.ResetHooks += Shutdown;
			}
			s_initialized = true;
			return true;
		}

		public static void Shutdown()
		{
			s_initialized = false;
			SteamDispatch.Clear();
			SteamUserStats.Clear();
		}

		public static bool IsSteamRunning() { return s_initialized; }

		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }

		public static void RunCallbacks() { if (s_initialized) SteamDispatch.Run(); }
	}

	public static class SteamUtils
	{
		public static uint GetServerRealTime() { return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		// The app id comes from steam_appid.txt beside the program, as the Steam client reads it; none gives the invalid id 0.
		public static AppId_t GetAppID()
		{
			try
			{
				uint id;
				if (File.Exists("steam_appid.txt") && uint.TryParse(File.ReadAllText("steam_appid.txt").Trim(), out id))
					return new AppId_t(id);
			}
			catch (IOException) { }
			return AppId_t.Invalid;
		}
	}

	public static class SteamUser
	{
		// Account id 1 in the public universe, individual account type.
		internal static readonly CSteamID LocalUser = new CSteamID(76561197960265729UL);

		public static CSteamID GetSteamID() { return LocalUser; }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return "Player"; }

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return steamIDFriend == SteamUser.LocalUser ? GetPersonaName() : "[unknown]";
		}
	}

	// No licence is held locally: every ownership question answers "not owned".
	public static class SteamApps
	{
		public static bool BIsSubscribed() { return false; }
		public static bool BIsSubscribedApp(AppId_t appID) { return false; }
		public static bool BIsDlcInstalled(AppId_t appID) { return false; }
	}
}
