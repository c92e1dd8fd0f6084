/*
 * Reads level rows into LevelData keyed by id, holding each row's level, phase, background, mob
 * group and dialog category. It only stores rows; callers read dicTableData after Setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData {
	public int id;
	public string name;
	public int level;
	public int phase;
	public string background;
	public int mobgroup;
	public string dialog_category;
}

public class LevelTable : TableBase
{
	public Dictionary<int, LevelData> dicTableData = new Dictionary<int, LevelData>();

	public const string TABLE_NAME = "level";
	public const int LEVEL_GROUP_NUM = 5;

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_NAME = "name";
	private const string FIELD_LEVEL = "level";
	private const string FIELD_PHASE = "phase";
	private const string FIELD_BACKGROUND = "background";
	private const string FIELD_MOBGROUP = "mobgroup";
	private const string FIELD_DIALOG_CATEGORY = "dialog_category";

	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		// Each row is a column-name-to-cell map, and its outer key is ignored because the id comes
		// from the id column. A missing column throws KeyNotFoundException, and a non-numeric cell
		// throws FormatException.
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			LevelData data = new LevelData();
			data.id = int.Parse(info[FIELD_ID]);
			data.name = info[FIELD_NAME];
			// The literal is the same column name as FIELD_LEVEL.
			data.level = int.Parse(info["level"]);
			data.phase = int.Parse(info[FIELD_PHASE]);
			data.background = info[FIELD_BACKGROUND];
			data.mobgroup = int.Parse(info[FIELD_MOBGROUP]);
			data.dialog_category = info[FIELD_DIALOG_CATEGORY];
			// A later row with the same id replaces the earlier one.
			dicTableData[data.id] = data;
		}
		Debug.LogFormat("Setup: LevelTable dicTableData.Count={0}", dicTableData.Count);
	}
}
