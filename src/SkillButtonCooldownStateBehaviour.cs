/*
 * An Animator state behaviour that reports entering its state as true and leaving it as false
 * through OnCooldownStateChanged, which other code assigns.
 */
using System;

using UnityEngine;

public class SkillButtonCooldownStateBehaviour : StateMachineBehaviour {
    public Action<bool> OnCooldownStateChanged;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (OnCooldownStateChanged != null) {
            OnCooldownStateChanged(true);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (OnCooldownStateChanged != null) {
            OnCooldownStateChanged(false);
        }
    }

    private void OnDestroy() {
        // Dropping the delegate releases its targets when the behaviour is destroyed.
        OnCooldownStateChanged = null;
    }
}
