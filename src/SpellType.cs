/// <summary>
/// The five skills come first (0 to 4, in skill order), then the debuffs. Values are
/// consecutive from 0 and the names are shown and stored in save keys.
/// </summary>
public enum SpellType
{
    SlowMotion,
    TimeCollapse,
    PersonalPortal,
    SmartPortals,
    GoldenPortals,
    PortalScale,
    PortalInertia,
    Colorblind
}
