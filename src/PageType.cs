/// <summary>
/// Kind of UI page; chooses the fader settings.
/// </summary>
public enum PageType
{
    Window,
    Tab,
    Popup
}
