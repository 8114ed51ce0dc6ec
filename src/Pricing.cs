using UnityEngine.Purchasing;

/// <summary>
/// Item price representation - both Real and virtual currency
/// </summary>
public class RealCurrencyPrice : IItemPrice {

    public RealCurrencyPrice(IStoreProvider provider, string productId, string defaultPrice) {
        this.provider = provider;
        ProductId = productId;
        DefaultPrice = defaultPrice;
    }

    /// <param name="provider">Provides access to purchase processing</param>
    IStoreProvider provider;
	
    /// <param name="productId">Product ID for IAP initialization through product list</param>
    public string ProductId {
        get;
        private set;
    }

    /// <summary>
    /// If not initialized IAP storefront failuarly - default value can be shown.
    /// </summary>
    public string DefaultPrice {
        get;
        private set;
    }

    /// <summary>
    /// Inner Product item. Initialized on TryGetLoadedProduct call.
    /// </summary>
    public Product Product {
        get;
        private set;
    }
		
    /// <summary>
    /// Looks up the loaded product by its ID and saves it
    /// </summary>
    /// <param name="products">List of Products</param>
    public void TryGetLoadedProduct(ProductCollection products) {
        // WithID returns null for an unknown ID. The price then keeps showing DefaultPrice, and
        // StartPurchase refuses the null product.
        Product = products.WithID(ProductId);
        if(Product == null || !Product.availableToPurchase) {
            Logger.LogError("Failed to find product in list of IAPs. ProductId: " + ProductId, null);
        }
    }

    /// <summary>
    /// IItemPrice method for IAP purchase permission
    /// </summary>
    public bool CanAfford() {
        // A real-money price is always affordable; whether the purchase can happen is decided by
        // StartPurchase.
        return true;
    }

    /// <summary>
    /// IAP purchase initiation
    /// </summary>
    /// <returns><c>StartedIAP</c> if the IAP was started, <c>IAPProductNotLoaded</c> otherwise.</returns>
    public PurchaseStatus TryDiscardCurrency() {
        // This only starts the purchase; the currency is granted later in ProcessPurchase.
        // TryPurchase therefore never sees Purchased here and does not grant anything itself.
        return provider.StartPurchase(Product);
    }

    /// <summary>
    /// Shows price if IAP product is initialized.
    /// Otherwise it shows a default value set by code.
    /// </summary>
    public override string ToString() {
        return Product == null || !Product.availableToPurchase ? DefaultPrice : Product.metadata.localizedPriceString;
    }
}

#region VirtualCurrency
public class VirtualCurrencyPrice : IItemPrice {
    public VirtualCurrencyPrice(int price, VirtualCurrency currency) {
        Price = price;
        Currency = currency;
    }

    /// <param name="price">Item price</param>
    public int Price {
        get;
        private set;
    }

    /// <param name="currency">Can store different currencies</param>
    public VirtualCurrency Currency {
        get;
        private set;
    }

    /// <summary>
    /// IItemPrice method for in-game purchase permission
    /// </summary>
    public bool CanAfford() {
        return Currency.GetAmount() >= Price;
    }

    /// <summary>
    /// In-game purchase initiation
    /// </summary>
    /// <returns><c>Purchased</c> if inner currency had enough amount, <c>NotEnoughCurrency</c> otherwise</returns>
    public PurchaseStatus TryDiscardCurrency() {
        // The balance is checked first so that Discard never clamps the balance to zero.
        if(CanAfford()) {
            Currency.Discard(Price);
            return PurchaseStatus.Purchased;
        }
        return PurchaseStatus.NotEnoughCurrency;
    }

    /// <summary>
    /// Show price as string
    /// </summary>
    public override string ToString() {
        return Price.ToString();
    }
}
#endregion
