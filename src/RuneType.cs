/// <summary>
/// The value indexes the rune sprite arrays (5 entries), and the name completes the icon path
/// "RuneIcon/rune_".
/// </summary>
public enum RuneType
{
	none,
	red,
	blue,
	green,
	yellow,
}
