using System;
using UnityEngine;

/// <summary>
/// Representation of item for shop display
/// </summary>
public class ShopItemData {
    /// <summary>
    /// Message for display as description when all skill upgrades purchased
    /// </summary>
    const string ALL_UPGRADES_PURCHASED_MESSAGE = "Max";

    /// <summary>
    /// Item data
    /// </summary>
    VirtualItem item;

    /// <summary>
    /// Pack data for packs
    /// </summary>
    VirtualItemPack pack;

    /// <summary>
    /// Skill-specific data
    /// </summary>
    VirtualSkillItem skill;

    /// <summary>
    /// Sound effect for successful item purchase
    /// </summary>
    private SoundClip purchaseSFX;

    /// <summary>
    /// Sound effect to play if item can't be purchased
    /// </summary>
    private SoundClip purchaseErrorSFX;

    /// <param name="item">Item description</param>
    /// <param name="type">Type of item (for branching)</param>
    /// <param name="icon">Icon for display</param>
    /// <param name="purchaseSFX">Sound effect for successful purchase</param>
    /// <param name="purchaseErrorSFX">Sound effect for unsuccessful purchase</param>
    public ShopItemData(VirtualItem item, ShopItemType type, TintedSprite icon, SoundClip purchaseSFX, SoundClip purchaseErrorSFX) {
        this.item = item;
        // Both casts yield null when the item is not of that subtype, so pack-only and skill-only
        // members throw a NullReferenceException on other items.
        pack = item as VirtualItemPack;
        skill = item as VirtualSkillItem;
        Type = type;
        Icon = icon;
        this.purchaseSFX = purchaseSFX;
        this.purchaseErrorSFX = purchaseErrorSFX;
    }

    /// <summary>
    /// Type of item for branching
    /// </summary>
    public ShopItemType Type {
        get;
        private set;
    }

    /// <summary>
    /// Local name
    /// </summary>
    public string Title {
        get { return item.Name; }
    }

    /// <summary>
    /// Description
    /// </summary>
    public string Description {
        get {
            // A skill upgrade describes the next level to buy, not the skill itself; once no level
            // is left the fixed "Max" text is shown.
            if(Type == ShopItemType.SkillUpgrade) {
                VirtualSkillUpgrade nextUpgradeInfo = skill.GetNextUpgradeInfo();
                return nextUpgradeInfo == null ? ALL_UPGRADES_PURCHASED_MESSAGE : nextUpgradeInfo.Description;
            }
            return item.Description;
        }
    }

    /// <summary>
    /// [Skill-specific] Effect description of current upgraded level
    /// </summary>
    public string CurrentUpgradeDescription { get { return skill.GetCurrentUpgradedDescription(); } }

    /// <summary>
    /// Icon
    /// </summary>
    public TintedSprite Icon {
        get;
        private set;
    }

    /// <summary>
    /// Amount of item that player has
    /// </summary>
    public int Amount {
        get { return item.GetAmount(); }
    }

    /// <summary>
    /// Price for display
    /// </summary>
    public IItemPrice Price {
        get {
            if(Type == ShopItemType.SkillUpgrade) {
                VirtualSkillUpgrade nextUpgradeInfo = skill.GetNextUpgradeInfo();
                // A null price means every upgrade is bought; PriceString turns that into an empty
                // string and PriceInt into -1.
                return nextUpgradeInfo == null ? null : nextUpgradeInfo.Price;
            }
            return item.Price;
        }
    }

    /// <summary>
    /// Price of a currency-based item without any dependencies.
    /// </summary>
    public int PriceInt {
        get { 
            VirtualCurrencyPrice price = Price as VirtualCurrencyPrice;
            // -1 marks any price that is not in virtual currency, including real-money prices and
            // a fully upgraded skill.
            return price == null ? -1 : price.Price;
        }
    }

    /// <summary>
    /// Price as string, or empty string if there is no price (means that upgrades are all bought, which is another branch)
    /// </summary>
    public string PriceString {
        get {
            IItemPrice priceData = Price;
            return priceData == null ? string.Empty : priceData.ToString();
        }
    }

    /// <summary>
    /// [Skill-specific] Current level of item
    /// </summary>
    public int Level {
        get { return skill.GetUpgradeLevel(); }
    }

    /// <summary>
    /// [Pack-specific] Amount of items in pack
    /// </summary>
    public int PackSize {
        get { return pack.PackSize; }
    }

    /// <summary>
    /// Tries to purchase item.
    /// Checks can be done via HasLevelsToUpgrade/CanAfford instance methods.
    /// Plays purchase or error sound for virtual currency items.
    /// </summary>
    public void TryPurchase() {
        // Taken before the purchase, which moves a skill upgrade on to the next level's price; with
        // every upgrade bought there is none, and the item's own stands in.
        IItemPrice price = Price ?? item.Price;
        bool purchased = false;
        if(Type == ShopItemType.SkillUpgrade) {
            // Success for an upgrade is judged by the level going up, because PurchaseUpgrade
            // returns the resulting level rather than a status.
            int oldLevel = Level;
            purchased = skill.PurchaseUpgrade() > oldLevel;
        } else {
            purchased = item.TryPurchase() == PurchaseStatus.Purchased;
        }
        // Sounds and the purchase event apply only to virtual-currency items; a real-money
        // purchase finishes later in the IAP callbacks. For a skill upgrade this is the upgrade's
        // price.
        if(price is VirtualCurrencyPrice) {
            if(purchased) {
                purchaseSFX.Play();
                EventRelay.FireOnVCShopItemPurchase(this);
            } else {
                purchaseErrorSFX.Play();
            }
        }

    }

    /// <summary>
    /// Needed to check if item can be purchased right now [skill]
    /// </summary>
    /// <returns><c>true</c> if another upgrade level can be purchased; otherwise, <c>false</c>.</returns>
    public bool HasLevelsToUpgrade() {
        return skill.HasLevelsToUpgrade();
    }

    /// <summary>
    /// Match the inner VirtualItem to check it matches provided item description
    /// </summary>
    /// <returns><c>true</c> if provided item and is inner VirtualItem are the same, <c>false</c> otherwise.</returns>
    /// <param name="item">Item for check</param>
    public bool CheckIfThisItem(VirtualItem item) {
        return this.item == item;
    }
}
