// Stand-in for Fabric's Crashlytics: logs, custom exceptions and keys are written to the console.
using System;
using System.Diagnostics;

namespace Fabric.Crashlytics
{
	/// <summary>
	/// Each call only writes to the console; nothing is sent or kept.
	/// </summary>
	public class Crashlytics
	{
		public static void Log(string message)
		{
			Console.WriteLine("[Crashlytics] " + message);
		}

		public static void RecordCustomException(string name, string reason, string stackTrace)
		{
			Console.WriteLine("[Crashlytics] exception (" + reason + "): " + name + Environment.NewLine + stackTrace.TrimEnd());
		}

		public static void RecordCustomException(string name, string reason, StackTrace stackTrace)
		{
			RecordCustomException(name, reason, stackTrace.ToString());
		}

		public static void SetKeyValue(string key, string value)
		{
			Console.WriteLine("[Crashlytics] key " + key + " = " + value);
		}
	}
}
