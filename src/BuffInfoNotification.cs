using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Buff notification, which is instantiated for each spell activated.
/// </summary>
[RequireComponent(typeof(Animator))]
public class BuffInfoNotification : MonoBehaviour {
    /// <summary>
    /// Cached transform.
    /// </summary>
    private RectTransform tr;

    /// <summary>
    /// Cached animator.
    /// </summary>
    private Animator anim;

    /// <summary>
    /// Cached text.
    /// </summary>
    private Text text;
    [SerializeField]
    private Color positiveColor = Color.green;
    [SerializeField]
    private Color negativeColor = Color.red;

    /// <summary>
    /// Animation state hash id for faster animator playback.
    /// </summary>
    private static int animStateId = Animator.StringToHash("Base Layer.BuffInfoNotification");

	/// <summary>
	/// Gets cached data.
	/// </summary>
	void Awake () {
        // The cast throws unless this object has a RectTransform, so it must be a UI element.
        tr = (RectTransform)transform;
        anim = GetComponent<Animator>();
		text = GetComponentInChildren<Text>(true);
    }

    /// <summary>
    /// Restarts everything from scratch, based on input variables.
    /// </summary>
    public void Reset(RectTransform parent, Vector2 worldPosition, string text, bool negativeColor) {
        tr.SetParent(parent, false);
        // The first sibling draws first, so a newer pop-up renders behind older ones under the
        // same parent.
        tr.SetAsFirstSibling();
        tr.anchoredPosition = GameManager.GUIManager.WorldPositionToCanvas(worldPosition, new Vector2(0.18f,0.1f), this.text.canvas);
		this.text.text = text;
		this.text.color = negativeColor ? this.negativeColor : positiveColor;

		// Restarts the state at normalized time 0, because a pooled instance may be mid-animation
		// or already finished.
		anim.Play(animStateId, -1, 0);
    }

    /// <summary>
    /// Hands this instance back to the pool. It must be Reset before it is shown again.
    /// </summary>
    private void OnAnimFinished() {
        GameManager.SpellManager.ReturnBuffInfoNotificationToPool(this);
	}
}
