// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with names from the host's layer table (EngineHost.SetLayers).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		internal static string[] s_Names = new string[0];

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		/// <summary>-1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}
}
