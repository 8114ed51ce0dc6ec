/// <summary>
/// Mission slot state changes raised through EventRelay.
/// </summary>
public enum MissionState
{
    NewAdded,
    Completed,
    RewardTaken,
    Skipped,
    SlotCleared
}
