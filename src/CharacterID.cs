/// <summary>
/// Playable characters; senia is the only member.
/// </summary>
public enum CharacterID
{
	senia,
}
