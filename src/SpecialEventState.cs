/// <summary>
/// Stages of a special event.
/// </summary>
public enum SpecialEventState
{
    Preparing,
    Started,
    Finished,
    Canceled
}
