// Stand-in for UnityEngine.Resources and TextAsset: text files from the build output's Resources folder, and the prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string m_Text;

		internal TextAsset(string text) { m_Text = text; }

		public string text { get { return m_Text; } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, TextAsset> s_Texts = new Dictionary<string, TextAsset>();

		internal static void Reset() { s_Prefabs.Clear(); s_Texts.Clear(); }

		/// <summary>Folder of the data files: Resources next to the running program.</summary>
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		/// <summary>A registered prefab (T: GameObject or a component type on its root), else a text file at path
		/// with any extension (T: TextAsset); null when absent.</summary>
		public static T Load<T>(string path) where T : Object
		{
			GameObject prefab;
			if (s_Prefabs.TryGetValue(path, out prefab) && prefab != null)
			{
				if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object)) return (T)(Object)prefab;
				if (typeof(Component).IsAssignableFrom(typeof(T))) return (T)(Object)prefab.GetComponent(typeof(T));
				return null;
			}
			if (typeof(T).IsAssignableFrom(typeof(TextAsset))) return (T)(Object)LoadText(path);
			return null;
		}

		static TextAsset LoadText(string path)
		{
			TextAsset asset;
			if (s_Texts.TryGetValue(path, out asset)) return asset;
			string file = null;
			var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			var dir = Path.GetDirectoryName(full);
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + "*"))
					if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) || Path.GetFileName(f) == Path.GetFileName(full)) { file = f; break; }
			if (file == null) return null;
			asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
			s_Texts[path] = asset;
			return asset;
		}
	}
}
