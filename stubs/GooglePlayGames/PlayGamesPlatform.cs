// Stand-in for Google Play Games' PlayGamesPlatform: achievement steps and the default leaderboard on the local social platform.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		/// <summary>When true the platform prints what it is asked to do.</summary>
		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		PlayGamesPlatform()
		{
		}

		/// <summary>Social's calls already go to the local platform this one shares; this only announces it.</summary>
		public static PlayGamesPlatform Activate()
		{
			Log("activated");
			return Instance;
		}

		/// <summary>Social.ShowLeaderboardUI shows this board.</summary>
		public void SetDefaultLeaderboardForUI(string lbid)
		{
			LocalSocialData.Current.defaultLeaderboard = lbid;
		}

		/// <summary>
		/// The signed-in user's achievement (locked with no steps until something is reported), or
		/// null when not signed in. This platform has no achievement definitions, so TotalSteps is 0.
		/// </summary>
		public Achievement GetAchievement(string achId)
		{
			LocalSocialData data = LocalSocialData.Current;
			if (!data.authenticated)
				return null;
			LocalAchievementRecord record = data.Achievement(achId);
			return new Achievement(record.unlocked, record.steps, 0);
		}

		public void IncrementAchievement(string achId, int steps, Action<bool> callback)
		{
			LocalSocialData data = LocalSocialData.Current;
			bool ok = data.authenticated;
			if (ok)
			{
				LocalAchievementRecord record = data.Achievement(achId);
				record.steps += steps;
				Log("achievement " + achId + " +" + steps + " steps = " + record.steps);
			}
			if (callback != null)
				callback(ok);
		}

		public void SetStepsAtLeast(string achId, int steps, Action<bool> callback)
		{
			LocalSocialData data = LocalSocialData.Current;
			bool ok = data.authenticated;
			if (ok)
			{
				LocalAchievementRecord record = data.Achievement(achId);
				record.steps = Math.Max(record.steps, steps);
				Log("achievement " + achId + " steps at least " + steps + " = " + record.steps);
			}
			if (callback != null)
				callback(ok);
		}

		static void Log(string message)
		{
			if (DebugLogEnabled)
				Console.WriteLine("[PlayGames] " + message);
		}
	}
}
