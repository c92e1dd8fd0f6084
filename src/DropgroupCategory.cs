/// <summary>
/// Drop group categories: weight, chances or card chances.
/// </summary>
public enum DropgroupCategory
{
	weight,
	chances,
	cardChances,
}
