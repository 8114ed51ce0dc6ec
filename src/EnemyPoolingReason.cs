using System;

/// <summary>
/// Why an enemy returns to its pool. One bit a value, so reasons can be combined.
/// </summary>
[Flags]
public enum EnemyPoolingReason
{
    None = 0,
    Destroyed = 1 << 0,
    TransformedIntoGhost = 1 << 1,
    SuckedIntoEnergyAlert = 1 << 2,
    HouseBuilt = 1 << 3,
    GhostVanish = 1 << 4,
    Collected = 1 << 5,
    WithSpell = 1 << 6,
    WithTimeCollapse = 1 << 7
}
