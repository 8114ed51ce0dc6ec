using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;

/// <summary>
/// Unity IAPs event handlers (IStoreListener). Init, Failure, Purchase, Deferral.
/// 
/// Provide interface for UI to instantiate ShopItemData's
/// Provide interface for UI to subscribe to events and to check ShopItemData parameters
/// Provides interface for UI to buy items (VC and RC), check if item is purchased and upgrade skills
/// </summary>
[AddComponentMenu("Store/Store front")]
[DisallowMultipleComponent]
public class StoreFront : Singleton<StoreFront>, IStoreListener, IStoreProvider {
    #region SKILLS_ICONS

    /// <summary>
    /// Each icon is assigned to its skill by SpellType in InitShopItemData, not by the order of
    /// these fields.
    /// </summary>
    [Header("Skills icons")]
    [SerializeField]
    private TintedSprite skillSlowMotionIcon;

    [SerializeField]
    private TintedSprite skillTimeCollapseIcon;

    [SerializeField]
    private TintedSprite skillPersonalPortalIcon;

    [SerializeField]
    private TintedSprite skillSmartPortalsIcon;

    [SerializeField]
    private TintedSprite skillGoldenPortalsIcon;
    #endregion

    #region SOUND_SETTINGS
    [Header("Sound settings")]
    [SerializeField]
    private SoundClip energyPackBuySFX;
    
    [SerializeField]
    private SoundClip lifePotBuySFX;
    
    [SerializeField]
    private SoundClip skillBuySFX;
    
    [SerializeField]
    private SoundClip skillUpgradeBuySFX;
    
    [SerializeField]
    private SoundClip purchaseFailSFX;
    #endregion

    /// <summary>
    /// internal status value for FireOnStoreInitializationStatusChanged
    /// </summary>
    GameStoreStatus _status;

    #region EVENTS
    public delegate void StoreInitializationStatusChanged(GameStoreStatus status);

    public delegate void VirtualCurrencyAmountChanged(VirtualCurrency currency, int amount, int deltaAmount);

    public delegate void ExactVirtualCurrencyAmountChanged(int amount, int deltaAmount);

    public delegate void VirtualSkillAmountChanged(VirtualSkillItem skill, int amount, int deltaAmount);

    public delegate void VirtualSkillUpgraded(VirtualSkillItem skill, VirtualSkillUpgrade nextUpgradeInfo);

    public static event StoreInitializationStatusChanged OnStoreInitializationStatusChanged;

    public static event VirtualCurrencyAmountChanged OnVirtualCurrencyAmountChanged;

    public static event ExactVirtualCurrencyAmountChanged OnEnergyAmountChanged;

    public static event ExactVirtualCurrencyAmountChanged OnPotsAmountChanged;

    public static event VirtualSkillAmountChanged OnVirtualSkillAmountChanged;

    public static event VirtualSkillUpgraded OnVirtualSkillUpgraded;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Indication of IAPs being set up successfully - purchases are available
    /// </summary>
    public GameStoreStatus Status {
        get {
            return _status;
        }
        private set {
            _status = value;
            FireOnStoreInitializationStatusChanged(value);
        }
    }
    
    /// <summary>
    /// Is purchase is processing currently
    /// </summary>
    public bool IAPInProgress {
        get;
        private set;
    }
    
    /// <summary>
    /// Storefront items initialization/failure reason
    /// </summary>
    public InitializationFailureReason? Error {
        get;
        private set;
    }
    
    /// <summary>
    /// Energy packs storefront data for UI to initialize ShopPopup
    /// </summary>
    public ShopItemData[] EnergyPacksData {
        get;
        private set;
    }

    /// <summary>
    /// Pots storefront data for UI to initialize ShopPopup
    /// </summary>
    public ShopItemData[] PotsPacksData {
        get;
        private set;
    }

    /// <summary>
    /// Skills storefront data for UI to initialize ShopPopup
    /// </summary>
    public ShopItemData[] SkillsData {
        get;
        private set;
    }

    /// <summary>
    /// Skills upgrades storefront data for UI to initialize ShopPopup
    /// </summary>
    public ShopItemData[] SkillsUpgragesData {
        get;
        private set;
    }
    #endregion

    /// <summary>
    /// JOKER is a public mutable static with value -1.
    /// </summary>
    public static int JOKER = -1;

