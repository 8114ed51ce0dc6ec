using System;

/// <summary>
/// One bit per SpecialEventType: 1 << (int)type.
/// </summary>
[Flags]
public enum SpecialEventTypeFlags
{
    None = 0,
    AngelRush = 1 << (int)SpecialEventType.AngelRush,
    WildHunt = 1 << (int)SpecialEventType.WildHunt,
    BabyBoom = 1 << (int)SpecialEventType.BabyBoom,
    Any = ~0
}
