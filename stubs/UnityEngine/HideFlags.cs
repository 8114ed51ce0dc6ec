// Stand-in for UnityEngine.HideFlags: how an object is kept out of the editor and of saving (data only here).
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideAndDontSave = 61
	}
}
