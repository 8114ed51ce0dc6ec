// Stand-in for UnityEngine.SystemInfo: device capabilities.
namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>The stand-in graphics device accepts image effects (and draws nothing).</summary>
		public static bool supportsImageEffects { get { return true; } }
	}
}
