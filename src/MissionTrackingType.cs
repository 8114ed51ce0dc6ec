using System;

/// <summary>
/// What a mission tracks: progress within a gameplay, or globally. One bit a value.
/// </summary>
[Flags]
public enum MissionTrackingType
{
    None = 0,
    Gameplay = 1 << 0,
    Global = 1 << 1
}
