/// <summary>
/// Why an enemy was spawned.
/// </summary>
public enum EnemySpawnPurpose
{
    RegularSpawn,
    SpecialEvent
}
