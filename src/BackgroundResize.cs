/*
 * Stretches a background sprite to fill either the main camera's view or the map area, spins smoke
 * sprites every frame, and can drive nebula brightness from the background music spectrum. When
 * the equalizer is used, Start turns off the nebulas' own animators and registers
 * OnEqualizerUpdate, which sets each nebula's intensity from the spectrum. While the music volume
 * is near zero the animators are turned back on, and wasMusicMuted makes that switch happen once
 * per change rather than on each sample. Blink curves are initialised in Awake so their durations
 * exist before anything reads NebulaBlinkAnimationCurves.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(SpriteRenderer))]
public class BackgroundResize : MonoBehaviour {
    [SerializeField]
    private bool InUI;

    [Header("Nebulas")]
    [SerializeField]
    private AnimationCurvesList blinkCurves;

    public AnimationCurvesList NebulaBlinkAnimationCurves {
        get {
            return blinkCurves;
        }
    }

    [SerializeField]
    private EqualizerMode equalizerMode;

    [SerializeField]
    private NebulaAnimator[] equalizerNebulas;

    /// <summary>
    /// How spectrum bands are assigned to nebulas on each sample.
    /// </summary>
    private enum EqualizerMode {
        ConsequentValues,
        Uniform,
        RandomOrder
    }

    [Header("Smokes")]
    [SerializeField]
    private SpriteRenderer[] alphaSmokes;

    private bool wasMusicMuted = false;

    [Header("Nebulas equalizer")]
    [SerializeField]
    private bool useEqualizer = true;

    [SerializeField]
    private float equalizerScale = 10f;

    [SerializeField]
    private float rotationSpeed = 1f;

    private void Awake() {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        Vector2 spriteSize = sr.sprite.bounds.size;

        blinkCurves.Init();

        if (InUI) {
            // orthographicSize is half the view height, so size 5 with aspect 0.5625 gives a 10 by
            // 5.625 area, and a sprite 2 wide and 4 tall is scaled by 2.8125 in x and 2.5 in y.
            float height = Camera.main.orthographicSize * 2;
            float width = height * Camera.main.aspect;
            transform.localScale = new Vector3(width / spriteSize.x, height / spriteSize.y, 1);
        } else {
            float width, height;
            // World mode takes its size from MapManager instead of the camera.
            MapManager.GetWidthHeight(out width, out height);
            transform.localScale = new Vector3(width / spriteSize.x, height / spriteSize.y, 1);
        }
    }

    private void Start() {
        if (useEqualizer) {
            // Prevent nebulas from disabling their blinking animation
            SetNebulasAnimatorsEnabled(false);

            // Hooks the sample callback first, then starts analysing the background music's audio
            // source.
            GetComponent<Equalizer>()
                .SetSampleCallback(OnEqualizerUpdate)
                .Equalize(SoundKit.instance.backgroundSound.audioSource);
        }
    }

    private void SetNebulasAnimatorsEnabled(bool enabled) {
        for (int i = 0, n = equalizerNebulas.Length; i < n; i++) {
            equalizerNebulas[i].enabled = enabled;
        }
    }

    private void OnEqualizerUpdate(float[] spectrum, float t) {
        // Check if music is muted
        if (SoundKit.instance.backgroundSound.audioSource.volume < 0.001f) {
            // If we are now muted and previously weren't - reset nebulas
            if (!wasMusicMuted) {
                wasMusicMuted = true;
                SetNebulasAnimatorsEnabled(true);
            }

            return;
        } else {
            // Music is not muted
            if (wasMusicMuted) {
                wasMusicMuted = false;
                SetNebulasAnimatorsEnabled(false);
            }
        }

        int len = equalizerNebulas.Length;

        // The base scale is divided by the current music volume scale, so quieter music gets a
        // larger multiplier: 10 over 0.5 gives 20. GameManager supplies that scale once
        // initialised; otherwise the main menu does.
        float scale = equalizerScale / (GameManager.Initialized ? GameManager.GUIManager.BackgroundMusicVolumeScale : MainMenuManager.Instance.BackgroundMusicVolumeScale);

        if (equalizerMode == EqualizerMode.Uniform) {
            // Evertything uses first frequency
            float value = spectrum[0] * scale;

            for (int i = 0; i < len; i++) {
                equalizerNebulas[i].SetIntensity(value);
            }
        } else {
            int index;

            if (equalizerMode == EqualizerMode.RandomOrder) {
                // A new random offset is picked on every sample, so bands shift between nebulas
                // from one update to the next.
                index = UnityEngine.Random.Range(0, len);
            } else {
                index = 0;
            }

            for (int i = 0; i < len; i++) {
                // The offset rotates the assignment: with 3 nebulas and index 1, nebula 1 gets
                // band 0, nebula 2 gets band 1 and nebula 0 gets band 2. The spectrum needs at
                // least as many entries as there are nebulas.
                equalizerNebulas[(i + index) % len].SetIntensity(spectrum[i] * scale);
            }
        }
    }

    private void Update() {
        // Degrees per second around z, scaled by frame time so the spin does not depend on frame
        // rate.
        float rotationStep = rotationSpeed * Time.deltaTime;

        for (int i = 0, n = alphaSmokes.Length; i < n; i++) {
            alphaSmokes[i].transform.Rotate(0, 0, rotationStep);
        }
    }
}
