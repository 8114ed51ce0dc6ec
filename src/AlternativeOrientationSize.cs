/*
 * Switches a RectTransform between a landscape and a portrait set of offsets, and optionally
 * anchors, when the screen orientation changes. In Awake one of the two profiles is overwritten
 * with the object's layout as it stands, so the layout placed in the editor becomes that
 * orientation's profile while the other profile comes from the inspector. OnEnable applies the
 * current orientation right away, and the orientation event reapplies it later. Scale lets other
 * code resize the stored offsets for later use.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class stores alternative orientation size Rect-Transform GameObject-s and applies this information after orientation change
/// </summary>
public class AlternativeOrientationSize : AlternativeOrientationComponent
{
    [SerializeField]
    private bool changeAnchor;

    [SerializeField]
    [Tooltip("Copy current Transform settings to landscape or portrait profile")]
    private SimpleScreenOrientation useCurrentAs = SimpleScreenOrientation.Landscape;

    [SerializeField]
    private AlternativeOrientationSizeProfile landscapeProfile;

    [SerializeField]
    private AlternativeOrientationSizeProfile portraitProfile;

    private RectTransform tr;

    public Vector2 LandscapeOffsetMax
    {
        get
        {
            return landscapeProfile.OffsetMax;
        }
    }

    public Vector2 LandscapeOffsetMin
    {
        get
        {
            return landscapeProfile.OffsetMin;
        }
    }

    public Vector2 PortraitOffsetMax
    {
        get
        {
            return portraitProfile.OffsetMax;
        }
    }

    public Vector2 PortraitOffsetMin
    {
        get
        {
            return portraitProfile.OffsetMin;
        }
    }

    private void Awake()
    {
        tr = (RectTransform)transform;

        if (useCurrentAs == SimpleScreenOrientation.Landscape)
        {
            landscapeProfile.SetFromTransform(tr);
        }
        else if (useCurrentAs == SimpleScreenOrientation.Portrait)
        {
            portraitProfile.SetFromTransform(tr);
        }

        EventRelay.OnScreenOrientationChanged += OnScreenOrientationChange;
    }

    private void OnEnable()
    {
        // Unity calls Awake before the first OnEnable, so tr is already set here; the layout is
        // reapplied every time the object is enabled.
        OnScreenOrientationChange(ScreenOrientationChecker.CurrentScreenOrientation);
    }

    private void OnDestroy()
    {
        EventRelay.OnScreenOrientationChanged -= OnScreenOrientationChange;
    }

    private void OnScreenOrientationChange(SimpleScreenOrientation orientation)
    {
        // Anything other than Landscape selects the portrait profile.
        AlternativeOrientationSizeProfile profile = (orientation == SimpleScreenOrientation.Landscape) ? landscapeProfile : portraitProfile;

        if (changeAnchor)
        {
            tr.anchorMin = profile.MinAnchor;
            tr.anchorMax = profile.MaxAnchor;
        }

        // Offsets are always applied; anchors only when changeAnchor is set, so with it off the
        // offsets are measured against the object's current anchors.
        tr.offsetMin = profile.OffsetMin;
        tr.offsetMax = profile.OffsetMax;
    }

    /// <summary>
    /// Changes only the stored profiles, not the live RectTransform; the new offsets take effect at
    /// the next enable or orientation event. targetOrientation is tested bit by bit, so a value
    /// sharing bits with both Landscape and Portrait scales both profiles.
    /// </summary>
    public void Scale(Vector2 scale, SimpleScreenOrientation targetOrientation)
    {
        if ((targetOrientation & SimpleScreenOrientation.Landscape) != 0)
        {
            // Vector2.Scale multiplies component-wise in place, and the profile is a class, so the
            // stored field itself changes. Example: OffsetMax (20, -10) scaled by (2, 0.5) becomes
            // (40, -5).
            landscapeProfile.OffsetMax.Scale(scale);
            landscapeProfile.OffsetMin.Scale(scale);
        }

        if ((targetOrientation & SimpleScreenOrientation.Portrait) != 0)
        {
            portraitProfile.OffsetMax.Scale(scale);
            portraitProfile.OffsetMin.Scale(scale);
        }
    }

    [System.Serializable]
    private class AlternativeOrientationSizeProfile
    {
        public Vector2 OffsetMax;
        public Vector2 OffsetMin;
        public Vector2 MinAnchor;
        public Vector2 MaxAnchor;

        public void SetFromTransform(RectTransform transf)
        {
            OffsetMin = transf.offsetMin;
            OffsetMax = transf.offsetMax;
            MinAnchor = transf.anchorMin;
            MaxAnchor = transf.anchorMax;
        }
    }
}
