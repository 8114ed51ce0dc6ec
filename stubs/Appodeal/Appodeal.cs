// Stand-in for Appodeal's Unity API: a local rewarded-video network whose videos load, show, finish and close over unscaled time.
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int REWARDED_VIDEO = 128;

		/// <summary>Android's PERMISSION_GRANTED: this device grants both permissions.</summary>
		const int PermissionGranted = 0;

		public static void requestAndroidMPermissions(IPermissionGrantedListener listener)
		{
			listener.writeExternalStorageResponse(PermissionGranted);
			listener.accessCoarseLocationResponse(PermissionGranted);
		}

		/// <summary>With REWARDED_VIDEO in adTypes, a video starts loading (loaded at the next frame).</summary>
		public static void initialize(string appKey, int adTypes)
		{
			AdNetwork.Current.initialize(adTypes);
		}

		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
		{
			AdNetwork.Current.listener = listener;
		}

		public static bool isLoaded(int adTypes)
		{
			AdNetwork network = AdNetwork.Existing;
			return (adTypes & REWARDED_VIDEO) != 0 && network != null && network.state == AdNetwork.State.Loaded;
		}

		/// <summary>Shows the loaded video: Shown at the next frame, Finished and Closed a moment later, then the next one loads.</summary>
		public static bool show(int adTypes, string placement)
		{
			if (!isLoaded(adTypes))
				return false;
			AdNetwork.Existing.show(placement);
			return true;
		}
	}

	/// <summary>
	/// The network behind Appodeal: lives on a DontDestroyOnLoad object and calls the listener from
	/// its Update, on the main thread.
	/// </summary>
	internal class AdNetwork : MonoBehaviour
	{
		internal enum State
		{
			Idle,
			Loading,
			Loaded,
			Opening,
			Playing
		}

		/// <summary>How long a video plays, in unscaled seconds.</summary>
		const float VideoSeconds = 1f;

		static AdNetwork s_Current;

		internal IRewardedVideoAdListener listener;
		internal State state;
		float m_PlayedSeconds;

		internal static AdNetwork Existing
		{
			get { return s_Current; }
		}

		internal static AdNetwork Current
		{
			get
			{
				if (s_Current == null)
				{
					s_Current = new GameObject("Appodeal").AddComponent<AdNetwork>();
					DontDestroyOnLoad(s_Current.gameObject);
				}
				return s_Current;
			}
		}

		internal void initialize(int adTypes)
		{
			state = (adTypes & Appodeal.REWARDED_VIDEO) != 0 ? State.Loading : State.Idle;
		}

		internal void show(string placement)
		{
			Console.WriteLine("[Appodeal] rewarded video shown at placement " + placement);
			state = State.Opening;
			m_PlayedSeconds = 0f;
		}

		void Update()
		{
			switch (state)
			{
				case State.Loading:
					state = State.Loaded;
					if (listener != null)
						listener.onRewardedVideoLoaded();
					break;
				case State.Opening:
					state = State.Playing;
					if (listener != null)
						listener.onRewardedVideoShown();
					break;
				case State.Playing:
					m_PlayedSeconds += Time.unscaledDeltaTime;
					if (m_PlayedSeconds < VideoSeconds)
						break;
					// the next video loads at the next frame
					state = State.Loading;
					Console.WriteLine("[Appodeal] rewarded video finished and closed");
					if (listener != null)
					{
						// no reward amount or currency is configured on this network
						listener.onRewardedVideoFinished(0, "");
						listener.onRewardedVideoClosed();
					}
					break;
			}
		}
	}
}
