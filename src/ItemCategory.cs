/// <summary>
/// Categories from material (7) on are shown with small icons.
/// </summary>
public enum ItemCategory
{
	sp,
	violet,
	random,
	card,
	material = 7,
}
