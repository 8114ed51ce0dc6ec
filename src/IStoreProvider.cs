using UnityEngine.Purchasing;

/// <summary>
/// Starts real-currency purchases and relays changes of virtual items to the store's listeners.
/// </summary>
public interface IStoreProvider
{
    PurchaseStatus StartPurchase(Product product);
    void FireOnVirtualCurrencyAmountChanged(VirtualCurrency currency, int amount, int deltaAmount);
    void FireOnVirtualSkillAmountChanged(VirtualSkillItem skill, int amount, int deltaAmount);
    void FireOnVirtualSkillUpgraded(VirtualSkillItem skill, VirtualSkillUpgrade nextUpgradeInfo);
}
