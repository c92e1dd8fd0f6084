/// <summary>
/// The capitalised names are the same values under the spelling some screens use.
/// </summary>
public enum GameDifficulty
{
	normal,
	hard,
	nightmare,
	Normal = normal,
	Nightmare = nightmare,
}
