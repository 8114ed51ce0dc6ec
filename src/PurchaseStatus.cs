/// <summary>
/// Result of an attempt to buy an item.
/// </summary>
public enum PurchaseStatus
{
    Purchased,
    NotEnoughCurrency,
    StartedIAP,
    IAPProductNotLoaded
}
