// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: the device's answers to the Java calls the game makes, each printed.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_Class;

		internal AndroidJavaObject(string className) { m_Class = className; }

		/// <summary>The activity's moveTaskToBack(true) sends the app to the background (OnApplicationPause(true)).</summary>
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Print(methodName, args);
			if (methodName != "moveTaskToBack") throw NoSuch(methodName);
			EngineHost.Pause(true);
			return (ReturnType)(object)true;
		}

		/// <summary>UnityPlayer.currentActivity: the game's activity.</summary>
		public ReturnType GetStatic<ReturnType>(string fieldName)
		{
			Print(fieldName, null);
			if (fieldName != "currentActivity") throw NoSuch(fieldName);
			return (ReturnType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
		}

		/// <summary>The plugin's RedirectToMarket opens the game's store page.</summary>
		public void CallStatic(string methodName, params object[] args)
		{
			Print(methodName, args);
			if (methodName != "RedirectToMarket") throw NoSuch(methodName);
			Console.WriteLine("[Android] the store page of " + Application.bundleIdentifier + " opens");
		}

		public void Dispose() { }

		void Print(string member, object[] args)
		{
			Console.WriteLine("[Android] " + m_Class + "." + member + (args == null ? "" : "(" + string.Join(", ", args.Select(a => a is bool ? a.ToString().ToLowerInvariant() : a)) + ")"));
		}

		Exception NoSuch(string member) { return new Exception("java.lang.NoSuchMethodError: " + m_Class + "." + member); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
