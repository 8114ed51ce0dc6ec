/*
 * One entry in a list of active effects, showing an icon and a slider that drains to zero at
 * currentEndTime. Reset sets the icon and a full bar. UpdateEndTime retargets the end time,
 * scaling the bar down when the effect is shortened and refilling it when it is extended. Update
 * redraws the bar each frame as remaining time over duration, times the starting level.
 */
namespace Velvofen {

	using UnityEngine;
    using UnityEngine.UI;
    using Logger = global::Logger;

    [DisallowMultipleComponent]
    public class SpellEffectListItem : MonoBehaviour {

        [NonNull]
        [SerializeField]
        private Image icon;

        [SerializeField]
        [NonNull]
        private Slider slider;

        private float currentEndTime;
        private float currentDuration;
        /// <summary>
        /// The bar level at the moment the current duration began; Update scales the remaining
        /// fraction by it.
        /// </summary>
        private float currentStartPercent;

        public SpellEffectListItem Reset (Sprite iconSprite) {
            this.icon.sprite = iconSprite;
            this.slider.normalizedValue = 1.0f;
            this.currentStartPercent = 1.0f;

            return this;
        }

        public SpellEffectListItem UpdateEndTime (float endTime) {
            float currentTime = Time.time;

            // End-time changes under 0.1 s are ignored, so repeated calls with the same end time
            // do not disturb the bar.
            if (Mathf.Abs (this.currentEndTime - endTime) < 0.1f) {
                return this;
            }

            if (endTime <= this.currentEndTime) {
                // A shortened effect scales the bar's current level by the new share of the time
                // left, for example a full bar with 8 s left and a new end 2 s away drops to 0.25.
                float newDuration = Mathf.Max(0.0f, endTime - currentTime);

                this.currentStartPercent = Mathf.Clamp01 (this.currentStartPercent * newDuration / this.currentDuration);
                this.slider.normalizedValue = this.currentStartPercent;
            }
            else {
                // A later end time refills the bar and starts a fresh full countdown.
                this.slider.normalizedValue = 1.0f;
                this.currentStartPercent = 1.0f;
            }

            this.currentDuration = endTime - currentTime;
            this.currentEndTime = endTime;

            // The error is only logged; the values are kept as set.
            if (this.currentDuration <= 0.0f) {
                Logger.LogErrorFormat (this, "{0}: End time ({1}) passed to UpdateEndTime was before current time ({2})", this.name, endTime, Time.time);
            }

            return this;
        }

        private void Update () {
            // Example: a 10 s duration, a start level of 0.5 and 4 s left give 0.4 × 0.5 = 0.2.
            this.slider.normalizedValue = Mathf.Max (0.0f, this.currentEndTime - Time.time) / this.currentDuration * this.currentStartPercent;
        }

    }

}
