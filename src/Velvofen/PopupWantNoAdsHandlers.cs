/*
 * Popup whose two buttons store the player's ad choice in AdsProvider.AdsEnabled and then close
 * it.
 */
namespace Velvofen {

    public class PopupWantNoAdsHandlers : UIPage {

        public void OnButtonEnableAdsPressed () {
            AdsProvider.Instance.AdsEnabled = true;
            this.Close (null);
        }

        public void OnButtonDisableAdsPressed () {
            AdsProvider.Instance.AdsEnabled = false;
            this.Close (null);
        }

    }

}
