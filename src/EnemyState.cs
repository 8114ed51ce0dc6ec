/// <summary>
/// Pooled, Moving and PerformingSpecialAction index the per-state steering arrays.
/// </summary>
public enum EnemyState
{
    Pooled,
    Moving,
    PerformingSpecialAction,
    Idle,
    Teleporting,
    SuckingIn,
    SuckingIntoPortal
}
