/*
 * Settings popup that syncs the music toggle with the stored preference on open, writes toggle
 * changes back to PlayerProfile, and has buttons for rating, two external social pages and the
 * About page.
 */
namespace Velvofen {

    using UnityEngine;

    public class PopupSettingsHandlers : UIPage {

        private const string LINK_TO_TWITTER = "https://twitter.com/examplegame";
        private const string LINK_TO_FACEBOOK = "https://www.facebook.com/examplegame";

        [SerializeField]
        [NonNull]
        private SimpleToggle toggleMusic;

        public override void Open (UIPage previousPage, bool immidiate = false) {
            // Passing false syncs the toggle's look to the saved value without raising
            // onValueChanged, so opening does not write the preference again.
            this.toggleMusic.Set (PlayerProfile.BackgroundMusicOn, false);

            base.Open (previousPage, immidiate);
        }

        public override void OnAndroidBackButtonPressed () {
            // The hardware back button behaves like the close button.
            this.OnButtonClosePressed ();
        }

        public void OnButtonClosePressed () {
            this.Close (null);
        }

        public void OnToggleMutePressed (SimpleToggle toggle) {
            PlayerProfile.ToggleMusic (toggle.IsOn);
        }

        public void OnButtonAboutPressed () {
            this.Close (null);
            // Closes this popup, then closes the main page with the About page passed as the next
            // page to show.
            MainMenuManager.Instance.PageMainHandlers.Close (MainMenuManager.Instance.PageAboutHandlers);
        }

        public void OnButtonRatePressed () {
            PlayerProfile.RateManager.TryPromptIfInternetConnection ();
        }

        public void OnButtonTwitterPressed () {
            Application.OpenURL (LINK_TO_TWITTER);
        }

        public void OnButtonFacebookPressed () {
            Application.OpenURL (LINK_TO_FACEBOOK);
        }

    }

}
