/*
 * Button-driven on/off switch that swaps the target Image between its authored look, meaning on,
 * and the offSprite/offColor look, meaning off. A click flips the state and raises onValueChanged,
 * while Set changes the state from code with an optional callback.
 */
namespace Velvofen {

    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class SimpleToggle : MonoBehaviour {

        [Serializable]
        public class ToggleEvent : UnityEvent<SimpleToggle> {}

        [SerializeField]
        private Image target;
        [SerializeField]
        private bool isOn = true;
        [SerializeField]
        private Color offColor = Color.white;
        [SerializeField]
        private Sprite offSprite;

        [SerializeField]
        private ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Awake can run twice, from Unity and from OnPress on an object not yet activated; this
        /// flag makes the look capture happen once, so a later call cannot record the off look as
        /// on.
        /// </summary>
        private bool inited;

        private Sprite[] sprites = new Sprite[2];
        private Color[] colors = new Color[2];

        public bool IsOn { get { return this.isOn; } }

        private void Awake () {
            if (this.inited) {
                return;
            }

            this.inited = true;

            if (this.target == null) {
                this.target = this.GetComponent<Image>();
            }

            // Index 0 holds the on look and index 1 the off look, matching spriteIndex in OnPress.
            this.sprites[0] = this.target.sprite;
            this.sprites[1] = this.offSprite;

            this.colors[0] = this.target.color;
            this.colors[1] = this.offColor;

            this.GetComponent<Button>().onClick.AddListener (() => {
                this.OnPress (true);
            });
        }

        private void OnPress (bool invokeCallback) {
            this.isOn = !this.isOn;
            // Called here so a Set on a never-activated object still captures the authored look
            // before it is changed.
            this.Awake ();

            int spriteIndex = this.isOn ? 0 : 1;

            this.target.sprite = this.sprites[spriteIndex];
            this.target.color = this.colors[spriteIndex];

            if (invokeCallback) {
                this.onValueChanged.Invoke (this);
            }
        }

        public void Set (bool on, bool invokeCallback) {
            // Does nothing, and raises no callback, when the toggle is already in the requested
            // state.
            if (this.isOn != on) {
                this.OnPress (invokeCallback);
            }
        }

    }

}
