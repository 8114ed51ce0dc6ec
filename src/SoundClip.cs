/*
 * A serializable clip plus volume scale; Play fires it once through SoundKit and does nothing when
 * no clip is assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundClip
{
    public AudioClip Clip { get { return clip; }}
    public float VolumeScale { get { return volumeScale; }}

    [SerializeField]
    private AudioClip clip;
    [SerializeField]
    private float volumeScale = 1f;

    public void Play()
    {
        if (clip != null) 
        {
            SoundKit.instance.playOneShot(clip, volumeScale);
        }
    }
}
