using System;

/// <summary>
/// Screen orientation; one bit a value, so a combined value can stand for both.
/// </summary>
[Flags]
public enum SimpleScreenOrientation
{
    None = 0,
    Landscape = 1 << 0,
    Portrait = 1 << 1
}
