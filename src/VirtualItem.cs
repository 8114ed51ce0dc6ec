using UnityEngine;

/// <summary>
/// In-game item description. Easy IAP import processing.
/// </summary>
public abstract class VirtualItem {

    public VirtualItem(IStoreProvider provider, string productId, string name, string description, IItemPrice price){
        this.provider = provider;
        ProductId = productId;
        Name = name;
        Description = description;
        Price = price;
        // Each balance is stored under "VIRTUAL_ITEM_" followed by the product ID, so product IDs
        // must be unique across all items.
        storageKey = "VIRTUAL_ITEM_" + productId;
    }

    protected IStoreProvider provider;
    protected string storageKey;

    /// <summary>
    /// Amount of items that player has
    /// </summary>
    public virtual int GetAmount() {
        return PlayerProfile.GetInt(storageKey, 0);
    }

    /// <summary>
    /// Resulting amount of item after (current + delta)
    /// </summary>
    /// <param name="amount">Increase amount</param>
    public virtual int Grant(int amount) {
        if(amount < 0){
            Logger.LogErrorFormat(null, "Tried to grant negative amount ({0}) of {1}", amount, ProductId);
            return GetAmount();
        }
        // The sum is not checked for overflow; a large grant can wrap the stored balance to a
        // negative number.
        amount = amount + GetAmount();
        PlayerProfile.SaveInt(storageKey, amount);
        return amount;
    }

    /// <summary>
    /// Discards a specefic amount of currency. Doesn't create negative value - simply equates to 0 if target amount reduction is more that the current amount
    /// </summary>
    /// <param name="amount">Amound to discard</param>
    public virtual int Discard(int amount) {
        if(amount < 0) {
            Logger.LogErrorFormat(null, "Tried to discard negative amount ({0}) of {1}", amount, ProductId);
            return GetAmount();
        }
        // The result is clamped to 0. The log message reports the negative difference as the
        // "extra" amount.
        amount = GetAmount() - amount;
        if(amount < 0){
            Logger.LogErrorFormat(null, "Tried to discard more than current amount. ProductId: {0}.  Extra amount: {1}", ProductId, amount);
            amount = 0;
        }
        PlayerProfile.SaveInt(storageKey, amount);
        return amount;
    }

    /// <summary>
    /// Unique product identifier
    /// </summary>
    public string ProductId {
        get;
        private set;
    }

    /// <summary>
    /// Local name of an item
    /// </summary>
    public string Name {
        get;
        private set;  
    }

    /// <summary>
    /// Description of an item
    /// </summary>
    public string Description {
        get;
        private set;
    }

    /// <summary>
    /// Item purchase object
    /// </summary>
    public IItemPrice Price {
        get;
        private set;
    }

    /// <summary>
    /// Check through item price object if it is affordable
    /// </summary>
    public bool CanAfford() {
        return Price.CanAfford();
    }

    /// <summary>
    /// Purchase initiation
    /// Grant is processed here, but currency discard part is forwarded to the item price
    /// </summary>
    public PurchaseStatus TryPurchase() {
        PurchaseStatus purchase = Price.TryDiscardCurrency();
        if(purchase == PurchaseStatus.Purchased) {
            // Grant is called on the item itself, so a pack grants PackSize units of its target.
            Grant(1);
        }
        return purchase;
    }
}
