/// <summary>
/// Banner tag of a violet pack, read from the tag cell by Enum.Parse.
/// </summary>
public enum ShopVioletDataTag
{
	none,
	hot,
	sale,
}
