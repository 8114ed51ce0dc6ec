/// <summary>
/// None is the default, so GameManager.Awake's change to Gameplay always runs and
/// restores time and input.
/// </summary>
public enum GameState
{
    None,
    Gameplay,
    Paused,
    PortalDestruction,
    Saveme,
    Gameover
}
