using UnityEngine;

/// <summary>
/// Contains description of view-only part of skill upgrade - price, description and upgraded-level description
/// </summary>
public class VirtualSkillUpgrade {
    /// <summary>
    /// Price is always a VirtualCurrencyPrice in energy here. Description and UpgradedDescription
    /// are the texts for this level, taken from the skill's spell.
    /// </summary>
    public VirtualSkillUpgrade(IItemPrice price, string description, string upgradedDescription) {
        Price = price;
        Description = description;
        UpgradedDescription = upgradedDescription;
    }
    
    /// <summary>
    /// Skill upgrade price
    /// </summary>
    public IItemPrice Price {
        get;
        private set;
    }

    /// <summary>
    /// Description for current upgrade level
    /// </summary>
    public string Description {
        get;
        private set;
    }

    /// <summary>
    /// Description for upgraded level
    /// </summary>
    public string UpgradedDescription {
        get;
        private set;
    }
}
