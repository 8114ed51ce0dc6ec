// Stand-in for Unity audio: AudioClip and AudioSource as data (no sound is made; clips have no length, so playback time stays 0).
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

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float time { get; }

		public void Play() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		/// <summary>Silence: the spectrum is all zeros.</summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
	}
}
