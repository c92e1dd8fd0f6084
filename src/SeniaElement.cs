/// <summary>
/// The elements index sprite and font arrays from 0 (fire) to 4 (dark); none is -1, so arrays
/// that cover none are read with an offset of one.
/// </summary>
public enum SeniaElement
{
	none = -1,
	fire,
	ice,
	wind,
	holy,
	dark,
}
