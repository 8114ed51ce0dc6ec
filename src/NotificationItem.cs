/*
 * Shows one notification line through a TextSwitcher and passes each switcher state change to the
 * NotificationManager given in Reset. Reset must come before StartDisplay. It stores the manager
 * and applies the timing, color, sound and blink settings. StartDisplay then starts the text
 * animation and activates the object.
 */
using UnityEngine;

/// <summary>
/// Represents one individual notification item. Used mostly as prefab for NotificationManager.
/// </summary>
[RequireComponent(typeof(TextSwitcher))]
[DisallowMultipleComponent]
public class NotificationItem : MonoBehaviour {

	private TextSwitcher textSwitcher;
	private NotificationManager manager;
	private string text;

	private bool blink;
	private float blinkTime;

	/// <summary>
	/// Guards the one-time setup. Reset may call Awake by hand before Unity runs it on activation,
	/// and without this flag the handler would be subscribed twice and every state change reported
	/// twice.
	/// </summary>
	private bool inited = false;

	private void Awake() {
		if (inited) {
			return;
		}

		textSwitcher = GetComponent<TextSwitcher>();
		textSwitcher.OnTextSwitcherStateChanged += OnTextSwitcherStateChanged;
		inited = true;
	}

	private void OnDestroy() {
		textSwitcher.OnTextSwitcherStateChanged -= OnTextSwitcherStateChanged;
	}

	/// <summary>
	/// Confirms that used text switcher is properly in one mode instead of two-text mode.
	/// </summary>
	public void CheckTextSwitcherConsistency() {
		if(textSwitcher == null) {
			textSwitcher = GetComponent<TextSwitcher>();
		}

		// A switcher in two-text mode is logged as an error and then switched to one-text mode.
		if(textSwitcher.TwoTextMode) {
			Logger.LogErrorFormat(this, "{0}: TextSwitcher prefab should be in <color=red>one</color> text mode", name);
			textSwitcher.TrySwitchToOneTextMode();
		}
	}

	public NotificationItem Reset(NotificationManager manager, string text, TextSwitcher.TextSwitcherTimeSettings timeSettings, Color color, SoundClip notificationClip, bool blink, float blinkTime, Color blinkColor) {
		if(!inited) {
			Awake();
		}
		this.manager = manager;
		textSwitcher.SetTimeSettings(timeSettings);
		textSwitcher.SetTextColor(color, false);
		textSwitcher.SetPopupSFX(notificationClip);

		this.blink = blink;
		if(blink) {
			textSwitcher.SetBlinkColor(blinkColor);
			// blinkTime changes only when blink is on; otherwise the value from the previous Reset
			// stays.
			this.blinkTime = blinkTime;
		}

		this.text = text;

		return this;
	}

	private void OnTextSwitcherStateChanged(TextSwitcher.TextSwitcherState newState) {
		// Forwards to the manager stored by the most recent Reset, so a reused item reports to
		// whichever manager reset it last.
		manager.OnNotificationStateChanged(this, newState);
	}

	public NotificationItem StartDisplay(float delay = 0) {
		if (blink) {
			textSwitcher.SetTextSmoothAndBlink(text, delay);
		}

		textSwitcher.SetTextSmoothAndFadeOut(text, delay);
		// Activation comes after the text is set. If Unity runs Awake here because the object is
		// becoming active, the inited flag turns it into a no-op.
		gameObject.SetActive(true);

		return this;
	}
}
