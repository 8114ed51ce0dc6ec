/*
 * Controls Time.timeScale. PauseGameTime sets it to zero, and RestoreTime either sets it to one at
 * once or tweens it from minTimeScale up to one over timeRestoreDuration. Each call first stops
 * any running tween, so a pause cannot be overwritten by an earlier restore.
 */
using System;
using Prime31.GoKitLite;
using UnityEngine;

[AddComponentMenu("Managers/TimeScaleManager")]
[DisallowMultipleComponent]
public class TimeScaleManager : MonoBehaviour {
    #region Inspector
    [SerializeField]
    private float timeRestoreDuration = 3f;
    [SerializeField]
    private float minTimeScale;
    [SerializeField]
    private GoEaseType timeRestoreEasing;
    #endregion

    #region Delegates
    /// <summary>
    /// Cached once in Awake so that each RestoreTime call reuses one delegate.
    /// </summary>
    private Action<Transform, float> dOnRestoreUpdate;
    #endregion

    #region Data
    // actions
    private int tweenId = -1;
    // easing
    private Func<float, float, float> timeRestoreEasingFunc;
    #endregion

    #region Methods
    private void Awake() {
        dOnRestoreUpdate = OnRestoreUpdate;
        timeRestoreEasingFunc = GoKitHelpers.EaseFunctionForType(timeRestoreEasing);
    }

    public void PauseGameTime() {
        Utility.CheckStopTween(ref tweenId);
        Time.timeScale = 0f;
    }

    public void RestoreTime(bool immidiate) {
        Utility.CheckStopTween(ref tweenId);
        if (immidiate) {
            Time.timeScale = 1f;
        }
        else {
            // The tween is made time-scale independent so it keeps advancing even though it starts
            // from minTimeScale, which may be zero.
            tweenId = GoKitLite.instance
                               .customAction(transform, timeRestoreDuration, dOnRestoreUpdate)
                               .setEaseFunction(timeRestoreEasingFunc)
                               .setTimeScaleIndependent(true)
                               .getId();
        }
    }

    private void OnRestoreUpdate(Transform transf, float t) {
        // Unclamped, so an easing that overshoots past 1 pushes the scale above 1; with
        // minTimeScale 0, t of 0.5 gives 0.5.
        Time.timeScale = Mathf.LerpUnclamped(minTimeScale, 1f, t);
    }
    #endregion
}
