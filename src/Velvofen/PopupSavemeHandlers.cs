/*
 * Runs the "save me" popup shown when a run is about to end. A countdown slider drains over
 * savemeTime seconds while the player may continue by paying pots or by watching a rewarded video;
 * if neither happens, the game switches to game over. Open fills the pot labels, sets up the video
 * button, grays the map and starts the countdown tween, and Close stops the tween. The potUsed
 * flag links the paths: timeout and the close button set it false, and Close and OnClosedActions
 * read it to pick between resuming play and game over. The pot purchase and video paths pause the
 * countdown and restart it when their popups hand control back.
 */
namespace Velvofen {

    using System;
    using Prime31.GoKitLite;
    using UnityEngine;
    using UnityEngine.UI;
    using Logger = global::Logger;

    [DisallowMultipleComponent]
    [AddComponentMenu("Pages/Popups/PopupSavemeHandlers")]
    public class PopupSavemeHandlers : UIPage {

        /// <summary>
        /// Static, so it is shared by every instance; it is captured from the button's authored
        /// text on the first Init, before Open overwrites that label with a formatted price.
        /// </summary>
        private static string potsRequiredFormat = null;

        [SerializeField]
        [Header ("Slider Settings")]
        [NonNull]
        private Slider sliderTimer;

        [SerializeField]
        private GoEaseType sliderEasing;

        [SerializeField]
        [NonNull]
        private Text textPotsCount;

        [SerializeField]
        [NonNull]
        private Text textRequiredPotsButton;

        [SerializeField]
        [NonNull]
        private Button btnSaveWithPots;

        [SerializeField]
        [NonNull]
        private Button btnWatchVideo;

        [SerializeField]
        private bool disableButtonWhenNoAds;

        [SerializeField]
        private float savemeTime = 5.0f;

        [SerializeField]
        [Multiline]
        private string videoErrorMessage = "Sorry, no ads currently available :(";

        /// <summary>
        /// Built once in Init so each countdown restart reuses them instead of allocating new
        /// method-group delegates.
        /// </summary>
        private Func<float, float, float> sliderEasingFunc;
        private Action<Transform, float> dOnSliderUpdate;
        private Action<Transform> dOnSliderComplete;

        /// <summary>
        /// Holds -1 when no countdown tween is known to be running; OnSliderComplete resets it
        /// after a natural finish.
        /// </summary>
        private int tweenId = -1;
        /// <summary>
        /// Stays true unless the countdown ran out or the player closed the popup; Close then
        /// leaves the map gray and OnClosedActions switches to Gameover.
        /// </summary>
        private bool potUsed = true;

        public override void Init (PageType pageType, params UIPage[] pageChildPopupPages) {
            base.Init (pageType, pageChildPopupPages);

            this.sliderEasingFunc = GoKitHelpers.EaseFunctionForType(this.sliderEasing);
            this.dOnSliderUpdate = this.OnSliderUpdate;
            this.dOnSliderComplete = this.OnSliderComplete;

            if (potsRequiredFormat == null) {
                potsRequiredFormat = this.textRequiredPotsButton.text;
            }

            // Removed again in OnDestroy.
            StoreFront.OnPotsAmountChanged += this.OnPotsAmountChanged;
        }

