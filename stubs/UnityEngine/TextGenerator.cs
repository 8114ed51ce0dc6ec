// Stand-in for UnityEngine.TextGenerator/TextGenerationSettings/TextAnchor: text measured with a plain width model (no fonts here).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public struct TextGenerationSettings
	{
		public int fontSize;
		public bool richText;
		public bool resizeTextForBestFit;
		public TextAnchor textAnchor;
		public Vector2 generationExtents;
		public float scaleFactor;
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
