/*
 * Moves a RectTransform between two stored anchored positions, and optionally two stored anchor
 * pairs, when the screen orientation changes. It subscribes to the orientation event in Awake and
 * unsubscribes in OnDestroy, so the layout is only touched when that event fires.
 */
using UnityEngine;

/// <summary>
/// This class stores alternative orientation information about GameObject-s and applies this information after orientation change
/// </summary>
public class AlternativeOrientationPosition : AlternativeOrientationComponent
{
    [SerializeField]
    private Vector2 landscapePosition;

    [SerializeField]
    private Vector2 portraitPosition;

    /// <summary>
    /// When false, only anchoredPosition is switched and the object keeps whatever anchors it
    /// already has.
    /// </summary>
    [SerializeField]
    private bool changeAnchor;

    [SerializeField]
    private Vector2 landscapeMinAnchor;

    [SerializeField]
    private Vector2 landscapeMaxAnchor;

    [SerializeField]
    private Vector2 portraitMinAnchor;

    [SerializeField]
    private Vector2 portraitMaxAnchor;

    private RectTransform tr;

    private void Awake()
    {
        // The component must sit on a UI object, since this cast fails on a plain Transform.
        tr = (RectTransform)transform;
        EventRelay.OnScreenOrientationChanged += OnScreenOrientationChanged;
    }

    private void OnDestroy()
    {
        EventRelay.OnScreenOrientationChanged -= OnScreenOrientationChanged;
    }

    /// <summary>
    /// Any orientation other than Landscape takes the portrait values.
    /// </summary>
    private void OnScreenOrientationChanged(SimpleScreenOrientation orientation)
    {
        if (orientation == SimpleScreenOrientation.Landscape)
        {
            tr.anchoredPosition = landscapePosition;
            if (changeAnchor)
            {
                tr.anchorMin = landscapeMinAnchor;
                tr.anchorMax = landscapeMaxAnchor;
            }
        }
        else
        {
            tr.anchoredPosition = portraitPosition;
            if (changeAnchor)
            {
                tr.anchorMin = portraitMinAnchor;
                tr.anchorMax = portraitMaxAnchor;
            }
        }
    }
}
