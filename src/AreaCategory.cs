/// <summary>
/// Kinds of area: minion, boss variants, realm area change, debug.
/// </summary>
public enum AreaCategory
{
	minion,
	boss,
	boss_changearea,
	boss_op,
	boss_home,
	boss_towertop,
	boss_bgm,
	realm_changearea,
	debug,
}
