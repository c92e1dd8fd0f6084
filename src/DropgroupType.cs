/// <summary>
/// Drop entry kinds; DropItemAndWeapon skips none entries.
/// </summary>
public enum DropgroupType
{
	none,
	item,
	weapon,
}
