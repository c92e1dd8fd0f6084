/// <summary>
/// Two values: normal is zero and the default, and boss is one.
/// </summary>
public enum MobHpBarType
{
	normal,
	boss,
}
