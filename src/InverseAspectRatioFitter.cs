/*
 * Inverts an AspectRatioFitter's ratio when the screen is in a different orientation from the one
 * it had at Awake, and restores the original ratio when it returns to that orientation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class changes AspectRatioFitter.aspectRatio of associated AspectRatioFitter after orientation change to the inverse aspect ratio
/// </summary>
[RequireComponent(typeof(AspectRatioFitter))]
public class InverseAspectRatioFitter : AlternativeOrientationComponent
{
    private AspectRatioFitter arf;
    private float initialAspect;
    private SimpleScreenOrientation initialOrientation;

    private void Awake()
    {
        arf = GetComponent<AspectRatioFitter>();
        initialAspect = arf.aspectRatio;
        initialOrientation = ScreenOrientationChecker.CurrentScreenOrientation;
        EventRelay.OnScreenOrientationChanged += OnScreenOrientationChanged;
    }

    private void OnDestroy()
    {
        EventRelay.OnScreenOrientationChanged -= OnScreenOrientationChanged;
    }

    private void OnScreenOrientationChanged(SimpleScreenOrientation orientation)
    {
        // Always derived from the ratio captured in Awake, never from the current one, so repeated
        // events cannot compound. Example: 1.5 captured in landscape gives 1/1.5 ≈ 0.667 in
        // portrait and 1.5 again in landscape.
        arf.aspectRatio = (orientation == initialOrientation) ? initialAspect : 1f / initialAspect;
    }
}
