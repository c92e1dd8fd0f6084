/// <summary>
/// Fifteen values. none is zero, so an unset field reads as none.
/// </summary>
public enum RuneEffectType
{
	none,
	add_cri_damage,
	sustain_atk,
	fairy_full_mp,
	fairy_def,
	fairy_cri,
	cri_cooldown_skill4,
	skill02_chain_skill01,
	skill01_chain_skill02,
	max_mp,
	sub_atkpen,
	cri_sub_cooldown_time,
	defense,
	add_damage_add_cooldown,
	dodge_add_damage,
}
