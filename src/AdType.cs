using System;

/// <summary>
/// Ad kinds, one bit a value.
/// </summary>
[Flags]
public enum AdType
{
    None = 0,
    REWARDED_VIDEO = 1 << 0
}
