using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill rows keyed by id (0 is an empty slot and is not used as an id). Per character and skill
/// slot the list keeps file order: first the skill without a rune, then its runes, whose slot is
/// the rune button index 0 to 3.
/// </summary>
public class SkillTable : TableBase
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_CHARACTERID = "characterid";
	private const string FIELD_SKILLID = "skillid";
	private const string FIELD_SLOT = "slot";
	private const string FIELD_SKILLNAME = "skillname";
	private const string FIELD_SKILL_DES = "skill_des";
	private const string FIELD_SKILL_ICON = "skill_icon";
	private const string FIELD_UNLOCKLV = "unlocklv";
	private const string FIELD_COST = "cost";
	private const string FIELD_CD = "cd";
	private const string FIELD_POWER = "power";
	private const string FIELD_EFFECT_TIME = "effectTime";
	private const string FIELD_ANIM = "anim";
	private const string FIELD_RUNE_TYPE = "rune_type";
	private const string FIELD_RUNE_NAME = "rune_name";
	private const string FIELD_RUNE_DES = "rune_des";
	private const string FIELD_RUNE_EFFECT_TYPE = "rune_effect_type";
	private const string FIELD_RUNE_VALUE = "rune_value";
	#endregion

	public const string TABLE_NAME = "skill";

	public Dictionary<int, SkillData> dicTableData = new Dictionary<int, SkillData>();
	public List<SkillData> listTableData = new List<SkillData>();

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			SkillData data = new SkillData();
			data.id = int.Parse(value[FIELD_ID]);
			data.characterID = (CharacterID)Enum.Parse(typeof(CharacterID), value[FIELD_CHARACTERID]);
			data.skillid = int.Parse(value[FIELD_SKILLID]);
			data.slot = int.Parse(value[FIELD_SLOT]);
			data.skillname = LocalizationManager.instance.GetString(value[FIELD_SKILLNAME]);
			data.skill_des = LocalizationManager.instance.GetString(value[FIELD_SKILL_DES], true);
			data.skill_icon = value[FIELD_SKILL_ICON];
			data.unlocklv = int.Parse(value[FIELD_UNLOCKLV]);
			data.cost = int.Parse(value[FIELD_COST]);
			data.cd = float.Parse(value[FIELD_CD], System.Globalization.CultureInfo.InvariantCulture);
			data.power = float.Parse(value[FIELD_POWER], System.Globalization.CultureInfo.InvariantCulture);
			data.effectTime = float.Parse(value[FIELD_EFFECT_TIME], System.Globalization.CultureInfo.InvariantCulture);
			data.anim = value[FIELD_ANIM];
			data.rune_type = (RuneType)Enum.Parse(typeof(RuneType), value[FIELD_RUNE_TYPE]);
			// A row without a rune has "0" as rune name and description.
			if (data.rune_type == RuneType.none) {
				data.rune_name = string.Empty;
				data.rune_des = string.Empty;
			} else {
				data.rune_name = LocalizationManager.instance.GetString(value[FIELD_RUNE_NAME]);
				data.rune_des = LocalizationManager.instance.GetString(value[FIELD_RUNE_DES], true);
			}
			data.rune_effect_type = (RuneEffectType)Enum.Parse(typeof(RuneEffectType), value[FIELD_RUNE_EFFECT_TYPE]);
			data.rune_value = float.Parse(value[FIELD_RUNE_VALUE], System.Globalization.CultureInfo.InvariantCulture);
			data.RevertSkillData();
			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.LogFormat("Setup: SkillTable dicTableData.Count={0}", dicTableData.Count);
	}

	public SkillData GetSkillData(int id)
	{
		SkillData data = null;
		if (!dicTableData.TryGetValue(id, out data))
		{
			Debug.LogErrorFormat("GetSkillData: can't find SkillData, id={0}", id);
		}
		return data;
	}

	public List<SkillData> GetSkillDataList(CharacterID characterID, int skillid)
	{
		return listTableData.FindAll(x => x.characterID == characterID && x.skillid == skillid);
	}

	/// <summary>
	/// The skill row without a rune, whose unlocklv opens the skill.
	/// </summary>
	public SkillData GetUnlockSkillData(CharacterID characterID, int skillid)
	{
		return listTableData.Find(x => x.characterID == characterID && x.skillid == skillid && x.rune_type == RuneType.none);
	}

	/// <summary>
	/// Opens the skills and runes the current character's level has reached. A newly opened skill
	/// is put in its slot and sent to the skill buttons. CurrentSkillRuneUnlockList keeps, per slot, how many rows (skill first,
	/// then runes) are open, so each opening shows its popup once.
	/// </summary>
	public void UpdateSkillUnlock()
	{
		SeniaCharacterData characterData = SeniaPlayerData.instance.GetCurrentCharacterData();
		for (int slot = 0; slot < SeniaCharacterData.MAX_SKILL_SOLT; slot++)
		{
			List<SkillData> list = GetSkillDataList(SeniaPlayerData.instance.CurrentCharacterID, slot);
			for (int i = characterData.CurrentSkillRuneUnlockList[slot]; i < list.Count && list[i].unlocklv <= characterData.Level; i++)
			{
				SkillData data = list[i];
				if (i == 0)
				{
					characterData.CurrentSkillRuneList[slot] = data.id;
					EventManager.instance.SendEvent(EventManager.EventID.UpdateSkillRune, data);
					UIManager.instance.OpenUI<SkillUnlockUI>("UI/ui_skillunlock", (ui) => { ui.Setup(data); });
				}
				else
				{
					UIManager.instance.OpenUI<SkillUnlockUI>("UI/ui_skillunlock", (ui) => { ui.Setup(data, data.rune_type); });
				}
				characterData.CurrentSkillRuneUnlockList[slot] = i + 1;
			}
		}
	}
}
