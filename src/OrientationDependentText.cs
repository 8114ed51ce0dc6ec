/*
 * Switches a UI Text's alignment and font size between landscape and portrait settings when the
 * screen orientation event fires.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to change Text alignment and FontSize depending on orientation of game screen
/// </summary>
public class OrientationDependentText : AlternativeOrientationComponent
{
    [SerializeField]
    OrientationDependentTextSettings landscapeSettings;

    [SerializeField]
    OrientationDependentTextSettings portraitSettings;

    Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
        EventRelay.OnScreenOrientationChanged += OnScreenOrientationChanged;
    }

    private void OnDestroy()
    {
        EventRelay.OnScreenOrientationChanged -= OnScreenOrientationChanged;
    }

    private void OnScreenOrientationChanged(SimpleScreenOrientation orientation)
    {
        // Every orientation except Landscape falls to the portrait settings.
        OrientationDependentTextSettings sets = (orientation == SimpleScreenOrientation.Landscape) ? landscapeSettings : portraitSettings;

        text.alignment = sets.Alignment;
        text.fontSize = sets.FontSize;
    }

    [System.Serializable]
    private class OrientationDependentTextSettings
    {
        /// <summary>
        /// These initializers give new settings objects a centred, size 34 default until the values
        /// are set in the inspector.
        /// </summary>
        public TextAnchor Alignment = TextAnchor.MiddleCenter;
        public int FontSize = 34;
    }

}
