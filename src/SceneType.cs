/// <summary>
/// Menu and Level are the scene build indices; None means no scene is chosen.
/// </summary>
public enum SceneType
{
    None = -1,
    Menu = 0,
    Level = 1
}
