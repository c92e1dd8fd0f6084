/*
 * Builds character stat rows from raw string tables and answers lookups by character ID and level.
 * Setup turns each row of column-name-to-string maps into a CharacterData and stores it twice: in
 * dicTableData keyed by id and in listTableData in the order the rows are enumerated.
 * GetCharacterData and LevelUpCharacter both scan listTableData for an exact (characterID, level)
 * pair, so each level of each character is expected as its own row. LevelUpCharacter only raises
 * the level stored on the player's current character; it does not change the table.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;

public class CharacterTable : TableBase
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_CHARACTERID = "characterid";
	private const string FIELD_NAME = "name";
	private const string FIELD_LEVEL = "level";
	private const string FIELD_ATK = "atk";
	private const string FIELD_MATK = "matk";
	private const string FIELD_CRI = "cri";
	private const string FIELD_CRID = "crid";
	private const string FIELD_ASPD = "aspd";
	private const string FIELD_CASTSPD = "CastSpd";
	private const string FIELD_MPREG = "mpreg";
	private const string FIELD_MP = "mp";
	private const string FIELD_HP = "hp";
	private const string FIELD_LVUPSP = "lvupsp";
	private const string FIELD_ADS_REWARD_SP = "ads_reward_sp";
	#endregion

	#region 상수
	public const string TABLE_NAME = "character";
	#endregion

	#region 프로퍼티/인스턴스 필드/인덱서
	public Dictionary<int, CharacterData> dicTableData = new Dictionary<int, CharacterData>();
	public List<CharacterData> listTableData = new List<CharacterData>();
	#endregion
	#region 메서드
	/// <summary>
	/// Every listed column must be present and parse, or indexing throws KeyNotFoundException and
	/// parsing throws. A repeated id overwrites its dictionary entry, but the list keeps both rows.
	/// Only aspd uses InvariantCulture, so "1.5" reads as 1.5 whatever the device locale is.
	/// </summary>
	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			CharacterData data = new CharacterData();
			data.id = int.Parse(value[FIELD_ID]);
			data.characterID = (CharacterID)Enum.Parse(typeof(CharacterID), value[FIELD_CHARACTERID]);
			data.name = value[FIELD_NAME];
			data.level = int.Parse(value[FIELD_LEVEL]);
			data.atk = int.Parse(value[FIELD_ATK]);
			data.matk = int.Parse(value[FIELD_MATK]);
			data.cri = int.Parse(value[FIELD_CRI]);
			data.crid = int.Parse(value[FIELD_CRID]);
			data.aspd = float.Parse(value[FIELD_ASPD], System.Globalization.CultureInfo.InvariantCulture);
			data.CastSpd = int.Parse(value[FIELD_CASTSPD]);
			data.mpreg = int.Parse(value[FIELD_MPREG]);
			data.mp = int.Parse(value[FIELD_MP]);
			data.hp = int.Parse(value[FIELD_HP]);
			data.lvupsp = int.Parse(value[FIELD_LVUPSP]);
			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
        Debug.LogFormat("Setup: CharacterTable dicTableData.Count={0}", dicTableData.Count);
	}

	/// <summary>
	/// A linear search that returns the first row matching both character ID and level. When no row
	/// matches, it logs an error and returns null, so callers must check the result.
	/// </summary>
	public CharacterData GetCharacterData(CharacterID characterID, int level)
	{
		CharacterData data = listTableData.Find(delegate (CharacterData x) {
			return x.characterID == characterID && x.level == level;
		});
		if (data == null)
		{
			Debug.LogErrorFormat("GetCharacterData: can't find CharacterData, characterID={0}, level={1}", characterID, level);
		}
		return data;
	}

	/// <summary>
	/// 레벨업
	/// </summary>
	/// <param name="characterID"></param>
	public bool LevelUpCharacter(CharacterID characterID, int level)
	{
		Debug.Log("!! CharacterTable LevelUpCharacter =========");
		CharacterData data = listTableData.Find(delegate (CharacterData x) {
			return x.characterID == characterID && x.level == level;
		});
		if (data == null)
		{
			Debug.LogErrorFormat("LevelUpCharacter: can't find CharacterData, characterID={0}, level={1}", characterID, level);
		}
		else
		{
			int nextLevel = level + 1;
			CharacterData nextData = listTableData.Find(delegate (CharacterData x) {
				return x.characterID == characterID && x.level == nextLevel;
			});
			if (nextData != null && data.lvupsp != 0)
			{
				SeniaCharacterData firstCharacter = SeniaPlayerData.instance.GetCurrentCharacterData();
				firstCharacter.Level = firstCharacter.Level + 1;

				//레벨업시 마다 log남기는 코드
				ZalvanoAnalyticsManager.LogLevelup(firstCharacter.Level);

				return true;
			}
			Debug.LogError("LevelUpCharacter: no next level");
		}
		return false;
	}
	#endregion
}
