using UnityEngine;

/// <summary>
/// Pack of a target item sold as a single product
/// </summary>
public class VirtualItemPack : VirtualItem {

    public VirtualItemPack(IStoreProvider provider, string productId, string name, string description, IItemPrice price, VirtualItem targetItem, int packSize) : base(provider, productId, name, description, price){
        TargetItem = targetItem;
        PackSize = packSize;
    }

    /// <summary>
    /// Represents item that will be increased 
    /// </summary>
    public VirtualItem TargetItem {
        get;
        private set;
    }

    /// <summary>
    /// Packs can affect only one item, that`s why its quantity stored inside pack
    /// </summary>
    public int PackSize {
        get;
        private set;
    }

    /// <summary>
    /// There is no purpose to use it due to pack should affect target virtual item
    /// </summary>
    public override int GetAmount() {
        // A pack stores no balance of its own; balances belong to TargetItem.
        Logger.LogError("VirtualItemPack: GetAmount() is not intended to be used", null);
        return 0;
    }

    /// <summary>
    /// Grants pack size times amount of the target item
    /// </summary>
    /// <param name="amount">Amount.</param>
    public override int Grant(int amount) {
        // For example, Grant(1) on the 15000 pack adds 15000 energy. The product is not checked
        // for overflow.
        return TargetItem.Grant(PackSize * amount);
    }

    public override int Discard(int amount) {
        Logger.LogError("VirtualItemPacks cannot be discarded. Pack: " + ProductId, null);
        return 0;
    }
}
