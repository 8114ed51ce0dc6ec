using UnityEngine;

/// <summary>
/// Store configuration
/// </summary>
public class StoreAssets {
    const string BUY_TEXT = "Buy";
    /// <summary>
    /// Product IDs are built from these templates with a 1-based index, so pack 1 becomes "..._1";
    /// they must match the products set up in the stores.
    /// </summary>
    public const string ENERGY_PACK_PRODUCT_ID_TEMPLATE = "com.talnenex.portals.energy_pack_{0}";
    public const string LIFE_POT_PACK_PRODUCT_ID_TEMPLATE = "com.talnenex.portals.pots_pack_{0}";
    public const string SKILL_PRODUCT_ID_TEMPLATE = "skill_{0}";
    public const string SKILL_UPGRADE_PRODUCT_ID_TEMPLATE = "skill_{0}_{1}";

    /// <summary>
    /// The counts must match the lengths of the size, name, price and icon arrays below and in
    /// StoreFront, otherwise indexing throws or logs an error.
    /// </summary>
    public const int ENERGY_PACKS_COUNT = 5;
    public const int LIFE_POTS_PACKS_COUNT = 5;
    public const int SKILLS_COUNT = 5;
    public const int MAX_UPGRADES = 5;

    /// <summary>
    /// Used to generate local profile entries for ShopItemDatas
    /// </summary>
    VirtualCurrency[] currencies;

    /// <summary>
    /// Used for iteration in financial sources to create local profile entries
    /// </summary>
    VirtualItemPack[] currencyPacks;

    /// <summary>
    /// Inner in-game currency
    /// </summary>
    public VirtualCurrency ENERGY_CURRENCY;

    /// <summary>
    /// Life potions
    /// </summary>
    public VirtualCurrency POTS_CURRENCY;

    /// <summary>
    /// List of energy packs sold for real currency
    /// </summary>
    VirtualItemPack[] ENERGY_PACKS;

    /// <summary>
    /// List of life pot packs sold for real currency
    /// </summary>
    VirtualItemPack[] LIFE_POTS_PACKS;

    /// <summary>
    /// List of skills bought for in-game currency
    /// </summary>
    VirtualSkillItem[] SKILL_ITEMS;

    /// <param name="provider">Store provider, to pass it to local entries</param>
    public StoreAssets(IStoreProvider provider) {
        GenerateVirtualCurrencies(provider);

        // This must run after GenerateVirtualCurrencies; before that both currency fields are
        // still null.
        currencies = new VirtualCurrency[] {
            ENERGY_CURRENCY, POTS_CURRENCY
        };
        
        // The packs take the currencies as their targets, so they have to be generated after them.
        GenerateEnergyPacks(provider);
        GenerateLifePotPacks(provider);
        GenerateSkillsItems(provider);
        
        // Generate currency packs array for database initialization
        currencyPacks = new VirtualItemPack[ENERGY_PACKS.Length + LIFE_POTS_PACKS.Length];
        ENERGY_PACKS.CopyTo(currencyPacks, 0);
        LIFE_POTS_PACKS.CopyTo(currencyPacks, ENERGY_PACKS.Length);
    }

    /// <summary>
    /// Gets virtual currencies
    /// </summary>
    /// <returns>The virtual currencies.</returns>
    public VirtualCurrency[] GetVirtualCurrencies(){
        return currencies;
    }

    /// <summary>
    /// Gets the IAPs to be sold
    /// </summary>
    /// <returns>The currency packs.</returns>
    public VirtualItemPack[] GetCurrencyPacks(){
        return currencyPacks;
    }

    /// <summary>
    /// Gets the skill items.
    /// </summary>
    /// <returns>The skill items.</returns>
    public VirtualSkillItem[] GetSkillItems() {
        return SKILL_ITEMS;
    }

    /// <summary>
    /// Gets the energy packs.
    /// </summary>
    /// <returns>The energy packs.</returns>
    public VirtualItemPack[] GetEnergyPacks(){
        return ENERGY_PACKS;
    }

    /// <summary>
    /// Gets the pots packs.
    /// </summary>
    /// <returns>The pots packs.</returns>
    public VirtualItemPack[] GetPotsPacks() {
        return LIFE_POTS_PACKS;
    }
	
    /// <summary>
    /// Initialize virtual currencies
    /// </summary>
    /// <param name="provider">Store provider</param>
    private void GenerateVirtualCurrencies(IStoreProvider provider) {
        ENERGY_CURRENCY = new VirtualCurrency(provider, "currency_energy", "Energy", "Energy can be used to purchase skill charges and upgrades");
        POTS_CURRENCY = new VirtualCurrency(provider, "currency_pots", "Pots", "Pots can be used to continue game after failure");
    }