        public override void Open (UIPage previousPage, bool immidiate = false) {
            base.Open (previousPage, immidiate);

            Logger.LogImportant (false, "Opening popup SaveMe", this);

            // The map stays gray while the popup is up; Close reverts it only when the run
            // continues.
            GameManager.MapManager.SetGrayscaleFactor (1f, true);

            // Pots

            this.textPotsCount.text = StoreFront.Instance.PotsAmount.ToString ();
            // The price is looked up from the number of pot saves already made, so it can differ
            // between successive save-me popups in a run.
            this.textRequiredPotsButton.text = string.Format (
                potsRequiredFormat,
                StoreFront.Instance.GetSavemePrice (GameManager.SavesCountPots)
            );

            // Video

            if (GameManager.SavesCountVideo > 0) {
                // Once a video save has been used, the video button stays disabled. If no video
                // save was used and disableButtonWhenNoAds is false, interactable keeps whatever
                // value it had before.
                this.btnWatchVideo.interactable = false;
            }
            else if (this.disableButtonWhenNoAds) {
                this.btnWatchVideo.interactable = AdsProvider.Instance.IsAdLoaded (AdType.REWARDED_VIDEO);
            }

            // Open states

            this.btnSaveWithPots.interactable = true;
            // When ads are turned off, the button is hidden entirely, whatever its interactable
            // state.
            this.btnWatchVideo.gameObject.SetActive (AdsProvider.Instance.AdsEnabled);

            this.StartSliderTween ();
        }

        /// <summary>
        /// Runs after closing has finished; only a skipped or timed-out popup moves the game to
        /// Gameover here.
        /// </summary>
        protected override void OnClosedActions () {
            Logger.LogImportant (false, "Popup SaveMe closed. potUsed: " + (this.potUsed ? "true" : "false"), this);

            if (!this.potUsed) {
                GameManager.ChangeGameState (GameState.Gameover);
            }
        }

        public override void Close (UIPage nextPage, bool immidiate = false) {
            // Stopping the tween first keeps its completion handler from firing during closing and
            // calling Close a second time.
            Utility.CheckStopTween (ref this.tweenId, false);

            // Revert grayscale only if the player was not skipped to game over
            if (this.potUsed) {
                GameManager.MapManager.SetGrayscaleFactor (0f, false);
            }

            base.Close (nextPage, immidiate);
        }

        private void OnPotsAmountChanged (int amount, int deltaAmount) {
            this.textPotsCount.text = amount.ToString ();
        }

        public void TryStopCooldownForShowingNativePopup () {
            Utility.CheckStopTween (ref this.tweenId, false);
        }

        private void OnDestroy () {
            EventRelay.OnAdStateChange -= this.OnAdStateChange;
            StoreFront.OnPotsAmountChanged -= this.OnPotsAmountChanged;
        }

        /// <summary>
        /// Every restart refills the bar, so resuming after a purchase or error popup grants the
        /// full savemeTime again rather than the time that was left.
        /// </summary>
        private void StartSliderTween () {
            Utility.CheckStopTween (ref this.tweenId, false);
            this.sliderTimer.normalizedValue = 1.0f;

            // Runs independent of time scale, so the countdown keeps moving even when game time is
            // paused.
            this.tweenId = GoKitLite.instance.customAction (this.transform, this.savemeTime, this.dOnSliderUpdate)
                .setCompletionHandler (this.dOnSliderComplete)
                .setTimeScaleIndependent (true)
                .setEaseFunction (this.sliderEasingFunc)
                .getId ();
        }

        /// <summary>
        /// Enemies and special events are cleared before returning to Gameplay; the matching
        /// counter then rises, and that counter feeds the pot price and the video button's lock on
        /// the next popup.
        /// </summary>
        private void PerformSave (bool withVideo) {
            Logger.LogImportant (false, "Performing save - withVideo: " + (withVideo ? "true" : "false"), this);

            GameManager.SpecialEventManager.ResetSpecialEvents ();
            GameManager.EnemyManager.ReturnAllEnemiesToPool ();
            GameManager.ChangeGameState (GameState.Gameplay);

            if (withVideo) {
                GameManager.SavesCountVideo++;
            }
            else {
                GameManager.SavesCountPots++;
            }
        }

        private void TryDisplayVideo () {
            // When ShowVideo returns false, an error popup opens instead, and its callback
            // restarts the countdown that OnButtonSaveVideoPressed stopped.
            bool isVideoBeingDisplayed = AdsProvider.Instance.ShowVideo("save_me");

            if (isVideoBeingDisplayed) {
                AdsHelper.PrepareGameForAds (true);
                // This handler removes itself once the rewarded video closes.
                EventRelay.OnAdStateChange += this.OnAdStateChange;
                Logger.LogImportant (false, "SaveMe video ad started", this);
            }
            else {
                PopupErrorHandlers handler = GameManager.GUIManager.PopupErrorHandlers;
                handler.SetErrorMessage (this.videoErrorMessage, () => {
                    this.StartSliderTween ();
                });
                handler.Open (this);
            }
        }

