// Stand-in for Unity's local social platform: the sign-in of one launch, and the best scores and achievement progress of one data folder, in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	internal class LocalAchievementRecord
	{
		internal double percentCompleted;
		internal int steps;
		internal bool unlocked;
	}

	/// <summary>What the platform knows; a new data folder (a new device) starts with nothing.</summary>
	internal class LocalSocialData
	{
		static LocalSocialData s_Current;
		static string s_Path;

		/// <summary>The sign-in lasts while the app runs: a new launch (EngineHost.Reset destroys every object) starts signed out.</summary>
		internal GameObject session;
		internal bool authenticated
		{
			get { return session != null; }
		}
		internal string defaultLeaderboard;
		internal readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		internal readonly Dictionary<string, LocalAchievementRecord> achievements = new Dictionary<string, LocalAchievementRecord>();

		internal static LocalSocialData Current
		{
			get
			{
				string path = Application.persistentDataPath;
				if (s_Current == null || path != s_Path)
				{
					s_Current = new LocalSocialData();
					s_Path = path;
				}
				return s_Current;
			}
		}

		internal LocalAchievementRecord Achievement(string id)
		{
			LocalAchievementRecord record;
			if (!achievements.TryGetValue(id, out record))
			{
				record = new LocalAchievementRecord();
				achievements[id] = record;
			}
			return record;
		}
	}

	internal class LocalUser : ILocalUser
	{
		internal static readonly LocalUser Instance = new LocalUser();

		public bool authenticated
		{
			get { return LocalSocialData.Current.authenticated; }
		}

		/// <summary>The local user always signs in.</summary>
		public void Authenticate(Action<bool> callback)
		{
			LocalSocialData.Current.session = new GameObject("SocialSession");
			Object.DontDestroyOnLoad(LocalSocialData.Current.session);
			Console.WriteLine("[Social] local user signed in");
			if (callback != null)
				callback(true);
		}
	}

	internal class LocalAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }

		/// <summary>Keeps the highest progress; 100 unlocks. False when not signed in.</summary>
		public void ReportProgress(Action<bool> callback)
		{
			LocalSocialData data = LocalSocialData.Current;
			bool ok = data.authenticated;
			if (ok)
			{
				LocalAchievementRecord record = data.Achievement(id);
				record.percentCompleted = Math.Max(record.percentCompleted, percentCompleted);
				if (record.percentCompleted >= 100)
					record.unlocked = true;
				Console.WriteLine("[Social] achievement " + id + " progress " + percentCompleted + "%");
			}
			if (callback != null)
				callback(ok);
		}
	}

	internal class LocalScore : IScore
	{
		public long value { get; private set; }

		internal LocalScore(long value)
		{
			this.value = value;
		}
	}

	internal class LocalLeaderboard : ILeaderboard
	{
		public string id { get; set; }
		public Range range { get; set; }
		public IScore localUserScore { get; private set; }

		/// <summary>Loads the local user's best score on this board; false when not signed in.</summary>
		public void LoadScores(Action<bool> callback)
		{
			LocalSocialData data = LocalSocialData.Current;
			bool ok = data.authenticated;
			if (ok)
			{
				long best;
				localUserScore = data.scores.TryGetValue(id, out best) ? new LocalScore(best) : null;
			}
			if (callback != null)
				callback(ok);
		}
	}
}
