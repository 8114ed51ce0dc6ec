using UnityEngine;

/// <summary>
/// Virtual currency for in-game purchases. Fires amount change events on grant/discard
/// </summary>
public class VirtualCurrency : VirtualItem {

    public VirtualCurrency(IStoreProvider provider, string productId, string name, string description) : base(provider, productId, name, description, null){

    }

    /// <summary>
    /// Increase amount of currency and fire event
    /// </summary>
    /// <param name="amount">Amount to be granted</param>
    public override int Grant(int amount) {
        int currentAmount = base.Grant(amount);
        // The event receives the resulting balance and the requested delta. A rejected negative
        // amount still raises the event with the unchanged balance.
        provider.FireOnVirtualCurrencyAmountChanged(this, currentAmount, amount);
        return currentAmount;
    }

    /// <summary>
    /// Decrease amount of currency and fire event. Never goes into negative - if amount to reduce not enough - it equates it to 0
    /// </summary>
    /// <param name="amount">Amount to be discarded</param>
    public override int Discard(int amount) {
        int currentAmount = base.Discard(amount);
        // The delta is the requested amount, which can be larger than what was actually removed
        // when the balance gets clamped to zero.
        provider.FireOnVirtualCurrencyAmountChanged(this, currentAmount, -amount);
        return currentAmount;
    }
}
