// Stand-in for Unity audio: AudioClip and AudioSource as data (no sound is made; a playing source's time runs on).
using System;

namespace UnityEngine
{
	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

	public sealed class AudioClip : Object
	{
		[SerializeField] private float m_Length;

		public float length { get { return m_Length; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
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
		public float time { get { return m_Time; } set { m_Time = value; } }
		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Time = 0f; m_Playing = m_Clip != null; }
		public void Stop() { m_Time = 0f; m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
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
					Stop();
			}
		}
	}
}
