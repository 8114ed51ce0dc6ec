/*
 * Shows one shop row bound to a ShopItemData. SetItemData caches components, joins the parent's
 * toggle group, subscribes to the StoreFront events that match the item type, and calls RefreshUI.
 * RefreshUI fills the labels, icon and price and, for skill upgrades, the level pips and a
 * Now/Next description. Skill amount, upgrade and store-initialization events re-run RefreshUI
 * when they concern this item, and OnDestroy unsubscribes. Static fields keep sprites, tints and a
 * format string taken from the first instance's authored state and share them with all later rows.
 */
namespace Velvofen {

    using System;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("UI Components/Shop Item")]
    public class ShopItem : MonoBehaviour {

        [NonNull]
        [SerializeField]
        private Text title;
        [SerializeField]
        private Image priceIcon;
        [NonNull]
        [SerializeField]
        private Text price;
        [SerializeField]
        [NonNull]
        private Text description;
        [SerializeField]
        private Text currentAmount;
        [SerializeField]
        [NonNull]
        private Image icon;
        [SerializeField]
        private HorizontalLayoutGroup upgradeLevels;
        [SerializeField]
        private Text maxUpgradeLabel;
        [SerializeField]
        [NonNull]
        private Button buyButton;

        private ShopItemData itemData;
        private Image[] upgradeLevelImages;

        /// <summary>
        /// Captured once from the first upgrade row, where pip 0 is authored in the upgraded look
        /// and pip 1 in the non-upgraded look.
        /// </summary>
        private static Sprite upgradedIcon = null;
        private static Sprite nonUpgradedIcon = null;

        private static Color upgradedIconTint;
        private static Color nonUpgradedIconTint;

        /// <summary>
        /// One builder shared by all rows and reused on each refresh; it is emptied through Length
        /// = 0 before each use.
        /// </summary>
        private static StringBuilder sb = new StringBuilder (128);

        /// <summary>
        /// Taken from the label's authored text before any refresh replaces it with a formatted
        /// amount.
        /// </summary>
        private static string currentAmountFormat;

        private RectTransform tr;
        private Animator animator;
        private Toggle toggle;

        private void InitUpgradeLevelImages () {
            // Expects upgradeLevels to have at least MAX_UPGRADES children, each carrying an
            // Image.
            this.upgradeLevelImages = new Image[StoreAssets.MAX_UPGRADES];

            Transform groupTr = this.upgradeLevels.transform;
            for (int i = 0; i < StoreAssets.MAX_UPGRADES; i++) {
                this.upgradeLevelImages[i] = groupTr.GetChild (i).GetComponent<Image>();
            }

            if (upgradedIcon == null) {
                upgradedIcon = this.upgradeLevelImages[0].sprite;
                nonUpgradedIcon = this.upgradeLevelImages[1].sprite;
                upgradedIconTint = this.upgradeLevelImages[0].color;
                nonUpgradedIconTint = this.upgradeLevelImages[1].color;
            }
        }

        private void SetUpgradeLevelImages () {
            int currentLevel = this.itemData.Level;

            for (int i = 0; i < StoreAssets.MAX_UPGRADES; i++) {
                Image img = this.upgradeLevelImages[i];
                // Example: with level 2 and five pips, pips 0 and 1 show the upgraded look and
                // pips 2 to 4 the plain one.
                bool isUpgraded = i < currentLevel;

                img.sprite = isUpgraded ? upgradedIcon : nonUpgradedIcon;
                img.color = isUpgraded ? upgradedIconTint : nonUpgradedIconTint;
            }
        }

        private void SetUIForFullyUpgradedSkill (bool hasUpgrades) {
            // With no levels left, the price, price icon and buy button are hidden and the max
            // label is shown in their place.
            this.price.gameObject.SetActive (hasUpgrades);
            this.priceIcon.gameObject.SetActive (hasUpgrades);
            this.buyButton.gameObject.SetActive (hasUpgrades);
            this.maxUpgradeLabel.gameObject.SetActive (!hasUpgrades);
        }

        private void RefreshUI () {
            this.title.text = this.itemData.Title;

            // Don't change item description for upgrades
            // Because it displayes list of current bonuses
            if (this.itemData.Type != ShopItemType.SkillUpgrade) {
                this.description.text = this.itemData.Description;
            }

            this.price.text = this.itemData.PriceString;

            this.itemData.Icon.ApplyToImage (icon);

            if (this.itemData.Type == ShopItemType.Skill) {
                // Only skill rows use the amount label.
                this.currentAmount.text = string.Format (currentAmountFormat, this.itemData.Amount);
            }
            else if (this.itemData.Type == ShopItemType.SkillUpgrade) {
                this.SetUpgradeLevelImages ();

                sb.Length = 0;
                sb.Append ("<color=#31D24DFF>Now: </color>");
                sb.Append (this.itemData.CurrentUpgradeDescription);
                sb.Append ("\n<color=#007FFFFF>Next: </color>");
                sb.Append (this.itemData.Description);

                this.description.text = sb.ToString ();
                // Runs after the description is set, so a fully upgraded skill still shows its
                // Now/Next text.
                this.SetUIForFullyUpgradedSkill (this.itemData.HasLevelsToUpgrade ());
            }
        }

        public void SetItemData (ShopItemData itemData) {
            // Transform and animator are cached on the first call only.
            if (this.tr == null) {
                this.tr = (RectTransform)this.transform;
                this.animator = this.GetComponent<Animator> ();
            }

            if (currentAmountFormat == null && this.currentAmount != null) {
                currentAmountFormat = this.currentAmount.text;
            }

            this.itemData = itemData;

            this.toggle = this.GetComponent<Toggle>();
            if (this.toggle != null) {
                // All rows in the same container share the parent's ToggleGroup, so selecting one
                // row deselects the others.
                this.toggle.group = this.tr.parent.GetComponent<ToggleGroup>();
            }

            // Each row subscribes to just the event for its type, and OnDestroy removes the same
            // one.
            if (itemData.Type == ShopItemType.Skill) {
                StoreFront.OnVirtualSkillAmountChanged += this.OnVirtualSkillAmountChanged;
            }
            else if (itemData.Type == ShopItemType.SkillUpgrade) {
                this.InitUpgradeLevelImages ();
                StoreFront.OnVirtualSkillUpgraded += this.OnVirtualSkillUpgraded;
            }

            this.RefreshUI ();

            // Rows priced in real currency refresh again once the store reports Initialized, so
            // PriceString is read again at that point.
            if (this.itemData.Price is RealCurrencyPrice && StoreFront.Instance.Status != GameStoreStatus.Initialized) {
                StoreFront.OnStoreInitializationStatusChanged += this.OnStoreInitializationStatusChanged;
            }
        }

        public void OnBtnBuy () {
            this.itemData.TryPurchase ();
        }

        private void OnDisable () {
            if (this.toggle != null) {
                // Clears the selection whenever the row is disabled.
                this.toggle.isOn = false;
            }
        }

        private void OnDestroy () {
            // A null itemData means SetItemData never ran, so there is nothing to unsubscribe.
            if (this.itemData != null) {
                if (this.itemData.Type == ShopItemType.Skill) {
                    StoreFront.OnVirtualSkillAmountChanged -= this.OnVirtualSkillAmountChanged;
                }
                else if (this.itemData.Type == ShopItemType.SkillUpgrade) {
                    StoreFront.OnVirtualSkillUpgraded -= this.OnVirtualSkillUpgraded;
                }

                // Removed unconditionally; removing a handler that was never added has no effect
                // on a C# event.
                StoreFront.OnStoreInitializationStatusChanged -= this.OnStoreInitializationStatusChanged;
            }
        }

        private void OnStoreInitializationStatusChanged (GameStoreStatus status) {
            if (status == GameStoreStatus.Initialized) {
                this.RefreshUI ();
            }
        }

        private void OnVirtualSkillUpgraded (VirtualSkillItem skill, VirtualSkillUpgrade nextUpgradeInfo) {
            // These events cover every skill, so CheckIfThisItem keeps refreshes to the matching
            // row.
            if (this.itemData.CheckIfThisItem (skill)) {
                this.RefreshUI ();
            }
        }

        private void OnVirtualSkillAmountChanged (VirtualSkillItem skill, int amount, int deltaAmount) {
            if (this.itemData.CheckIfThisItem (skill)) {
                this.RefreshUI ();
            }
        }

    }

}
