using System;
using UnityEngine;
using Prime31.GoKitLite;

/// <summary>
/// Fades a page in and out through the CanvasGroup on its object (added when missing), on a
/// time-scale-independent GoKitLite tween so it also runs while the game is paused. A new fade
/// stops the running one, which then never reports its end, and starts from the alpha reached.
/// </summary>
public class ScreenFader
{
    /// <summary>
    /// Durations are for a whole fade; a fade that starts part way takes the matching part.
    /// </summary>
    [Serializable]
    public class ScreenFaderSettings
    {
        [SerializeField]
        private float fadeInDuration = 0.25f;
        [SerializeField]
        private float fadeOutDuration = 0.25f;
        [SerializeField]
        private GoEaseType fadeInEasing = GoEaseType.SineOut;
        [SerializeField]
        private GoEaseType fadeOutEasing = GoEaseType.SineIn;

        public float FadeInDuration { get { return fadeInDuration; } }
        public float FadeOutDuration { get { return fadeOutDuration; } }
        public GoEaseType FadeInEasing { get { return fadeInEasing; } }
        public GoEaseType FadeOutEasing { get { return fadeOutEasing; } }
    }

    private CanvasGroup canvasGroup;
    private Action<float> onTick;
    private Action<Transform, float> dOnTweenUpdate;
    private Action<Transform> dOnTweenComplete;

    private Action onFinished;
    private float from;
    private float to;
    private int tweenId = -1;

    /// <summary>
    /// Shown fraction: 0 hidden, 1 shown.
    /// </summary>
    public float Visible { get; private set; }

    /// <summary>
    /// onTick gets the shown fraction after each change of alpha.
    /// </summary>
    public ScreenFader(GameObject target, Action<float> onTick)
    {
        canvasGroup = target.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = target.AddComponent<CanvasGroup>();
        }

        this.onTick = onTick;
        dOnTweenUpdate = OnTweenUpdate;
        dOnTweenComplete = OnTweenComplete;
    }

    /// <summary>
    /// fromHidden starts at 0 (the object was just switched on). With null settings or immidiate
    /// the end value is applied and onShown runs before this returns.
    /// </summary>
    public void FadeIn(ScreenFaderSettings settings, bool fromHidden, bool immidiate, Action onShown)
    {
        if (fromHidden)
        {
            Visible = 0f;
        }

        Fade(1f, settings == null || immidiate ? 0f : settings.FadeInDuration, settings == null ? GoEaseType.Linear : settings.FadeInEasing, onShown);
    }

    /// <summary>
    /// With null settings or immidiate the end value is applied and onHidden runs before this
    /// returns.
    /// </summary>
    public void FadeOut(ScreenFaderSettings settings, bool immidiate, Action onHidden)
    {
        Fade(0f, settings == null || immidiate ? 0f : settings.FadeOutDuration, settings == null ? GoEaseType.Linear : settings.FadeOutEasing, onHidden);
    }

    private void Fade(float target, float fullDuration, GoEaseType easing, Action onFinished)
    {
        Utility.CheckStopTween(ref tweenId);

        from = Visible;
        to = target;
        this.onFinished = onFinished;

        float duration = fullDuration * Mathf.Abs(to - from);
        if (duration <= 0f)
        {
            Apply(to);
            onFinished();
            return;
        }

        tweenId = GoKitLite.instance.customAction(canvasGroup.transform, duration, dOnTweenUpdate)
            .setEaseFunction(GoKitHelpers.EaseFunctionForType(easing))
            .setCompletionHandler(dOnTweenComplete)
            .setTimeScaleIndependent(true)
            .getId();
    }

    private void Apply(float visible)
    {
        Visible = visible;
        canvasGroup.alpha = Mathf.Clamp01(visible);
        onTick(visible);
    }

    private void OnTweenUpdate(Transform transf, float t)
    {
        Apply(Mathf.LerpUnclamped(from, to, t));
    }

    private void OnTweenComplete(Transform transf)
    {
        tweenId = -1;
        // The last update has usually reached the end value already.
        if (Visible != to)
        {
            Apply(to);
        }

        onFinished();
    }
}
