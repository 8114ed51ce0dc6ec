// Stand-in for UnityEngine.Input: key presses come from the host (EngineHost.PressKey); no touches or mouse.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
	}

	public static class Input
	{
		private static readonly Dictionary<KeyCode, int> s_PressedFrame = new Dictionary<KeyCode, int>();
		internal static int s_Frame;

		public static bool multiTouchEnabled { get; set; } = true;

		/// <summary>True during the frame after EngineHost.PressKey(key).</summary>
		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return s_PressedFrame.TryGetValue(key, out frame) && frame == s_Frame;
		}

		internal static void Press(KeyCode key) { s_PressedFrame[key] = s_Frame; }

		internal static void Reset()
		{
			s_PressedFrame.Clear();
			multiTouchEnabled = true;
		}
	}
}
