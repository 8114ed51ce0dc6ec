/// <summary>
/// Ad state changes reported by AdsProvider.
/// </summary>
public enum AdState
{
    Loaded,
    FailedToLoad,
    Shown,
    Closed,
    Finished
}
