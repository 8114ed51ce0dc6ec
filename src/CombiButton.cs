/*
 * Tints every Graphic on this object and its children, not only one target graphic, when the
 * button's selection state changes. Awake collects the graphics once, including inactive ones.
 * DoStateTransition maps the state to a color from the button's color block, and ColorTween
 * cross-fades each collected graphic toward that color.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom class for combining one button with multiple graphics. Copy from standart Button class, but overrides DoStateTransition
/// 
/// </summary>
public class CombiButton : Button {

    /// <summary>
    /// Stays null until Awake runs, and DoStateTransition treats null the same as an empty array.
    /// </summary>
    private Graphic[] targetGraphics;

    private void Awake() {
        targetGraphics = GetComponentsInChildren<Graphic>(true);
    }

    /// <summary>
    /// Selectable calls this on each interaction state change; with nothing collected there is
    /// nothing to tint, so it returns early.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant) {
        if(targetGraphics == null || targetGraphics.Length == 0) {
            return;
        }
        Color tintColor;
        switch (state) {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            // Any state not listed above tints black.
            default:
                tintColor = Color.black;
                break;
        }

        // Tweens start only while the object is active in the hierarchy; otherwise the graphics
        // keep their current colors.
        if (gameObject.activeInHierarchy) {
            switch (transition) {
                case Transition.ColorTint:
                    // The multiplier scales every channel, alpha included: a normal color of (0.5,
                    // 0.5, 0.5, 1) with multiplier 2 becomes (1, 1, 1, 2).
                    ColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
                default:
					Logger.LogErrorFormat(this, "CombiButton supports only color tint mode: {0}", name);
                    break;
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant) {
        for (int i = 0; i < targetGraphics.Length; i++) {
            // Zero duration makes the color jump at once. The last two arguments make the fade
            // ignore time scale and also apply to alpha.
            targetGraphics[i].CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }
}
