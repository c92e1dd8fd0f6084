/// <summary>
/// QuestTable parses each row's category text to these exact, case-sensitive names.
/// </summary>
public enum QuestCategory
{
	killMob,
	clearArea,
	characterLevel,
}
