/// <summary>
/// Weapon stats for one weapon level: the base attack and the SP cost of the next level.
/// </summary>
public class WeaponStatData
{
	public int level;
	public int atk;
	public int sp;
}
