/// <summary>
/// Human, Demon and Angel index the pools and portals (0 to 2), Ghost is the fourth pool;
/// House is not pooled by EnemyManager.
/// </summary>
public enum EnemyType
{
    Human,
    Demon,
    Angel,
    Ghost,
    House
}
