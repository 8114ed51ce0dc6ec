// Stand-in for UnityEngine.Random: seeded pseudo-random numbers (the host seeds it through EngineHost.SetSeed).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);

		internal static void Seed(int seed) { s_Rng = new System.Random(seed); }

		/// <summary>In [0, 1], both ends included.</summary>
		public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }

		/// <summary>A uniform point in the unit disc.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float r = Mathf.Sqrt(value), a = value * 2f * Mathf.PI;
				return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
			}
		}

		/// <summary>min included, max excluded; min when the range is empty.</summary>
		public static int Range(int min, int max) { return max > min ? s_Rng.Next(min, max) : min; }

		/// <summary>Both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
