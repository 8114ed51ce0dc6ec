/*
 * Switches a GridLayoutGroup's constraint count and spacing between two inspector-set profiles
 * whenever the screen orientation event fires.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to change GridLayoutGroup constraintCount and spacing depending on orientation of game screen
/// </summary>
public class OrientationDependentGridLayout : AlternativeOrientationComponent
{
    [SerializeField]
    private OrientationDependentGridLayoutSettings landscapeSettings;

    [SerializeField]
    private OrientationDependentGridLayoutSettings portraitSettings;

    private GridLayoutGroup glg;

    private void Awake()
    {
        // Looked up on the same object and used by every orientation event.
        glg = GetComponent<GridLayoutGroup>();
        EventRelay.OnScreenOrientationChanged += OnScreenOrientationChanged;
    }

    private void OnDestroy()
    {
        EventRelay.OnScreenOrientationChanged -= OnScreenOrientationChanged;
    }

    private void OnScreenOrientationChanged(SimpleScreenOrientation orientation)
    {
        // Any orientation other than Landscape uses the portrait settings.
        OrientationDependentGridLayoutSettings sets = (orientation == SimpleScreenOrientation.Landscape) ? landscapeSettings : portraitSettings;

        glg.constraintCount = sets.ConstraintCount;
        glg.spacing = sets.Spacing;
    }

    [System.Serializable]
    private class OrientationDependentGridLayoutSettings
    {
        /// <summary>
        /// Only matters when the grid's constraint is a fixed column or row count.
        /// </summary>
        public int ConstraintCount;
        public Vector2 Spacing;
    }
}
