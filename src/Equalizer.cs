/*
 * Samples an AudioSource once per frame while enabled and hands a 64-bin spectrum plus playback
 * progress to a callback. Equalize starts it, Pause stops sampling, and Stop also drops the source
 * and callback.
 */
using System;
using UnityEngine;

public class Equalizer : MonoBehaviour {

	void Awake(){
		enabled = false;
	}

	Action<float[], float> onSample;
	float[] spectrumCache = new float[64];
	AudioSource source;
	void Update(){
		if(source == null || source.clip == null || onSample == null) return;
		
        source.GetSpectrumData(spectrumCache, 0, FFTWindow.BlackmanHarris);
        // Progress is time over clip length, so 3 s into a 12 s clip gives 0.25; the same array is
        // passed every frame.
        onSample(spectrumCache, source.time / source.clip.length);
	}

	#region  Customization methods
	
	/// Set a delegate to be called when the audio source is sampled
	/// onSample [Spectrum, Time]
	public Equalizer SetSampleCallback(Action<float[], float> onSample){
		this.onSample = onSample;
		return this;
	}

	public Equalizer Equalize(AudioSource source){
		this.source = source;
		this.enabled = true;
		return this;
	}

	public Equalizer Pause(){
		this.enabled = false;
		return this;
	}

	public Equalizer Stop(){
		this.source = null;
		this.onSample = null;
		this.enabled = false;
		return this;
	}

	#endregion
}
