/*
 * Decides when to show a rate-the-app prompt and saves the player's answer in PlayerPrefs. Init
 * builds the single instance, loads the saved counters and starts a coroutine that pings a fixed
 * address every 90 seconds. The public TryPrompt methods check the conditions, and the button
 * callback stores the choice: remind later, never ask again, or rate. Rating also opens the store
 * through an Android helper class.
 */
#define DEBUG_IMPORTANT

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Internal;
using VoxelBusters.NativePlugins.UI;

public class RateManager : MonoBehaviour
{
	#region Settings
	private const string ANDROID_APP_ID = "com.talnenex.portals";
	private const int IOS_APP_ID = 0;
	
	private const string URL_ANDROID = "market://details?id=com.talnenex.portals";
	public static string PingAddress = "8.8.8.8";

	private const string ALERT_TITLE = "Enjoying the game ?";
	private const string ALERT_BODY_IOS = "If so, please rate this update on the App Store so we can keep updates coming";
	private const string ALERT_BODY_ANDROID = "If so, please rate it on the Google Play so we can keep updates coming";
	private const string ALERT_CANCEL_LABEL = "Remind me later";
	private const string ALERT_FIRST_LABEL = "Yes, rate it!";
	private const string ALERT_SECOND_LABEL = "Don't ask again";

	private const double REMIND_LATER_INTERVAL_HOURS = 30;
	private const double MIN_DAYS_AFTER_FIRST_LAUNCH = 2;
	private const int MIN_GAMEPLAYS = 15;
	private const int MIN_EVENTS_WEIGHT = 0;
	
	private const bool PROMPT_ONLY_IN_LATEST_VERSION = true;
	private const bool DEBUG_ALWAYS_SHOW = false;
	#endregion

	#region Variables

	private const string DONT_REMIND_KEY = "rate_dontRemind";
	private const string NEXT_REMIND_TICKS_KEY = "rate_nextRemind";
	private const string FIRST_LAUNCH_TICKS_KEY = "rate_firstLaunch";
	private const string GAMEPLAYS_COUNT_KEY = "rate_gameplaysCount";
	private const string EVENTS_COUNT_KEY = "rate_eventsCount";
	private const string LAST_RATE_BUNDLE_VERSION_KEY = "rate_lastRateBundleVersion";

	/// <summary>
	/// nextRemindTicks and firstLaunchTicks hold DateTime ticks. They are saved as strings because
	/// PlayerPrefs has no long type.
	/// </summary>
	private long nextRemindTicks;
	private long firstLaunchTicks;
	private int gameplaysCount;
	private int eventsCount;
	private bool dontRemind;
	private string lastRatedBundleVersion;

	/// <summary>
	/// Stays false until a ping completes, so no prompt can pass the connectivity check before the
	/// first check finishes.
	/// </summary>
	private bool lastConnectionStatusOk;
	#endregion

	private string[] promptButtonsList = new string[] { ALERT_FIRST_LABEL, ALERT_CANCEL_LABEL, ALERT_SECOND_LABEL };
	private WaitForSeconds connectivityCheckInterval = new WaitForSeconds(90);
	private WaitForSeconds connectivityCheckTimeoutCheckInterval = new WaitForSeconds(0.5f);

	private static RateManager _instance = null;
	
	#region Static Functions
	private static bool IsLatestVersion()
	{
		return true;
	}

	private bool CheckIsConnectedToNetwork() {
		// Both the last ping result and Unity's reachability flag must agree that a connection
		// exists.
		return lastConnectionStatusOk && Application.internetReachability != NetworkReachability.NotReachable;
	}
	#endregion

	#region Init
	/// <summary>
	/// Creates the manager once. A second call logs an error and returns null, not the existing
	/// instance.
	/// </summary>
	public static RateManager Init()
	{
		if (_instance != null) {
			Logger.LogError("Double call to RateManager.Init()", null);
			return null;
		}
		var inst = new GameObject ("RateManager").AddComponent<RateManager> ();
		_instance = inst;
		DontDestroyOnLoad (inst.gameObject);

		inst.dontRemind = PlayerPrefs.GetInt (DONT_REMIND_KEY, 0) == 1;
		inst.nextRemindTicks = long.Parse(PlayerPrefs.GetString (NEXT_REMIND_TICKS_KEY, "0"));
		string firstLaunchStr = PlayerPrefs.GetString (FIRST_LAUNCH_TICKS_KEY, "null");
		// The "null" default marks a first run; the current time is then saved as the first-launch
		// time.
		if (firstLaunchStr == "null") {
			inst.firstLaunchTicks = DateTime.Now.Ticks;
			PlayerPrefs.SetString(FIRST_LAUNCH_TICKS_KEY, inst.firstLaunchTicks.ToString());
			PlayerPrefs.Save();
		} else {
			// long.Parse throws if the saved string is not a number.
			inst.firstLaunchTicks = long.Parse (firstLaunchStr);
		}
		inst.gameplaysCount = PlayerPrefs.GetInt (GAMEPLAYS_COUNT_KEY, 0);
		inst.eventsCount = PlayerPrefs.GetInt (EVENTS_COUNT_KEY, 0);
		inst.lastRatedBundleVersion = PlayerPrefs.GetString (LAST_RATE_BUNDLE_VERSION_KEY, "null");

		inst.StartConnectivityCheckService ();

		return inst;
	}

