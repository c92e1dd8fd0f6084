using UnityEngine;

/// <summary>
/// One skill row of a character: a skill slot (skillid 0 to 3) either without a rune (the skill
/// itself) or with one of its runes. The battle values are the table values after partner
/// bonuses; RevertSkillData resets them before each use.
/// </summary>
public class SkillData
{
	public int id;
	public CharacterID characterID;
	public int skillid;
	public int slot;
	public string skillname;
	public string skill_des;
	public string skill_icon;
	public int unlocklv;
	public int cost;
	public float cd;
	public float power;
	public float effectTime;
	public string anim;
	public RuneType rune_type;
	public string rune_name;
	public string rune_des;
	public RuneEffectType rune_effect_type;
	public float rune_value;

	public float battleCd;
	public float battleEffectTime;
	private float partnerSkillCD;

	/// <summary>
	/// Partner skills shorten the cooldown by cd seconds, down to 0.
	/// </summary>
	public void SetPartnerSkillCD(float cd)
	{
		partnerSkillCD = cd;
		battleCd = Mathf.Max(0f, this.cd - partnerSkillCD);
	}

	public void RevertSkillData()
	{
		battleCd = Mathf.Max(0f, cd - partnerSkillCD);
		battleEffectTime = effectTime;
	}
}
