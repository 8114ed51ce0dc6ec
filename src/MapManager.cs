/*
 * Defines the world's dimensions: a fixed width of 30 units, a height from the camera aspect, and
 * a rectangle centered on the origin. It orients the camera for portrait or landscape through an
 * EventRelay subscription, eases a greyscale post-process factor, and shakes the camera. The
 * component starts disabled, so Update runs only while shaking and disables itself again once the
 * intensity has decayed.
 */
using Prime31.GoKitLite;
using UnityEngine;
using System;

[DisallowMultipleComponent]
[AddComponentMenu("Managers/MapManager")]
public class MapManager : MonoBehaviour
{
    const float WIDTH = 30;
    const float DESIGN_HEIGHT = 16.875f;

    [SerializeField]
    private float grayscaleLerpTime = 0.6f;
    [SerializeField]
    private GoEaseType grayscaleEaseType = GoEaseType.SineOut;

    [Header("Camera shaking")]
    [SerializeField, Tooltip("Max distance camera may travel on each axis during shaking (in world units)")]
    private float maxShakingPower = 0.3f;
    [SerializeField, Range(0.0f, 1.0f)]
    private float shakingPowerFalloffCoef = 0.1f;

    public float Width { get { return WIDTH; } }
    public float Height { get; private set; }
    public float DesignHeight { get { return DESIGN_HEIGHT; } }
    public float Diagonal { get; private set; }
    public float ScreenWorldWidth { get; private set; }
    public float ScreenWorldHeight { get; private set; }
    public float Rotation { get; private set; }
    public Rect WorldRect { get { return worldRect; } }

    public float Left { get { return -WIDTH * 0.5f; } }
    public float Right { get { return WIDTH * 0.5f; } }
    public float Top { get { return Height * 0.5f; } }
    public float Bottom { get { return -Height * 0.5f; } }

    private Rect worldRect;

    private IGreyscaleEffectProvider grayscaleEffect;
    private float targetGrayscaleFactor;
    private EasingInstance grayscaleEffectEasing;

    private bool shouldShake;
    private float shakeIntencity;

    void Awake()
    {
        var cam = Camera.main;

        // The longer side always maps to WIDTH: aspect 16/9 gives 30 / 1.778 = 16.875, and
        // portrait 9/16 gives 30 * 0.5625 = 16.875, matching DESIGN_HEIGHT.
        if (cam.aspect > 1)
            Height = WIDTH / cam.aspect;
        else
            Height = WIDTH * cam.aspect;

        // Called directly once so the camera is set before any orientation event arrives.
        OnScreenOrientationChanged(ScreenOrientationChecker.CurrentScreenOrientation);
        EventRelay.OnScreenOrientationChanged += OnScreenOrientationChanged;

        // For 30 by 16.875 this is sqrt(900 + 284.77), about 34.42.
        Diagonal = Mathf.Sqrt(WIDTH * WIDTH + Height * Height);
        worldRect = new Rect();
        worldRect.size = new Vector2(WIDTH, Height);
        // Setting the center after the size makes the rect span -15..15 horizontally and
        // -Height/2..Height/2 vertically.
        worldRect.center = Vector2.zero;

        grayscaleEffect = FindObjectOfType<UberPostProcess>();
        // The first lambda lerps from 1 - target to target, so target 1 eases 0 to 1 and target 0
        // eases 1 to 0; the other two force an exact 0 when the target is 0.
        grayscaleEffectEasing = new EasingInstance(
            (transf, t) => grayscaleEffect.SetGreyscaleFactor(Mathf.LerpUnclamped(1 - targetGrayscaleFactor, targetGrayscaleFactor, t)),
            transf => { if (targetGrayscaleFactor == 0) grayscaleEffect.SetGreyscaleFactor(0); },
            transf => { if (targetGrayscaleFactor == 0) grayscaleEffect.SetGreyscaleFactor(0); },
            grayscaleLerpTime,
            transform,
            grayscaleEaseType,
            false,
            false,
            0);

        // Kept disabled so Update runs only while shaking.
        enabled = false;
    }
    void Update()
    {
        // While shaking, intensity stays at 1; afterwards it loses 10% of its remainder each
        // frame, so falling from 1 below 0.02 takes about 38 frames.
        if (!shouldShake)
            shakeIntencity = Mathf.Lerp(shakeIntencity, 0, shakingPowerFalloffCoef);

        if (shakeIntencity < 0.02f)
        {
            enabled = false;
            SetCameraXYPosition(0, 0);
        }
        else
        {
            // At full intensity the offset reaches up to 0.3 units on each axis.
            var actualPower = maxShakingPower * shakeIntencity;

            SetCameraXYPosition(actualPower * UnityEngine.Random.Range(-1f, 1f), actualPower * UnityEngine.Random.Range(-1f, 1f));
        }
    }

