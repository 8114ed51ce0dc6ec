/// <summary>
/// Price of an item, in real or virtual currency; ToString gives the price to show.
/// </summary>
public interface IItemPrice
{
    bool CanAfford();
    PurchaseStatus TryDiscardCurrency();
}
