/// <summary>
/// Values are the indices of the event probabilities and of SpecialEventManager.EventNames.
/// </summary>
public enum SpecialEventType
{
    AngelRush,
    WildHunt,
    BabyBoom
}
