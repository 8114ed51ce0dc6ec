/// <summary>
/// Kind of shop item.
/// </summary>
public enum ShopItemType
{
    Energy,
    Pots,
    Skill,
    SkillUpgrade
}
