// Stand-in for UnityEngine.Debug: log calls write to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		/// <summary>
		/// Ignores context, which Unity's console uses to select the object.
		/// </summary>
		public static void LogException(Exception exception, Object context) { Console.WriteLine("Exception: " + exception); }
	}
}
