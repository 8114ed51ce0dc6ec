// Stand-in for UnityEngine.TextGenerator/TextGenerationSettings/TextAnchor: text measured with a plain width model (no fonts here).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

	public struct TextGenerationSettings
	{
		public int fontSize;
		public bool richText;
	}

	public sealed class TextGenerator
	{
		/// <summary>Width of the longest line: each character is half the font size wide (rich-text tags excluded when enabled).</summary>
		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			if (String.IsNullOrEmpty(str))
				return 0f;
			if (settings.richText)
				str = Regex.Replace(str, "<[^>]*>", "");
			int longest = 0;
			foreach (string line in str.Split('\n'))
				longest = Math.Max(longest, line.Length);
			return longest * settings.fontSize * 0.5f;
		}
	}
}
