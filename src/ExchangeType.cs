/// <summary>
/// The default value, zero, is none; item and weapon are 1 and 2.
/// </summary>
public enum ExchangeType
{
	none,
	item,
	weapon,
}
