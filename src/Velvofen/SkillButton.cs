/*
 * Skill button whose interactability combines two conditions: no cooldown playing, and the
 * external ShouldInteract flag. CheckInteractivity recomputes it whenever either one changes. The
 * cooldown runs in the Animator: StartCooldown scales playback speed to the duration, and a state
 * behaviour reports start and end through a delegate that toggles the mask. Init caches the Button
 * and Animator, so it must run before any other member is used.
 */
namespace Velvofen {

    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    [RequireComponent (typeof (Button), typeof (Animator))]
    public class SkillButton : MonoBehaviour {

        /// <summary>
        /// Hashed once and shared, so triggering avoids string lookups.
        /// </summary>
        private static int triggerCooldownId = Animator.StringToHash ("StartCooldown");
        private static int paramTimeScaleId = Animator.StringToHash ("SpeedScale");

        [SerializeField]
        [NonNull]
        private Image cooldownMask;

        private Button btn;
        private Animator anim;
        private bool coolDownPlaying;
        private bool shouldInteract = true;

        private Action<bool> dOnCooldownStateChanged;

        public Sprite Icon {
            get {
                return this.btn.image.sprite;
            }
            set {
                this.btn.image.sprite = value;
            }
        }

        public bool ShouldInteract {
            get {
                return this.shouldInteract;
            }
            set {
                this.shouldInteract = value;
                this.CheckInteractivity ();
            }
        }

        public bool Interactable {
            get {
                return this.btn.interactable;
            }
        }

        public void Init () {
            this.btn = this.GetComponent<Button> ();
            this.anim = this.GetComponent<Animator>();

            // Called by the state behaviour; when it reports false, the mask is hidden and the
            // button may be enabled again.
            this.dOnCooldownStateChanged = (bool started) => {
                this.cooldownMask.gameObject.SetActive (started);
                this.coolDownPlaying = started;
                this.CheckInteractivity ();
            };

            this.cooldownMask.gameObject.SetActive (false);
            this.CheckInteractivity ();
        }

        public void StartCooldown (float duration) {
            // Set at once so the button is disabled before the animator reaches the cooldown
            // state.
            this.coolDownPlaying = true;
            this.CheckInteractivity ();

            // Datadrive the UI with timers!
            this.anim.GetBehaviour<SkillButtonCooldownStateBehaviour>().OnCooldownStateChanged = this.dOnCooldownStateChanged;
            // Example: a duration of 4 gives speed 0.25, so a one-second cooldown animation
            // stretches to four seconds.
            this.anim.SetFloat (paramTimeScaleId, 1.0f / duration);

            // Pop the UI!
            this.anim.SetTrigger (triggerCooldownId);
        }

        public void AddOnClickCallback (UnityAction onClick) {
            // Listeners are only added here; none are removed.
            this.btn.onClick.AddListener (onClick);
        }

        private void CheckInteractivity () {
            this.btn.interactable = !this.coolDownPlaying && this.shouldInteract;
        }

    }

}
