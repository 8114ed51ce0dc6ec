// Stand-in for UnityEngine.AnimationCurve and Keyframe: keys come only from serialized data, which no caller gives here.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time { get; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Keys = new Keyframe[0];

		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		/// <summary>A curve without keys is 0 everywhere.</summary>
		public float Evaluate(float time) { return 0f; }
	}
}
