/// <summary>
/// State of the IAP store initialization.
/// </summary>
public enum GameStoreStatus
{
    TryingToInitialize,
    Initialized,
    Error
}
