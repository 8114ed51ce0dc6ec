// Stand-in for the GoKitLite helper that maps a GoEaseType to its ease function.
using System;

namespace Prime31.GoKitLite
{
	public static class GoKitHelpers
	{
		/// <summary>
		/// The function takes (elapsed time, duration) and returns the eased progress: 0 at the
		/// start, 1 at the end (ElasticOut overshoots in between).
		/// </summary>
		public static Func<float, float, float> EaseFunctionForType(this GoEaseType type)
		{
			switch (type)
			{
				case GoEaseType.SineIn: return SineIn;
				case GoEaseType.SineOut: return SineOut;
				case GoEaseType.SineInOut: return SineInOut;
				case GoEaseType.QuartIn: return QuartIn;
				case GoEaseType.ElasticOut: return ElasticOut;
				default: return Linear;
			}
		}

		static float Progress(float t, float d)
		{
			if (d <= 0f)
				return 1f;
			return t / d;
		}

		static float Linear(float t, float d)
		{
			return Progress(t, d);
		}

		static float SineIn(float t, float d)
		{
			return 1f - (float)Math.Cos(Progress(t, d) * Math.PI / 2);
		}

		static float SineOut(float t, float d)
		{
			return (float)Math.Sin(Progress(t, d) * Math.PI / 2);
		}

		static float SineInOut(float t, float d)
		{
			return -0.5f * ((float)Math.Cos(Progress(t, d) * Math.PI) - 1f);
		}

		static float QuartIn(float t, float d)
		{
			float p = Progress(t, d);
			return p * p * p * p;
		}

		static float ElasticOut(float t, float d)
		{
			float p = Progress(t, d);
			if (p <= 0f || p >= 1f)
				return p <= 0f ? 0f : 1f;
			// period 0.3 of the duration, amplitude 1
			const double period = 0.3;
			return (float)(Math.Pow(2, -10 * p) * Math.Sin((p - period / 4) * (2 * Math.PI) / period) + 1);
		}
	}
}
