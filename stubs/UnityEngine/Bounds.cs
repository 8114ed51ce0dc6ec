// Stand-in for UnityEngine.Bounds: an axis-aligned box (center and size).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		Vector3 m_Size;

		/// <summary>The code reads only the size.</summary>
		public Bounds(Vector3 center, Vector3 size) { m_Size = size; }

		public Vector3 size { get { return m_Size; } }
	}
}