    void OnDestroy()
    {
        EventRelay.OnScreenOrientationChanged -= OnScreenOrientationChanged;
    }

    private void OnScreenOrientationChanged(SimpleScreenOrientation newScreenOrientation)
    {
        var visibleHeight = Height;

        // In portrait the camera turns -90 degrees, so the world width spans the screen height and
        // the orthographic size becomes 15 instead of Height / 2.
        if (newScreenOrientation == SimpleScreenOrientation.Portrait)
        {
            ScreenWorldWidth = Height;
            ScreenWorldHeight = WIDTH;

            visibleHeight = WIDTH;

            Rotation = -90;
        }
        else
        {
            ScreenWorldWidth = WIDTH;
            ScreenWorldHeight = Height;

            Rotation = 0;
        }

        Camera.main.orthographicSize = visibleHeight * 0.5f;
        Camera.main.transform.localRotation = Quaternion.Euler(0, 0, Rotation);
    }

    private void SetCameraXYPosition(float x, float y)
    {
        var position = Camera.main.transform.localPosition;

        position.x = x;
        position.y = y;

        Camera.main.transform.localPosition = position;
    }

    /// <summary>
    /// Scales 0..1 fractions by width and height without an origin offset, so (1, 1) maps to (30,
    /// Height) and not to a corner of worldRect.
    /// </summary>
    public Vector2 ScreenPercentageToWorld(Vector2 positionPercentage)
    {
        positionPercentage.x *= WIDTH;
        positionPercentage.y *= Height;

        return positionPercentage;
    }

    /// <summary>
    /// The immediate path stops the easing and applies t directly; the eased path starts from 1 -
    /// t, not from the current factor.
    /// </summary>
    public void SetGrayscaleFactor(float t, bool immidiate = false)
    {
        if (immidiate)
        {
            grayscaleEffectEasing.TryStopAnimation(false);
            grayscaleEffect.SetGreyscaleFactor(t);
        }
        else
        {
            targetGrayscaleFactor = t;
            grayscaleEffectEasing.StartAnimation();
        }
    }

    /// <summary>
    /// Turning shaking on resets intensity to 1; turning it off without immdiateCalmDown leaves
    /// Update to decay it.
    /// </summary>
    public void SetShakingEnabled(bool on, bool immdiateCalmDown = false)
    {
        shouldShake = on;

        if (on)
        {
            enabled = true;
            shakeIntencity = 1;
        }
        else if (immdiateCalmDown)
        {
            enabled = false;
            SetCameraXYPosition(0, 0);
        }
    }
    /// <summary>
    /// Holds the factors mapping world extents to the -1..1 NDC range, such as 2/30 in landscape; z
    /// and w are zero.
    /// </summary>
    public Vector4 GetNDCInverseScale()
    {
        return new Vector4(2 / ScreenWorldWidth, 2 / ScreenWorldHeight);
    }

    /// <summary>
    /// Repeats Awake's height rule without needing an instance.
    /// </summary>
    public static void GetWidthHeight(out float width, out float height)
    {
        var aspect = Camera.main.aspect;

        width = WIDTH;
        height = aspect > 1 ? WIDTH / aspect : WIDTH * aspect;
    }
}
