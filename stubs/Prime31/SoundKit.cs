// Stand-in for Prime31's SoundKit: sound effects and background music on AudioSources, with volume and pitch fades over unscaled time.
using System;
using UnityEngine;

public class SoundKit : MonoBehaviour
{
	/// <summary>A playing sound: its AudioSource and the fades running on it.</summary>
	public class SKSound
	{
		public AudioSource audioSource;

		internal Fade volumeFade;
		internal Fade pitchFade;

		internal SKSound(AudioSource audioSource)
		{
			this.audioSource = audioSource;
		}

		/// <summary>Moves the volume from its current value to toVolume over duration seconds; replaces a running volume fade.</summary>
		public SKSound fade(float duration, float toVolume, Func<float, float, float> ease, Action onComplete)
		{
			volumeFade = new Fade(audioSource.volume, toVolume, duration, ease, onComplete);
			return this;
		}

		/// <summary>Moves the pitch from its current value to toPitch over duration seconds; replaces a running pitch fade.</summary>
		public SKSound fadePitch(float duration, float toPitch, Func<float, float, float> ease, Action onComplete)
		{
			pitchFade = new Fade(audioSource.pitch, toPitch, duration, ease, onComplete);
			return this;
		}

		internal void tick(float dt)
		{
			if (volumeFade != null)
			{
				Fade f = volumeFade;
				audioSource.volume = f.advance(dt);
				if (f.done)
				{
					volumeFade = null;
					f.finish();
				}
			}
			if (pitchFade != null)
			{
				Fade f = pitchFade;
				audioSource.pitch = f.advance(dt);
				if (f.done)
				{
					pitchFade = null;
					f.finish();
				}
			}
		}
	}

	internal class Fade
	{
		readonly float from;
		readonly float to;
		readonly float duration;
		readonly Func<float, float, float> ease;
		readonly Action onComplete;
		float elapsed;
		internal bool done;

		internal Fade(float from, float to, float duration, Func<float, float, float> ease, Action onComplete)
		{
			this.from = from;
			this.to = to;
			this.duration = duration;
			this.ease = ease;
			this.onComplete = onComplete;
		}

		internal float advance(float dt)
		{
			elapsed += dt;
			if (elapsed >= duration)
			{
				done = true;
				return to;
			}
			return from + (to - from) * ease(elapsed, duration);
		}

		internal void finish()
		{
			if (onComplete != null)
				onComplete();
		}
	}

	static SoundKit _instance;

	public static SoundKit instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("SoundKit").AddComponent<SoundKit>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	AudioSource _oneShotSource;

	public float soundEffectVolume { get; set; } = 1f;

	/// <summary>Null until the first playBackgroundMusic; set at once by it.</summary>
	public SKSound backgroundSound { get; private set; }

	/// <summary>Plays a sound effect at volumeScale times soundEffectVolume.</summary>
	public void playOneShot(AudioClip clip, float volumeScale)
	{
		if (_oneShotSource == null)
			_oneShotSource = gameObject.AddComponent<AudioSource>();
		_oneShotSource.PlayOneShot(clip, volumeScale * soundEffectVolume);
	}

	/// <summary>Plays clip as the background music at volume and normal pitch; fades already running on it go on.</summary>
	public SKSound playBackgroundMusic(AudioClip clip, float volume, bool loop)
	{
		if (backgroundSound == null)
			backgroundSound = new SKSound(gameObject.AddComponent<AudioSource>());
		AudioSource source = backgroundSound.audioSource;
		source.clip = clip;
		source.volume = volume;
		source.pitch = 1f;
		source.loop = loop;
		source.Play();
		return backgroundSound;
	}

	void Update()
	{
		if (backgroundSound != null)
			backgroundSound.tick(Time.unscaledDeltaTime);
	}
}
