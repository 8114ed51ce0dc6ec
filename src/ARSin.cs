/*
 * Draws a sine wave with flat ends along a LineRenderer and, during play, sometimes distorts it
 * with random height and frequency for a set time. Awake sizes the line and creates two
 * SimpleDelay timers. Update does nothing outside the Gameplay and PortalDestruction states;
 * otherwise it redraws every vertex each frame through UpdateVertices. noiseStartSampleDelay sets
 * how often a roll against noiseChance is made, and a won roll restarts noiseDelay, during which
 * every frame is drawn with fresh noise.
 */
using UnityEngine;
using System;

[DisallowMultipleComponent]
[RequireComponent(typeof(LineRenderer))]
public class ARSin : MonoBehaviour {
    private LineRenderer lineRenderer;

    private SimpleDelay noiseDelay;
    private SimpleDelay noiseStartSampleDelay;

    [SerializeField]
    private int vertexAmount = 20;

    [SerializeField]
    private float waveHeight = .2f;

    [SerializeField]
    private float waveWidth = 1f;

    [SerializeField]
    private float waveSpeed = 2f;

    [SerializeField]
    private float waveFrequency = 1f;

    [SerializeField]
    [Header("Noise Settings")]
    [Range(0f, 1f)]
    private float noiseChance = .05f;

    [SerializeField]
    private float noiseTime = 1.5f;

    [SerializeField]
    [Tooltip("Once per this interval we will dice roll if noise should start")]
    [Range(.07f, 3f)]
    private float noiseStartSampleInterval = .07f;

    [SerializeField]
    private Vector2 heightNoiseRange = new Vector2(1f, 1f);

    [SerializeField]
    private Vector2 frequencyNoiseRange = new Vector2(2f, 6f);

    private void Awake() {
        lineRenderer = GetComponent<LineRenderer>();

        // Set count of vertex on the sinusoid
        lineRenderer.SetVertexCount(vertexAmount);

        // Created already finished so the wave starts without noise.
        noiseDelay = new SimpleDelay(noiseTime, true, true);
        // One random roll is made each time this interval passes.
        noiseStartSampleDelay = new SimpleDelay(noiseStartSampleInterval, true);
        
        UpdateVertices(false);
    }

    private void UpdateVertices(bool applyNoise) {
        float t = Time.time*waveSpeed;

        // Spacing is width over the vertex count, so with 20 vertices and width 1 the points sit
        // at x = 0, 0.05 … 0.95, and the last point never reaches waveWidth.
        float widthStep = waveWidth/vertexAmount;

        Vector3 position = Vector3.zero;

        // Vertices at or below cutAmount and at or beyond fadeout stay at y = 0. With 20 vertices
        // a calm wave moves indices 4 to 15 and a noisy one 3 to 16, so noise also lengthens the
        // moving part.
        int cutAmount = applyNoise ? 2 : 3;
        int fadeout = vertexAmount - (cutAmount + 1);

        float _waveHeight = waveHeight;
        float _waveFrequency = waveFrequency;

        if (applyNoise) {
            // New multipliers are drawn on every noisy call, so the wave jitters from frame to
            // frame rather than holding one distorted shape.
            _waveHeight *= Utility.RandomFromRange(heightNoiseRange);
            _waveFrequency *= Utility.RandomFromRange(frequencyNoiseRange);
        }

        for (int i = 0; i < vertexAmount; i++) {
            // Dont change front vertexes of sinusoid
            if (i > cutAmount && i < fadeout) {
                // The phase advances with time scaled by waveSpeed and shifts by the frequency per
                // vertex index.
                position.y = _waveHeight*Mathf.Sin(t + i*_waveFrequency);
            }
            else {
                position.y = 0;
            }
            
            position.x = i*widthStep;

            lineRenderer.SetPosition(i, position);
        }
    }

    private void OnEnable() {
        noiseStartSampleDelay.Start();
        UpdateVertices(false);
    }

    private void Update() {
        if (GameManager.GameState != GameState.Gameplay && GameManager.GameState != GameState.PortalDestruction) {
            return;
        }

        if (noiseDelay.Finished) {
            if (noiseStartSampleDelay.Finished) {
                // Advancing by one interval rather than restarting keeps the rolls on a fixed time
                // grid when a frame overshoots.
                noiseStartSampleDelay.ShiftReset();

                if (UnityEngine.Random.value < noiseChance) {
                    UpdateVertices(true);
                    noiseDelay.Start();
                }
                else {
                    UpdateVertices(false);
                }
            }
            else {
                UpdateVertices(false);
            }
        }
        else {
            // While noiseDelay runs, every frame is noisy and no new roll is made.
            UpdateVertices(true);
        }
    }
}
