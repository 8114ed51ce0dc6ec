// Stand-in for Unity Analytics: custom events are written to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		InvalidData
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value).ToArray());
			Console.WriteLine("[Analytics] " + customEventName + " {" + data + "}");
			return AnalyticsResult.Ok;
		}
	}
}
