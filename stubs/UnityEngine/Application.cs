// Stand-in for UnityEngine.Application: the player's identity and platform, the data folder, the network state, OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8, Android = 11
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		internal static string s_DataPath = Path.Combine(Path.GetTempPath(), "PortalsData");

		/// <summary>The game is an Android build (its store, back button and Google Play services are Android's).</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		// The player settings are not in the repository: the values below are the ones the code itself names
		// (the Android package id in RateManager/StoreAssets, the game's title).
		public static string productName { get { return "Portals"; } }
		public static string bundleIdentifier { get { return "com.talnenex.portals"; } }
		public static string version { get { return "1.0"; } }

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Set by the host (EngineHost.SetDataPath); PlayerPrefs keep their file here.</summary>
		public static string persistentDataPath { get { return s_DataPath; } }

		public static NetworkReachability internetReachability
		{
			get
			{
				return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
					? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}

		/// <summary>No browser here: the URL is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("[Application.OpenURL] " + url); }
	}
}
