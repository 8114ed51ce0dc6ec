using UnityEngine;


/// <summary>
/// Handles interaction with cog actions.
/// </summary>
[RequireComponent(typeof(Animation))]
[AddComponentMenu("GUI elements/CogRollout")]
public class CogRollout : MonoBehaviour {

    [SerializeField]
    private RectTransform buttonsGroup;

    [SerializeField]
    [Header("Sounds")]
    private SoundClip openSfx;

    [SerializeField]
    private SoundClip closeSfx;

    /// <summary>
    /// Set when cog is out.
    /// </summary>
    private bool currentlyOut;

    /// <summary>
    /// Cached animation.
    /// </summary>

    private Animation anim;

    private AnimationState animState;

    /// <summary>
    /// Proper keyframe speed used to invert animation when required.
    /// </summary>
    [SerializeField]
    private float speedScale = 1;

    [SerializeField]
    private bool closeOnPageOpen = true;

    private void Awake() {
        anim = GetComponent<Animation>();
        animState = anim["CogRollout"];
        HideContent();
    }

    /// <summary>
    /// Executes logic when cog is pressed.
    /// </summary>
    public void OnCogPressed() {

        // Pressing while the animation still plays only flips the sign of its speed, so it
        // reverses from the current frame instead of jumping to an end.
        currentlyOut = !currentlyOut;
        bool needToStartAnimation = !anim.isPlaying;

        if (currentlyOut) {
            openSfx.Play();
            animState.speed = speedScale;
            // A fresh start opens forward from 0 and closes backward from 1.
            if (needToStartAnimation)
                animState.normalizedTime = 0;
        }
        else {
            closeSfx.Play();
            animState.speed = -speedScale;
            if (needToStartAnimation)
                animState.normalizedTime = 1;
        }

        if (needToStartAnimation) {
            anim.Play();
        }
    }

    private void OnDisable() {
		// With closeOnPageOpen set, disabling this object hides the buttons, so it comes back
		// closed.
		if(closeOnPageOpen) { 
			HideContent();
		}
    }

	private void HideContent() {
        if(buttonsGroup == null) {
            return;
        }

		Vector3 position = buttonsGroup.localPosition;
		// Moves the buttons 10000 units up instead of deactivating them. currentlyOut is cleared
		// so the next press opens.
		position.y += 10000;
        buttonsGroup.localPosition = position;
        currentlyOut = false;
    }
}
