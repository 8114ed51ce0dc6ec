// Stand-in for UnityEngine.Social: the local social platform (sign-in, scores, achievements kept in memory).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser
		{
			get { return LocalUser.Instance; }
		}

		public static IAchievement CreateAchievement()
		{
			return new LocalAchievement();
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new LocalLeaderboard();
		}

		/// <summary>Keeps the best score reported to the board; false when not signed in.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			LocalSocialData data = LocalSocialData.Current;
			bool ok = data.authenticated;
			if (ok)
			{
				long best;
				if (!data.scores.TryGetValue(board, out best) || score > best)
					data.scores[board] = score;
				Console.WriteLine("[Social] score " + score + " reported to leaderboard " + board);
			}
			if (callback != null)
				callback(ok);
		}

		/// <summary>Prints the local user's scores: the default board when Play Games set one, otherwise every board.</summary>
		public static void ShowLeaderboardUI()
		{
			LocalSocialData data = LocalSocialData.Current;
			Console.WriteLine("[Social] leaderboard UI");
			foreach (var pair in data.scores)
			{
				if (data.defaultLeaderboard == null || pair.Key == data.defaultLeaderboard)
					Console.WriteLine("  " + pair.Key + ": " + pair.Value);
			}
		}

		/// <summary>Prints every achievement reported so far.</summary>
		public static void ShowAchievementsUI()
		{
			Console.WriteLine("[Social] achievements UI");
			foreach (var pair in LocalSocialData.Current.achievements)
				Console.WriteLine("  " + pair.Key + ": " + (pair.Value.unlocked ? "unlocked" : "locked") + ", " + pair.Value.percentCompleted + "%, " + pair.Value.steps + " steps");
		}
	}
}
