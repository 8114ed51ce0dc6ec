// Stand-in for UnityEngine.Time: a simulated clock that EngineHost.Step advances 1/60 s a frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameStep = 1.0 / 60.0;
		internal static double s_Time, s_UnscaledTime, s_TimeSinceLevelLoad, s_FixedTime;
		internal static float s_DeltaTime, s_UnscaledDeltaTime;
		internal static bool s_InFixedStep;
		internal static int s_FrameCount;
		static float s_TimeScale = 1f;

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_TimeSinceLevelLoad = s_FixedTime = 0.0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}

		/// <summary>Scaled seconds since the start; inside FixedUpdate, the fixed-step clock.</summary>
		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }

		/// <summary>Scaled frame time; fixedDeltaTime inside FixedUpdate; 0 while timeScale is 0.</summary>
		public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }

		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)s_TimeSinceLevelLoad; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return s_FrameCount; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}
	}
}