    /// <summary>
    /// Initialize energy packs
    /// </summary>
    /// <param name="provider">Store provider</param>
    private void GenerateEnergyPacks(IStoreProvider provider) {
        // Sizes and names are matched by index, so "Energy Cell" grants 5000 energy.
        int[] packSizes = { 5000, 15000, 75000, 200000, 500000 };
        string[] packNames = { "Energy Cell", "Powerbank", "Space Battery", "Energy Storehouse", "Portal Core" };
        ENERGY_PACKS = new VirtualItemPack[ENERGY_PACKS_COUNT];
        for(int i = 0; i < ENERGY_PACKS_COUNT; i++) {
            int amountInPack = packSizes[i];
            string productId = string.Format(ENERGY_PACK_PRODUCT_ID_TEMPLATE, i + 1);
            ENERGY_PACKS[i] = new VirtualItemPack(provider,
                productId,
                string.Format("{0}", packNames[i]), 
                string.Format("{0} energy pack", amountInPack), 
                new RealCurrencyPrice(provider, productId, BUY_TEXT), 
                ENERGY_CURRENCY, 
                amountInPack);
        }
    }

    /// <summary>
    /// Initialize life pot packs
    /// </summary>
    /// <param name="provider">Store provider</param>
    private void GenerateLifePotPacks(IStoreProvider provider) {
        int[] packSizes = { 15, 50, 150, 400, 1000 };
        // These prices are not used anywhere; the displayed price comes from the loaded store
        // product or falls back to BUY_TEXT.
        double[] packPrices = { 0.99, 1.99, 3.99, 9.99, 14.99 };
        LIFE_POTS_PACKS = new VirtualItemPack[LIFE_POTS_PACKS_COUNT];
        for(int i = 0; i < LIFE_POTS_PACKS_COUNT; i++) {
            int amountInPack = packSizes[i];
            string productId = string.Format(LIFE_POT_PACK_PRODUCT_ID_TEMPLATE, i + 1);
            LIFE_POTS_PACKS[i] = new VirtualItemPack(provider,
                productId,
                string.Format("{0} pots pack", amountInPack),
                "Use them to save from game over", 
                new RealCurrencyPrice(provider, productId, BUY_TEXT), 
                POTS_CURRENCY, 
                amountInPack);
        }
    }

    /// <summary>
    /// Each of the three arrays needs at least MAX_UPGRADES entries; upgrade i costs
    /// upgradesPrices[i] in energy.
    /// </summary>
    private VirtualSkillUpgrade[] GenerateSkillUpgradesInfo(int[] upgradesPrices, string[] descriptions, string[] upgradedDescriptions) {
        VirtualSkillUpgrade[] upgrades = new VirtualSkillUpgrade[MAX_UPGRADES];
        for(int i = 0; i < MAX_UPGRADES; i++) {
            upgrades[i] = new VirtualSkillUpgrade(new VirtualCurrencyPrice(upgradesPrices[i], ENERGY_CURRENCY), descriptions[i], upgradedDescriptions[i]);
        }
        return upgrades;
    }

    static string GetUnderscoreName(string name) {
        // For example, "Slow Motion" becomes "slow_motion", which then serves as both the product
        // ID and the storage key suffix.
        return name.ToLower().Replace(' ', '_');
    }

    /// <summary>
    /// Initialize skill items
    /// </summary>
    /// <param name="provider">Store provider</param>
    private void GenerateSkillsItems(IStoreProvider provider) {
        // The Skill objects must already be in the scene, and there must be at least SKILLS_COUNT
        // of them. After sorting, their order has to match SpellType, because StoreFront indexes
        // this array by (int)SpellType.
        Skill[] skills = GameObject.FindObjectsOfType<Skill>();
        Skill.SortSkills(skills);
        // Prices are matched to skills by sorted index, and every skill shares the same upgrade
        // price table.
        int[] skillPrices = { 200, 300, 75, 100, 350 };
        int[] upgradesPrices = { 1000, 2500, 5000, 10000, 12000 };
        SKILL_ITEMS = new VirtualSkillItem[SKILLS_COUNT];
        for(int i = 0; i < SKILLS_COUNT; i++) {
            string name = skills[i].name;
            string[] descriptions;
            string[] upgradedDescriptions;
            string upgradedBaseDescription;
            skills[i].GetComponent<Spell>().GetSkillUpgradeDescriptions(out descriptions, out upgradedDescriptions, out upgradedBaseDescription, "/");
            SKILL_ITEMS[i] = new VirtualSkillItem(provider, 
                GetUnderscoreName(name),
                name, 
                skills[i].Description, 
                new VirtualCurrencyPrice(skillPrices[i], ENERGY_CURRENCY),
                GenerateSkillUpgradesInfo(upgradesPrices, descriptions, upgradedDescriptions),
                upgradedBaseDescription);
        }
    }
}