    /// <summary>
    /// Simple check of life pots sprites count
    /// </summary>
    void CheckLifePotsSpritesCount() {
        // This only logs the mismatch; InitShopItemData still indexes the icons array up to the
        // pack count and throws if the array is shorter.
        if(lifePotsIcons.Length != StoreAssets.LIFE_POTS_PACKS_COUNT) {
            Logger.LogError("StoreFront: Incorrect count of sprites for life pots packs", this);
        }
    }

    /// <summary>
    /// Simple check of mana packs sprites count
    /// </summary>
    void CheckManaPacksSpritesCount() {
        if(energyPacksIcons.Length != StoreAssets.ENERGY_PACKS_COUNT) {
            Logger.LogError("StoreFront: Incorrect count of sprites for mana packs", this);
        }
    }

    /// <summary>
    /// OnValidate runs in the editor when values change, and InitShopItemData also calls it at
    /// runtime.
    /// </summary>
    void OnValidate() {
        CheckLifePotsSpritesCount();
        CheckManaPacksSpritesCount();
    }

    /// <summary>
    /// Pots amount property for UI
    /// </summary>
    public int PotsAmount {
        get { return assets.POTS_CURRENCY.GetAmount(); }
    }
	
    /// <summary>
    /// In-game currency amount property for UI.
    /// </summary>
    public int EnergyAmount {
        get { return assets.ENERGY_CURRENCY.GetAmount(); }
    }

    /// <summary>
    /// Store configuration
    /// </summary>
    private StoreAssets assets;

    /// <summary>
    /// Unity IAPs required modules and interfaces
    /// </summary>
    private StandardPurchasingModule module;
    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// To access pack by product ID
    /// </summary>
    private Dictionary<string, VirtualItemPack> packsById;

    /// <summary>
    /// Sprites for mana packs (to show packs in shop popup)
    /// </summary>
    [Header("Mana packs icons")]
    [SerializeField]
    private TintedSprite[] energyPacksIcons = new TintedSprite[StoreAssets.ENERGY_PACKS_COUNT];

    /// <summary>
    /// Sprites for life pots packs (to show packs in shop popup)
    /// </summary>
    [Header("Life pots packs icons")]
    [SerializeField]
    private TintedSprite[] lifePotsIcons = new TintedSprite[StoreAssets.LIFE_POTS_PACKS_COUNT];

    protected override void Init() {
        // StoreAssets has to exist before the IAP products are registered and before the shop data
        // is built. Building it reads the currency fields and the scene's Skill objects.
        assets = new StoreAssets(this);
        InitRealCurrencyItems();
        InitShopItemData();
    }

    void InitShopItemData() {
        // validate if arrays are filled correctly
        OnValidate();

        // create pack items
        VirtualItemPack[] energyVirtualItems = assets.GetEnergyPacks();
        EnergyPacksData = new ShopItemData[StoreAssets.ENERGY_PACKS_COUNT];
        for(int i = 0; i < StoreAssets.ENERGY_PACKS_COUNT; i++) {
            EnergyPacksData[i] = new ShopItemData(energyVirtualItems[i], ShopItemType.Energy, energyPacksIcons[i], energyPackBuySFX, purchaseFailSFX);
        }

        VirtualItemPack[] potsVirtualItems = assets.GetPotsPacks();
        PotsPacksData = new ShopItemData[StoreAssets.LIFE_POTS_PACKS_COUNT];
        for(int i = 0; i < StoreAssets.LIFE_POTS_PACKS_COUNT; i++) {
            PotsPacksData[i] = new ShopItemData(potsVirtualItems[i], ShopItemType.Pots, lifePotsIcons[i], lifePotBuySFX, purchaseFailSFX);
        }

        VirtualSkillItem[] skillItems = assets.GetSkillItems();
        SkillsData = new ShopItemData[StoreAssets.SKILLS_COUNT];
        SkillsUpgragesData = new ShopItemData[StoreAssets.SKILLS_COUNT];
        CreateSkillItem(skillSlowMotionIcon, SpellType.SlowMotion, skillItems);
        CreateSkillItem(skillTimeCollapseIcon, SpellType.TimeCollapse, skillItems);
        CreateSkillItem(skillPersonalPortalIcon, SpellType.PersonalPortal, skillItems);
        CreateSkillItem(skillSmartPortalsIcon, SpellType.SmartPortals, skillItems);
        CreateSkillItem(skillGoldenPortalsIcon, SpellType.GoldenPortals, skillItems);
    }

