/// <summary>
/// A cast raises Started; Activated and Used name the same state.
/// </summary>
public enum SpellState
{
    Started,
    Finished,
    Interrupted,
    Activated = Started,
    Used = Started
}
