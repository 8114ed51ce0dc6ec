/*
 * Keeps a set of animation curves edited in the inspector and, once Init is called, the duration
 * of each, taken as the time of its last key.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationCurvesList {
    public AnimationCurve[] curves;

    /// <summary>
    /// Not serialized, and null until Init fills it in the same index order as curves.
    /// </summary>
    [NonSerialized]
    public float[] durations;

    public void Init() {
        int count = curves.Length;
        durations = new float[count];

        for (int i = 0; i < count; i++) {
            AnimationCurve curve = curves[i];
            durations[i] = curve[curve.length - 1].time;
        }
    }
}
