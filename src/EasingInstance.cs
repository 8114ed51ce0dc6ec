/*
 * Holds the settings and callbacks of one GoKitLite custom tween on a transform so the same
 * animation can be started again and cancelled. StartAnimation stops any tween it still tracks,
 * then builds a new one and keeps its id. TryStopAnimation uses that id to stop the tween and to
 * call the cancel callback. tweenId is -1 when no tween is tracked.
 */
using System;
using UnityEngine;
using Prime31.GoKitLite;

public class EasingInstance {
    private Action<Transform, float> dOnUpdateCallback;
    private Action<Transform> dOnCompleteCallback;
    private Action<Transform> dOnCancelCallback;
    private Func<float, float, float> dEasingFunc;

    private bool bringToCompletionIfCancelled;
    private bool timeScaleIndependent;
    private float duration;
    private float delay;
    private Transform tr;

    private int tweenId = -1;

    public EasingInstance(Action<Transform, float> onUpdateCallback, Action<Transform> onCompleteCallback,
        Action<Transform> onCancelCallback, float duration, Transform tr,
        GoEaseType easing = GoEaseType.Linear, bool timeScaleIndependent = false,
        bool bringToCompletionIfCancelled = false, float delay = 0) {
            
        this.dOnUpdateCallback = onUpdateCallback;
        this.dOnCompleteCallback = onCompleteCallback;
        this.dOnCancelCallback = onCancelCallback;
        // The easing type is turned into a function once here rather than on each start.
        this.dEasingFunc = GoKitHelpers.EaseFunctionForType(easing);

        this.bringToCompletionIfCancelled = bringToCompletionIfCancelled;
        this.timeScaleIndependent = timeScaleIndependent;
        this.duration = duration;
        this.delay = delay;
        this.tr = tr;
    }

    public void StartAnimation() {
        // Restarting first cancels the tracked tween, using the completion choice given to the
        // constructor and running the cancel callback if the stop succeeds.
        TryStopAnimation(bringToCompletionIfCancelled);

        // The complete callback is handed to GoKitLite, while the cancel callback is invoked only
        // from TryStopAnimation.
        tweenId = GoKitLite.instance.customAction(tr, duration, dOnUpdateCallback)
            .setDelay(delay)
            .setEaseFunction(dEasingFunc)
            .setCompletionHandler(dOnCompleteCallback)
            .setTimeScaleIndependent(timeScaleIndependent)
            .getId();
    }

    /// <summary>
    /// Returns true only when a tracked tween was stopped by GoKitLite. The id stays set after a
    /// tween completes on its own, so a later stop passes that old id to stopTween.
    /// </summary>
    public bool TryStopAnimation(bool bringToCompletion) {
        if (tweenId != -1) {
            // Make sure we properly terminate animation in background so it won't be updated anymore
            bool stopped = GoKitLite.instance.stopTween(tweenId, bringToCompletion);
            // Cleared whether or not the stop succeeded, so a second call returns false without
            // touching GoKitLite.
            tweenId = -1;
            
            if (stopped) {
                if (dOnCancelCallback != null) {
                    dOnCancelCallback(tr);
                }

                return true;
            }
        }

        return false;
    }
}
