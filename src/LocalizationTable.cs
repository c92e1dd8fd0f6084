/*
 * Builds the string table: one LocalizationData per text id holds that text in five languages,
 * keyed by the id string. Cells are stored as read, with no parsing, so any content is kept.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LocalizationData {
	public string id;
	public string chinese_tw;
	public string chinese_cn;
	public string japanese;
	public string english;
	public string korean;
}

public class LocalizationTable : TableBase
{
	/// <summary>
	/// Keyed by the id cell's exact string; a repeated id keeps the last row.
	/// </summary>
	public Dictionary<string, LocalizationData> dicTableData = new Dictionary<string, LocalizationData>();

	public const string TABLE_NAME = "localization";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_CHINESE_TW = "chinese_tw";
	private const string FIELD_CHINESE_CN = "chinese_cn";
	private const string FIELD_JAPANESE = "japanese";
	private const string FIELD_ENGLISH = "english";
	private const string FIELD_KOREAN = "korean";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			LocalizationData data = new LocalizationData();
			// All six columns must be present, or the indexer throws KeyNotFoundException.
			data.id = info[FIELD_ID];
			data.chinese_tw = info[FIELD_CHINESE_TW];
			data.chinese_cn = info[FIELD_CHINESE_CN];
			data.japanese = info[FIELD_JAPANESE];
			data.english = info[FIELD_ENGLISH];
			data.korean = info[FIELD_KOREAN];
			dicTableData[data.id] = data;
		}
		Debug.LogFormat("Setup: LocalizationTable dicTableData.Count={0}", dicTableData.Count);
	}
}