    void CreateSkillItem(TintedSprite icon, SpellType spellType, VirtualSkillItem[] skillItems){
        // SpellType values must be 0 to SKILLS_COUNT-1 and follow the sorted skill order.
        int spellIndex = (int)spellType;
        VirtualSkillItem skillItem = skillItems[spellIndex];
        SkillsData[spellIndex] = new ShopItemData(skillItem, ShopItemType.Skill, icon, skillBuySFX, purchaseFailSFX);
        SkillsUpgragesData[spellIndex] = new ShopItemData(skillItem, ShopItemType.SkillUpgrade, icon, skillUpgradeBuySFX, purchaseFailSFX);
    }

    /// <summary>
    /// Provide access to skillItem for checks from UI
    /// </summary>
    public VirtualSkillItem GetSkillItemByType(SpellType type) {
        int spellIndex = (int)type;
        // Negative values are not rejected and would throw on the index.
        if(spellIndex >= StoreAssets.SKILLS_COUNT) {
            return null;
        }
        return assets.GetSkillItems()[spellIndex];
    }

    /// <summary>
    /// Increases player inner currency amount with no check
    /// </summary>
    /// <param name="amount">Amount </param>
    public void GrantEnergy(int amount) {
        assets.ENERGY_CURRENCY.Grant(amount);
    }

    /// <summary>
    /// Increases player pots amount with no check
    /// </summary>
    /// <param name="amount">Amount </param>
    public void GrantPots(int amount) {
        assets.POTS_CURRENCY.Grant(amount);
    }

    /// <summary>
    /// Get price of pot save based on savesCount
    /// </summary>
    /// <param name="savesCount">How much saves were done in this level</param>
    /// <returns>Price of potion before the target save</returns>
    public int GetSavemePrice(int savesCount) {
        // The first save always costs 1. After that the price is round(log10(n+1) * 2.5 * (n+1)):
        // for 1 save it is round(0.301*2.5*2)=2, for 2 it is round(0.477*7.5)=4, and for 9 it is
        // round(1*25)=25.
        if(savesCount == 0) {
            return 1;
        }
        savesCount++;
        return Mathf.RoundToInt(Mathf.Log10(savesCount) * 2.5f * savesCount);
    }

    /// <summary>
    /// Check if player can buy save by using pots
    /// </summary>
    /// <param name="savesCount">How much saves were done in this level</param>
    public bool CanSaveWithPots(int savesCount) {
        return assets.POTS_CURRENCY.GetAmount() >= GetSavemePrice(savesCount);
    }
    
    /// <summary>
    /// Discard pots for a save and return true if it is possible. Returns false if player has not enough pots
    /// </summary>
    /// <param name="savesCount">How much saves were done in this level</param>
    public bool DiscardPotsForSave(int savesCount) {
        VirtualCurrency pots = assets.POTS_CURRENCY;
        int potsForSave = GetSavemePrice(savesCount);
        // Checking the balance first keeps Discard from clamping to zero, which would take a save
        // for fewer pots than its price.
        if(pots.GetAmount() >= potsForSave) {
            pots.Discard(potsForSave);
            return true;
        }
        return false;
    }

