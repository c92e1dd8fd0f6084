/// <summary>
/// The values are the language button indexes (0 TW, 1 CN, 2 JA, 3 EN, 4 KO) and are saved as ints.
/// </summary>
public enum Language
{
	Default = -1,
	Chinese_TW,
	Chinese_CN,
	Japanese,
	English,
	Korean,
}
