// Stand-in-only: what the host does in the engine's place (screen, layers, seed, data folder, scenes, prefabs, the frame loop).
using System;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Called each fixed step after the FixedUpdate messages (physics, in EngineHost.Input.cs).</summary>
		static partial void FixedStepHook();

		/// <summary>Called each frame after Update, coroutines and invokes, before LateUpdate (animators, in EngineHost.Input.cs).</summary>
		static partial void FrameHook();

		/// <summary>Called by Reset, for the pointer, input, contacts and event systems (in EngineHost.Input.cs).</summary>
		static partial void ResetHook();

		/// <summary>Fresh engine state: every object forgotten (no messages), scenes, prefabs and data files dropped,
		/// time 0, timeScale 1, default screen, seed 0 and no layers; PlayerPrefs read again from the data folder.</summary>
		public static void Reset()
		{
			Engine.Clear();
			Resources.Reset();
			Time.Reset();
			PlayerPrefs.Reload();
			Random.Seed(0);
			LayerMask.s_Names = new string[0];
			Screen.s_Width = 1920;
			Screen.s_Height = 1080;
			ResetHook();
		}

		public static void SetScreen(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		/// <summary>Index = layer number.</summary>
		public static void SetLayers(params string[] names) { LayerMask.s_Names = (string[])names.Clone(); }

		public static void SetSeed(int seed) { Random.Seed(seed); }

		/// <summary>Application.persistentDataPath; PlayerPrefs are read again from there.</summary>
		public static void SetDataPath(string path)
		{
			Application.s_DataPath = path;
			PlayerPrefs.Reload();
		}

		/// <summary>SceneManager.LoadScene(buildIndex) and LoadScene run build to make that scene.</summary>
		public static void RegisterScene(int buildIndex, Action build) { Engine.s_Scenes[buildIndex] = build; }

		/// <summary>Runs build in asset mode: what it creates never gets messages, is not found by FindObjectOfType
		/// and outlives scene loads. With a resourcePath, Resources.Load finds the returned root there.</summary>
		public static GameObject Prefab(string resourcePath, Func<GameObject> build)
		{
			GameObject root;
			Engine.s_AssetDepth++;
			try { root = build(); }
			finally { Engine.s_AssetDepth--; }
			if (resourcePath != null) Resources.s_Prefabs[resourcePath] = root;
			return root;
		}

		/// <summary>Loads a scene at once (for the start): the old scene's objects are destroyed (OnDestroy) unless
		/// DontDestroyOnLoad, the builder runs, then Awake+OnEnable for every active object in creation order.</summary>
		public static void LoadScene(int buildIndex)
		{
			if (!Engine.s_Scenes.ContainsKey(buildIndex)) throw new ArgumentException("No scene registered for build index " + buildIndex);
			Engine.LoadScene(buildIndex);
		}

		/// <summary>Runs frames of 1/60 s: Start, FixedUpdate steps, Update, coroutines, invokes, LateUpdate, destroys, scene load.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Engine.Frame(RunFixedStepHook, RunFrameHook);
		}

		/// <summary>Steps frames until that much unscaled time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			Step((int)Math.Ceiling(seconds / Time.FrameStep - 1e-6));
		}

		/// <summary>As Unity closes the app: OnApplicationQuit to every script of the active scene objects, then every object
		/// (DontDestroyOnLoad ones too) is destroyed (OnDisable, OnDestroy), then PlayerPrefs are saved.</summary>
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			foreach (var root in Engine.Roots(false))
				Engine.DestroyNow(root.m_GameObject);
			Engine.FlushDestroys();
			PlayerPrefs.Save();
		}

		/// <summary>OnApplicationPause(paused) to every script of the active scene objects, as when the app leaves the screen (true) or comes back (false).</summary>
		public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		static void RunFixedStepHook() { FixedStepHook(); }
		static void RunFrameHook() { FrameHook(); }
	}
}
