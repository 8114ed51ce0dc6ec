// Stand-in for Soomla's KeyValueStorage: strings kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Soomla
{
	public class KeyValueStorage
	{
		const string FileName = "soomla_kv.txt";

		static Dictionary<string, string> s_Values;
		static string s_LoadedPath;

		/// <summary>The stored value, or null when the key was never set.</summary>
		public static string GetValue(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>Stores the value and rewrites the file.</summary>
		public static void SetValue(string key, string val)
		{
			Values[key] = val;
			var sb = new StringBuilder();
			foreach (var pair in s_Values)
				sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
			File.WriteAllText(s_LoadedPath, sb.ToString(), Encoding.UTF8);
		}

		/// <summary>The values of the file in the current data folder, read again when the folder changes.</summary>
		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, FileName);
				if (s_Values == null || path != s_LoadedPath)
				{
					s_Values = new Dictionary<string, string>();
					s_LoadedPath = path;
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							int tab = line.IndexOf('\t');
							if (tab >= 0)
								s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
					}
				}
				return s_Values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
