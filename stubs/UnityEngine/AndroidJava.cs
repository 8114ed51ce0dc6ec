// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: as off Android, every use throws (the callers catch it).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal AndroidJavaObject() { }

		internal static Exception NotAndroid() { return new Exception("JNI: Unable to find the Java runtime: AndroidJavaObject is only available on Android."); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NotAndroid(); }
		public ReturnType GetStatic<ReturnType>(string fieldName) { throw NotAndroid(); }
		public void CallStatic(string methodName, params object[] args) { throw NotAndroid(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw NotAndroid(); }
	}
}
