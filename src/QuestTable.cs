/*
 * Turns the quest rows into QuestData objects. Setup reads each row's columns by the field names
 * below, parses the numbers and the category, and localises the description. It then stores the
 * row in the dictionary by questid and appends it to the list. Any missing column or unparsable
 * value throws, which stops the load.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Mission rows keyed by questid. Rows of one questGroup form one mission list.
/// </summary>
public class QuestTable : TableBase
{
	public Dictionary<int, QuestData> dicTableData = new Dictionary<int, QuestData>();
	public List<QuestData> listTableData = new List<QuestData>();

	public const string TABLE_NAME = "quest";

	//-----field name in csv define start
	private const string FIELD_QUESTID = "questid";
	private const string FIELD_QUESTGROUP = "questGroup";
	private const string FIELD_DES = "des";
	private const string FIELD_CATEGORY = "category";
	private const string FIELD_TARGET = "target";
	private const string FIELD_COUNT = "count";
	private const string FIELD_SP = "SP";
	private const string FIELD_ITEM1 = "Item1";
	private const string FIELD_COUNT1 = "count1";
	private const string FIELD_ITEM2 = "Item2";
	private const string FIELD_COUNT2 = "count2";
	private const string FIELD_ITEM3 = "Item3";
	private const string FIELD_COUNT3 = "count3";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			QuestData data = new QuestData();
			data.questid = int.Parse(info[FIELD_QUESTID]);
			data.questGroup = int.Parse(info[FIELD_QUESTGROUP]);
			// The description is stored already localised, in the language LocalizationManager has
			// when Setup runs.
			data.des = LocalizationManager.instance.GetString(info[FIELD_DES]);
			// The text must match a QuestCategory name exactly, such as killMob, or Enum.Parse
			// throws.
			data.category = (QuestCategory)Enum.Parse(typeof(QuestCategory), info[FIELD_CATEGORY]);
			data.target = int.Parse(info[FIELD_TARGET]);
			data.count = int.Parse(info[FIELD_COUNT]);
			data.SP = int.Parse(info[FIELD_SP]);
			data.Item1 = int.Parse(info[FIELD_ITEM1]);
			data.count1 = int.Parse(info[FIELD_COUNT1]);
			data.Item2 = int.Parse(info[FIELD_ITEM2]);
			data.count2 = int.Parse(info[FIELD_COUNT2]);
			data.Item3 = int.Parse(info[FIELD_ITEM3]);
			data.count3 = int.Parse(info[FIELD_COUNT3]);

			// A repeated questid overwrites the earlier entry here, but the list below keeps both
			// rows, so the two collections can differ in size.
			dicTableData[data.questid] = data;
			listTableData.Add(data);
		}
		// The logged count is the number of distinct questids, not the number of rows.
		Debug.LogFormat("Setup: QuestTable dicTableData.Count={0}", dicTableData.Count);
	}
}
