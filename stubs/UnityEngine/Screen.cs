// Stand-in for UnityEngine.Screen: the screen size in pixels, set by the host (EngineHost.SetScreen).
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_Width = 1920, s_Height = 1080;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
	}
}
