/*
 * Shows changing strings on a UI Text with GoKitLite tween fades, optionally followed by a blink
 * or a timed fade-out. In two-text mode Awake clones the object as a stretched child. A new string
 * then fades in on one Text while the old one fades out on the other, and the two swap roles when
 * the fade ends. Each effect stores its tween id in tweenId so the next call can stop it first,
 * and nextAction tells OnFadeComplete what to chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Prime31.GoKitLite;


[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class TextSwitcher : MonoBehaviour
{
    public enum TextSwitcherState
    {
        StartedFadingIn,
        FadedIn,

		StartedFadingOut,
        FadedOut
	};

    /// <summary>
    /// Tween durations: fade-in, fade-out, the hold before a chained fade-out, and one leg of the
    /// ping-pong blink.
    /// </summary>
    [Serializable]
    public struct TextSwitcherTimeSettings
    {
        [SerializeField] float fadeInTime;
        [SerializeField] float fadeOutTime;
        [SerializeField] float showTime;
        [SerializeField] float blinkTime;

        public TextSwitcherTimeSettings(float fadeInTime, float fadeOutTime, float showTime, float blinkTime)
        {
            this.fadeInTime = fadeInTime;
            this.fadeOutTime = fadeOutTime;
            this.showTime = showTime;
            this.blinkTime = blinkTime;
        }

        public float FadeInTime
        {
            get {
                return fadeInTime;
            }
        }

        public float FadeOutTime
        {
            get {
                return fadeOutTime;
            }
        }

        public float ShowTime
        {
            get {
                return showTime;
            }
        }

        public float BlinkTime
        {
            get {
                return blinkTime;
            }
        }

		public static TextSwitcherTimeSettings DefaultSettings {
			get {
				return new TextSwitcherTimeSettings(0.6f, 0.6f, 2f, 0.8f);
			}
		}
    }



    /// <summary>
    /// What OnFadeComplete starts after a fade-in; cleared by CancelCurrentEffects(true) and
    /// OnFadeOutComplete.
    /// </summary>
    private enum FadeCompleteNextAction
    {
        None,
        StartBlinking,
        FadeOut
    }



    [SerializeField]
    GoEaseType fadeEasing;
    [SerializeField]
    GoEaseType fadeOutEasing;
    [SerializeField]
    GoEaseType blinkEasing;
    [SerializeField]
    TextSwitcherTimeSettings timeSettings;
    [SerializeField]
    bool twoTextMode;

    UnityEngine.UI.Text[] texts;
    /// <summary>
    /// Index into texts of the Text that shows the current string; in two-text mode it flips
    /// between 0 and 1 after each finished fade-in.
    /// </summary>
    int firstTextIdx;
    /// <summary>
    /// -1 marks no tracked tween; the two fade completion handlers reset it.
    /// </summary>
    int tweenId = -1;
    FadeCompleteNextAction nextAction;
    bool inited;
    SoundClip popupSFX;
    /// <summary>
    /// Index 0 is the base color restored after effects, index 1 the color blinked towards.
    /// </summary>
    Color[] blinkColors;
    
    /// <summary>
    /// Created once in Awake and reused, so starting a tween doesn't allocate a new delegate from
    /// the method group each time.
    /// </summary>
    Action<Transform, float> dOnFadeUpdate;
    Action<Transform> dOnFadeComplete;
    Action<Transform, float> dOnFadeOutUpdate;
    Action<Transform> dOnFadeOutComplete;
    Action<Transform, float> dOnBlinkUpdate;
    Action<Transform> dOnDelayComplete;

    public event Action<TextSwitcherState> OnTextSwitcherStateChanged;



    UnityEngine.UI.Text firstText {
        get {
            return texts[firstTextIdx];
        }
    }

    UnityEngine.UI.Text secondText {
        get {
            // Picks the other entry; e.g. firstTextIdx 1 gives 0. Only valid in two-text mode,
            // where texts has two entries.
            return texts[(firstTextIdx + 1) % 2];
        }
    }
    
    public TextSwitcherState State {
        get;
        private set;
    }

    public bool TwoTextMode {
        get {
            return twoTextMode;
        }
    }



    void FireTextSwitcherStateChangeEvent(TextSwitcherState newState)
    {
        // State is set before the event, so handlers reading State see the new value.
        State = newState;

        if (OnTextSwitcherStateChanged != null) {
            OnTextSwitcherStateChanged(newState);
        }
    }



    // ==================================================================================================
    #region Init

    void Awake()
    {
        // Lets ForceInit run this early without Unity's own Awake call cloning the text again.
        if (inited)
        {
            return;
        }

        inited = true;

        if (twoTextMode) {
            // The clone made by Instantiate below starts at the scene root and runs Awake at once,
            // so it lands here: its own TextSwitcher is destroyed and its scale reset, so it won't
            // clone itself in turn.
            if (transform.parent == null) {
                Destroy(this);
                transform.localScale = Vector3.one;
                return;
            }

            // The object is made active around Instantiate so the clone is created active and
            // shows whenever its parent does.
            bool wasActive = gameObject.activeSelf;
            if (!wasActive) {
                gameObject.SetActive(true);
            }

            Text dupe = GameObject.Instantiate(gameObject).GetComponent<Text>();

			// Components derived from AlternativeOrientationComponent are removed from the clone
			// only.
			Utility.DestroyComponentsDerivedFrom<AlternativeOrientationComponent>(dupe.gameObject);

            dupe.transform.SetParent(transform, false);
            Utility.ScretchToParent(dupe.rectTransform);

            if (!wasActive) {
                gameObject.SetActive(false);
            }

            // texts[0] is this object's own Text and texts[1] the child clone; firstTextIdx picks
            // which one currently plays the first role.
            texts = new Text[] { GetComponent<Text>(), dupe };

            firstText.text = string.Empty;
            secondText.text = string.Empty;
        }
        else {
            SetupForOneTextMode();
        }

		// The base color comes from the Text's color at init; SetTextColor replaces it later.
		blinkColors = new Color[] { firstText.color, Color.black };

        dOnFadeUpdate = OnFadeUpdate;
        dOnFadeComplete = OnFadeComplete;
        dOnFadeOutUpdate = OnFadeOutUpdate;
        dOnFadeOutComplete = OnFadeOutComplete;
        dOnBlinkUpdate = OnBlinkUpdate;
        dOnDelayComplete = OnDelayComplete;

        if (texts[0] == null || (twoTextMode && texts[1] == null))
        {
            Logger.LogError("One of text components is null. GO: " + name, this);
        }
    }



    /// <summary>
    /// Just in the case if caller of SetTextImmidiate() under the hood will trigger
    /// SetText() of TextController in One Text Mode, it will receive NPE (because Awake() didn't run yet)
    /// </summary>
    public void ForceInit()
    {
        Awake();
    }



    /// <summary>
    /// After a two-text init it stops the tween, destroys the clone and resets the index so the
    /// single entry is this object's own Text. Called from Awake, it only builds the one-entry
    /// array.
    /// </summary>
    void SetupForOneTextMode()
    {
        if (twoTextMode) {
            Utility.CheckStopTween(ref tweenId, false);

            twoTextMode = false;
            Destroy(texts[1].gameObject);
            firstTextIdx = 0;
        }

        texts = new Text[] { GetComponent<Text>() };
        firstText.text = string.Empty;
    }

    #endregion
    // ==================================================================================================
    #region Stuff

    void SetTextAlpha(Text text, float alpha)
    {
        // Fades go through the CanvasRenderer alpha, kept apart from Text.color, so fades and
        // color changes don't overwrite each other.
        text.canvasRenderer.SetAlpha(alpha);
    }

    /// <summary>
    /// withAlpha false swaps only RGB and keeps each Text's color alpha; e.g. base (1,0,0,1) on a
    /// text whose color alpha is 0.5 gives (1,0,0,0.5).
    /// </summary>
    void RestoreColors(bool withAlpha)
    {
    	Color c = blinkColors[0];

        if (withAlpha)
        {
            firstText.color = c;

            if (twoTextMode) {
                secondText.color = c;
            }
        }
        else
        {
            c.a = firstText.color.a;
            firstText.color = c;

            if (twoTextMode)
            {
                c.a = secondText.color.a;
                secondText.color = c;
            }
        }
    }

    /// <summary>
    /// Passing false keeps a queued nextAction, which SetTextSmoothAndFadeOut and
    /// SetTextSmoothAndBlink set before calling SetTextSmooth.
    /// </summary>
    void CancelCurrentEffects(bool resetActions)
    {
        Utility.CheckStopTween(ref tweenId, false);

        if (resetActions) {
            nextAction = FadeCompleteNextAction.None;
        }
    }

    #endregion
    // ==================================================================================================
    #region Public

    public TextSwitcher SetTimeSettings(TextSwitcherTimeSettings timeSettings)
    {
        this.timeSettings = timeSettings;
        return this;
    }

    public TextSwitcher SetTextColor(Color color, bool resetAlpha = false)
    {
        // Updating the base color means later RestoreColors calls and the blink use it; only
        // firstText is recolored here.
        blinkColors[0] = color;

        if (resetAlpha) {
            firstText.canvasRenderer.SetAlpha(1f);
        }

        firstText.color = color;
        return this;
    }

    public TextSwitcher SetPopupSFX(SoundClip clip)
    {
        popupSFX = clip;
        return this;
    }

    public TextSwitcher SetBlinkColor(Color color)
    {
        blinkColors[1] = color;
        return this;
    }

    public TextSwitcher SetRichText(bool enabled)
    {
        for(int i = 0; i < texts.Length; i++) {
            texts[i].supportRichText = enabled;
        }

        return this;
    }

    public void TrySwitchToOneTextMode()
    {
        SetupForOneTextMode();
    }

    public void SetTextImmidiate(string text)
    {
        // Drops any running tween and queued action, so a pending blink or fade-out never starts.
        CancelCurrentEffects(true);
        RestoreColors(true);

        //apply text
        firstText.text = text;
        // A finished fade-out or a switch cut short leaves the texts' alpha behind.
        SetTextAlpha(firstText, 1f);
        if (twoTextMode) {
            SetTextAlpha(secondText, 0f);
        }

        //play sound
        if (popupSFX != null) {
            popupSFX.Play();
        }

        FireTextSwitcherStateChangeEvent(TextSwitcherState.FadedIn);
    }

    /// <summary>
    /// The new string goes into the hidden Text at alpha 0. After delay, the tween drives
    /// OnFadeUpdate for FadeInTime, and OnDelayComplete plays the popup sound as the fade starts.
    /// </summary>
    public void SetTextSmooth(string text, float delay = 0f, bool resetActions=true)
    {
        CancelCurrentEffects(resetActions);

        //set text (alpha 0, representing fade out state of an object in transition)
        if (twoTextMode) {
            secondText.text = text;
            SetTextAlpha(secondText, 0f);
        }
        else {
            firstText.text = text;
            SetTextAlpha(firstText, 0f);
        }

        //setup effect
        tweenId = GoKitLite.instance.customAction(base.transform, timeSettings.FadeInTime, dOnFadeUpdate).setEaseFunction(GoKitHelpers.EaseFunctionForType(fadeEasing)).setDelay(delay).setDelayCompletionHandler(dOnDelayComplete).setCompletionHandler(dOnFadeComplete).getId();

        FireTextSwitcherStateChangeEvent(TextSwitcherState.StartedFadingIn);
    }

    public void SetTextSmoothAndFadeOut(string text, float delay)
    {
        // Set before SetTextSmooth, which is told not to reset actions, so its cancel step keeps
        // this; StartedFadingIn is raised there and again below.
        nextAction = FadeCompleteNextAction.FadeOut;
        SetTextSmooth(text, delay, false);

        FireTextSwitcherStateChangeEvent(TextSwitcherState.StartedFadingIn);
    }

    public void SetTextSmoothAndBlink(string text, float delay)
    {
        nextAction = FadeCompleteNextAction.StartBlinking;
        SetTextSmooth(text, delay, false);

        FireTextSwitcherStateChangeEvent(TextSwitcherState.StartedFadingIn);
    }

    public void FadeOut()
    {
        // Replaces whatever tween runs, including a looping blink, with a fade of firstText only.
        Utility.CheckStopTween(ref tweenId, true);

        tweenId = GoKitLite.instance.customAction(base.transform, timeSettings.FadeOutTime, dOnFadeOutUpdate).setEaseFunction(GoKitHelpers.EaseFunctionForType(fadeOutEasing)).setCompletionHandler(dOnFadeOutComplete).getId();
    }

    #endregion
    // ==================================================================================================
    #region Tween callbacks

    void OnFadeUpdate(Transform tr, float t)
    {
        // Crossfade: e.g. t 0.25 gives the old text alpha 0.75 and the new one 0.25.
        if (twoTextMode) {
            SetTextAlpha(firstText, 1f - t);
            SetTextAlpha(secondText, t);
        }
        else {
            SetTextAlpha(firstText, t);
        }
    }
    
    void OnFadeComplete(Transform tr)
    {
        if (twoTextMode) { //switch indices of two texts
            // After the swap the text just faded in becomes firstText, and the next SetTextSmooth
            // writes into the other, now transparent, one.
            firstTextIdx = (firstTextIdx + 1) % 2;
        }

        tweenId = -1;

        //restore colors
        RestoreColors(false);

        //notify callback
        FireTextSwitcherStateChangeEvent(TextSwitcherState.FadedIn);

        if (nextAction == FadeCompleteNextAction.StartBlinking) {
            //start blink
            tweenId = GoKitLite.instance.customAction(base.transform, timeSettings.BlinkTime, dOnBlinkUpdate).setEaseFunction(GoKitHelpers.EaseFunctionForType(blinkEasing)).setLoopType(GoKitLite.LoopType.PingPong, int.MaxValue, 0f).getId();
        }
        else if (nextAction == FadeCompleteNextAction.FadeOut) {
			// The fade-out waits ShowTime before starting, keeping the text visible that long.
			tweenId = GoKitLite.instance.customAction(base.transform, timeSettings.FadeOutTime, dOnFadeOutUpdate).setDelay(timeSettings.ShowTime).setEaseFunction(GoKitHelpers.EaseFunctionForType(fadeOutEasing)).setCompletionHandler(dOnFadeOutComplete).getId();
        }
    }

	void OnFadeOutUpdate(Transform tr, float t)
    {
        // Raised on the first update only; with the ShowTime delay that is when fading actually
        // begins, not when it was scheduled.
        if (State != TextSwitcherState.StartedFadingOut) {
            FireTextSwitcherStateChangeEvent(TextSwitcherState.StartedFadingOut);
        }

        SetTextAlpha(firstText, 1f - t);
    }
    
    void OnFadeOutComplete(Transform tr)
    {
        // Texts are cleared but their renderer alpha stays at the faded value.
        firstText.text = string.Empty;

        if (twoTextMode) {
            secondText.text = string.Empty;
        }

        nextAction = FadeCompleteNextAction.None;
        tweenId = -1;

        FireTextSwitcherStateChangeEvent(TextSwitcherState.FadedOut);
    }
    
    void OnBlinkUpdate(Transform tr, float t)
    {
        // LerpUnclamped lets easings that overshoot their range push the color past either end.
        firstText.color = Color.LerpUnclamped(blinkColors[0], blinkColors[1], t);
    }

    void OnDelayComplete(Transform tr)
    {
        if (popupSFX != null) {
            popupSFX.Play();
        }
    }

    #endregion
}
