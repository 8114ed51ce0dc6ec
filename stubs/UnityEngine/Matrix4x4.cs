// Stand-in for UnityEngine.Matrix4x4: a 4x4 matrix value (passed to Graphics.DrawMeshNow).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		/// <summary>Nothing is drawn, so no entries are kept.</summary>
		public static Matrix4x4 identity { get { return new Matrix4x4(); } }
	}
}
