/// <summary>
/// How a mission used as an achievement reports its progress.
/// </summary>
public enum AchievementMissionType
{
    Normal,
    Absolute,
    AbsoluteHidden
}