    private void InitRealCurrencyItems() {
        // Initialize StandardPurchasingModule (async)
        module = StandardPurchasingModule.Instance();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
        VirtualItemPack[] packs = assets.GetCurrencyPacks();
        packsById = new Dictionary<string, VirtualItemPack>(packs.Length);
        for(int i = 0; i < packs.Length; i++) {
            VirtualItemPack pack = packs[i];
            // Dictionary.Add throws on a duplicate product ID, so every pack ID must be unique.
            packsById.Add(pack.ProductId, pack);
            builder.AddProduct(pack.ProductId, ProductType.Consumable);
        }
        Logger.LogImportant(false, "IAPs starting to initialize", null);

        // Status is set before Initialize, so listeners see TryingToInitialize before any callback
        // can set Initialized or Error.
        Status = GameStoreStatus.TryingToInitialize;
        Error = null;

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Set IAP UI blocker active or not
    /// </summary>
    /// <param name="on">If set to <c>true</c> then set processing UI active; otherwise, disable.</param>
    private void SetIAPProcessed(bool on) {
        IAPInProgress = on;

        // The blocker is taken from the gameplay GUI when a game is running and from the main menu
        // otherwise; one of the two must exist.
        UIPage purchaseBlocker = GameManager.Initialized ? GameManager.GUIManager.PopupPurchaseUIBlocker : MainMenuManager.Instance.PopupPurchaseUIBlocker;
        if(on) {
            purchaseBlocker.Open(null, false);
        } else {
            purchaseBlocker.Close(null, false);
        }

        Logger.LogImportant(false, string.Concat("IAP UI blocker state changed. Active: ", on), this);
    }

    private void CheckGamePauseForPopup() {
        if(GameManager.Initialized) {
            if(GameManager.GameState == GameState.Gameplay) {
                GameManager.ChangeGameState(GameState.Paused);
            } else if(GameManager.GameState == GameState.Saveme && GameManager.GUIManager.PopupSavemeHandlers.IsOpened) {
                GameManager.GUIManager.PopupSavemeHandlers.TryStopCooldownForShowingNativePopup();
            }
        }
    }

    private void TryClosePotsPopup() {
        if(GameManager.Initialized && GameManager.GUIManager.PopupPurchasePotsHandlers.IsOpened) {
            GameManager.GUIManager.PopupPurchasePotsHandlers.Close(null, false);
        }
    }

    private void ShowIAPErrorPopup(string message) {
        CheckGamePauseForPopup();
        NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase error", message, "Ok", null);
    }

    private void ShowPurchaseInfoPopup(string message) {
        CheckGamePauseForPopup();
        NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase info", message, "Ok", (buttonName) => {
            if(buttonName == "Ok") {
                TryClosePotsPopup();
            }
        });
    }

    /// <summary>
    /// Try to buy real-currency product and start IAP
    /// </summary>
    /// <param name="product">Product</param>
    public PurchaseStatus StartPurchase(Product product) {
        string message = null;
        // The first failing check decides which message is shown. Every refusal reports
        // IAPProductNotLoaded, even when the cause is a purchase already in progress.
        if(Status != GameStoreStatus.Initialized) {
            message = "Could not connect to store!\nCheck Internet connection";
        } else if(product == null || !product.availableToPurchase) {
            message = "Requested product is currently unavailable";
        } else if(IAPInProgress) {
            message = "Another purchase is being processed";
        }

        // react to problems if any
        if(message != null) {
            ShowIAPErrorPopup(message);
            return PurchaseStatus.IAPProductNotLoaded;
        }

        // The blocker goes up before the purchase starts and comes down in ProcessPurchase,
        // OnPurchaseFailed or OnPurchaseDeferred.
        SetIAPProcessed(true);

        controller.InitiatePurchase(product);
        return PurchaseStatus.StartedIAP;
    }

    #region IAP CALLS
    /// <summary>
    /// IAP initialization success handler
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        this.controller = controller;
        this.extensions = extensions;
        extensions.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(OnPurchaseDeferred);
        Logger.LogImportant(false, "Finished Initializing IAPs. Expected products count:" + controller.products.all.Length, null);

        // Try to load products and their price. If a product is not loaded, its default price is shown
        VirtualItemPack[] packs = assets.GetCurrencyPacks();
        for(int i = 0; i < packs.Length; i++) {
            (packs[i].Price as RealCurrencyPrice).TryGetLoadedProduct(controller.products);
        }
        // Status is set only after the products have been attached, so UI reacting to Initialized
        // can read the localized prices.
        Status = GameStoreStatus.Initialized;
    }

    /// <summary>
    /// IAP initialization failure handler
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        Error = error;
        Logger.LogErrorFormat(null, "IAPs failed to initialize. Error: {0}", error);
        Status = GameStoreStatus.Error;
    }

    /// <summary>
    /// IAP success handler
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {

        return ProcessPurchaseInternal(e);

    }

    private PurchaseProcessingResult ProcessPurchaseInternal(PurchaseEventArgs e) {

        bool valid = true;
        string transactionID = null;
        ValidationStep failedStep = ValidationStep.Validator;

        // The receipt is checked against the store key data and the bundle identifier; a bad
        // signature throws IAPSecurityException.
        CrossPlatformValidator validator = new CrossPlatformValidator(GSec.GetData(), ASec.GetData(), Application.bundleIdentifier);
        
        try {
            IPurchaseReceipt[] receipts = validator.Validate(e.purchasedProduct.receipt);
            Logger.LogImportantFormat(this, false, "Receipt is valid for product {0}. Checking contents", e.purchasedProduct.definition.id);
            // From here on the purchase is invalid until a receipt entry both matches the product
            // and carries a transaction not seen before. failedStep records the furthest check
            // that was reached.
            valid = false;
            failedStep = ValidationStep.ProductId;
            foreach(var r in receipts) {
                // Receipt entries use the store-specific ID, not the internal product ID.
                if(r.productID != e.purchasedProduct.definition.storeSpecificId) {
                    continue;
                }
                failedStep = ValidationStep.Transaction;
                // Transaction IDs that have already been granted are stored in the profile, so a
                // replayed receipt grants nothing.
                if(PlayerProfile.GetBool("IAP_TRANSACTION_" + r.transactionID, false)) {
                    continue;
                }
                transactionID = "IAP_TRANSACTION_" + r.transactionID;
                valid = true;
                break;
            }
        } catch(IAPSecurityException) {
            valid = false;
        } catch(Exception ex) {
            Logger.LogErrorFormat(this, "Error validating purchase: {0}, msg {1}", e.purchasedProduct.metadata.localizedTitle, ex.Message);
            valid = false;
        }

        if(valid) {
            // The pack is granted before its transaction is saved as used. Receipts that fail
            // validation are also completed below, so the store will not deliver them again.
            packsById[e.purchasedProduct.definition.id].Grant(1);
            PlayerProfile.SaveBool(transactionID, true);
            TryClosePotsPopup();
        } else {
            AnalyticsManager.Instance.ReportIAPValidationFailed(e.purchasedProduct.definition.id, failedStep);
            Logger.LogImportantFormat(this, false, "IAP validation failed. Product: {0}, Step: {1}", e.purchasedProduct.definition.id, failedStep);
            ShowPurchaseInfoPopup("Product purchase failed:\nCould not validate receipt");
        }

        SetIAPProcessed(false);

        // Returning Complete always consumes the purchase, whether it was granted or not.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// IAP actual failure handler
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
        SetIAPProcessed(false);

        // A cancellation by the user shows no popup but is still reported to analytics.
        if(reason != PurchaseFailureReason.UserCancelled) {
            ShowIAPErrorPopup(string.Format("Purchase of {0} failed\nReason: {1}", product.metadata.localizedTitle, reason));
        }

        if(reason == PurchaseFailureReason.ExistingPurchasePending) {
            Logger.LogErrorFormat(this, "IAP failed. Product: {0}, Reason: {1}", product.definition.id, reason);
        }

        AnalyticsManager.Instance.ReportIAPFail(product.definition.id, reason);
    }

    /// <summary>
    /// IAP deferral handler
    /// </summary>
    void OnPurchaseDeferred(Product product) {
        SetIAPProcessed(false);
    }

    /// <summary>
    /// Fire event if any listeners are available
    /// Doesn't guarantee that eventual listener will understand that it is REAL network status, not just info if cache is loaded
    /// </summary>
    void FireOnStoreInitializationStatusChanged(GameStoreStatus status) {
        if(OnStoreInitializationStatusChanged != null) {
            OnStoreInitializationStatusChanged(status);
        }
    }

    /// <summary>
    /// Fire factual currency change processing.
    /// </summary>
    public void FireOnVirtualCurrencyAmountChanged(VirtualCurrency currency, int amount, int deltaAmount) {
        // The generic event fires first, then the currency-specific one. A currency that is
        // neither energy nor pots raises only the generic event.
        if(OnVirtualCurrencyAmountChanged != null) {
            OnVirtualCurrencyAmountChanged(currency, amount, deltaAmount);
        }
        if(currency == assets.ENERGY_CURRENCY) {
            FireOnEnergyAmountChanged(amount, deltaAmount);
        } else if(currency == assets.POTS_CURRENCY) {
            FireOnPotsAmountChanged(amount, deltaAmount);
        }
    }

    void FireOnEnergyAmountChanged(int amount, int deltaAmount) {
        if(OnEnergyAmountChanged != null) {
            OnEnergyAmountChanged(amount, deltaAmount);
        }
    }

    void FireOnPotsAmountChanged(int amount, int deltaAmount) {
        if(OnPotsAmountChanged != null) {
            OnPotsAmountChanged(amount, deltaAmount);
        }
    }

    /// <summary>
    /// Fire factual skill amount change processing.
    /// </summary>
    public void FireOnVirtualSkillAmountChanged(VirtualSkillItem skill, int amount, int deltaAmount) {
        if(OnVirtualSkillAmountChanged != null) {
            OnVirtualSkillAmountChanged(skill, amount, deltaAmount);
        }
    }

    public void FireOnVirtualSkillUpgraded(VirtualSkillItem skill, VirtualSkillUpgrade nextUpgradeInfo) {
        if(OnVirtualSkillUpgraded != null) {
            OnVirtualSkillUpgraded(skill, nextUpgradeInfo);
        }
    }
    #endregion
}
