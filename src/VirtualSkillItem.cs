/*
 * A store item holding skill charges plus an upgrade level saved in PlayerProfile under a key
 * built from the product id. The current level indexes upgradesInfo, giving both the next price
 * and the upgraded description. Grant and Discard forward the new amount and the signed change to
 * the provider.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class VirtualSkillItem : VirtualItem
{
    private VirtualSkillUpgrade[] upgradesInfo;
    private string baseUpgradeDescription;
    private string upgradeLevelKey;

    public int MaxUpgradeLevel { get { return upgradesInfo.Length; } }
    public VirtualCurrency UpgradeCurrency { get; private set; }

    public VirtualSkillItem(IStoreProvider provider, string productId, string name, string description, IItemPrice price, VirtualSkillUpgrade[] upgradePrices, string baseUpgradeDescription)
        : base(provider, productId, name, description, price)
    {
        upgradesInfo = upgradePrices;
        this.baseUpgradeDescription = baseUpgradeDescription;
        upgradeLevelKey = "VIRTUAL_SKILL_UL" + productId;
    }

    public int GetUpgradeLevel()
    {
        return PlayerProfile.GetInt(upgradeLevelKey, 0);
    }

    public bool HasLevelsToUpgrade()
    {
        return GetUpgradeLevel() < MaxUpgradeLevel;
    }

    public string GetCurrentUpgradedDescription()
    {
        int upgradeLevel = GetUpgradeLevel();
        // Level 0 uses the base text; level n shows upgradesInfo[n − 1].
        if (upgradeLevel == 0)
        {
            return baseUpgradeDescription;
        }

        return upgradesInfo[upgradeLevel - 1].UpgradedDescription;
    }

    public int PurchaseUpgrade()
    {
        int upgradeLevel = GetUpgradeLevel();
        if (upgradeLevel >= MaxUpgradeLevel)
        {
            Logger.LogErrorFormat(null, "Skill {0} cannot be upgraded cause it's already max level", Name);
            return -1;
        }

        // The price of the next level is stored at the current level's index.
        IItemPrice priceInfo = upgradesInfo[upgradeLevel].Price;
        if (priceInfo.CanAfford())
        {
            // The level is saved before the currency is taken. A failed discard is logged but does
            // not undo the level.
            PlayerProfile.SaveInt(upgradeLevelKey, ++upgradeLevel);

            var priceDiscardResult = priceInfo.TryDiscardCurrency();
            if (priceDiscardResult != PurchaseStatus.Purchased)
            {
                Logger.LogErrorFormat(null, "Error discarding currency for skill upgrade. Skill: {0}, Current level: {1}", ProductId, upgradeLevel);
            }

            // Passes the following upgrade, or null once the maximum level is reached.
            provider.FireOnVirtualSkillUpgraded(this, upgradeLevel >= MaxUpgradeLevel ? null : upgradesInfo[upgradeLevel]);
        }

        // Returns the new level after a purchase, the unchanged level when the player cannot
        // afford it, and -1 at the maximum level.
        return upgradeLevel;
    }

    public VirtualSkillUpgrade GetNextUpgradeInfo()
    {
        int upgradeLevel = GetUpgradeLevel();
        if (upgradeLevel >= MaxUpgradeLevel)
        {
            return null;
        }

        return upgradesInfo[upgradeLevel];
    }

    public override int Grant(int amount)
    {
        int newVal = base.Grant(amount);
        provider.FireOnVirtualSkillAmountChanged(this, newVal, amount);

        return newVal;
    }

    public override int Discard(int amount)
    {
        int newVal = base.Discard(amount);
        // The change is reported as negative, so discarding 1 passes -1.
        provider.FireOnVirtualSkillAmountChanged(this, newVal, -amount);

        return newVal;
    }
}
