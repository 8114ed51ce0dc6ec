using System;

/// <summary>
/// One bit per EnemyType: 1 << (int)type.
/// </summary>
[Flags]
public enum EnemyTypeFlags
{
    None = 0,
    Human = 1 << (int)EnemyType.Human,
    Demon = 1 << (int)EnemyType.Demon,
    Angel = 1 << (int)EnemyType.Angel,
    Ghost = 1 << (int)EnemyType.Ghost,
    House = 1 << (int)EnemyType.House,
    Any = ~0
}
