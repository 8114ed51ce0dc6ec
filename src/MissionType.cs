/// <summary>
/// During1Gameplay is 0, which Achievement treats as one-event mode.
/// </summary>
public enum MissionType
{
    During1Gameplay,
    During1Session,
    Persistent,
    OneEvent
}