        private void OnAdStateChange (AdType adType, AdState adState) {
            // Only the closing of a rewarded video completes the save; every other ad type or
            // state change is ignored.
            if (adType != AdType.REWARDED_VIDEO || adState != AdState.Closed) {
                return;
            }

            AdsHelper.PrepareGameForAds (false);
            EventRelay.OnAdStateChange -= this.OnAdStateChange;

            this.PerformSave (true);
            this.Close (null);
        }

        /// <summary>
        /// Returns the first pack whose size covers minAmount, or null if none does. It is the
        /// smallest pack only if PotsPacksData is ordered by size; for packs 5, 20 and 50 with a
        /// shortage of 12, it returns the 20 pack.
        /// </summary>
        private ShopItemData GetMinimalPotsPack (int minAmount) {
            ShopItemData[] potPacks = StoreFront.Instance.PotsPacksData;

            for (int i = 0; i < potPacks.Length; i++) {
                if (potPacks[i].PackSize >= minAmount) {
                    return potPacks[i];
                }
            }

            return null;
        }

        private bool TryPurchaseSaveWithPots () {
            // When the player cannot pay, nothing changes and false is returned.
            if (StoreFront.Instance.CanSaveWithPots (GameManager.SavesCountPots)) {
                StoreFront.Instance.DiscardPotsForSave (GameManager.SavesCountPots);
                this.PerformSave (false);
                this.Close (null);
                return true;
            }
            return false;
        }

        private void OnSliderCompleteOrSkip () {
            // Reached by timeout or by the close button; clearing the flag sends the closing popup
            // to game over.
            this.potUsed = false;
            this.Close (null);
        }

        public void OnButtonSavePotsPressed () {
            bool enoughPots = this.TryPurchaseSaveWithPots ();

            if (!enoughPots) {
                // For example, a price of 10 pots with 4 owned gives a shortage of 6, and that
                // value picks the pack to offer.
                int shortage = StoreFront.Instance.GetSavemePrice (GameManager.SavesCountPots) - StoreFront.Instance.PotsAmount;
                ShopItemData potsPackToBuy = this.GetMinimalPotsPack (shortage);

                if (potsPackToBuy != null) {
                    // While the purchase popup is open, the button is disabled and the countdown
                    // paused. Its callback restarts the countdown and retries the save, and it
                    // re-enables the button only if the player still cannot pay.
                    this.btnSaveWithPots.interactable = false;
                    Utility.CheckStopTween (ref this.tweenId, false);

                    PopupPurchasePotsHandlers handler = GameManager.GUIManager.PopupPurchasePotsHandlers;
                    handler.SetSettings (shortage, potsPackToBuy, () => {
                        this.StartSliderTween ();

                        if (!this.TryPurchaseSaveWithPots ()) {
                            this.btnSaveWithPots.interactable = true;
                        }
                    });
                    handler.Open (this);
                }
            }
        }

        public void OnButtonSaveVideoPressed () {
            Utility.CheckStopTween (ref this.tweenId, false);
            this.TryDisplayVideo ();
        }

        public void OnButtonClosePressed () {
            this.OnSliderCompleteOrSkip ();
        }

        private void OnSliderUpdate (Transform transf, float t) {
            // t is the eased progress from 0 to 1, so the bar goes from full to empty.
            this.sliderTimer.normalizedValue = 1.0f - t;
        }

        private void OnSliderComplete (Transform transf) {
            // The tween ended on its own, so its id is cleared before Close tries to stop it.
            this.tweenId = -1;
            this.OnSliderCompleteOrSkip ();
        }

    }

}
