/// <summary>
/// What a log toast reports: SP gained, an item or a weapon.
/// </summary>
public enum LogUIItemType
{
    SP,
    ITEM,
    WEAPON,
}
