// Stand-in for Unity audio: AudioClip and AudioSource as data (no sound is made; a playing source's time runs on).
using System;

namespace UnityEngine
{
	public enum FFTWindow { BlackmanHarris = 5 }

	public sealed class AudioClip : Object
	{
		/// <summary>Seconds; clips carry no sample data here.</summary>
		public float length { get; }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private float m_Pitch = 1f;
		[SerializeField] private bool m_Loop;
		[NonSerialized] private float m_Time;
		[NonSerialized] private bool m_Playing;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float time { get { return m_Time; } }

		public void Play() { m_Time = 0f; m_Playing = m_Clip != null; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		/// <summary>Silence: the spectrum is all zeros.</summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }

		/// <summary>Playback time runs in real time times pitch; at the clip's end it wraps when looping, else stops.</summary>
		internal void Advance(float unscaledDeltaTime)
		{
			if (!m_Playing)
				return;
			float len = m_Clip != null ? m_Clip.length : 0f;
			m_Time += unscaledDeltaTime * m_Pitch;
			if (len <= 0f)
				m_Time = 0f;
			else if (m_Time >= len)
			{
				if (m_Loop)
					m_Time %= len;
				else
				{
					m_Time = 0f;
					m_Playing = false;
				}
			}
		}
	}
}
