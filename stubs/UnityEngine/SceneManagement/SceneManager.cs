// Stand-in for UnityEngine.SceneManagement.SceneManager and Scene: loads a scene by build index at the end of the frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		/// <summary>The scene's root objects (inactive ones too), in hierarchy order; DontDestroyOnLoad objects are not in it.</summary>
		public GameObject[] GetRootGameObjects()
		{
			var roots = new List<GameObject>();
			foreach (var t in Engine.Roots(false))
				if (!t.m_GameObject.m_DontDestroyOnLoad) roots.Add(t.m_GameObject);
			return roots.ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }

		/// <summary>At the end of the current frame every object of the old scene is destroyed (unless DontDestroyOnLoad)
		/// and the host's builder for that index makes the new one.</summary>
		public static void LoadScene(int sceneBuildIndex)
		{
			if (!Engine.s_Scenes.ContainsKey(sceneBuildIndex))
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.s_PendingScene = sceneBuildIndex;
		}
	}
}
