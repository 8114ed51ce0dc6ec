// Stand-in for UnityEngine.ScriptableObject: a script object outside any GameObject (base of StateMachineBehaviour).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>Creates the instance and sends it Awake and OnEnable, as Unity does.</summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}
	}
}
