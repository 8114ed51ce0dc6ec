/// <summary>
/// Quiets and blocks the game while a full-screen ad plays, and restores it afterwards.
/// </summary>
public static class AdsHelper
{
    /// <summary>
    /// true once an ad has started: the music fades out and the EventSystem is switched off. false
    /// when it has closed: the music comes back if the player has it on, and input is switched
    /// back on.
    /// </summary>
    public static void PrepareGameForAds(bool adShowing)
    {
        SharedManager.ToggleMusic(!adShowing);
        InputManager.SetGlobalInputEnabled(!adShowing);
    }
}
