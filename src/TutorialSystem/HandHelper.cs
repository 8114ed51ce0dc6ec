/*
 * Abstract base for tutorial hand sprites. StartAnimation runs an endlessly looping GoKitLite
 * custom action with an eased t and forwards each tick and each loop end to the subclass.
 * SetStandardAlpha fades the sprite in near t = 0 and out near t = 1. After FadeOut it also
 * multiplies the alpha by a smoothstep over fadeOutDelay and stops the tween once that delay
 * finishes. The inited flag lets GetSize and StartAnimation run Awake themselves if Unity has not
 * called it yet.
 */
using UnityEngine;
using Holoville.HOTween;
using Prime31.GoKitLite;
using System;
using Object = UnityEngine.Object;
using DG.Tweening;

namespace TutorialSystem
{
    [RequireComponent(typeof(SpriteRenderer))]
    [DisallowMultipleComponent]
    public abstract class HandHelper : MonoBehaviour
    {
        [SerializeField] GoEaseType movementEasing = GoEaseType.SineInOut;

        /// <summary>
        /// In speed mode the duration is the distance divided by animationDuration; for example, a
        /// distance of 4 and a value of 2 give 2 seconds.
        /// </summary>
        [Tooltip("Animation Duration value will be used as speed instead of absolute animation time")]
        [SerializeField] private bool durationAsSpeedMode;

        [Header("Durations")]
        [SerializeField] float animationDuration = 2f;
        [SerializeField] float delayBetweenLoops = 0.1f;
        [SerializeField] float fadeOutDuration = 0.6f;

        [Header("Alpha lerp settings")]
        [Tooltip("Alpha will be lerped from 0 to 1 during this fraction of whole animation time")]
        [Range(0f, 0.5f)]
        [SerializeField]
        protected float lowerAlphaLerpFraction = 0.1f;

        [Tooltip("Alpha will be lerped from 1 to 0 when time to animation end will be less then this fraction")]
        [SerializeField]
        [Range(0.5f, 1f)]
        protected float upperAlphaLerpFraction = 0.9f;

        protected SpriteRenderer sr;
        protected float zPosition;
        protected bool fadingOut;
        protected SimpleDelay fadeOutDelay;
        /// <summary>
        /// Holds -1 until a tween has been started.
        /// </summary>
        private int tweenId = -1;

        private bool inited;

        private Action<Transform, float> dOnAnimationUpdate;
        private Action<Transform> dOnAnimationLoopComplete;

        private void Awake()
        {
            sr = GetComponent<SpriteRenderer>();
            zPosition = transform.localPosition.z;
            fadeOutDelay = new SimpleDelay(fadeOutDuration, true, false);
            dOnAnimationUpdate = OnAnimationUpdate;
            dOnAnimationLoopComplete = OnAnimationLoopComplete;
            inited = true;
        }

        protected abstract void OnAnimationUpdate(Transform transf, float t);
        protected abstract void OnAnimationLoopComplete(Transform transf);


        public void Stop()
        {
            Utility.CheckStopTween(ref tweenId, false);
        }

        public void FadeOut()
        {
            fadingOut = true;
            fadeOutDelay.Start();
        }

        public Vector3 GetSize()
        {
            if (!inited)
            {
                Awake();
            }
            return sr.sprite.bounds.size;
        }

        protected void StartAnimation(Prime31.GoKitLite.GoKitLite.LoopType loopType, float movementDistance)
        {
            if (!inited)
            {
                Awake();
            }

            // Any earlier loop is stopped first so only one tween drives the hand.
            Utility.CheckStopTween(ref tweenId, false);
            fadingOut = false;
            tweenId = GoKitLite.instance.customAction(transform, GetAnimationDuration(movementDistance), dOnAnimationUpdate)
                .setLoopCompletionHandler(dOnAnimationLoopComplete)
                .setEaseFunction(GoKitHelpers.EaseFunctionForType(movementEasing))
                .setLoopType(loopType, loops: int.MaxValue, delayBetweenLoop: delayBetweenLoops)
                .getId();
        }

        protected void SetSpriteAlpha(float value)
        {
            Color c = sr.color;
            c.a = value;
            sr.color = c;
        }

        protected void SetStandardAlpha(float t)
        {
            float alpha = 1f; // this alpha may be lerped before double and triple effects, or vise versa - doesn't matter
            if (t > upperAlphaLerpFraction)
            {
                // Example: with an upper fraction of 0.9 and t = 0.95, the lerp factor is 0.05 *
                // 10 = 0.5, so alpha is 0.5.
                alpha = Mathf.LerpUnclamped(1f, 0f, (t - upperAlphaLerpFraction) * (1f / (1f - upperAlphaLerpFraction)));
            }
            else if (t < lowerAlphaLerpFraction)
            {
                // Example: with a lower fraction of 0.1 and t = 0.05, the factor is 0.5, so alpha
                // is 0.5.
                alpha = Mathf.LerpUnclamped(0f, 1f, t * (1f / lowerAlphaLerpFraction));
            }
            if (fadingOut)
            {
                // fadeOutDelay.T is the fade progress, eased by SmoothStep from full to zero.
                alpha *= Mathf.SmoothStep(1f, 0f, fadeOutDelay.T);
                if (fadeOutDelay.Finished)
                {
                    alpha = 0;
                    // Once the fade delay has finished, alpha is forced to 0 and the looping tween
                    // is stopped.
                    Utility.CheckStopTween(ref tweenId, false);
                }
            }

            SetSpriteAlpha(alpha);
        }

        private float GetAnimationDuration(float movementDistance)
        {
            return durationAsSpeedMode ? movementDistance / animationDuration : animationDuration;
        }
    }
}
