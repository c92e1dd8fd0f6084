/// <summary>
/// Weapon category; sword is its only member, with value 0.
/// </summary>
public enum WeaponCategory
{
	sword,
}