	private void StartConnectivityCheckService()
	{
		StartCoroutine (GetConnectivityCheckEnumerator ());
	}

	private IEnumerator GetConnectivityCheckEnumerator()
	{
		while (true) {
			Ping pingService = new Ping (PingAddress);
			// Each ping gets 5 seconds and is polled every 0.5 s. A ping that has not finished by
			// then counts as no connection until the next check 90 seconds later.
			float checkEnd = Time.time + 5;
			while (!pingService.isDone && Time.time < checkEnd) {
				yield return connectivityCheckTimeoutCheckInterval;
			}
			lastConnectionStatusOk = pingService.isDone;
			yield return connectivityCheckInterval;
		}
	}
	#endregion

	#region UI Components Callbacks
	private void RateButtonCallback (string buttonName)
	{
		Logger.LogImportant(false, "Rate dialog callback: " + buttonName, this);
		// The cases match the button label text, so the labels in promptButtonsList and these
		// cases must stay identical.
		switch (buttonName)
		{
			case ALERT_CANCEL_LABEL:
				ProcessRemindLater ();
				break;
			case ALERT_FIRST_LABEL:
				ProcessRedirectToStore ();
				break;
			case ALERT_SECOND_LABEL:
				ProcessDontRemind ();
				break;
		}
	}

	private void ProcessRedirectToStore ()
	{
		// Only PlayerPrefs is updated here; lastRatedBundleVersion is read from it only in Init.
		PlayerPrefs.SetString (LAST_RATE_BUNDLE_VERSION_KEY, Application.version);
		nextRemindTicks = DateTime.Now.AddHours (REMIND_LATER_INTERVAL_HOURS).Ticks;
		PlayerPrefs.SetString (NEXT_REMIND_TICKS_KEY, nextRemindTicks.ToString ());
		PlayerPrefs.Save ();
		// Exceptions from the Java call are caught and logged, so a failed redirect does not
		// escape the dialog callback.
		try {
			using (var cls = new AndroidJavaClass ("com.miveza.plugins.RedirectToMarketHelper")) {
				if (cls != null) {
					cls.CallStatic ("RedirectToMarket");
				} else {
					Logger.LogError ("RedirectToMarketHelper class not found", this);
				}
			}
		} catch (Exception e) {
			Logger.LogError ("Rate App error: " + e.Message, this);
		}
	}

	private void ProcessRemindLater ()
	{
		nextRemindTicks = DateTime.Now.AddHours(REMIND_LATER_INTERVAL_HOURS).Ticks;
		PlayerPrefs.SetString (NEXT_REMIND_TICKS_KEY, nextRemindTicks.ToString ());
		PlayerPrefs.Save ();
	}

	private void ProcessDontRemind ()
	{
		dontRemind = true;
		PlayerPrefs.SetInt (DONT_REMIND_KEY, 1);
		PlayerPrefs.Save ();
	}

	private void RateAppStoreDialogDimissed(string message)
	{
	}
	#endregion

	#region Functional
	private bool CheckStrictConditions()
	{
		// The "null" default from Init means no version has been rated.
		bool neverRated = lastRatedBundleVersion == "null";
		return CheckIsConnectedToNetwork () && !dontRemind && neverRated;
	}

	private bool CheckSoftConditions()
	{
		long ticksNow = DateTime.Now.Ticks;
		// nextRemindTicks starts at 0, so a reminder is due at once until the player picks "Remind
		// me later". That choice moves it 30 hours ahead.
		bool remindDue = ticksNow >= nextRemindTicks && (DEBUG_ALWAYS_SHOW || IsLatestVersion ());
		// Usage counts as enough after 2 days since first launch or after 15 gameplays. With first
		// launch at noon on day 0, the prompt may show from noon on day 2.
		bool usedEnough = ticksNow >= new DateTime (firstLaunchTicks).AddDays (MIN_DAYS_AFTER_FIRST_LAUNCH).Ticks || gameplaysCount >= MIN_GAMEPLAYS;
		return remindDue && usedEnough;
	}
	#endregion

	#region Public Externals
	public void ReportGameplay() {
		// Increments before saving, so the stored count includes this gameplay.
		PlayerPrefs.SetInt (GAMEPLAYS_COUNT_KEY, ++gameplaysCount);
		PlayerPrefs.Save ();
	}

	private void Prompt()
	{
		NPBinding.UI.ShowAlertDialogWithMultipleButtons (ALERT_TITLE, (Application.platform == RuntimePlatform.Android ? ALERT_BODY_ANDROID : ALERT_BODY_IOS), promptButtonsList, RateButtonCallback);
	}

	public void TryPromptIfStrictAndSoft()
	{
		if (CheckStrictConditions() && CheckSoftConditions()) {
			Prompt ();
		}
	}

	public void TryPromptIfInternetConnection()
	{
		// This path skips the strict and soft conditions and needs only a connection.
		if (CheckIsConnectedToNetwork ()) {
			Prompt ();
		} else {
			NPBinding.UI.ShowAlertDialogWithSingleButton ("No Connection", "Please, check your Internet connection and try again", "Ok", null);
		}
	}
	#endregion
}
