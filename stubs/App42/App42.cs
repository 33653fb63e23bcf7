// Stand-in for the App42 cloud SDK (ShepHertz, com.shephertz.app42.paas.sdk.csharp): services answer through their callbacks from what this run saved; no network.
using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception ex);
	}

	public class App42Exception : Exception
	{
		public App42Exception(string message, int httpErrorCode = 0, int appErrorCode = 0) : base(message)
		{
			HttpErrorCode = httpErrorCode;
			AppErrorCode = appErrorCode;
		}
		public int HttpErrorCode { get; private set; }
		public int AppErrorCode { get; private set; }
		public int GetHttpErrorCode() { return HttpErrorCode; }
		public int GetAppErrorCode() { return AppErrorCode; }
	}

	public class App42NotFoundException : App42Exception
	{
		public App42NotFoundException(string message, int httpErrorCode = 404, int appErrorCode = 0) : base(message, httpErrorCode, appErrorCode) { }
	}

	public class App42Response
	{
		public bool isResponseSuccess;
		public string strResponse;
		public bool IsResponseSuccess() { return isResponseSuccess; }
		public override string ToString() { return strResponse; }
	}

	public static class App42API
	{
		internal static string ApiKey, SecretKey;

		public static void Initialize(string apiKey, string secretKey)
		{
			ApiKey = apiKey;
			SecretKey = secretKey;
		}

		public static ScoreBoardService BuildScoreBoardService() { return new ScoreBoardService(ApiKey, SecretKey); }

		public static GameService BuildGameService() { return new GameService(ApiKey, SecretKey); }
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class Game : App42Response
	{
		public string name;
		public string description;
		public IList<Score> scoreList = new List<Score>();

		public string GetName() { return name; }
		public string GetDescription() { return description; }
		public IList<Score> GetScoreList() { return scoreList; }

		public class Score
		{
			public string userName;
			public string rank;
			public double value;
			public string scoreId;
			public DateTime createdOn;

			public string GetUserName() { return userName; }
			public string GetRank() { return rank; }
			public double GetValue() { return value; }
			public string GetScoreId() { return scoreId; }
			public DateTime GetCreatedOn() { return createdOn; }
		}
	}

	public class GameService
	{
		/// <summary>
		/// The keys are ignored and no game calls are offered, unlike the SDK's GameService.
		/// </summary>
		public GameService(string apiKey, string secretKey) { }
	}

	// The cloud boards of this run, kept in memory: every save is a new score; rankings put the highest value first.
	public class ScoreBoardService
	{
		private static readonly Dictionary<string, List<Game.Score>> s_boards = new Dictionary<string, List<Game.Score>>();
		private static int s_nextId;
		private static bool s_hooked;

		public ScoreBoardService(string apiKey, string secretKey)
		{
			if (!s_hooked)
			{
				s_hooked = true;
				// Scores live in static memory shared by every ScoreBoardService and are wiped,
				// with the id counter, each time Engine.ResetHooks fires; the real service keeps
				// them on the App42 server.
				UnityEngine.Engine.ResetHooks += () => { s_boards.Clear(); s_nextId = 0; };
			}
		}

		public void SaveUserScore(string gameName, string userName, double gameScore, App42CallBack callBack)
		{
			if (string.IsNullOrEmpty(gameName) || string.IsNullOrEmpty(userName))
			{
				Fail(callBack, new App42Exception("Game name and user name are required.", 400, 1400));
				return;
			}
			List<Game.Score> scores;
			if (!s_boards.TryGetValue(gameName, out scores)) s_boards[gameName] = scores = new List<Game.Score>();
			var score = new Game.Score { userName = userName, value = gameScore, scoreId = (++s_nextId).ToString("x8"), createdOn = DateTime.UtcNow };
			scores.Add(score);
			// The callback runs before this method returns, whereas the SDK answers it after a
			// network request.
			Succeed(callBack, Response(gameName, new List<Game.Score> { score }));
		}

		public void GetTopNRankings(string gameName, int max, App42CallBack callBack)
		{
			List<Game.Score> ranked = Ranked(gameName);
			if (ranked.Count == 0)
			{
				Fail(callBack, new App42NotFoundException("Scores for the game with the name '" + gameName + "' does not exist.", 404, 3002));
				return;
			}
			Succeed(callBack, Response(gameName, ranked.GetRange(0, Math.Min(Math.Max(max, 0), ranked.Count))));
		}

		public void GetUserRanking(string gameName, string userName, App42CallBack callBack)
		{
			Game.Score best = Ranked(gameName).Find(s => s.userName == userName);
			if (best == null)
			{
				Fail(callBack, new App42NotFoundException("Scores for the user '" + userName + "' does not exist.", 404, 3010));
				return;
			}
			Succeed(callBack, Response(gameName, new List<Game.Score> { best }));
		}

		// Best score of each user, highest first, ranks from 1.
		private static List<Game.Score> Ranked(string gameName)
		{
			var result = new List<Game.Score>();
			List<Game.Score> scores;
			if (gameName == null || !s_boards.TryGetValue(gameName, out scores)) return result;
			var best = new Dictionary<string, Game.Score>();
			foreach (Game.Score s in scores)
			{
				Game.Score b;
				if (!best.TryGetValue(s.userName, out b) || s.value > b.value) best[s.userName] = s;
			}
			result.AddRange(best.Values);
			result.Sort((a, b) => b.value.CompareTo(a.value));
			for (int i = 0; i < result.Count; i++)
			{
				Game.Score s = result[i];
				result[i] = new Game.Score { userName = s.userName, value = s.value, scoreId = s.scoreId, createdOn = s.createdOn, rank = (i + 1).ToString() };
			}
			return result;
		}

		private static Game Response(string gameName, List<Game.Score> scores)
		{
			// strResponse is a fixed string rather than the server's JSON carrying the scores.
			return new Game { name = gameName, scoreList = scores, isResponseSuccess = true, strResponse = "{\"app42\":{\"response\":{\"success\":true}}}" };
		}

		private static void Succeed(App42CallBack cb, object response) { if (cb != null) cb.OnSuccess(response); }

		private static void Fail(App42CallBack cb, Exception ex) { if (cb != null) cb.OnException(ex); }
	}
}
