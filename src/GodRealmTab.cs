/// <summary>
/// The value is the tab button index of the field of god screen.
/// </summary>
public enum GodRealmTab
{
	areaboss,
	fairy,
}
