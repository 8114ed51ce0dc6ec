/*
 * Static store of player settings and a typed key-value facade over KeyValueStorage. Init runs its
 * body once: it sets the frame rate, loads music and preferred-skill settings from PlayerPrefs,
 * creates the default and energy Score objects and reads the Instance of several managers. Music
 * and skill preferences live in PlayerPrefs, while the Save and Get pairs keep every value as a
 * string in KeyValueStorage. Each getter returns its default when the stored string is null or
 * empty, and parses it otherwise.
 */
using LitJson;
using Soomla;
using UnityEngine;

public static class PlayerProfile {

	/// <summary>
	/// Assigned in Init from RateManager.Init(), so it is null until Init has run.
	/// </summary>
	public static RateManager RateManager { get; private set; }

	public static bool BackgroundMusicOn { get { return musicOn; } }

	public static int[] SelectedSkills { get; private set; }

	public static int PreferredSkill1 { get; private set; }
	public static int PreferredSkill2 { get; private set; }

	public static bool LevelStartedInTutorialMode { get; set; }

	/// <summary>
	/// Rounds the current unsaved value of DefaultScore, whereas the record is read from the score
	/// leaderboard instead.
	/// </summary>
	public static long DefaultScoreLong { get { return Utility.RoundToLong(DefaultScore.TempScore); } }
	public static long DefaultScoreRecordLong { get { return AchievementsManager.Instance.GetLeaderboard(AchievementsManager.LeaderboardName.Score).Record; } }
	public static long DefaultScoreLatestLong { get { return Utility.RoundToLong(DefaultScore.Latest); } }

	public static int EnergyScoreInt { get { return Utility.RoundToInt(EnergyScore.TempScore); } }
	public static int EnergyScoreRecordInt { get { return Utility.RoundToInt(EnergyScore.Record); } }

	#region Private fields
	private static bool musicOn = true;
	/// <summary>
	/// Set only after every step of Init succeeds, so if a step throws, a later Init call runs the
	/// whole sequence again.
	/// </summary>
	private static bool _inited = false;
	public static Score DefaultScore;
	public static Score EnergyScore;
	#endregion

	public static void Init() {
		if(_inited)
			return;

		Application.targetFrameRate = 60;
		LoadDefaultValues();
		DefaultScore = new Score("score_default");
		EnergyScore = new Score("score_energy");
		// The Instance results are discarded; only the property reads happen here.
		var storeFront = StoreFront.Instance;
		var adsProvider = AdsProvider.Instance;
		RateManager = RateManager.Init();
		var analyticsManager = AnalyticsManager.Instance;
		var orientationChecker = ScreenOrientationChecker.Instance;
		var pushNotificationsManager = PushNotificationsManager.Instance;
		var achievementsManager = AchievementsManager.Instance;
		_inited = true;
	}

	private static void LoadDefaultValues() {
		// Any stored value other than 0 counts as on, and a missing key defaults to on.
		musicOn = PlayerPrefs.GetInt("musicOn", 1) == 0 ? false : true;

		// -1 marks no preferred skill in that slot.
		PreferredSkill1 = PlayerPrefs.GetInt("PreferredSkill1", -1);
		PreferredSkill2 = PlayerPrefs.GetInt("PreferredSkill2", -1);
	}

	/// <summary>
	/// Needs at least two entries, since indices 0 and 1 are read; the array itself is kept as
	/// SelectedSkills.
	/// </summary>
	public static void SetSelectedSkills(params int[] selectedSkills) {
		SelectedSkills = selectedSkills;

		PreferredSkill1 = selectedSkills[0];
		PreferredSkill2 = selectedSkills[1];
		// Two -1 values are allowed. A duplicate real skill is only logged, and is still stored
		// below.
		if(PreferredSkill1 != -1 && PreferredSkill1 == PreferredSkill2) {
			Logger.LogErrorFormat(null, "The same preferred skill set for both slots. Idx: {0}", PreferredSkill1);
		}

		PlayerPrefs.SetInt("PreferredSkill1", PreferredSkill1);
		PlayerPrefs.SetInt("PreferredSkill2", PreferredSkill2);
	}

	public static void ToggleMusic(bool on) {
		// Writes and flushes PlayerPrefs only on a real change, then forwards the setting to
		// SharedManager.
		if(musicOn != on) {
			musicOn = on;
			PlayerPrefs.SetInt("musicOn", on ? 1 : 0);
			PlayerPrefs.Save();
			SharedManager.ToggleMusic(on);
		}
	}

	public static void ToggleSFX(bool on) {
		// No SFX flag is persisted here: any positive volume counts as on, and turning on restores
		// full volume 1.
		bool ison = SoundKit.instance.soundEffectVolume > 0 ? true : false;
		if (on != ison)
			SoundKit.instance.soundEffectVolume = on ? 1 : 0;
	}

	public static void SaveInt(string key, int value) {
		KeyValueStorage.SetValue(key, value.ToString());
	}

	public static void SaveLong(string key, long value) {
		KeyValueStorage.SetValue(key, value.ToString());
	}

	public static int GetInt(string key, int defaultValue) {
		string val = KeyValueStorage.GetValue(key);
		// Throws if the stored text is not an integer.
		return string.IsNullOrEmpty(val) ? defaultValue : int.Parse(val);
	}

	public static long GetLong(string key, long defaultValue = 0) {
		string val = KeyValueStorage.GetValue(key);
		return string.IsNullOrEmpty(val) ? defaultValue : long.Parse(val);
	}

	public static void SaveFloat(string key, float value) {
		KeyValueStorage.SetValue(key, value.ToString());
	}

	public static float GetFloat(string key, float defaultValue) {
		string val = KeyValueStorage.GetValue(key);
		return string.IsNullOrEmpty(val) ? defaultValue : float.Parse(val);
	}

	public static void SaveDouble(string key, double value) {
		KeyValueStorage.SetValue(key, value.ToString());
	}

	public static double GetDouble(string key, double defaultValue) {
		string val = KeyValueStorage.GetValue(key);
		return string.IsNullOrEmpty(val) ? defaultValue : double.Parse(val);
	}

	public static void SaveString(string key, string value) {
		KeyValueStorage.SetValue(key, value);
	}

	public static string GetString(string key, string defaultValue = null) {
		string val = KeyValueStorage.GetValue(key);
		return string.IsNullOrEmpty(val) ? defaultValue : val;
	}

	public static void SaveBool(string key, bool value) {
		// Stored as "1" or "0". GetBool treats only 1 as true, other integers as false, and throws
		// on non-numeric text.
		KeyValueStorage.SetValue(key, value ? "1" : "0");
	}

	public static bool GetBool(string key, bool defaultValue) {
		string val = KeyValueStorage.GetValue(key);
		return string.IsNullOrEmpty(val) ? defaultValue : (int.Parse(val) == 1);
	}
}
